/*
 * Drives the course table-of-contents panel. It picks tree icons per level, animates the panel
 * open and closed, and tears the view down on back. It also sends Tin Can statements when a
 * launched product ends, counts and expands tree items, and routes the download, pause, archive
 * and lock icons. The showToc flag is set on click and read when the animation completes. The
 * static activeLaunchedProductID, objStartDateTime and courseId tie the launched product to the
 * statements sent for it. Statements must be sent before the active product ID and
 * CourseTocVM.Instance.NavigationList are cleared, because the sending path returns early without
 * them.
 */
using Airhack;
using CefSharp;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.view.externalComponents;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using evranex.WebBrowser;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for CourseTocView.xaml
    /// </summary>
    public partial class CourseTocView : UserControl
    {
        /// <summary>
        /// Level-3 icon: uses the first asset's type when AssetCourse is present, else the entry's
        /// own Type as written. No lowercasing and no menu/page filter here, unlike levels 1 and 2.
        /// </summary>
        private void Image_Loaded_Level3(object sender, RoutedEventArgs e)
        {
            Image img = e.OriginalSource as Image;
            //AssetCourse holds asset and type
            CourseToc toc = (CourseToc)img.DataContext;
            // Only AssetCourse[0] is read, so a non-null AssetCourse is expected to have at least
            // one element.
            var type = toc.AssetCourse != null ? toc.AssetCourse[0].AssetType : toc.Type;
            MapImageWithAssetType(img, type);
        }

        /// <summary>
        /// Level-2 icon: MapImageWithAssetType may run twice, and the later call sets the final
        /// image. A "topic" with children and an asset maps the asset type in both blocks. A "menu"
        /// with children and no asset matches no block and keeps its XAML image.
        /// </summary>
        private void Image_Loaded_Level2(object sender, RoutedEventArgs e)
        {
            Image img = e.OriginalSource as Image;
            CourseToc toc = (CourseToc)img.DataContext;
            // Lowercased once so the "menu"/"page" tests and the leaf fallback ignore case.
            string type = toc.Type.ToLower();
            if (toc.CourseTocs != null && type != "menu" && type != "page")
            {
                var inputtype = toc.AssetCourse != null ? toc.AssetCourse[0].AssetType : type;
                MapImageWithAssetType(img, inputtype);
            }
            // Unlike level 1, this runs for containers too, so any entry with an asset ends on its
            // first asset's type.
            if (toc.AssetCourse != null)
            {
                string subType = toc.AssetCourse[0].AssetType;
                MapImageWithAssetType(img, subType);
            }
            else if (toc.AssetCourse == null && toc.CourseTocs == null)
            {
                string subType = type;
                MapImageWithAssetType(img, subType);
            }
        }

        /// <summary>
        /// Level-1 icon: same as level 2, except the asset-based second block only applies to
        /// leaves (no CourseTocs). A menu or page container with an asset therefore keeps its XAML
        /// image.
        /// </summary>
        private void Image_Loaded_Level1(object sender, RoutedEventArgs e)
        {
            Image img = e.OriginalSource as Image;

            CourseToc toc = (CourseToc)img.DataContext;
            string type = toc.Type.ToLower();
            if (toc.CourseTocs != null && type != "menu" && type != "page")
            {
                var inputtype = toc.AssetCourse != null ? toc.AssetCourse[0].AssetType : type;
                MapImageWithAssetType(img, inputtype);
            }
            if (toc.CourseTocs == null && toc.AssetCourse != null)
            {
                string subType = toc.AssetCourse[0].AssetType;
                MapImageWithAssetType(img, subType);
            }
            else if (toc.AssetCourse == null && toc.CourseTocs == null)
            {
                string subType = type;
                MapImageWithAssetType(img, subType);
            }
        }


        /// <summary>
        /// Toggles the TOC column by animating col1.MaxWidth over 100 ms. A new storyboard is built
        /// on every click so From always starts at the current width.
        /// </summary>
        private void Show_Hide_TOC_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;

            Storyboard storyBoard = new Storyboard();
            Duration duration = new Duration(TimeSpan.FromMilliseconds(100));
            DoubleAnimation doubleanimation = new DoubleAnimation();
            // HoldEnd keeps MaxWidth at the To value after the animation, so the column stays at 0
            // or at its opened width.
            doubleanimation.FillBehavior = FillBehavior.HoldEnd;
            doubleanimation.Duration = duration;
            storyBoard.Children.Add(doubleanimation);
            // Animation_Completed finishes the hide: tocGrid must stay visible while the column
            // shrinks and is collapsed only there.
            doubleanimation.Completed += Animation_Completed;
            Storyboard.SetTarget(doubleanimation, col1);
            Storyboard.SetTargetProperty(doubleanimation, new PropertyPath("(ColumnDefinition.MaxWidth)"));
            // The branch follows the grid's actual visibility, not showToc. showToc is set before
            // Begin because the completion handler reads it.
            if (tocGrid.IsVisible)
            {
                showToc = false;
                doubleanimation.From = col1.ActualWidth;
                doubleanimation.To = 0;
                storyBoard.Begin();
                img.Source = new BitmapImage(new Uri(ImagePath + @"hidetoc.png", UriKind.Absolute));
                img.Margin = new Thickness(1, 0, 0, 0);
            }
            else
            {
                showToc = true;
                doubleanimation.From = 0;
                // The opened width is a quarter of the current view width. For example, a 1200 px
                // viewGrid gives 300 px.
                doubleanimation.To = viewGrid.ActualWidth * 0.25;
                img.Source = new BitmapImage(new Uri(ImagePath + @"showtoc.png", UriKind.Absolute));
                img.Margin = new Thickness(-30, 4, 0, 0);
                // Made visible before Begin so the growing column already has content to show.
                tocGrid.Visibility = Visibility.Visible;
                storyBoard.Begin();
                viewGrid.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Runs after either animation. On hide it collapses the grid and restores the TOC toggle
        /// on top of the first visible hosted control. The check order is MRead, then the internal
        /// browser, then video, and only the first match is handled. Each branch expects
        /// airControls to hold a matching AirControl whose Front is a Grid with an Image as its
        /// first child.
        /// </summary>
        private void Animation_Completed(object sender, EventArgs e)
        {
            if (!showToc)
            {
                tocGrid.Visibility = Visibility.Collapsed;
                viewGrid.Margin = new Thickness(0, 0, 0, 0);

                //Check whether mreader is opened or not
                if (MReadManager.Instance.Visible)
                {
                    AirControl al = airControls.Find(x => x.Back is MReadBrowserControl);
                    (al.Front as Grid).Visibility = Visibility.Visible;
                    ((al.Front as Grid).Children[0] as Image).Source = new BitmapImage(new Uri(ImagePath + @"hidetoc.png", UriKind.Absolute));
                    // Queued rather than run inline, so the Alpha refresh happens after this
                    // handler and the visibility change it made.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        al.Alpha.Refresh();
                    }));
                    return;
                }


                if (InternalBrowserManager.Instance.Visible)
                {
                    var al = airControls.Find(x => x.Back is WebBrowserControl);
                    (al.Front as Grid).Visibility = Visibility.Visible;
                    ((al.Front as Grid).Children[0] as Image).Source = new BitmapImage(new Uri(ImagePath + @"hidetoc.png", UriKind.Absolute));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        al.Alpha.Refresh();
                    }));
                    return;
                }

                if (VideoManager.Instance.Visible)
                {
                    var al = airControls.Find(x => x.Back is VideoControl);
                    (al.Front as Grid).Visibility = Visibility.Visible;
                    ((al.Front as Grid).Children[0] as Image).Source = new BitmapImage(new Uri(ImagePath + @"hidetoc.png", UriKind.Absolute));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        al.Alpha.Refresh();
                    }));
                }
            }
            else
            {
                // Show path: re-asserts visibility in case it was collapsed by an earlier hide.
                tocGrid.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Hover art follows showToc, the state set by the last click, not the grid's current
        /// visibility.
        /// </summary>
        private void Show_Hide_TOC_MouseEnter(object sender, MouseEventArgs e)
        {
            Image img = sender as Image;
            if (showToc)
            {
                img.Source = new BitmapImage(new Uri(ImagePath + @"showtoc_hover.png", UriKind.Absolute));
            }
            else
            {
                img.Source = new BitmapImage(new Uri(ImagePath + @"hidetoc_hover.png", UriKind.Absolute));
            }
        }

        /// <summary>
        /// Restores the non-hover icon for the same state as the matching mouse-enter.
        /// </summary>
        private void Show_Hide_TOC_MouseLeave(object sender, MouseEventArgs e)
        {
            Image img = sender as Image;
            if (showToc)
            {
                img.Source = new BitmapImage(new Uri(ImagePath + @"showtoc.png", UriKind.Absolute));
            }
            else
            {
                img.Source = new BitmapImage(new Uri(ImagePath + @"hidetoc.png", UriKind.Absolute));
            }
        }

        /// <summary>
        /// Leaves the course view and resets all per-course state. The statement is sent before
        /// SetActiveLaunchedProductID and NavigationList.Clear, because SendTinCanOnTerminate
        /// returns at once without them.
        /// </summary>
        private void BackButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            treeviewItems.Clear();
            ResetHighlightLaunchedProduct();
            SendTinCanOnTerminate("terminated");
            ComponentVisibilityManager.Instance.CourseTocViewVisibility = false;
            // Invoke is synchronous, so the description browser and info panel are reset before
            // the hosted controls are removed below.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CourseDescription.Navigate("about:blank");
                courseInfoGrid.Visibility = Visibility.Collapsed;
                ManageNavigationBarVisibility(false);
                BookInfoViewModel.Instance.Reset();
            }));
            CloseBrowserInstance?.Invoke(null, EventArgs.Empty);
            SetActiveLaunchedProductID(string.Empty);
            activeLaunchedProductIndex = 0;
            // Each hosted control is detached from viewGrid and its Back/Front released. Only the
            // MRead control also has its IsVisibleChanged handler removed.
            foreach (AirControl al in airControls)
            {
                if (al.Back is MReadBrowserControl)
                {
                    viewGrid.Children.Remove(al);
                    al.Back.IsVisibleChanged -= MReadBrowserControl_IsVisibleChanged;
                    al.Back = null;
                    al.Front = null;
                }
                else if (al.Back is WebBrowserControl || al.Back is VideoControl || al.Back is evranex.com.magic.view.PDFTron.PDFTronView)
                {
                    viewGrid.Children.Remove(al);
                    al.Back = null;
                    al.Front = null;
                }
            }
            airControls.Clear();
            // Reset to the expand label because ExpanderLink_MouseDown chooses its action by
            // comparing this text.
            Expander.Text = CommonUtil.GetActualText("TOC_EXPAND");
            Expander.ToolTip = CommonUtil.GetActualText("TOC_EXPAND");
            Config.IsCourseTocOpen = false;
            mapper?.Clear();
            ParentAndChild?.Clear();
            trvMenu.ItemsSource = null;
            DisplayWebView?.Invoke(null, EventArgs.Empty);
            courseInfoButton.Visibility = Visibility.Hidden;
            DownloadAll.Visibility = Visibility.Hidden;
            Expander.Visibility = Visibility.Hidden;
            CourseTocVM.Instance.NavigationList.Clear();
            popup.IsOpen = false;
            // The PDFTron file is closed before the view reference is dropped.
            ClosePDFTronFileIfOpen();
            PdfTronView = null;
        }

        /// <summary>
        /// Static, so the active product is shared by every CourseTocView and by the static
        /// statement methods.
        /// </summary>
        private static void SetActiveLaunchedProductID(string value)
        {
            activeLaunchedProductID = value;
        }


        /// <summary>
        /// Sends the end-of-use statement for the active product, if any. It returns quietly when
        /// no product is active, or when neither the internal browser nor MRead is visible. It also
        /// returns when the product is missing or of an AUDIOMS, VIDEOMS, PDFMS, INTERACTIVEMS or
        /// COOKIE type. The same applies when no NavigationList entry has Item2 equal to the
        /// product ID, or when no artifact ID can be found. A timeSpent of -1 means "measure it
        /// from objStartDateTime"; pageNo is only used by books.
        /// </summary>
        public static void SendTinCanOnTerminate(string verb, double timeSpent = -1, string pageNo = "")
        {
            if (string.IsNullOrEmpty(activeLaunchedProductID))
                return;
            if (!InternalBrowserManager.Instance.Visible && !MReadManager.Instance.Visible)
                return;
            var product = CourseTocVM.Instance.PVM.Find(x => x.ID == activeLaunchedProductID);
            if (product == null || product.Type == ProductType.AUDIOMS || product.Type == ProductType.VIDEOMS ||
                product.Type == ProductType.PDFMS || product.Type == ProductType.INTERACTIVEMS || product.Type == ProductType.COOKIE)
                return;
            var tuple = CourseTocVM.Instance.NavigationList.FirstOrDefault(x => x.Item2.Equals(product.ID));
            if (tuple == null)
                return;
            var artifactId = GetArtifactId(product.Type, tuple);
            if (string.IsNullOrEmpty(artifactId))
                return;
            SendTincan(timeSpent, product, artifactId, pageNo, verb);
        }

        /// <summary>
        /// Chooses the statements by product type. AUDIO and VIDEO ignore timeSpent and verb and
        /// read the player instead. IMAGE and TEMPLATE always send "terminated". Every other type
        /// sends the given verb and then "completed", both with the same time.
        /// </summary>
        private static void SendTincan(double timeSpent, ProductViewModel product, string artifactId, string pageNo, string verb)
        {
            TimeSpan timediff;
            // Elapsed time is floored to whole seconds. For example, 125.7 s since
            // objStartDateTime is sent as 125.
            if (timeSpent == -1)
            {
                DateTime dateTimeNow = DateTime.Now;
                timediff = dateTimeNow.Subtract(objStartDateTime);
                timeSpent = Convert.ToInt32(Math.Floor(timediff.TotalSeconds));
            }
            switch (product.Type)
            {
                case ProductType.AUDIO: SendTincanForAudio(artifactId); break;
                case ProductType.VIDEO: SendTincanForVideo(artifactId); break;
                case ProductType.BOOK: SendTincanForBook(artifactId, timeSpent, pageNo, verb); break;
                case ProductType.IMAGE:
                case ProductType.TEMPLATE: SendTincanForImageOrTemplate(artifactId, timeSpent, product.Type); break;
                default:
                    CourseTinCanManager.TerminateAttemptKea(artifactId, verb, courseId, product.Type, timeSpent);
                    CourseTinCanManager.TerminateAttemptKea(artifactId, "completed", courseId, product.Type, timeSpent);
                    break;
            }
        }

        /// <summary>
        /// INTERACTIVE, MEDIACENTER and PDF use the TOC entry's own Id. Other types use the first
        /// asset's Id. An empty result makes the caller skip sending.
        /// </summary>
        private static string GetArtifactId(ProductType productType, Tuple<CourseToc, string> tuple)
        {
            string id = string.Empty;
            if (productType == ProductType.INTERACTIVE ||
                productType == ProductType.MEDIACENTER || productType == ProductType.PDF)
            {
                id = tuple.Item1.Id;
            }
            else
            {
                // An assessment or link entry may carry no asset.
                var art = tuple.Item1.AssetCourse?.FirstOrDefault();
                if (art != null)
                {
                    id = art.Id;
                }
            }
            return id;
        }

        /// <summary>
        /// Under 3 s nothing is sent. From 3 s a "terminated" statement carries the real time, and
        /// from 300 s a "completed" statement follows with the time capped at 300. For example, 450
        /// sends terminated/450 and completed/300, while 2 sends nothing.
        /// </summary>
        private static void SendTincanForImageOrTemplate(string artifactId, double timeSpent, ProductType productType)
        {
            if (timeSpent >= 3)
            {
                CourseTinCanManager.TerminateAttemptKea(artifactId, "terminated", courseId, productType, timeSpent);
                if (timeSpent >= 300)
                {
                    CourseTinCanManager.TerminateAttemptKea(artifactId, "completed", courseId, productType, 300);
                }
            }
        }

        /// <summary>
        /// Same pattern as images with a 5 s threshold, the caller's verb and the page number. For
        /// example, 4 sends nothing, 60 sends only the verb, and 400 sends the verb/400 and
        /// completed/300.
        /// </summary>
        private static void SendTincanForBook(string artifactId, double timeSpent, string pageNo, string verb)
        {
            if (timeSpent >= 5)
            {
                CourseTinCanManager.TerminateAttemptKea(artifactId, verb, courseId, ProductType.BOOK, timeSpent, pageNo);
                if (timeSpent >= 300)
                {
                    CourseTinCanManager.TerminateAttemptKea(artifactId, "completed", courseId, ProductType.BOOK, 300, pageNo);
                }
            }
        }

        /// <summary>
        /// Reads the player's position and length from the page, sends "watched" and "terminated"
        /// at the current time, and sends "completed" only when the floored values match. For
        /// example, a currentTime of 119.2 and a duration of 119.6 both floor to 119 and count as
        /// finished.
        /// </summary>
        private static void SendTincanForVideo(string artifactId)
        {
            double duration = GetResponse("document.getElementsByTagName('video')[0].duration");
            double currentTime = GetResponse("document.getElementsByTagName('video')[0].currentTime");
            CourseTinCanManager.ListenedOrWatchedStatementAttemptKea(artifactId, "watched", courseId, currentTime, duration);
            CourseTinCanManager.TerminateAttemptKea(artifactId, "terminated", courseId, ProductType.VIDEO, currentTime);
            if (currentTime == duration)
            {
                CourseTinCanManager.TerminateAttemptKea(artifactId, "completed", courseId, ProductType.VIDEO, duration);
            }
        }

        /// <summary>
        /// Same as the video path with the verb "listened"; it also queries the page's first video
        /// element.
        /// </summary>
        private static void SendTincanForAudio(string artifactId)
        {
            double duration = GetResponse("document.getElementsByTagName('video')[0].duration");
            double currentTime = GetResponse("document.getElementsByTagName('video')[0].currentTime");
            CourseTinCanManager.ListenedOrWatchedStatementAttemptKea(artifactId, "listened", courseId, currentTime, duration);
            CourseTinCanManager.TerminateAttemptKea(artifactId, "terminated", courseId, ProductType.AUDIO, currentTime);
            if (currentTime == duration)
            {
                CourseTinCanManager.TerminateAttemptKea(artifactId, "completed", courseId, ProductType.AUDIO, duration);
            }
        }

        /// <summary>
        /// Evaluates the script in CallbackObjectForJs.Browser and blocks the calling thread until
        /// it finishes. It returns the floored numeric result, or -1 when the evaluation reports
        /// failure or throws; exceptions are logged, not rethrown.
        /// </summary>
        private static double GetResponse(string script)
        {
            double currentTimeOrDuration = -1;
            try
            {
                var task = CallbackObjectForJs.Browser.EvaluateScriptAsync(script);
                task.Wait();
                if (task.Result.Success)
                {
                    // The result is converted with the current culture and then floored. For
                    // example, 42.9 becomes 42.
                    currentTimeOrDuration = Math.Floor(Convert.ToDouble(task.Result.Result, CultureInfo.CurrentCulture));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: GetResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return currentTimeOrDuration;
        }



        /// <summary>
        /// Menu and page rows get a fixed 110 px height; other rows keep the height set in XAML.
        /// </summary>
        private void itemHeight_Loaded(object sender, RoutedEventArgs e)
        {
            RowDefinition rd = e.OriginalSource as RowDefinition;
            CourseToc toc = rd.DataContext as CourseToc;
            if (toc != null)
            {
                string type = toc.Type.ToLower();
                if (type == "menu" || type == "page")
                {
                    rd.Height = new GridLength(110);
                }
            }
        }

        /// <summary>
        /// Shows the number of content items under a container. Leaves return early and keep
        /// whatever text the template gave them.
        /// </summary>
        private void ItemCount_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txtItemCount = sender as TextBlock;
            CourseToc toc = txtItemCount.DataContext as CourseToc;
            if (toc != null)
            {
                if (toc.CourseTocs == null)
                {
                    return;
                }
                int count = 0;
                GetTotalItemCountInCourseToc(toc, ref count);
                txtItemCount.Text = count.ToString() + " " + CommonUtil.GetActualText("TOC_NUMBER_OF_CONTENT");
            }
        }

        /// <summary>
        /// Recursive count into the caller's counter. A child counts when it is not a menu, the
        /// entry being scanned is not a page, and the child's ContentLevel is at most 2. Recursion
        /// descends into every child either way. A root with two level-2 leaves and a menu holding
        /// one level-3 leaf gives 2.
        /// </summary>
        private void GetTotalItemCountInCourseToc(CourseToc toc, ref int count)
        {
            if (toc.CourseTocs != null)
            {
                foreach (CourseToc childToc in toc.CourseTocs)
                {
                    if (childToc.Type.ToLower() != "menu" && toc.Type.ToLower() != "page" && childToc.ContentLevel <= 2)
                    {
                        count = count + 1;
                    }
                    GetTotalItemCountInCourseToc(childToc, ref count);
                }
            }
        }


        /// <summary>
        /// The label text itself holds the state: it is compared with the localized expand and
        /// collapse strings. Text matching neither does nothing.
        /// </summary>
        private void ExpanderLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var expander = sender as TextBlock;
            if (expander.Text == CommonUtil.GetActualText("TOC_EXPAND"))
            {
                ExpandCollapseNodes(true);
                expander.Text = CommonUtil.GetActualText("TOC_COLLAPSE");
                expander.ToolTip = CommonUtil.GetActualText("TOC_COLLAPSE");
            }
            else if (expander.Text == CommonUtil.GetActualText("TOC_COLLAPSE"))
            {
                ExpandCollapseNodes(false);
                expander.Text = CommonUtil.GetActualText("TOC_EXPAND");
                expander.ToolTip = CommonUtil.GetActualText("TOC_EXPAND");
            }
        }

        /// <summary>
        /// Walks the realized tree and sets IsExpanded on every container reached. Any exception
        /// stops the walk and is logged.
        /// </summary>
        private void ExpandCollapseNodes(bool expand)
        {
            try
            {
                foreach (CourseToc node in trvMenu.Items)
                {
                    var treeViewItem = (TreeViewItem)trvMenu.ItemContainerGenerator.ContainerFromItem(node);
                    treeViewItem.IsExpanded = expand;
                    // Forces layout after expanding a root so its child containers exist before
                    // GetItem looks them up.
                    treeViewItem.UpdateLayout();
                    GetItem(treeViewItem, expand);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: ExpandCollapseNodes() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Recursively applies the state to child containers that already exist. Children with no
        /// generated container (null) are skipped along with their subtrees, because no layout pass
        /// is forced at this depth.
        /// </summary>
        private void GetItem(TreeViewItem item, bool expand)
        {
            if (item.Items != null)
            {
                foreach (var t in item.Items)
                {
                    var tr = (TreeViewItem)item.ItemContainerGenerator.ContainerFromItem(t);
                    if (tr != null)
                    {
                        tr.IsExpanded = expand;
                        GetItem(tr, expand);
                    }
                }
            }
        }


        private void OnDownloadButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the bubbling mouse-down does not also reach handlers on the tree
            // item or other ancestors.
            e.Handled = true;
            var labelImage = sender as Image;
            var tocToChange = labelImage.DataContext as CourseToc;
            // The image Tag names the action. Downloading needs a network connection, and a locked
            // item only shows a message.
            if (labelImage.Tag.Equals("download"))
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                }
                else
                {
                    Download(tocToChange);
                }
            }
            else if (labelImage.Tag.Equals("pause"))
            {
                Pause(tocToChange);
            }
            else if (labelImage.Tag.Equals("archive"))
            {
                Archive(tocToChange);
            }
            else if (labelImage.Tag.Equals("lock"))
            {
                // In the locked-content message, "***" is removed and "###" is replaced by the
                // entry title.
                CommonUtil.ShowMessage((CommonUtil.GetActualText("ALERT_CONTENT_LOCKED_TEXT")).Replace("***", "").Replace("###", tocToChange.Title));
            }
        }

        /// <summary>
        /// Menu and page headers with children pause with the flag true; every other entry,
        /// including empty headers, passes false.
        /// </summary>
        private void Pause(CourseToc toc)
        {
            if (toc.CourseTocs != null && toc.CourseTocs.Count > 0)
            {
                if (toc.Type.ToLower() == "menu" || toc.Type.ToLower() == "page")
                {
                    PauseContent(toc, true);
                    return;
                }
            }
            PauseContent(toc, false);
        }

        /// <summary>
        /// Three cases. For a non-header container with children, it asks about sub-content only if
        /// any of it is downloaded: Yes archives the sub-content plus the container's own product,
        /// and No archives just the container without a prompt. A menu or page header with children
        /// asks once and archives the downloaded content under it. Anything else goes through the
        /// single-item confirmation.
        /// </summary>
        private void Archive(CourseToc toc)
        {
            if (toc.CourseTocs != null && toc.CourseTocs.Count > 0 && toc.Type.ToLower() != "menu" && toc.Type.ToLower() != "page")
            {
                var allartifactIds = new List<string>();
                GetAllArtifactIdsUnderArtifactUnderArtifact(toc, ref allartifactIds);
                var products = GetAllActualUnlockedProduct(allartifactIds);
                var isDownloaded = products.Any(x => x.IsDownloaded);
                if (isDownloaded)
                {
                    Action yesActionToDo = () =>
                    {
                        var id = GetID(toc);
                        var productToDelete = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
                        if (productToDelete != null)
                        {
                            // The container's own product is added here, but ArchiveProduct(list)
                            // later drops it unless it is downloaded.
                            products.Add(productToDelete);
                        }
                        ArchiveProduct(products);
                    };
                    Action noActionToDo = () =>
                    {
                        ArchiveProductWithoutMessage(toc);
                    };
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_COURSE_CONTENT_ARCHIVE_SUB_CONTENT_MSG").Replace("***", toc.Title), MessageBoxButton.YesNoCancel, yesActionToDo, noActionToDo);
                }
                else
                {
                    ArchiveProduct(toc);
                }
            }
            else if (toc.CourseTocs != null && toc.CourseTocs.Count > 0)
            {
                if (toc.Type.ToLower() == "menu" || toc.Type.ToLower() == "page")
                {
                    Action action = () =>
                    {
                        var allartifactIds = new List<string>();
                        GetAllArtifactIdsUnderHeader(toc, ref allartifactIds);
                        var products = GetAllActualUnlockedProduct(allartifactIds);
                        ArchiveProduct(products);
                    };
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("HEADER_ARCHIVE"), MessageBoxButton.YesNo, action);
                    return;
                }
                else
                {
                    ArchiveProduct(toc);
                }
            }
            else
            {
                ArchiveProduct(toc);
            }
        }

        /// <summary>
        /// Archives one entry's product after a Yes/No confirmation, unless the user type is barred
        /// by its config flag. MessageBoxManager is registered for the custom button texts and
        /// unregistered on both exit paths.
        /// </summary>
        private void ArchiveProduct(CourseToc toc)
        {
            CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("YES_TEXT"), CommonUtil.GetActualText("ALERT_NO_BUTTON_TEXT"));
            System.Windows.Forms.MessageBoxManager.Register();
            // && binds tighter than ||, so each config flag is paired with its own user type. For
            // example, a LEARNER is refused only when AllowLearnerToArchive is false.
            if (!Config.AllowLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") ||
                (!Config.AllowIndLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER") ||
                !Config.AllowIndUserToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_USER")))
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ARCHIVE_PERMISSION_MSG"));
            }
            else
            {
                var id = GetID(toc);
                var objProductVM = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
                if (objProductVM != null)
                {
                    // A product already being archived is skipped without a message, so a second
                    // click does not start another archive.
                    if (objProductVM.Archiving)
                    {
                        System.Windows.Forms.MessageBoxManager.Unregister();
                        return;
                    }
                    Action p = (() =>
                    {
                        // The PDFTron file is closed only when the product being archived is the
                        // one currently launched.
                        if (activeLaunchedProductID == objProductVM.ID)
                        {
                            ClosePDFTronFileIfOpen(objProductVM.Type);
                        }
                        ArchiveVM.Instance.ArchiveProduct(objProductVM);
                        objProductVM.Selected = false;
                    });
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_ARCHIVE_CONTENT_MSG"), MessageBoxButton.YesNo, p);
                }
            }
            System.Windows.Forms.MessageBoxManager.Unregister();
        }

        /// <summary>
        /// Closes any open PDFTron file unconditionally. It then removes products that are not
        /// downloaded from the caller's own list, in place, and archives the rest as one batch.
        /// </summary>
        private void ArchiveProduct(List<ProductViewModel> products)
        {
            ClosePDFTronFileIfOpen();
            products.RemoveAll(x => !x.IsDownloaded);
            ArchiveVM.Instance.ArchiveProduct(products);
        }
    }
}
