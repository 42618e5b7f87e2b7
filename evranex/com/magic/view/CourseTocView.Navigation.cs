/*
 * Handles moving through the course table of contents. It picks whether a product opens in the
 * embedded PDFTron viewer or on a launch panel, and it steps to the previous or next entry of
 * CourseTocVM.Instance.NavigationList. Before opening, it asks about forced or optional updates
 * and about downloads. activeLaunchedProductIndex and the active product ID are shared state: the
 * open and navigation paths set them, and the arrow visibility, tree highlight and GetTuple read
 * them. Arrow clicks flow through CheckLockStatusAndNavigate, GetTuple and Navigate, which either
 * launches the product, shows an update prompt, offers a download or opens the progress popup.
 * When the viewer's visibility changes, the navigation bar and course info grid are switched with
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using evranex.com.utils;
using evranex.com.magic.vm;
using evranex.com.magic.view.externalComponents;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;
using evranex.com.magic.vm.externalComponents;
using model.com.magic.model;
using ExternalComponent = evranex.com.magic.view.externalComponents.ExternalComponent;
using Config = evranex.com.magic.config.Config;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using MessageBox = System.Windows.MessageBox;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using ProductMode = evranex.com.magic.enums.ProductMode;

namespace evranex.com.magic.view
{
    public partial class CourseTocView : UserControl
    {
        private void OpenPage(ProductViewModel product, int index)
        {
            // The embedded viewer is a candidate only when the PDFTron view is visible or the web
            // viewer is enabled; in every other case the launch panel is used.
            if (ComponentVisibilityManager.Instance.PdfTronViewVisibility || Config.PDFTRONWebViewerEnabled)
            {
                // Even when the embedded viewer is a candidate, it falls back to the launch panel
                // if config limits PDFTron to PDFs, or if the web viewer is enabled and there is
                // no network. For example, web viewer enabled and offline gives
                // OpenExternalViewPage.
                if (Config.OnlyPDFSupportedPDFTRON || (Config.PDFTRONWebViewerEnabled && !Network.IsAvailable))
                    OpenExternalViewPage(product, index);
                else
                    OpenInternalViewPage(product, index);
            }
            else
                OpenExternalViewPage(product, index);
        }

        private void OpenInternalViewPage(ProductViewModel product, int index)
        {
            //open Internal PDFTRON
            courseInfoGrid.Visibility = Visibility.Hidden;
            // The info, review and main grids are hidden so they don't cover the viewer that
            // OpenProduct brings up.
            reviewScreenGrid.Visibility = Visibility.Hidden;
            mainGrid.Visibility = Visibility.Hidden;
            // The active ID and index are recorded before the product opens, so the arrows and
            // highlight work from this entry.
            SetActiveLaunchedProductID(product.ID);
            activeLaunchedProductIndex = index;
            product.OpenProduct();
        }

        private void OpenExternalViewPage(ProductViewModel product, int index)
        {
            // Open External PDF reader
            SetExternalContentImageOnGrid(product);
            externalViewGrid.Visibility = Visibility.Visible;
            // Z index 2 keeps the panel above courseInfoGrid, which ManageNavigationBarVisibility
            // sets to 0 or 1.
            Panel.SetZIndex(externalViewGrid, 2);
            courseInfoGrid.Visibility = Visibility.Hidden;
            reviewScreenGrid.Visibility = Visibility.Hidden;
            mainGrid.Visibility = Visibility.Hidden;
            // OnExternalProductsLaunch_MouseDown reads this Tag to know which product to open.
            LaunchExtProd.Tag = product;
            SetActiveLaunchedProductID(product.ID);
            activeLaunchedProductIndex = index;
            // HighlightLaunchedProduct reads activeLaunchedProductIndex, so it must run after the
            // index is set.
            HighlightLaunchedProduct();
        }

        private void ManageNavigationImagesVisibility()
        {
            // The left arrow shows only when an entry exists before the current index, and the
            // right arrow only when one exists after it. With 5 entries, index 0 hides the left
            // arrows and index 4 hides the right ones.
            int prodIndex = activeLaunchedProductIndex;
            int prodNavCount = CourseTocVM.Instance.NavigationList.Count;

            leftNavigationImage1.Visibility = leftNavigationImage.Visibility = prodIndex - 1 >= 0 ? Visibility.Visible : Visibility.Collapsed;
            // The numbered images copy the visibility of the main left and right images so all
            // copies stay in step.
            leftNavigationImage2.Visibility = leftNavigationImage.Visibility;
            rightNavigationImage1.Visibility = rightNavigationImage.Visibility = prodIndex + 1 < prodNavCount ? Visibility.Visible : Visibility.Collapsed;
            rightNavigationImage2.Visibility = rightNavigationImage.Visibility;
        }

        private void ManageNavigationBarVisibility(bool showNavBar)
        {
            // Shown: the navigation row gets a small star height and the course info grid drops to
            // z index 0, so launched content can sit above it. Hidden: the row collapses to zero
            // height and the course info grid returns to the front.
            if (showNavBar)
            {
                navigationGrid.Visibility = Visibility.Visible;
                viewGrid.RowDefinitions[1].Height = new GridLength(0.04, GridUnitType.Star);
                Panel.SetZIndex(courseInfoGrid, 0);
            }
            else
            {
                navigationGrid.Visibility = Visibility.Hidden;
                viewGrid.RowDefinitions[1].Height = new GridLength(0);

                if (courseInfoGrid.Visibility != Visibility.Visible)
                    courseInfoGrid.Visibility = Visibility.Visible;
                // A content grid that is already Collapsed stays Collapsed, and any other state
                // becomes Hidden. Hidden still reserves layout space in WPF, so this keeps
                // collapsed grids from taking space again.
                if (externalViewGrid.Visibility != Visibility.Collapsed)
                    externalViewGrid.Visibility = Visibility.Hidden;
                if (reviewScreenGrid.Visibility != Visibility.Collapsed)
                    reviewScreenGrid.Visibility = Visibility.Hidden;
                if (mainGrid.Visibility != Visibility.Collapsed)
                    mainGrid.Visibility = Visibility.Hidden;
                Panel.SetZIndex(courseInfoGrid, 1);
            }
        }

        #region Update and Archive

        private void ForceUpdate(ProductViewModel objProductViewModel)
        {
            // The OK action checks the network first; when offline it shows an alert and changes
            // nothing. Otherwise it marks the product for a full reload, closes any PDFTron file
            // of its type, and archives it.
            Action OkButtonAction = () =>
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }

                objProductViewModel.UpdateType = ContentUpdateType.FORCE_RELOAD;
                objProductViewModel.ForceUpdate = false; // to avoid continuos loop due to network if update failed
                ClosePDFTronFileIfOpen(objProductViewModel.Type);
                ArchiveVM.Instance.ArchiveProduct(objProductViewModel);
            };

            // No prompt appears while the product's animation is showing or in Preview mode, so
            // nothing happens in those cases. Cancel has no action.
            if (!objProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.Preview)
            {
                CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
                // Register and Unregister wrap this single ShowMessage call, so the custom OK
                // caption applies to this dialog only.
                MessageBoxManager.Register();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.OKCancel, OkButtonAction);
                MessageBoxManager.Unregister();
            }
        }

        private void OptionalUpdate(ProductViewModel objProductViewModel, int contentIndex)
        {
            // Yes starts UpgradeProduct, but only when online. No opens the installed version
            // without updating.
            Action OkButtonAction = () =>
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }

                objProductViewModel.UpgradeProduct.Execute(null);       //Update the existing Product
            };

            Action CancelButtonAction = () =>
            {
                // The previously launched content is cleaned up first: its tree highlight is
                // cleared, a terminated statement is sent and the browser instance is closed. Only
                // then does this product become active.
                ResetHighlightLaunchedProduct();

                SendTinCanOnTerminate("terminated", -1 , string.Empty);
                CloseBrowserInstance?.Invoke(null, EventArgs.Empty);


                // Open without Update in View Page(optional update)
                SetActiveLaunchedProductID(objProductViewModel.ID);
                // The index must be set before ManageNavigationImagesVisibility, which reads it to
                // decide which arrows to show.
                activeLaunchedProductIndex = contentIndex;

                // PDFTron parameters are assigned before OpenProduct so the viewer opens with this
                // product's settings.
                SetPDFTronParams(objProductViewModel);
                objProductViewModel.OpenProduct();
                ManageNavigationImagesVisibility();
            };

            // Skipped the same way as ForceUpdate: no dialog while animating or in Preview mode.
            if (!objProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.Preview)
            {
                CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                MessageBoxManager.Register();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, OkButtonAction, CancelButtonAction);
                MessageBoxManager.Unregister();
            }
        }

        #endregion

        #region Eventhandlers
        private void MReadBrowserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the reading browser clears the tree highlight. If the TOC pane is collapsed
            // at that moment, the overlay grid paired with the browser in airControls is hidden
            // and the TOC toggle is called to bring the pane back.
            bool isVisible = (bool)e.NewValue;
            if (!isVisible)
            {
                ResetHighlightLaunchedProduct();

                if (tocGrid.Visibility == Visibility.Collapsed)
                {
                    var Stuff = airControls.Find(x => x.Back is MReadBrowserControl);
                    var Option = (Grid)Stuff.Front;
                    Option.Visibility = Visibility.Hidden;
                    Show_Hide_TOC_MouseDown(tocImage, null);
                }
            }
            // The navigation bar follows the browser's visibility in both directions.
            ManageNavigationBarVisibility(isVisible);
        }

        private void UpdateGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs when each update badge grid in the tree loads; its DataContext is the CourseToc
            // entry it belongs to.
            var Grid = sender as Grid;
            var objDataContext = Grid.DataContext as CourseToc;

            var ID = GetID(objDataContext);
            var contentLevel = objDataContext.ContentLevel;
            if (!string.IsNullOrEmpty(ID))
            {
                // Only entries with a non-empty ID go into mapper, which stores the ID, content
                // level and grid so the badge can be found later.
                mapper.Add(Tuple.Create<string, int, object>(ID, contentLevel, sender));
            }

            var product = CourseTocVM.Instance.PVM.Find(x => x.ID == ID);
            // Badges are coloured only for unlocked entries that have a matching product. A forced
            // update takes precedence over an optional one, and each gets its own fill colour.
            // With neither flag set, the grid keeps its declared visibility.
            if (product != null && !CourseTocVM.Instance.GetLockStatus(objDataContext, courseLocked)) {
                if (product.ForceUpdate)
                {
                    var brushConverter = new BrushConverter();
                    // The fill goes on the first Rectangle child of the badge grid.
                    Grid.Children.OfType<Rectangle>().FirstOrDefault().Fill = (SolidColorBrush)brushConverter.ConvertFromString("#d10b0c");
                    Grid.Visibility = Visibility.Visible;
                }
                else if (product.OptionalUpdate)
                {
                    var brushConverter = new BrushConverter();
                    Grid.Children.OfType<Rectangle>().FirstOrDefault().Fill = (SolidColorBrush)brushConverter.ConvertFromString("#3453ac");
                    Grid.Visibility = Visibility.Visible;
                }
            }
        }

        // This is for Close PDFTRON content grid
        private void CourseInfo_Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closing the content tears it down in order: close any PDFTron file, clear the
            // highlight, send the terminated statement, close the browser, then hide the
            // navigation bar, which brings back the course info grid. activeLaunchedProductIndex
            // keeps its value; only the active ID is cleared.
            ClosePDFTronFileIfOpen();
            ResetHighlightLaunchedProduct();
            
            SendTinCanOnTerminate("terminated", -1, string.Empty);
            CloseBrowserInstance?.Invoke(null, EventArgs.Empty);

            ManageNavigationBarVisibility(false);
            SetActiveLaunchedProductID(string.Empty);
        }

        private void CourseDownload_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Button)
            {

                // The button's current localized caption serves as its state, choosing between
                // download-all, pause-all and archive-all.
                if (courseDownloadAllTxtBlock.Text == CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT"))
                {
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }

                    // The item list is read on the UI thread before Task.Run, because WPF controls
                    // can't be accessed from a background thread.
                    List<CourseToc> items = trvMenu.ItemsSource as List<CourseToc>;
                    // Before the background download starts, the caption, tooltip, icon and TOC
                    // link all switch to their pause texts, so the next click pauses.
                    courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT");
                    tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT");
                    courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_pause.png", UriKind.Absolute));
                    DownloadAll.Text = CommonUtil.GetActualText("TOC_PAUSE_ALL");
                    DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_PAUSE_ALL");
                    Task.Run(() => { DownloadOnBgThread(items); });
                }
                else if (courseDownloadAllTxtBlock.Text == CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT"))
                {
                    List<CourseToc> items = trvMenu.ItemsSource as List<CourseToc>;
                    // The controls switch back to their download texts, so the next click
                    // downloads again.
                    courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                    tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                    courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_download.png", UriKind.Absolute));
                    DownloadAll.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                    DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                    Task.Run(() => { PauseOnBgThread(items); });
                }
                else if (courseDownloadAllTxtBlock.Text == CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT"))
                {
                    // A click while any unlocked product is still archiving is ignored.
                    if (UnlockedProducts.Any(x => x.Archiving)) return;

                    Action OkButtonAction = () =>
                    {
                        // A copy of UnlockedProducts is taken when the user confirms, so
                        // ArchiveProduct works on a fixed list.
                        var unlockedProds = new List<ProductViewModel>(UnlockedProducts);
                        ArchiveProduct(unlockedProds);
                    };

                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_ARCHIVE_CONTENT_TOC_MSG"), MessageBoxButton.YesNo, OkButtonAction);
                }
            }
        }

        // Left and Right navigation events
        private void LeftNavigation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CheckLockStatusAndNavigate(false);
        }

        private void RightNavigation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CheckLockStatusAndNavigate(true);
        }

        private void CheckLockStatusAndNavigate(bool isRightNavigation)
        {
            //If popup is open do not allow to click on nav bar arrows...
            if (popup.IsOpen) return;

            // GetTuple picks the target entry relative to either the locked entry in the message
            // box or the active entry.
            Tuple<CourseToc, string> tuple = GetTuple(isRightNavigation);

            // For a locked target, the message text gets "next " or "previous " in place of ***
            // and the entry title in place of ###. The message box then shows with its own
            // previous and next buttons.
            if (CourseTocVM.Instance.GetLockStatus(tuple.Item1, courseLocked))
            {
                string nextPrev = isRightNavigation ? "next" : "previous";

                string message = CommonUtil.GetActualText("ALERT_CONTENT_LOCKED_TEXT")
                               .Replace("***", nextPrev + " ")
                               .Replace("###", tuple.Item1.Title);

                messageBox.MessageBoxText = message;
                // The locked entry's index is remembered so further clicks in the box step from
                // it. For example, at index 3, pressing right onto a locked entry 4 stores 4, and
                // Next in the box then targets 5.
                prevActiveLaunchedProductIndex = tuple.Item1.ContentIndex;
                ManageCustomMessageBoxButtonsVisibility(prevActiveLaunchedProductIndex);
                // ShowDialog blocks while the box's buttons call back into this method, so the
                // visibility check stops a second ShowDialog on an already open box.
                if (!messageBox.IsVisible)
                    messageBox.ShowDialog();
                return;
            }

            // Reaching an unlocked entry from the box closes the box.
            if (messageBox.IsVisible) messageBox.Hide();

            string productID = tuple.Item2;
            ProductViewModel product = CourseTocVM.Instance.PVM.Find(x => x.ID == productID);
            // Tagging the popup with the product ID ties the download progress popup to this
            // product.
            if (product != null) popup.Tag = product.ID;

            //If OnlineContent is missing show confirm dialog...
            string navMsg = GetTocNavigationMessage(isRightNavigation);
            Navigate(product, tuple, navMsg);
        }

        private Tuple<CourseToc, string> GetTuple(bool isRightNavigation)
        {
            Tuple<CourseToc, string> tuple;
            if (messageBox.IsVisible)
            {
                // While the box is visible, the step is taken from the remembered locked index
                // instead of the active one. The index is used directly, so it relies on the
                // arrows and box buttons being collapsed at the ends of the list.
                int nextIndex = isRightNavigation ? prevActiveLaunchedProductIndex + 1 : prevActiveLaunchedProductIndex - 1;
                tuple = CourseTocVM.Instance.NavigationList[nextIndex];
            }
            else
            {
                int nextIndex = isRightNavigation ? activeLaunchedProductIndex + 1 : activeLaunchedProductIndex - 1;
                tuple = CourseTocVM.Instance.NavigationList[nextIndex];
            }
            return tuple;
        }

        private string GetTocNavigationMessage(bool isRightNavigation)
        {
            if (!isRightNavigation)
                return CommonUtil.GetActualText("ALERT_COURSE_CONTENT_DOWNLOAD_PREVIOUS_MSG");
            else
                return CommonUtil.GetActualText("ALERT_COURSE_CONTENT_DOWNLOAD_NEXT_MSG");
        }

        private void Navigate(ProductViewModel product, Tuple<CourseToc, string> tuple, string navMsg)
        {
            CourseToc toc = tuple.Item1;

            // A product can be opened if it is downloaded, is of type IM, or passes the
            // SCORM/activity template check. Even then, nothing happens while it is archiving or
            // preprocessing.
            if (product != null && (product.IsDownloaded || product.Type == ProductType.IM || ValidateScormAndActivityTemplateTypeProduct(toc)))
            {
                if (product.Archiving || product.IsPreProcessing) return;

                if (product.ForceUpdate)
                {
                    // artifactID is stored before the update prompts so the entry being opened is
                    // known if the user proceeds.
                    artifactID = toc.Id;
                    ForceUpdate(product);
                }
                else if (product.OptionalUpdate)
                {
                    artifactID = toc.Id;
                    OptionalUpdate(product, toc.ContentIndex);
                }
                else
                {
                    // The previous content is closed in the same order as in
                    // CourseInfo_Image_MouseDown before the new entry launches.
                    ResetHighlightLaunchedProduct();
                    reviewScreenGrid.Visibility = Visibility.Hidden;
                    SendTinCanOnTerminate("terminated", -1, string.Empty);
                    CloseBrowserInstance?.Invoke(null, EventArgs.Empty);

                    // PDFTron and SCORM/activity parameters are set for this entry before Launch,
                    // which opens the product with them.
                    CourseTocVM.Instance.SetPDFTronParams(toc, product.Type);

                    //Assign the Params for Scorm and ActivityTemplate Product
                    CourseTocVM.Instance.SetScormAndActivityTemplateParams(toc, product.Type);

                    Launch(product, toc);
                    ManageNavigationImagesVisibility();
                }
            }
            else if (product !=null && !(product.IsDownloaded) && !(product.IsDownloading))
                DownloadProductDuringNavigation(product, toc, navMsg);
            else if (product !=null && !(product.IsDownloaded) && product.IsDownloading)
                popup.IsOpen = true;
        }

        private void DownloadProductDuringNavigation(ProductViewModel product, CourseToc toc, string navMsg)
        {
            // Sets the dialog to Download and Cancel captions. Unregister after ShowMessage
            // restores the defaults.
            CommonUtil.SetOkCancelButtonText(CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT"), CommonUtil.GetActualText("CANCEL_BUTTON_TEXT"));
            MessageBoxManager.Register();

            Action OkButtonAction = () =>
            {
                if (!Network.IsAvailable)
                {
                    // The OK caption is reset before the offline alert so it doesn't show the
                    // download caption.
                    CommonUtil.SetOkButtonText(CommonUtil.GetActualText("ALERT_OK_BUTTON_TEXT"));
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }

                popup.IsOpen = true;
                // The popup's Uid holds the content index of the entry being downloaded.
                popup.Uid = toc.ContentIndex.ToString();
                // A DownloadedPercentage of -1 means no progress yet and is shown as 0. For
                // example, -1 gives 0 and "0%", and 42 gives 42 and "42%".
                progressBar.Value = product.DownloadedPercentage == -1 ? 0 : product.DownloadedPercentage;
                progressPercent.Content = product.DownloadedPercentage == -1 ? "0%" : product.DownloadedPercentage + "%";
                product.Name = toc.Title;
                // These handlers are subscribed before the download starts so progress and
                // preprocessing messages reach the popup.
                product.ProgressChanged += new ProductViewModel.ProgressChangeDelegate(Product_ProgressChanged);
                product.DisplayPreProcessingMessage += new ProductViewModel.DisplayPreProcessingMessageDelegate(Product_DisplayPreProcessingMessage);

                // Starts the download for this TOC entry, then the row image and header are
                // refreshed to show it.
                product.OnClickFromCourseToc(toc.Id);

                UpdateImageState(product);
                UpdateHeaderState(product);
            };

            CommonUtil.ShowMessage(navMsg, MessageBoxButton.OKCancel, OkButtonAction);
            MessageBoxManager.Unregister();
        }

        // CustomMessageBox Events
        private void MessageBox_OnPreviousButtonClick(object sender, EventArgs e)
        {
            // The box's previous and next buttons reuse the arrow handlers. Because the box is
            // visible, GetTuple steps from the remembered locked index.
            LeftNavigation_MouseDown(null, null);
        }

        private void MessageBox_OnNextButtonClick(object sender, EventArgs e)
        {
            RightNavigation_MouseDown(null, null);
        }

        private void ManageCustomMessageBoxButtonsVisibility(int index)
        {
            int prodNavCount = CourseTocVM.Instance.NavigationList.Count;

            // Same end-of-list rule as the arrows, applied to the given index. With 5 entries,
            // index 4 hides the right button.
            messageBox.leftButton.Visibility = index - 1 >= 0 ? Visibility.Visible : Visibility.Collapsed;
            messageBox.rightButton.Visibility = index + 1 < prodNavCount ? Visibility.Visible : Visibility.Collapsed;
        }



        // MessageBox Events
        private void PopupCloseButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Label closeLabel = sender as Label;
            // Hover feedback for the popup's close label; leaving restores a transparent
            // background.
            closeLabel.Background = System.Windows.Media.Brushes.DarkGray;
        }

        private void PopupCloseButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Label closeLabel = sender as Label;
            closeLabel.Background = System.Windows.Media.Brushes.Transparent;
        }

        private void PopupCloseButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = false;
        }

        // CefSharp Kernel
        private void chromium_IsBrowserInitializedChanged(object sender, EventArgs args)
        {
            // Once Chromium is initialized, it loads the local TinCan page as a file URL built
            // from Config.CourseTinCanPath.
            chromium.Load("file:///" + Config.CourseTinCanPath);
        }

        private void chromium_LoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            // Each time a page finishes loading, the browser is handed to CourseTinCanManager and
            // its config is applied.
            if(!e.IsLoading)
            {
                CourseTinCanManager.chromiumWebBrowser = chromium;
                CourseTinCanManager.SetConfig();
            }
        }

        // External Products Launch button
        private void OnExternalProductsLaunch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the product stored in the Tag by OpenExternalViewPage; any other Tag is
            // ignored.
            if(LaunchExtProd.Tag is ProductViewModel)
            {
                (LaunchExtProd.Tag as ProductViewModel).OpenProduct();
            }
        }

        // Set Image On External Products Grid
        private void SetExternalContentImageOnGrid(ProductViewModel product)
        {
            if (product != null)
            {
                switch (product.Type)
                {
                    // SCORM and ACTIVITY share one icon. Types without a case leave the previous
                    // image in place.
                    case ProductType.SCORM: externalContent.Source = new BitmapImage(new Uri(ImagePath + "launch_scorm.png", UriKind.Absolute)); break;
                    case ProductType.ACTIVITY: externalContent.Source = new BitmapImage(new Uri(ImagePath + "launch_scorm.png", UriKind.Absolute)); break;
                    case ProductType.WORD: externalContent.Source = new BitmapImage(new Uri(ImagePath + "launch_word.png", UriKind.Absolute)); break;
                    case ProductType.EXCEL: externalContent.Source = new BitmapImage(new Uri(ImagePath + "launch_excel.png", UriKind.Absolute)); break;
                    case ProductType.PPT: externalContent.Source = new BitmapImage(new Uri(ImagePath + "launch_ppt.png", UriKind.Absolute)); break;
                }
            }
        }

        // ChangeTint of Launched Product
        private void HighlightLaunchedProduct()
        {
            try
            {
                // The tree item is matched on both Id and ContentIndex of the active
                // NavigationList entry. Any exception, such as from an index outside the list, is
                // logged and not rethrown.
                Tuple<CourseToc, string> tuple = CourseTocVM.Instance.NavigationList[activeLaunchedProductIndex];
                CourseToc contentElement = tuple.Item1;
                TreeViewItem tvItem = treeviewItems.FirstOrDefault(x => (x.DataContext as CourseToc).Id == contentElement.Id && (x.DataContext as CourseToc).ContentIndex == contentElement.ContentIndex);
                if (tvItem != null)
                    tvItem.Background = (SolidColorBrush)this.FindResource("TOCSelectedItemBackground");
            }
            catch (Exception ex)
            { HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: HighlightLaunchedProduct() " + ex.Message, ex.StackTrace, Config.WriteLog); }
        }

        // Reset ChangeTint of Launched Product
        private void ResetHighlightLaunchedProduct()
        {
            try
            {
                // Same lookup as HighlightLaunchedProduct; it sets the brush parsed from a fixed
                // colour string to undo the highlight.
                Tuple<CourseToc, string> tuple = CourseTocVM.Instance.NavigationList[activeLaunchedProductIndex];
                if (tuple.Item1 != null)
                {
                    CourseToc contentElement = tuple.Item1;
                    TreeViewItem tvItem = treeviewItems.FirstOrDefault(x => (x.DataContext as CourseToc).Id == contentElement.Id && (x.DataContext as CourseToc).ContentIndex == contentElement.ContentIndex);
                    if (tvItem != null)
                        tvItem.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                }
            }
            catch (Exception ex)
            { HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: ResetHighlightLaunchedProduct() " + ex.Message, ex.StackTrace, Config.WriteLog); }
        }

        // Add TreeView Items to List
        private void TreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            { 
                // Loaded items are collected in treeviewItems for the highlight lookups. An item
                // can load after its product was launched, for example when a node expands, so the
                // highlight is reapplied here.
                TreeViewItem tvItem = sender as TreeViewItem;
                CourseToc tocItem = tvItem.DataContext as CourseToc;

                if (tocItem != null) 
                {
                    treeviewItems.Add(tvItem);

                    // Only level 2 and 3 entries at the active index are highlighted, and only
                    // while the MRead, internal browser or video viewer is visible.
                    if (tocItem.ContentIndex == activeLaunchedProductIndex && (MReadManager.Instance.Visible || InternalBrowserManager.Instance.Visible || VideoManager.Instance.Visible))
                        if (tocItem.ContentLevel == (int)ContentLevel.LEVEL2 || tocItem.ContentLevel == (int)ContentLevel.LEVEL3)
                            HighlightLaunchedProduct();
                }
            }
            catch (Exception ex)
            { HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: TreeViewItem_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog); }
        }

        private void TooltipText_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock txtBlock = sender as TextBlock;
            CourseToc tocItem = txtBlock.DataContext as CourseToc;
            if(tocItem != null)
            {
                // The title goes into both the text and the tooltip, so a trimmed title can still
                // be read in full.
                txtBlock.Text = tocItem.Title;
                txtBlock.ToolTip = tocItem.Title;
            }
        }

        private void OnReviewButtonClick(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the review button's Tag holds a product. Otherwise the
            // assessment opens from the product's server path with the current assessmentStatus.
            ProductViewModel product = ReviewBtn.Tag as ProductViewModel;
            if(product != null)
            {
                string productPath = product.ProductServerPath;
                AssessmentManager.Instance.OpenAssessment(productPath, assessmentStatus);
            }
        }

        private void SetTextZeroContent(object sender, RoutedEventArgs e)
        {
            TextBlock txtBlock = sender as TextBlock;
            // Shows a zero count followed by the localized content-count label.
            if (txtBlock != null)
                txtBlock.Text = "0 " + CommonUtil.GetActualText("TOC_NUMBER_OF_CONTENT");
        }

        private void SetTextUpdateConent(object sender, RoutedEventArgs e)
        {
            TextBlock txtBlock = sender as TextBlock;
            // Sets the localized update caption on the TextBlock when it loads.
            if (txtBlock != null)
                txtBlock.Text = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT");
        }

        #endregion
    }
}
