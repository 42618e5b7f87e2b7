/*
 * Tracks the download, pause, archive and error state of each course table-of-contents entry and
 * keeps the tile icons, percentage labels, update grids and download-all controls in step with
 * each product's flags. User actions enter through Download, PauseContent and
 * ArchiveProductWithoutMessage. Each resolves a CourseToc to its ProductViewModel in
 * CourseTocVM.Instance.PVM through GetID, acts on it, and can recurse into the entry's children.
 * Progress, completion, archive and error callbacks are posted to the UI dispatcher, which finds
 * the affected elements in the shared mapper collection by product ID. A finished download can
 * open the product, but only when the progress popup is tagged with that product's plain ID.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.view.externalComponents;
using evranex.com.magic.view.PDFTron;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using model.com.magic.model;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for CourseTocView.xaml
    /// </summary>
    public partial class CourseTocView : UserControl
    {
        #region Private Methods               
        /// <summary>
        /// To pause the download content
        /// </summary>
        /// <param name="toc">toc</param>
        private void PauseContent(CourseToc toc, bool multiplePause)
        {
            // Declared outside the try so the catch can still refresh the icons and header for
            // whatever product was found before the failure; it stays null if the lookup itself
            // failed, and UpdateImageState does nothing for null.
            ProductViewModel product = null;
            try
            {
                string id = GetID(toc);
                product = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
                // Only a product that is currently downloading is paused; idle, finished or
                // unmatched entries are skipped, but their children may still be visited below.
                if (product != null && product.IsDownloading == true)
                {
                    product.PauseDownload();
                    // List.Find returns null when the ID is absent, so a non-empty result means
                    // this ID is listed in ResumeDownloadIds, and the matching home-screen
                    // product's state is copied into the course copies.
                    if (!string.IsNullOrEmpty(ResumeDownloadIds.Find(x => x == product.ID)))
                    {
                        var prod = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == product.ID);
                        UpdateCourseTocProduct(prod);
                    }
                    UpdateImageState(product);
                    UpdateHeaderState(product);
                }
                // Recursion is depth-first over the whole subtree, and each call has its own try,
                // so an exception in one child is logged there and its siblings are still paused.
                if (multiplePause && toc.CourseTocs != null)
                {
                    foreach (CourseToc t in toc.CourseTocs)
                    {
                        PauseContent(t, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The icons and header are refreshed before logging, so the tile shows whatever
                // state the product reached before the exception.
                UpdateImageState(product);
                UpdateHeaderState(product);
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: PauseContent() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// To download the content
        /// </summary>
        /// <param name="toc">toc</param>
        private void Download(CourseToc toc)
        {
            // Three cases, with type names compared in lower case. A container with children whose
            // type is neither "menu" nor "page" asks the user whether to include sub content. A
            // "Menu" or "Page" with children always downloads its whole subtree. Any entry without
            // children downloads only itself.
            if (toc.CourseTocs != null && toc.CourseTocs.Count > 0 && (toc.Type.ToLower() != "menu" && toc.Type.ToLower() != "page"))
            {
                List<string> artifactIdsList = new List<string>();
                GetAllArtifactIdsUnderArtifactUnderArtifact(toc, ref artifactIdsList);
                List<ProductViewModel> notDownloadedList = GetAllActualUnlockedProduct(artifactIdsList);
                // The prompt appears only if at least one unlocked product under the entry is not
                // yet downloaded; otherwise only the entry itself is passed on, and
                // DownloadContent skips it if it is already downloaded.
                if (notDownloadedList.Any(x => x.IsDownloaded == false))
                {
                    // Yes downloads the entry and every descendant, No downloads only the entry;
                    // no action is passed for Cancel.
                    Action yesAction = delegate () { DownloadContent(toc, true); };
                    Action noAction = delegate () { DownloadContent(toc, false); };
                    // The "***" placeholder in the localized message is replaced with the entry's
                    // title.
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_COURSE_CONTENT_DOWNLOAD_SUB_CONTENT_MSG").Replace("***", toc.Title), MessageBoxButton.YesNoCancel, yesAction, noAction);
                }
                else
                {
                    DownloadContent(toc, false);
                }
            }
            else if (toc.CourseTocs != null && toc.CourseTocs.Count > 0 && (toc.Type.ToLower() == "menu" || toc.Type.ToLower() == "page"))
            {
                DownloadContent(toc, true);
            }
            else
            {
                DownloadContent(toc, false);
            }
        }

        /// <summary>
        /// To archive a product without showing archive confiramation message
        /// </summary>
        /// <param name="toc"></param>
        private void ArchiveProductWithoutMessage(CourseToc toc)
        {
            string id = GetID(toc);
            ProductViewModel objProductVM = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
            if (objProductVM != null)
            {
                // A product already being archived is left alone, so a second request does not
                // start another archive of it.
                if (objProductVM.Archiving) { return; }
                // The delegate runs synchronously in order: for document types the open viewer is
                // closed before the product is archived, and the tile is deselected afterwards.
                Action act = delegate ()
                {
                    ClosePDFTronFileIfOpen(objProductVM.Type);
                    ArchiveVM.Instance.ArchiveProduct(objProductVM);
                    objProductVM.Selected = false;
                };
                act();
            }
        }

        /// <summary>
        /// To event fire after Product archive search complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArchiveVM_Archive_Completed(object sender, EventArgs e)
        {
            // Work is posted to the UI dispatcher so the control updates run on the UI thread. It
            // is skipped entirely if the course TOC is no longer open when the posted action runs.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (Config.IsCourseTocOpen)
                {
                    // The sender is taken as the archived product; its ID is used below to locate
                    // tiles and the launched product.
                    ProductViewModel product = sender as ProductViewModel;
                    UpdateImageState(product);
                    UpdateHeaderState(product);
                    // Archiving leaves at least one unlocked product not downloaded, so the
                    // download-all controls switch back to download wording. For example,
                    // archiving one of three downloaded products shows "download all" again.
                    if (UnlockedProducts.Any(x => x.IsDownloaded == false))
                    {
                        DownloadAll.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                        DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                        courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                        tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                        courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_download.png", UriKind.Absolute));
                    }
                    // change it back to the Launch Course state
                    if (activeLaunchedProductID == product.ID)
                    {
                        CloseBrowserInstance?.Invoke(null, EventArgs.Empty);
                        ManageNavigationBarVisibility(false);
                        ResetHighlightLaunchedProduct();
                    }
                    HideUpdateGrids(product.ID);
                    // args is null unless the archive reported a CustomErrorEventArgs, and in that
                    // case PerforForceUpdate does nothing.
                    CustomErrorEventArgs args = e as CustomErrorEventArgs;
                    PerforForceUpdate(product, args);
                }
            }));
        }

        /// <summary>
        /// Collapses every Grid registered in mapper under this product ID, in every view that
        /// shares the mapper.
        /// </summary>
        private void HideUpdateGrids(string iD)
        {
            var list = GetUpdateGridCorrespondingToProduct(iD);
            foreach (Grid grid in list)
            {
                grid.Visibility = Visibility.Collapsed;
            }
        }

        private void PerforForceUpdate(ProductViewModel product, CustomErrorEventArgs args)
        {
            // A forced update runs only when the product has a pending update type other than NONE
            // and the archive event carried error arguments. Progress is subscribed first so the
            // labels follow the forced update.
            if (!product.UpdateType.Equals(ContentUpdateType.NONE) && args != null)
            {
                product.ProgressChanged += Product_ProgressChanged;
                product.ForceUpdateOnArchiveComplete(args.error, artifactID);
            }
        }

        private void ClosePDFTronFileIfOpen(ProductType type)
        {
            // Closes the viewer only while it is visible and the product is a PDF, Word,
            // PowerPoint or Excel file; the overload below closes it regardless of type.
            if (ComponentVisibilityManager.Instance.PdfTronViewVisibility && (type == ProductType.PDF || type == ProductType.WORD || type == ProductType.PPT || type == ProductType.EXCEL) && PdfTronView != null)
            {
                PdfTronView.CloseViewer();
            }
        }

        private void ClosePDFTronFileIfOpen()
        {
            if (ComponentVisibilityManager.Instance.PdfTronViewVisibility && PdfTronView != null)
            {
                PdfTronView.CloseViewer();
            }
        }
        /// <summary>
        /// To download a single content or all the contents inside the toc
        /// </summary>
        /// <param name="toc">instance of toc</param>
        /// <param name="multipleDownload">flag</param>  
        private void DownloadContent(CourseToc toc, bool multipleDownload)
        {
            string id = string.Empty;
            ProductViewModel product = null;
            try
            {
                // A locked entry is not started, but the recursion below still visits its
                // children, and each child's lock is checked on its own.
                if (!CourseTocVM.Instance.GetLockStatus(toc, courseLocked))
                {
                    id = GetID(toc);
                    product = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
                    // Only a product that is neither downloaded nor downloading is started, so
                    // repeated clicks or overlapping recursive passes do not restart a running
                    // download. Handlers are attached before OnClickFromCourseToc so that any
                    // event raised from that call reaches this view.
                    if (product != null && product.IsDownloaded == false && product.IsDownloading == false)
                    {
                        product.Name = toc.Title;
                        product.ProgressChanged += Product_ProgressChanged;
                        product.DisplayPreProcessingMessage += Product_DisplayPreProcessingMessage;
                        product.OnClickFromCourseToc(toc.Id);
                        UpdateImageState(product);
                        UpdateHeaderState(product);
                    }
                }
                // Mirrors the recursion in PauseContent; each child has its own try, so one
                // failure does not stop its siblings.
                if (multipleDownload && toc.CourseTocs != null)
                {
                    foreach (CourseToc t in toc.CourseTocs)
                    {
                        DownloadContent(t, true);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateImageState(product);
                UpdateHeaderState(product);
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: DownloadContent() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// During pre-processing the percentage labels show the given message instead of a number,
        /// until the next progress update overwrites it.
        /// </summary>
        private void Product_DisplayPreProcessingMessage(string message, string id)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                var percentageLabels = GetPercentageLabelCorrespondingToProduct(id);
                foreach (Label label in percentageLabels)
                    label.Content = message;
            }));
        }

        /// <summary>
        /// To update the state of a product image to pause or archive or download
        /// </summary>
        /// <param name="product">instance of ProductviewModel</param>
        private void UpdateImageState(ProductViewModel product)
        {
            // IsDownloaded is checked before IsDownloading, so a finished product always shows the
            // archive icon. A null product changes nothing, which lets the catch blocks pass a
            // product that was never found.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (product != null)
                {
                    var imageElements = GetImageElementsCorrespondingToProduct(product.ID);

                    if (product.IsDownloaded)
                    {
                        UpdateImageStateToArchive(imageElements, CommonUtil.GetActualText("ARCHIVE_TEXT"));
                    }
                    else if (product.IsDownloading)
                    {
                        UpdateImageStateToPause(imageElements, CommonUtil.GetActualText("PRODUCT_DOWNLOAD_CANCEL_TEXT"));
                    }
                    else // since product is not downloaded
                    {
                        UpdateImageStateToDownload(imageElements, CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT"));
                    }
                }
            }));
        }

        /// <summary>
        /// The key is the tile's position index: 0 gets the orange icon, 1 blue and 2 green. Any
        /// other index keeps its current image but still receives the new Tag and tooltip. Tag
        /// records the state name set here.
        /// </summary>
        private void UpdateImageStateToDownload(IEnumerable<KeyValuePair<int, Image>> imageElements, string tooltipMsg)
        {
            foreach (KeyValuePair<int, Image> kv in imageElements)
            {
                int index = kv.Key;
                Image image = kv.Value;
                if (index == 0)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "download_orange.png", UriKind.Absolute));
                }
                else if (index == 1)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "download_blue.png", UriKind.Absolute));
                }
                else if (index == 2)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "download_green.png", UriKind.Absolute));
                }
                image.Tag = "download";
                image.ToolTip = tooltipMsg;
            }
        }

        /// <summary>
        /// Uses the same index-to-colour mapping as UpdateImageStateToDownload, with pause icons
        /// and the "pause" Tag.
        /// </summary>
        private void UpdateImageStateToPause(IEnumerable<KeyValuePair<int, Image>> imageElements, string tooltipMsg)
        {
            foreach (KeyValuePair<int, Image> kv in imageElements)
            {
                int index = kv.Key;
                Image image = kv.Value;
                if (index == 0)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "pause_orange.png", UriKind.Absolute));
                }
                else if (index == 1)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "pause_blue.png", UriKind.Absolute));
                }
                else if (index == 2)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "pause_green.png", UriKind.Absolute));
                }
                image.Tag = "pause";
                image.ToolTip = tooltipMsg;
            }
        }

        /// <summary>
        /// Every tile index gets the same orange archive icon, unlike the download and pause
        /// states.
        /// </summary>
        private void UpdateImageStateToArchive(IEnumerable<KeyValuePair<int, Image>> imageElements, string tooltipMsg)
        {
            foreach (KeyValuePair<int, Image> kv in imageElements)
            {
                Image image = kv.Value;
                image.Source = new BitmapImage(new Uri(ImagePath + "archive_orange.png", UriKind.Absolute));
                image.Tag = "archive";
                image.ToolTip = tooltipMsg;
            }
        }

        /// <summary>
        /// To update the percentage for a product
        /// </summary>
        /// <param name="percentage">Downloaded Percentage</param>
        /// <param name="id">id of the product</param>
        private void Product_ProgressChanged(double percentage, string id)
        {
            // Labels show the raw double followed by "%", so 42.5 becomes "42.5%". The popup's
            // progress bar is updated only when the open popup is tagged with this ID, or with
            // this ID plus "_ProductLink".
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                var percentageLabels = GetPercentageLabelCorrespondingToProduct(id);
                foreach (Label percentageLabel in percentageLabels)
                    percentageLabel.Content = percentage + "%";

                if (popup.IsOpen)
                { 
                    if (popup.Tag.ToString().Equals(id) || popup.Tag.ToString().Equals(id + "_ProductLink"))
                    {
                        progressBar.Value = percentage;
                        progressPercent.Content = percentage + "%";
                    }
                }
            }));
        }

        /// <summary>
        /// gets image elements corresponding to product i.e. elements in current view, as well as elements corresponding to product in all other screen views
        /// Tag: KV<index, Image> index is an index indicating position of tile
        /// </summary>
        /// <param name="id">id</param>
        private IEnumerable<KeyValuePair<int, Image>> GetImageElementsCorrespondingToProduct(string id)
        {
            // Each mapper entry is a tuple of product ID, tile index and UI element. The `as` cast
            // turns non-Image elements into null and the last filter drops them. For example,
            // entries ("A",0,Image) and ("A",0,Label) yield only one pair. The query is lazy and
            // rescans mapper each time it is enumerated.
            return mapper.Where(x => x.Item1.Equals(id)).Select(y => new KeyValuePair<int, Image>(y.Item2, y.Item3 as Image)).Where(y => y.Value != null);
        }

        /// <summary>
        /// gets label elements corresponding to product i.e. elements in current view, as well as elements corresponding to product in all other screen views
        /// Tag: Label
        /// </summary>
        /// <param name="id">id</param>
        private IEnumerable<Label> GetPercentageLabelCorrespondingToProduct(string id)
        {
            // Same lookup as the image version, keeping only Label elements; the tile index is
            // discarded.
            return mapper.Where(x => x.Item1.Equals(id)).Select(y => y.Item3 as Label).Where(y => y != null);
        }

        /// <summary>
        /// gets text block elements corresponding to product i.e. elements in current view, as well as elements corresponding to product in all other screen views
        /// Tag: TextBlock
        /// </summary>
        /// <param name="id">id</param>
        private IEnumerable<TextBlock> GetDownloadCountTextBlockCorrespondingToProduct(string id)
        {
            // Same lookup, keeping only TextBlock elements registered for the product.
            return mapper.Where(x => x.Item1.Equals(id)).Select(y => y.Item3 as TextBlock).Where(y => y != null);
        }

        /// <summary>
        /// gets grid elements corresponding to product i.e. elements in current view, as well as elements corresponding to product in all other screen views
        /// Tag: Grid
        /// </summary>
        /// <param name="id">id</param>
        private IEnumerable<Grid> GetUpdateGridCorrespondingToProduct(string id)
        {
            // Same lookup, keeping only Grid elements; HideUpdateGrids collapses these.
            return mapper.Where(x => x.Item1.Equals(id)).Select(y => y.Item3 as Grid).Where(y => y != null);
        }

        /// <summary>
        /// Event called after download complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductViewModel_Download_Completed(object sender, EventArgs e)
        {
            // The product comes from ObjectDataEventArgs.Data rather than from the sender. Nothing
            // is updated if the course TOC has been closed by the time the posted action runs.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (Config.IsCourseTocOpen)
                {
                        ProductViewModel product = (e as ObjectDataEventArgs).Data as ProductViewModel;
                    // The state is copied into the course copies before the icons and header are
                    // refreshed, so they read the final state.
                    UpdateCourseTocProduct(product);
                    UpdateImageState(product);
                    UpdateHeaderState(product);
                    var percentageLabels = GetPercentageLabelCorrespondingToProduct(product.ID);
                    foreach (Label label in percentageLabels)
                        label.Content = string.Empty;
                    // Recomputes the download-all controls from every unlocked product now that
                    // this one has finished.
                    UpdateElementProperties(UnlockedProducts);
                    // A popup tagged with the plain ID means the user was launching this product.
                    // The popup is reset and closed, a "terminated" statement is sent, the browser
                    // is closed, and the product is then opened. A "_ProductLink" tag only closes
                    // and resets the popup.
                    if (popup.IsOpen && popup.Tag.ToString().Equals(product.ID))
                    {
                        progressBar.Value = 0;
                        popup.IsOpen = false;
                        progressPercent.Content = string.Empty;
                        ResetHighlightLaunchedProduct();
                        reviewScreenGrid.Visibility = Visibility.Collapsed;
                        SendTinCanOnTerminate("terminated", -1, "");
                        CloseBrowserInstance?.Invoke(null, EventArgs.Empty);
                        PerformActionOnDownloadComplete(product);
                        ManageNavigationImagesVisibility();
                    }
                    else if (popup.IsOpen && popup.Tag.ToString().Equals(product.ID + "_ProductLink"))
                    {
                        progressBar.Value = 0;
                        popup.IsOpen = false;
                        progressPercent.Content = string.Empty;
                    }
                }
            }));
        }

        private void PerformActionOnDownloadComplete(ProductViewModel product)
        {
            // Word, PowerPoint, Excel and audio go through OpenInternalOrExternalViewPage. A PDF
            // hides the course grids, records the launch, sets the viewer parameters and opens.
            // Every other type records the launch and opens. popup.Uid must hold an integer, or
            // Convert.ToInt32 throws.
            if (product.Type == ProductType.WORD || product.Type == ProductType.WORD || product.Type == ProductType.PPT || product.Type == ProductType.EXCEL || product.Type == ProductType.AUDIO)
            {
                OpenInternalOrExternalViewPage(product);
            }
            else if (product.Type == ProductType.PDF)
            {
                courseInfoGrid.Visibility = Visibility.Collapsed;
                reviewScreenGrid.Visibility = Visibility.Collapsed;
                mainGrid.Visibility = Visibility.Collapsed;
                SetActiveLaunchedProductID(product.ID);
                // The index must be set before SetPDFTronParams, which uses it to read
                // NavigationList.
                activeLaunchedProductIndex = Convert.ToInt32(popup.Uid);
                SetPDFTronParams(product);
                product.OpenProduct();
            }
            else
            {
                SetActiveLaunchedProductID(product.ID);
                activeLaunchedProductIndex = Convert.ToInt32(popup.Uid);
                product.OpenProduct();
            }
        }

        /// <summary>
        /// If external/internal view is selected
        /// </summary>
        /// <param name="product"></param>
        private void OpenInternalOrExternalViewPage(ProductViewModel product)
        {
            // Word, Excel and PowerPoint open internally only when the viewer is visible or the
            // web viewer is enabled, and neither OnlyPDFSupportedPDFTRON is set nor the web viewer
            // is enabled while offline. For example, web viewer enabled with no network opens
            // externally. Audio always opens externally here.
            int tag = Convert.ToInt32(popup.Uid);
            if (IsDocType(product.Type))
            {
                //In cases where we want to open file type in PDFTron
                if (ComponentVisibilityManager.Instance.PdfTronViewVisibility || Config.PDFTRONWebViewerEnabled)
                {
                    //In cases where we want to open PDFFile in External Viewer OR in cases when we want to open PDFFile in External viewer if there is no internet
                    if (Config.OnlyPDFSupportedPDFTRON || (Config.PDFTRONWebViewerEnabled && !Network.IsAvailable))
                    {
                        OpenExternalViewPage(product, tag);
                    }
                    else //Else in PDFTron
                    {
                        SetPDFTronParams(product);
                        OpenInternalViewPage(product, tag);
                    }
                }
                else
                {
                    OpenExternalViewPage(product, tag);
                }
            }
            else
            {
                OpenExternalViewPage(product, tag);
            }
        }

        private bool IsDocType(ProductType type)
        {
            return type == ProductType.WORD || type == ProductType.EXCEL || type == ProductType.PPT;
        }

        /// <summary>
        /// To set the PDFTron view params
        /// </summary>
        /// <param name="product"></param>
        private void SetPDFTronParams(ProductViewModel product)
        {
            // Reads the navigation entry at activeLaunchedProductIndex; an index outside
            // NavigationList throws, so the index must be assigned before this call.
            Tuple<CourseToc, string> navigateToList = CourseTocVM.Instance.NavigationList[activeLaunchedProductIndex];
            CourseTocVM.Instance.SetPDFTronParams(navigateToList.Item1, product.Type);
        }
        #region Miscellaneous
        /// <summary>
        /// Update content of related element in CourseTocView XAML
        /// </summary>
        /// <param name="unlockedProducts"></param>
        private void UpdateElementProperties(List<ProductViewModel> unlockedProducts)
        {
            // Two separate checks. All downloaded gives archive wording. None downloading and not
            // all downloaded gives download wording. If some are still downloading and not all are
            // done, the controls are left unchanged. An empty list counts as all downloaded.
            bool allDownloaded = unlockedProducts.All(x => x.IsDownloaded == true);
            if (allDownloaded)
            {
                DownloadAll.Text = CommonUtil.GetActualText("TOC_ARCHIVE_ALL");
                DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_ARCHIVE_ALL");
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT");
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "archive_orange.png", UriKind.Absolute));
            }
            if (unlockedProducts.All(x => x.IsDownloading == false) && !allDownloaded)
            {
                DownloadAll.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_download.png", UriKind.Absolute));
            }
        }


        /// <summary>
        /// Used while the download or just to resume it on Home screen
        /// </summary>
        /// <param name="product"></param>
        private void UpdateCourseTocProduct(ProductViewModel product)
        {//update course toc on download finish / cancel
            // State is copied only when the ID is pending in ResumeDownloadIds. The matching
            // entries in both PVM and UnlockedProducts are updated, and then the ID is removed so
            // later events for it copy nothing.
            if (!string.IsNullOrEmpty(ResumeDownloadIds.Find(x => x == product.ID)))
            {
                var prod = CourseTocVM.Instance.PVM.Find(x => x.ID == product.ID);
                var unlock = UnlockedProducts.Find(x => x.ID == product.ID);
                if (prod != null)
                {
                    Update(prod, product);
                }
                if (unlock != null)
                {
                    Update(unlock, product);
                }
                ResumeDownloadIds.Remove(product.ID);
            }
        }

        /// <summary>
        /// Updating the product 
        /// </summary>
        /// <param name="prod"></param>
        /// <param name="product"></param>
        private void Update(ProductViewModel prod, ProductViewModel product)
        {
            // Copies ten download-related fields (progress, sizes, flags, menu visibility and
            // path) from the source product onto the course copy; the ID, name and type are not
            // touched.
            prod.DownloadedPercentage = product.DownloadedPercentage;
            prod.DownloadedSize = product.DownloadedSize;
            prod.IsDownloaded = product.IsDownloaded;
            prod.IsProductExtracted = product.IsProductExtracted;
            prod.IsDownloading = product.IsDownloading;
            prod.IsPaused = product.IsPaused;
            prod.IsPreProcessing = product.IsPreProcessing;
            prod.ProductMenuVisibility = product.ProductMenuVisibility;
            prod.ProductPath = product.ProductPath;
            prod.TotalSize = product.TotalSize;
        }

        /// <summary>
        /// To download the error event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductViewModel_Download_Error(object sender, EventArgs e)
        {
            // Not gated on Config.IsCourseTocOpen, unlike the completion and archive handlers. The
            // download-all logic matches UpdateElementProperties, except that the archive case
            // uses course_archive.png.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                ProductViewModel product = sender as ProductViewModel;
                UpdateImageState(product);
                UpdateHeaderState(product);
                // if none of the products are downloading - change it back to Download Course State
                if (UnlockedProducts != null)
                {
                    bool allDownloaded = UnlockedProducts.All(x => x.IsDownloaded == true);
                    if (allDownloaded)
                    {
                        DownloadAll.Text = CommonUtil.GetActualText("TOC_ARCHIVE_ALL");
                        DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_ARCHIVE_ALL");
                        courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT");
                        tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_ARCHIVE_ALL_BUTTON_TEXT");
                        courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_archive.png", UriKind.Absolute));
                    }
                    if (UnlockedProducts.All(x => x.IsDownloading == false) && !allDownloaded)
                    {
                        DownloadAll.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                        DownloadAll.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                        courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                        tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                        courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_download.png", UriKind.Absolute));
                    }
                }
                // The popup is closed if it belongs to this product in either tag form, so it does
                // not stay open after the download fails.
                if (popup.IsOpen)
                {
                    if (popup.Tag.ToString().Equals(product.ID) || popup.Tag.ToString().Equals(product.ID + "_ProductLink"))
                    {
                        popup.IsOpen = false;
                    }
                }
                // arg is null when the event is not a FileDownloadCompletedEventArgs, and it is
                // passed to ShowDownloadError as it is, together with the product's name.
                FileDownloadCompletedEventArgs arg = e as FileDownloadCompletedEventArgs;
                ShowDownloadError(arg, product.Name);
               
            }));
        }

        #endregion
        #endregion
    }
}
