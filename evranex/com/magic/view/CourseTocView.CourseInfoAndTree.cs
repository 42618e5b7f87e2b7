/*
 * Drives the course table-of-contents page. It registers downloaded products with the download
 * manager, and it sets the Download, Pause or Archive All button from the state of the unlocked
 * products. It shows the course description in an embedded browser and the metafilter attributes
 * as labels, and it reattaches progress handlers to downloads still running or pre-processing. It
 * also wraps the hosted viewers in AirControl objects whose front grid carries a hide-TOC image,
 * and it picks tree line colours and node icons by content level and asset type. Most UI updates
 * are marshalled through Application.Current.Dispatcher, and the airControls list links
 * SetAirContol to AirControl_Image_MouseDown.
 */
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.magic.interfaces;
using evranex.com.magic.view.PDFTron;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.vo;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Airhack;

using evranex.com.magic.config;
using evranex.com.magic.view.externalComponents;

namespace evranex.com.magic.view
{
    /// <summary>
    /// The Course Toc view class
    /// </summary>
    public partial class CourseTocView: UserControl
    {
        /// <summary>
        /// Copies each downloaded product of CourseTocVM.Instance.PVM into a new DownloadInfo in
        /// ProductsDownloadManager.Products. Generated practice, quiz, assessment and mastery quiz
        /// products and practice tests are skipped, and so is any ID already in the manager, so
        /// calling this again adds no duplicates.
        /// </summary>
        private void AddProductsToDownloadManager()
        {
            // PVM is enumerated directly, so it must not be changed by another thread while this
            // loop runs.
            foreach (ProductViewModel prod in CourseTocVM.Instance.PVM)
            {
                // The duplicate check is a linear FirstOrDefault over the manager list for each
                // product, matching DownloadInfo.Id against ProductViewModel.ID.
                if(prod.IsDownloaded
                    && prod.Type != ProductType.GENERATED_PRACTICE
                    && prod.Type != ProductType.GENERATED_QUIZ
                    && prod.Type != ProductType.GENERATED_ASSESSMENT
                    && prod.Type != ProductType.PRACTICE_TEST
                    && prod.Type != ProductType.GENERATED_MASTERY_QUIZ
                    && ProductsDownloadManager.Products.FirstOrDefault(p=>p.Id==prod.ID)==null)
                {
                    // The fields are assigned once here from the view model. Nothing in this
                    // method keeps the DownloadInfo in step with later changes to prod.
                    DownloadInfo downloadInfo = new DownloadInfo();
                    downloadInfo.DownloadClient = prod.DownloadClient;
                    downloadInfo.DownLoadedPercentage = prod.DownloadedPercentage;
                    downloadInfo.DownloadedSize = prod.DownloadedSize;
                    downloadInfo.ForceUpdate = prod.ForceUpdate;
                    downloadInfo.Id = prod.ID;
                    downloadInfo.IsDownloaded = prod.IsDownloaded;
                    downloadInfo.IsDownloading = prod.IsDownloading;
                    downloadInfo.IsPaused = prod.IsPaused;
                    downloadInfo.IsPreProcessing = prod.IsPreProcessing;
                    downloadInfo.IsProductExtracted = prod.IsProductExtracted;
                    downloadInfo.IsReaderThemeDownloading = prod.IsReaderThemeDownloading;
                    downloadInfo.OptionalUpdate = prod.OptionalUpdate;
                    downloadInfo.PreProcessingMsg = prod.PreProcessingMsg;
                    downloadInfo.ProductMenuVisibility = prod.ProductMenuVisibility;
                    downloadInfo.ProductPath = prod.ProductPath;
                    downloadInfo.ShowAnimation = prod.ShowAnimation;
                    downloadInfo.TotalSize = prod.TotalSize;
                    // Only products that passed every condition above reach the shared manager
                    // list.
                    ProductsDownloadManager.Products.Add(downloadInfo);
                }
            }
        }

