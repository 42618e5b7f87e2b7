/*
 * Drives a course table-of-contents screen. It opens the course view and computes its progress
 * text and feature toggles, sends product launches to the PDF viewer, the external viewer or a
 * download prompt, and shows an assessment's review panel once the assessment is graded or
 * submitted. Most handlers push their UI work through Application.Current.Dispatcher.Invoke, which
 * blocks until that work has run. The handlers share fields such as courseId, assessmentStatus,
 * PdfTronView and the popup, and they rely on ShowCourseToc having set the course id, the viewer
 * controls and Config.IsCourseTocOpen.
 */
namespace evranex.com.magic.view
{
    using FocusVMLib;
    using evranex.com.magic.config;
    using evranex.com.magic.enums;
    using evranex.com.magic.events;
    using evranex.com.magic.model;
    using evranex.com.magic.vm;
    using evranex.com.utils;
    using evranex.com.magic.view.externalComponents;
    using evranex.com.magic.view.PDFTron;
    using Microsoft.AppCenter.Crashes;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Data;
    using System.Diagnostics;
    using System.Collections.ObjectModel;
    using System.Runtime.Remoting;

    /// <summary>
    /// Interaction logic for courseToc.xaml
    /// </summary>
    public partial class CourseTocView : UserControl
    {
        /// <summary>
        /// Reads a dynamic response. The status is lowercased into the shared assessmentStatus
        /// field, and a missing assessmentSummaryPageV2 becomes false through the null-coalescing
        /// operator. A graded or submitted assessment gets the review grid on screen. Any other
        /// status passes the assignment id and the status to AssessmentManager to open the
        /// assessment.
        /// </summary>
        private void HandleCase200_AssessmentV2Feedback(dynamic response)
        {
            assessmentStatus = response.status.ToString().ToLower();
            Config.AssessmentSummaryPageV2 = response.assessmentSummaryPageV2 ?? false;
            string assignmentId = response.assignmentId.ToString();
            if (assessmentStatus == "graded" || assessmentStatus == "submitted")
            {
                // Invoke runs synchronously, so the early return that follows means OpenAssessment
                // is reached only for statuses other than graded or submitted.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    reviewScreenGrid.Visibility = Visibility.Visible;
                    // A z-index of 2 raises the review grid above its sibling panels, and the
                    // course info and external view grids are collapsed under it.
                    Panel.SetZIndex(reviewScreenGrid, 2);
                    courseInfoGrid.Visibility = Visibility.Collapsed;
                    externalViewGrid.Visibility = Visibility.Collapsed;

                    string submittedDate = response.submittedDate?.ToString();
                    string formattedDate = string.Empty;
                    if (submittedDate != null)
                    {
                        // The parse uses the current culture, and the output has a two-digit day,
                        // the full month name and a four-digit year. With no submittedDate, the
                        // {DATE} placeholder is replaced by an empty string.
                        formattedDate = DateTime.Parse(submittedDate).ToString("dd MMMM, yyyy");
                    }
                    submittedTxtBlock.Text = CommonUtil.GetActualText("SUBMITTED_ON_TEXT").Replace("{DATE}", formattedDate);
                    string title = response.title?.ToString();
                    assessmentTitle.Text = title;

                    // Clearing both the inlines and the text stops an earlier score or review
                    // message from staying on screen when another assessment is shown.
                    assessmentScore.Inlines.Clear();
                    assessmentScore.Text = string.Empty;
                    if (assessmentStatus == "graded")
                    {
                        string userScore = response.userScore?.ToString();
                        string totalScore = response.totalScore?.ToString();
                        assessmentScore.Inlines.Add(CommonUtil.GetActualText("ASSESSMENT_SCORE_TOC"));
                        // For a userScore of 7 and a totalScore of 10, the score label is followed
                        // by a bold "7/10". Missing scores concatenate as empty, which leaves just
                        // "/".
                        assessmentScore.Inlines.Add(new Run(userScore + "/" + totalScore) { FontWeight = FontWeights.Bold });
                    }
                    else
                    {
                        assessmentScore.Text = CommonUtil.GetActualText("ASSESSMENT_SUBMITTED_TEACHER_REVIEW_TEXT");
                    }
                }));
                return;
            }
            AssessmentManager.Instance.OpenAssessment(assignmentId, assessmentStatus);
        }

        /// <summary>
        /// Acts only while the course TOC is open. The sender is used as a ProductViewModel and the
        /// event data as the PDF path. Any exception raised inside, such as a failed cast leaving a
        /// null, is logged instead of rethrown.
        /// </summary>
        private void ProductsViewModel_NavigateToDOCEvent(object sender, EventArgs e)
        {
            if (Config.IsCourseTocOpen)
            {
                try
                {
                    var productSender = sender as ProductViewModel;
                    string pdfPath = (e as CustomDataEventArgs).Data;
                    if (!string.IsNullOrEmpty(pdfPath))
                    {
                        if (PdfTronView != null)
                        {
                            courseInfoGrid.Visibility = Visibility.Collapsed;
                            ManageNavigationBarVisibility(true);
                            string libraryType = productSender.LibraryType;
                            // Any library type other than exactly "kea_library", null included, is
                            // sent to the viewer as "mb_library".
                            if (libraryType != null && libraryType == "kea_library")
                            {
                                libraryType = "kea_library";
                            }
                            else
                            {
                                libraryType = "mb_library";
                            }
                            // The file name shown in the viewer comes from the path, for example
                            // "report.pdf" from a full path ending in that name. The product's
                            // print and download flags are passed through unchanged.
                            PdfTronView.OpenDoc(pdfPath, Path.GetFileName(pdfPath), productSender.ID, courseId, productSender.TocID, productSender.IsPrintable, productSender.IsDownloadable, libraryType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: ProductsViewModel_NavigateToDOCEvent() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        private void MessageBox_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the message box instance alive so it can be shown again;
            // it is only collapsed.
            e.Cancel = true;
            messageBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Finds the navigation entry whose second item equals the product id. KEA course types use
        /// that TOC entry's own id, and other types use the id of the entry's first asset course.
        /// Nothing is recorded when no entry matches or no id results.
        /// </summary>
        private void ProductsViewModel_SendInitializeTinCan(object sender, EventArgs e)
        {
            ProductViewModel objProduct = (e as ObjectDataEventArgs).Data as ProductViewModel;
            Tuple<CourseToc, string> selectedTocItem = CourseTocVM.Instance.NavigationList.FirstOrDefault(x => x.Item2.Equals(objProduct.ID));
            if (selectedTocItem != null)
            {
                string CourseAliasIdOrKeaCourseId = string.Empty;
                if (objProduct.Type == ProductType.KEA_COURSE || objProduct.Type == ProductType.TEACHERKEACOURSE || objProduct.Type == ProductType.HIGHSCHOOLKEACOURSE)
                {

                    CourseAliasIdOrKeaCourseId = selectedTocItem.Item1.Id;
                }
                else
                {
                    // An assessment or link entry may carry no asset.
                    AssetCourse assetCourse = selectedTocItem.Item1.AssetCourse?.FirstOrDefault();
                    if ((assetCourse != null))
                    {
                        CourseAliasIdOrKeaCourseId = assetCourse.Id;
                    }
                }
                if (!string.IsNullOrEmpty(CourseAliasIdOrKeaCourseId))
                {
                    HighlightLaunchedProduct();
                    // The start time goes into a static field, so every instance of this view
                    // shares it.
                    SetStartDateTime();
                    CourseTinCanManager.InitializeAttemptKea(CourseAliasIdOrKeaCourseId, courseId, objProduct.Type);
                    // For assessments, external links and home videos, the attempt is terminated
                    // immediately after it starts, with a value of 0 and an empty string.
                    if (objProduct.Type == ProductType.ASSESSMENT || objProduct.Type == ProductType.LINKEXTERNAL || objProduct.Type == ProductType.HOMEVIDEO)
                    {
                        CourseTinCanManager.TerminateAttemptKea(CourseAliasIdOrKeaCourseId, "terminated", courseId, objProduct.Type, 0, "");
                    }

                }

            }
        }

        private static void SetStartDateTime()
        {
            objStartDateTime = DateTime.Now;
        }
        #region Private Methods
        /// <summary>
        /// The event data is converted to a bool telling whether an external view hosts the
        /// product; Convert.ToBoolean turns null into false. That flag decides whether the
        /// navigation bar is shown.
        /// </summary>
        private void ProductsViewModel_ProductLaunching(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                bool hasExternalView = Convert.ToBoolean((e as ObjectDataEventArgs).Data);

                ManageNavigationBarVisibility(hasExternalView);
            }));
        }

        private void CourseTocView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Moving the offset by one and back forces the open popup to redo its placement after
            // the control resizes, while its final offset stays the same. Nothing happens when the
            // popup is closed.
            if (popup.IsOpen)
            {
                double offset = popup.HorizontalOffset;
                popup.HorizontalOffset = offset + 1;
                popup.HorizontalOffset = offset;
            }
        }

        /// <summary>
        /// Has three branches. A downloaded product opens directly. A product still downloading
        /// only reopens the progress popup. Otherwise the user is asked to confirm a download,
        /// which then reports progress through the popup.
        /// </summary>
        private void ProductsViewModel_ProductLink(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ProductViewModel objProduct = (e as ObjectDataEventArgs).Data as ProductViewModel;
                    if (objProduct.IsDownloaded)
                    {
                        //If product is assess, home or link, internal viewer should not be closed.
                        if (objProduct.Type == ProductType.HOMEVIDEO || objProduct.Type == ProductType.LINKEXTERNAL || objProduct.Type == ProductType.ASSESSMENT)
                        {
                            objProduct.OpenProduct();
                            ManageNavigationBarVisibility(true);
                        }
                        else
                        {
                            // Other product types first raise CloseBrowserInstance, when anything
                            // has subscribed to it, and then open with the navigation bar hidden.
                            if (CloseBrowserInstance != null)
                                CloseBrowserInstance(null, EventArgs.Empty);

                            objProduct.OpenProduct();
                            this.ManageNavigationBarVisibility(false);
                        }
                    }
                    else if (objProduct.IsDownloading)
                    {
                        // The tag ties the popup to one product. An ID of "42" becomes
                        // "42_ProductLink". The return only leaves the dispatched lambda.
                        popup.Tag = objProduct.ID + "_ProductLink";
                        popup.IsOpen = true;
                        return;
                    }
                    else
                    {
                        // The button captions are set and MessageBoxManager is registered before
                        // the prompt. Unregister is called right after ShowMessage returns.
                        CommonUtil.SetOkCancelButtonText(CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT"), CommonUtil.GetActualText("CANCEL_BUTTON_TEXT"));
                        System.Windows.Forms.MessageBoxManager.Register();
                        // This action is passed to ShowMessage together with the OK/Cancel prompt.
                        // It opens the progress popup, subscribes to progress and pre-processing
                        // messages, refreshes the icon and header, and then starts the download
                        // through SelectProduct.
                        Action download = () =>
                        {
                            popup.Tag = objProduct.ID + "_ProductLink";
                            popup.IsOpen = true;
                            // A DownloadedPercentage of -1 shows as 0 and "0%". A value of 35
                            // shows as 35 and "35%".
                            this.progressBar.Value = objProduct.DownloadedPercentage == -1 ? 0 : (double)objProduct.DownloadedPercentage;
                            this.progressPercent.Content = objProduct.DownloadedPercentage == -1 ? "0%" : objProduct.DownloadedPercentage + "%";
                            objProduct.ProgressChanged += new ProductViewModel.ProgressChangeDelegate(Product_ProgressChanged);
                            objProduct.DisplayPreProcessingMessage += new ProductViewModel.DisplayPreProcessingMessageDelegate(Product_DisplayPreProcessingMessage);
                            this.UpdateImageState(objProduct);
                            this.UpdateHeaderState(objProduct);
                            objProduct.SelectProduct.Execute(null);
                        };
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("PRODUCT_LINK_DOWNLOAD_TEXT_COURSE_TOC"), MessageBoxButton.OKCancel, download);
                        System.Windows.Forms.MessageBoxManager.Unregister();
                    }
                }));
        }
        /// <summary>
        /// Every product in the TOC list that is downloading is paused, and its image and header
        /// states are refreshed to match.
        /// </summary>
        private void MainView_CancelAllTocDownloads(object sender, EventArgs e)
        {
            foreach (ProductViewModel objProduct in CourseTocVM.Instance.PVM)
            {
                if (objProduct.IsDownloading)
                {
                    objProduct.PauseDownload();
                    this.UpdateImageState(objProduct);
                    this.UpdateHeaderState(objProduct);
                }
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Loads the course before dispatching, then builds the view at Loaded priority. It marks
        /// the TOC as open, stores the viewer controls for later handlers, computes progress and
        /// sets up the feature toggles. Exceptions, such as a bad colour string, are logged rather
        /// than rethrown.
        /// </summary>
        public void ShowCourseToc(ProductViewModel objProduct, MReadBrowserControl mRead, WebBrowserControl web, VideoControl video, PDFTronView pdfTronView)
        {
            try
            {
                var course = CourseTocVM.Instance.GetCourse(objProduct.CourseId, objProduct.Name);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        // The view shows in place of the shelf and ShelfView's please-wait popup
                        // closes; BackButton_MouseDown sets both flags back.
                        Config.IsCourseTocOpen = true;
                        ComponentVisibilityManager.Instance.CourseTocViewVisibility = true;
                        PopupViewModel.Instance.DisplayMessagePopup = false;
                        SetCourseId(objProduct.CourseId);
                        trvMenu.ItemsSource = course.CourseTocs;
                        // Reset so that an assessment status from a course opened earlier does not
                        // carry over.
                        assessmentStatus = "";
                        ObservableCollection<ProductViewModel> productlist = new ObservableCollection<ProductViewModel>();
                        int totalCourseComplete = 0;
                        // Flattens the products of every TOC entry into one list so completion can
                        // be counted across the whole course.
                        foreach (KeyValuePair<CourseToc, ObservableCollection<ProductViewModel>> item in course.ProductList)
                        {
                            foreach (ProductViewModel product in item.Value)
                            {
                                productlist.Add(product);
                            }
                        }
                        totalCourseComplete += productlist.Where(s => s.ProductStatus == ProductStatus.Completed).Count();
                        int coursePercentage;
                        if (totalCourseComplete == 0)
                        {
                            coursePercentage = 0;
                        }
                        else
                        {
                            // With 3 of 8 products completed, 300 / 8 = 37.5, which Math.Round
                            // rounds to the even value 38. When nothing is completed this branch
                            // is skipped, which also avoids dividing by an empty count.
                            coursePercentage = (int)Math.Round((double)100 * totalCourseComplete / productlist.Count());
                        }
                        // Produces text such as "38% COMPLETE".
                        CourseProgressMessage = (coursePercentage.ToString() == "100" ? 100 : coursePercentage) + "% COMPLETE";

                        ltct_mreadControl = mRead;
                        ltct_webBrowserControl = web;
                        ltct_videoPlayer = video;
                        this.PdfTronView = pdfTronView;
                        this.InitializeBrowserControls(this.ltct_mreadControl, this.ltct_webBrowserControl, this.PdfTronView);

                        // course.Color is a hex colour without its leading '#', so "FF8800"
                        // becomes "#FF8800".
                        courseAndTocInformation.Background = new BrushConverter().ConvertFromString("#" + course.Color) as System.Windows.Media.SolidColorBrush;

                        courseInfoGrid.Visibility = Visibility.Visible;
                        externalViewGrid.Visibility = Visibility.Collapsed;
                        this.ManageNavigationBarVisibility(false);

                        // All toggles are unchecked and enabled before the checks below, so
                        // nothing from a course shown earlier carries over.
                        toggleOverview.IsChecked = false;
                        toggleVideos.IsChecked = false;
                        toggleBooks.IsChecked = false;
                        toggleAssessments.IsChecked = false;
                        toggleTools.IsChecked = false;
                        toggleOverview.IsEnabled = true;
                        toggleVideos.IsEnabled = true;
                        toggleBooks.IsEnabled = true;
                        toggleAssessments.IsEnabled = true;
                        toggleTools.IsEnabled = true;
                        buttons.ItemsSource = null;

                        this.issueReportText.Visibility = Config.IsTrove ? Visibility.Visible : Visibility.Hidden;

                        // The distinct feature types across the course's TOC entries decide which
                        // toggles stay enabled.
                        List<ProductType> fetureTypes = course.ProductList.Keys.Select(c => c.FeatureTypeId).Distinct().ToList();
                        // The first available tab is checked in the order Overview, Videos,
                        // Assessments, Tools, and each is checked only when the ones before it are
                        // disabled. The Books toggle is only enabled or disabled here. For a
                        // course with only videos and links, Videos is checked and Tools stays
                        // enabled but unchecked.
                        if (!fetureTypes.Contains(ProductType.OVERVIEW))
                            toggleOverview.IsEnabled = false;
                        else
                            toggleOverview.IsChecked = true;
                        if (!fetureTypes.Contains(ProductType.VIDEO))
                            toggleVideos.IsEnabled = false;
                        else if (!toggleOverview.IsEnabled)
                            toggleVideos.IsChecked = true;
                        if (fetureTypes.Contains(ProductType.BOOK))
                            toggleBooks.IsEnabled = true;
                        else
                            toggleBooks.IsEnabled = false;
                        if (!fetureTypes.Contains(ProductType.ASSESSMENT))
                            toggleAssessments.IsEnabled = false;
                        else if (!toggleOverview.IsEnabled && !toggleVideos.IsEnabled && !toggleBooks.IsEnabled)
                            toggleAssessments.IsChecked = true;
                        if (!fetureTypes.Contains(ProductType.LINK))
                            toggleTools.IsEnabled = false;
                        else if (!toggleOverview.IsEnabled && !toggleVideos.IsEnabled && !toggleBooks.IsEnabled && !toggleAssessments.IsEnabled)
                            toggleTools.IsChecked = true;

                    }));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: ShowCourseToc() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// courseId is static, so every instance of this view sees the id set here.
        /// </summary>
        static void SetCourseId(string id)
        {
            courseId = id;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing the window sends a "terminated" statement with a value of -1 and an empty
            // string.
            SendTinCanOnTerminate("terminated", (double)-1, "");
        }
        #endregion
    }
}