        /// <summary>
        /// This method set the text and color of DownloadAllButton
        /// </summary>
        private void SetDownloadButtonTextAndVisibility()
        {
            //If any of the product is in downloading then display "Pause All"
            if (UnlockedProducts.Any(x => x.IsDownloading) && DownloadAll.Text == CommonUtil.GetActualText("TOC_PAUSE_ALL"))
            {
                // This branch runs only when some unlocked product is downloading and the button
                // already reads Pause All, so it keeps the pause state and refreshes the related
                // text, tooltip and icon.
                DownloadAll.Text = CommonUtil.GetActualText("TOC_PAUSE_ALL");
                DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_PAUSE_ALL");
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT");
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_pause.png", UriKind.Absolute));
            }
            //else if not all products downloaded, then show "Download All"
            else if (UnlockedProducts.Any(x => !x.IsDownloaded))
            {
                // Reached when the pause branch did not apply and at least one unlocked product is
                // not yet downloaded, so a pending download outranks the archive state.
                DownloadAll.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_download.png", UriKind.Absolute));
            }
            else
            {
                // Reached when every unlocked product is downloaded, including when
                // UnlockedProducts is empty, because Any returns false on an empty sequence.
                DownloadAll.Text = CommonUtil.GetActualText("TOC_ARCHIVE_ALL");
                DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_ARCHIVE_ALL");
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT");
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_archive.png", UriKind.Absolute));
            }

            // All returns true on an empty sequence, so with no unlocked products only the
            // HideDownloadAllButton flag decides visibility.
            bool imageCheck = UnlockedProducts.All(x => x.Type == ProductType.GENERATED_ASSESSMENT
            || x.Type == ProductType.GENERATED_MASTERY_QUIZ
            || x.Type == ProductType.SCORM
            || x.Type == ProductType.ENRICHMENT_RESOURCE
            || x.Type == ProductType.LEARNING_CATALYTICS
            || x.Type == ProductType.KALTURA_VIDEO
            || x.Type == ProductType.ECHO360_VIDEO);
            // Both conditions must hold for the button to hide: every unlocked product is one of
            // the listed types, and the view model asks for the button to be hidden.
            imageCheck = imageCheck && CourseTocVM.Instance.HideDownloadAllButton;
            // The text button and the tocDownload element share one visibility value, so they
            // always appear or disappear together.
            tocDownload.Visibility = DownloadAll.Visibility = imageCheck ? Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// This method display the course information in popup window
        /// </summary>
        /// <param name="objProduct"> objProduct as ProductViewModel</param>
        private void DisplayCourseInfo(ProductViewModel objProduct, string description)
        {
            // Invoke with Send priority runs the block synchronously on the UI thread, ahead of
            // other queued work, so the caller waits until the description is loaded.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                //if HideBasicAndPremiumContent config is true, then hide lock/unlock status of all contents to all users without login
                if (Config.HideBasicAndPremiumContent)
                {
                    // This mutates the passed view model, so any other binding to
                    // objProduct.CourseLockStatus sees NONE as well.
                    objProduct.CourseLockStatus = CourseLockStatus.NONE;
                }
                else
                {
                    if (!CommonUtil.IsUserService) // Do not show if it is a service user
                    {
                        // For a non-service user, TEACHER_USE is kept and any other status becomes
                        // HOME_USE. For example, NONE becomes HOME_USE. Service users keep
                        // whatever status they had.
                        objProduct.CourseLockStatus = objProduct.CourseLockStatus == CourseLockStatus.TEACHER_USE ? CourseLockStatus.TEACHER_USE : CourseLockStatus.HOME_USE;
                    }
                }
                // The description is HTML-decoded before insertion, so encoded markup such as
                // &lt;p&gt;Intro&lt;/p&gt; renders as a real paragraph. The inline CSS lays out
                // the info rows at 70 percent width, widens them to 100 percent at 1100px or less,
                // and limits images to the page width.
                CourseDescription.NavigateToString("<html><head><style> body p img { max-width: 100%; vertical-align: middle; display: block; -webkit-user-select: none; } .course-info-wrapper, .course-info-container { float: left; display: block; width: 100%; padding: 0px;margin: 0px;position: relative;box-sizing: border-box;}.course-info-wrapper .course-info-row { position: relative; float: left; margin-right: 0px; width: 70%; padding: 0px; margin-bottom: 5px;}.course-info-wrapper .course-info-column { position: relative; float: left; margin-right: 0px; width: 30%; padding: 0px; margin-bottom: 5px;display:contents;vertical-align: middle;}.tags-row{padding:0px;position: relative;display:block;float:left;width:70%;}.metafilter-header-wrapper{position: relative;display: block;width: 100%;float: left;padding: 0px;margin-bottom: 5px !important;}.metafilter-header-container { float: none; position: relative; width: 70%; margin: 0px auto; padding: 0px; display: block;}.metafilter-wrapper { float: left; width: 100%; padding: 0px; margin: 0px; position: relative; display: block; border: solid 1px white; margin-bottom: 5px;}.metafilter-container { float: none; width: 100%; margin: 0px auto; padding: 0px; position: relative; display: block;}@media only screen and (min-width: 0px) and (max-width: 1100px) { .course-info-wrapper .course-info-row { width: 100%; } .tags-row{width:100%;}.metafilter-header-wrapper .metafilter-header-container {width: 100%;margin: 0px auto;padding: 0px;}.metafilter-wrapper .metafilter-container {width: 100%;padding: 0px;}}</style></head><body><div class='course-info-wrapper'> " + WebUtility.HtmlDecode(description) + " </div></body></html>");
                // The browser is shown only after its content has been handed over, so the control
                // does not appear before content is set.
                CourseDescription.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// This method will handle on navigating event in Popup window
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void CourseDescription_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Navigations with no Uri or to about:blank go ahead. Every other navigation is
            // stopped here, so links never open inside the description browser.
            if (e.Uri != null && !e.Uri.ToString().Equals("about:blank"))
            {
                // The cancel happens before the scheme check, so links with other schemes, or
                // relative links, are blocked and not opened at all.
                e.Cancel = true;
                if (e.Uri.IsAbsoluteUri
                    && (e.Uri.Scheme == Uri.UriSchemeHttp
                        || e.Uri.Scheme == Uri.UriSchemeHttps
                        || e.Uri.Scheme == Uri.UriSchemeMailto))
                {
                    // Only absolute http, https and mailto links are passed to the shell.
                    CommonUtil.StartWithShell(e.Uri.ToString());
                }
            }
        }

        /// <summary>
        /// This method will handle completed navigating event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void CourseDescription_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Setting overflow to auto lets the description page show scrollbars when its content
            // is taller or wider than the control.
            var script = "document.body.style.overflow ='auto'";
            ((System.Windows.Controls.WebBrowser)sender).InvokeScript("execScript", new Object[] { script, "JavaScript" });
        }

        /// <summary>
        /// Show the content's metafilter attributes on TOC window.
        /// </summary>
        public void ShowContentMetaFilter()
        {
            // The rebuild is run synchronously on the UI thread because it replaces children of a
            // visual panel.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // When the global list is null, the existing attribute labels are left as they are
                // and nothing is cleared.
                if (CommonUtil.ContentMetaFilterList != null)
                {
                    ContentMetaFilterAttributes.Children.Clear();
                    // The list is sorted by Sequence so that the separators follow display order,
                    // not the stored order.
                    List<ContentMetaFilterVO> contentMetaFilterVOList = CommonUtil.ContentMetaFilterList.OrderBy(o => o.Sequence)
                        .ToList();
                    int count = contentMetaFilterVOList.Count;
                    // Positions are 1-based, so the last item has j equal to count, and
                    // AddContentMetaFilter omits the separator after it.
                    int j = 1;
                    foreach (ContentMetaFilterVO objContentMetaFilterVO in contentMetaFilterVOList)
                    {
                        AddContentMetaFilter(objContentMetaFilterVO, j, count);
                        j++;
                    }
                }
            }));
        }

        /// <summary>
        /// Add metafilter object to course's content metafilter list.
        /// </summary>
        /// <param name="obj">obj as ContentMetaFilterVO</param>
        /// <param name="i">i as Integer</param>
        /// <param name="count">count as Integer</param>
        private void AddContentMetaFilter(ContentMetaFilterVO obj, int i, int count)
        {
            // A disabled filter adds no labels and no separator, but it still takes a position in
            // the numbering passed by ShowContentMetaFilter.
            if (obj.Enabled)
            {
                // Each enabled filter adds a name label, then a value label, then a separator
                // unless it is last. With three enabled items, positions 1 and 2 are followed by a
                // separator and position 3 is not.
                Label metaLabel = new Label
                {
                    Name = obj.Name + "Label",
                    Content = obj.DisplayName + ":",
                    ToolTip = obj.DisplayName
                };

                ContentMetaFilterAttributes.Children.Add(metaLabel);
                Label dataLabel = new Label();
                dataLabel.Name = obj.Name + "DataLabel";
                // The value is looked up by the filter's Name in the book info view model, not by
                // its DisplayName.
                string data = BookInfoViewModel.Instance.GetDataForMeta(obj.Name);
                // An empty or null value is shown as a dash, while the tooltip keeps the raw
                // value.
                dataLabel.Content = !string.IsNullOrEmpty(data) ? data : "-";
                dataLabel.ToolTip = data;
                // The negative left margin pulls the value label closer to its name label.
                dataLabel.Margin = new Thickness(-4, 0, 0, 0);
                dataLabel.Foreground = (SolidColorBrush)FindResource("BookAttributeColor");
                ContentMetaFilterAttributes.Children.Add(dataLabel);
                // i is compared with the total count of the sorted list, so the separator depends
                // on position, not on how many items are enabled.
                if (i < count)
                {
                    Label seperator = new Label { Content = "|" };
                    ContentMetaFilterAttributes.Children.Add(seperator);
                }
            }
        }

        /// <summary>
        /// This method is used to resume the downloads that were cancelled before
        /// </summary>
        private void ResumeDownloads()
        {
            //Downloading Products that are resuming downloads are stored in ObservableCollection in ProductsVM class
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // BeginInvoke at Loaded priority defers this until pending layout and loading work
                // is done. The null-conditional yields null when Products is null, and that case
                // is handled below.
                IEnumerable<ProductViewModel> products = ProductsViewModel.Instance.Products?.Where(x => x.IsDownloading || x.IsPreProcessing);
                if (products != null)
                {
                    // Attach all the Products which are in not downloaded state and resumes the download with ProgressChanged delegate.
                    foreach (ProductViewModel product in products)
                    {
                        // Only products that also appear in this course's PVM, matched by ID, are
                        // resumed, so downloads that belong to other courses are left alone.
                        var Product = CourseTocVM.Instance.PVM.Find(x => x.ID == product.ID);
                        if (Product != null)
                        {
                            // this is used to help the display of percentage of downloading product on running the application again.
                            ResumeDownloadIds.Add(Product.ID);
                            // The handlers are attached to the ProductsViewModel instance that is
                            // actually downloading, not to the PVM entry found above. Each call to
                            // this method adds another subscription.
                            product.ProgressChanged += Product_ProgressChanged;
                            product.DisplayPreProcessingMessage += Product_DisplayPreProcessingMessage;
                            // The PVM entry's ID is used for the navigation lookup, which equals
                            // product.ID by the Find condition above.
                            PerformImageUpdateOperations(product, Product.ID);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Perform the update operation of assessment image and header colour for downloaded products.
        /// </summary>
        /// <param name="product">product as ProductViewModel</param>
        /// <param name="iD">iD as String</param>
        private void PerformImageUpdateOperations(ProductViewModel product, string iD)
        {
            //update the image of assessment
            var courseToc = CourseTocVM.Instance.NavigationList.FirstOrDefault(x => x.Item2.Equals(iD));
            // The assessment image is updated only when the product has a navigation entry and
            // GetLockStatus reports it unlocked for that entry's Item1 and the courseLocked state.
            // The header update below runs in every case.
            if (courseToc != null && !CourseTocVM.Instance.GetLockStatus(courseToc.Item1, courseLocked))
                UpdateImageState(product);
            //update the header colour of the products
            UpdateHeaderState(product);
        }

        /// <summary>
        /// Wraps the four hosted viewers, each handed to SetAirContol in turn. A null argument
        /// matches no type there and produces no wrapper.
        /// </summary>
        private void SetAirHack(MReadBrowserControl mRead, WebBrowserControl web, VideoControl video,PDFTronView pdfTronView)
        {
            SetAirContol(mRead);
            SetAirContol(web);
            SetAirContol(video);
            SetAirContol(pdfTronView);
        }

        /// <summary>
        /// Pairs a supported viewer, as Back, with a new hide-image grid, as Front. The supported
        /// viewers are MReadBrowserControl, WebBrowserControl, VideoControl and PDFTronView, and
        /// any other object produces nothing.
        /// </summary>
        private void SetAirContol(object control)
        {
            AirControl airControl;
            try
            {
                airControl = null;

                MReadBrowserControl mRead = control as MReadBrowserControl;

                // The type tests run in a fixed order, and the first match wins.
                if (mRead != null)
                {
                    // Only the MRead viewer also gets a visibility-change handler. The other
                    // viewers are wrapped without one.
                    mRead.IsVisibleChanged += MReadBrowserControl_IsVisibleChanged;
                    airControl = new AirControl() { Back = mRead, Front = GetGridWithImage() };
                }
                else
                {
                    WebBrowserControl web = control as WebBrowserControl;

                    if (web != null)
                    {
                        airControl = new AirControl() { Back = web, Front = GetGridWithImage() };
                    }
                    else
                    {
                        VideoControl video = control as VideoControl;

                        if (video != null)
                        {
                            airControl = new AirControl() { Back = video, Front = GetGridWithImage() };
                        }
                        else
                        {
                            PDFTronView pdf = control as PDFTronView;
                            if (pdf != null)
                            {
                                airControl = new AirControl() { Back = pdf, Front = GetGridWithImage() };
                            }
                        }
                    }
                }

                // airControl stays null when no type matched, so nothing is added anywhere.
                if (airControl != null)
                {
                    // The hide-image front starts hidden, and AirControl_Image_MouseDown hides it
                    // again after a click.
                    airControl.Front.Visibility = Visibility.Hidden;
                    // Adding to viewGrid is queued at Background priority, while the airControls
                    // list is updated at once. The list can therefore hold a wrapper before the
                    // wrapper is in the visual tree.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        viewGrid.Children.Add(airControl);
                    }));
                    airControls.Add(airControl);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or registering a wrapper is logged and swallowed, so
                // the remaining SetAirContol calls in SetAirHack still run.
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: SetAirContol() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Handles a click on the hide image created by GetGridWithImage. It hides one wrapper's
        /// front and then collapses the TOC through the normal toggle handler, called with tocImage
        /// and null event args.
        /// </summary>
        private void AirControl_Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Controls.Image image = sender as System.Windows.Controls.Image;
                // The clicked image is reset to hidetoc.png on every click.
                image.Source = new BitmapImage(new Uri(ImagePath + "hidetoc.png", UriKind.Absolute));

                // The managers are checked in order: MRead, then the internal browser, then video.
                // Only the first visible one has its wrapper's front hidden.
                if (MReadManager.Instance.Visible)
                {
                    // airControls.Find returns the first wrapper whose Back has the matching type,
                    // or null when none was registered.
                    AirControl mReadAirControl = airControls.Find(x => x.Back is MReadBrowserControl);
                    if (mReadAirControl != null)
                        (mReadAirControl.Front as Grid).Visibility = Visibility.Hidden;
                }
                else
                    if (InternalBrowserManager.Instance.Visible)
                {
                    // The internal browser case is reached only when MRead is not visible.
                    AirControl internalBrowserControl = airControls.Find(x => x.Back is WebBrowserControl);
                    if (internalBrowserControl != null)
                        (internalBrowserControl.Front as Grid).Visibility = Visibility.Hidden;
                }
                else
                    if (VideoManager.Instance.Visible)
                {
                    // The video case is reached only when neither MRead nor the internal browser
                    // is visible.
                    AirControl videoAirControl = airControls.Find(x => x.Back is VideoControl);
                    if (videoAirControl != null)
                        (videoAirControl.Front as Grid).Visibility = Visibility.Hidden;
                }

                //When we click on hide, make the TOC section hide
                Show_Hide_TOC_MouseDown(tocImage, null);
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed. If one occurs before the toggle call, the TOC
                // stays as it was.
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: AirControl_Image_MouseDown() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Builds a fresh grid for each wrapper, holding one clickable image. The image uses the
        /// same enter and leave handlers as the TOC toggle image, plus the click handler above.
        /// </summary>
        private Grid GetGridWithImage()
        {
            Grid grid = new Grid();
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = new BitmapImage(new Uri(ImagePath + "hidetoc.png", UriKind.Absolute));
            image.MouseEnter += Show_Hide_TOC_MouseEnter;
            image.MouseLeave += Show_Hide_TOC_MouseLeave;
            image.MouseDown += AirControl_Image_MouseDown;
            image.Cursor = System.Windows.Input.Cursors.Hand;
            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // Only the width is fixed at 30, so the height follows the image's aspect ratio. The
            // image is pinned to the top-left corner of its grid.
            image.Width = 30;
            image.Visibility = Visibility.Visible;
            grid.Children.Add(image);
            return grid;
        }

        /// <summary>
        /// Scrolls the tree back to the top by reaching into its template, where the first visual
        /// child is a Decorator whose Child is the ScrollViewer.
        /// </summary>
        private void SetScrollBarPosition()
        {
            try
            {
                // VisualTreeHelper.GetChild throws when the tree has no visual children yet, for
                // example before its template is applied. The catch below logs that case.
                Decorator childBorder = VisualTreeHelper.GetChild(trvMenu, 0) as Decorator;
                if (childBorder != null)
                {
                    ScrollViewer childScroller = childBorder.Child as ScrollViewer;
                    // If the template's structure differs, the casts yield null and the method
                    // does nothing.
                    childScroller?.ScrollToVerticalOffset(0);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: SetScrollBarPosition() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Handles display of the border line, based on where it is defined
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void VerLn_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender's DataContext is expected to be a CourseToc item. Any other data context
            // is ignored.
            System.Windows.Shapes.Rectangle rect = e.OriginalSource as System.Windows.Shapes.Rectangle;
            CourseToc courseToc = rect.DataContext as CourseToc;
            if (courseToc != null)
            {
                // Only levels 0, 1 and 2 have line brushes. Deeper levels keep the stroke set in
                // XAML.
                switch (courseToc.ContentLevel)
                {
                    case 0:
                        rect.Stroke = (SolidColorBrush)FindResource("L1LineBackground");
                        break;
                    case 1:
                        rect.Stroke = (SolidColorBrush)FindResource("L2LineBackground");
                        break;
                    case 2:
                        rect.Stroke = (SolidColorBrush)FindResource("L3LineBackground");
                        break;
                }
            }
        }


        /// <summary>
        /// This image handles artifact display
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void HorImg_Loaded(object sender, RoutedEventArgs e)
        {
            // The same data-context rule applies here as in VerLn_Loaded. Type is lowercased, so
            // "Page" and "page" match alike.
            System.Windows.Controls.Image img = e.OriginalSource as System.Windows.Controls.Image;
            CourseToc courseToc = img.DataContext as CourseToc;
            if (courseToc != null)
            {
                // Type must not be null, because ToLower is called on it.
                switch (courseToc.Type.ToLower())
                {
                    case "menu":
                    case "page":
                        // if it is "menu" or "page" Handle display of images which is for group nodes , based on content level
                        //based on number of levels, only following image resources are defined
                        if (courseToc.ContentLevel == 0)
                        {
                            // Group nodes at level 0 or 1 get a menu image with a right margin of
                            // -20 and a bottom margin of 45. For example, a "Page" item at level 1
                            // gets menu_l2.png. Group nodes at level 2 or deeper keep their
                            // current image.
                            img.Source = new BitmapImage(new Uri(ImagePath + "menu_l1.png", UriKind.Absolute));
                            img.Margin = new Thickness(0, 0, -20, 45);
                        }
                        else if (courseToc.ContentLevel == 1)
                        {
                            img.Source = new BitmapImage(new Uri(ImagePath + "menu_l2.png", UriKind.Absolute));
                            img.Margin = new Thickness(0, 0, -20, 45);
                        }
                        break;
                    // Every type other than menu and page is treated as a leaf. Only levels 0 to 2
                    // have artifact images, and deeper leaves keep their current source.
                    default:
                        // if it is anything else Handle display of images which is for leaf nodes, based on content level
                        if (courseToc.ContentLevel == 0)
                            img.Source = new BitmapImage(new Uri(ImagePath + "artifact_l1.png", UriKind.Absolute));
                        else if (courseToc.ContentLevel == 1)
                            img.Source = new BitmapImage(new Uri(ImagePath + "artifact_l2.png", UriKind.Absolute));
                        else if (courseToc.ContentLevel == 2)
                            img.Source = new BitmapImage(new Uri(ImagePath + "artifact_l3.png", UriKind.Absolute));
                        break;
                }
            }
        }

        /// <summary>
        /// This method handles images for group and leaf nodes.
        /// </summary>
        /// <param name="img">Image in TOC node</param>
        /// <param name="assetType">eg pdf, epub, video etc</param>
        void MapImageWithAssetType(System.Windows.Controls.Image img, string assetType)
        {
            // The asset type is lowercased before matching, so it must not be null. Unmatched
            // types leave the image untouched.
            switch (assetType.ToLower())
            {
                // Several aliases map to one icon, such as epub, books and ebook.
                case "epub":
                case "books":
                case "ebook":
                    img.Source = new BitmapImage(new Uri(ImagePath + "epub.png", UriKind.Absolute));
                    break;
                case "audio":
                    img.Source = new BitmapImage(new Uri(ImagePath + "audio.png", UriKind.Absolute));
                    break;
                case "video":
                    img.Source = new BitmapImage(new Uri(ImagePath + "video.png", UriKind.Absolute));
                    break;
                case "scorm":
                case "scorm_course":
                case "simulation":
                    img.Source = new BitmapImage(new Uri(ImagePath + "scorm.png", UriKind.Absolute));
                    break;
                // The pdf, word, excel, powerpoint and assessment icons are also fixed at 50 by 50
                // and centred. The other icons keep their size and alignment from XAML.
                case "pdf":
                    img.Source = new BitmapImage(new Uri(ImagePath + "pdf.png", UriKind.Absolute));
                    //reducing thickness and height so it will more similar in size to other icons
                    img.Width = 50;
                    img.Height = 50;
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                case "doc":
                case "word":
                case "docx":
                    img.Source = new BitmapImage(new Uri(ImagePath + "word.png", UriKind.Absolute));
                    //reducing thickness and height so it will more similar in size to other icons
                    img.Width = 50;
                    img.Height = 50;
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                case "xls":
                case "excel":
                case "xlsx":
                    img.Source = new BitmapImage(new Uri(ImagePath + "excel.png", UriKind.Absolute));
                    //reducing thickness and height so it will more similar in size to other icons
                    img.Width = 50;
                    img.Height = 50;
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                case "ppt":
                case "power_point":
                case "pptx":
                    img.Source = new BitmapImage(new Uri(ImagePath + "ppt.png", UriKind.Absolute));
                    //reducing thickness and height so it will more similar in size to other icons
                    img.Width = 50;
                    img.Height = 50;
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                // Group node types deliberately set nothing here, because HorImg_Loaded chooses
                // their images by level.
                case "menu":
                case "folder":
                case "page":
                    break;
                // Assessment icons share the 50 by 50 centred sizing with the document types.
                case "assessment":
                    img.Source = new BitmapImage(new Uri(ImagePath + "assessment.png", UriKind.Absolute));
                    //reducing thickness and height so it will more similar in size to other icons
                    img.Width = 50;
                    img.Height = 50;
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                // Both link aliases share one icon, and the image, template and activity/game
                // cases that follow each set only the source.
                case "link":
                case "web_link":
                    img.Source = new BitmapImage(new Uri(ImagePath + "link.png", UriKind.Absolute));
                    break;
                case "image":
                    img.Source = new BitmapImage(new Uri(ImagePath + "image.png", UriKind.Absolute));
                    break;
                case "template":
                    img.Source = new BitmapImage(new Uri(ImagePath + "template.png", UriKind.Absolute));
                    break;
                case "activity":
                case "game":
                    img.Source = new BitmapImage(new Uri(ImagePath + "activity.png", UriKind.Absolute));
                    break;
            }
        }
    }
}
