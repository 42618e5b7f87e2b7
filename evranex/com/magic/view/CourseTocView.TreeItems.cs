/*
 * Drives the rows of the course table-of-contents tree: it picks each row's download, pause,
 * archive or lock icon, keeps a "downloaded/total" count on header rows, runs the download-all,
 * pause-all and archive-all actions, and launches or downloads content when a row is clicked. As
 * row elements load, their Loaded handlers record each element in mapper as an (id, level,
 * element) tuple. The toggle image of each menu or page row also stores that header's artifact ids
 * in ParentAndChild, which UpdateHeaderState later searches to refresh every header that contains
 * a changed product. Product state comes from CourseTocVM.Instance.PVM, and lock state comes from
 * GetLockStatus with the shared courseLocked flag. Two mouse-over flags, set by the arrow and
 * download-icon handlers, keep a press on those parts from launching the row.
 */
namespace evranex.com.magic.view
{
    #region NameSpaces

    using evranex.com.magic.config;
    using evranex.com.magic.enums;
    using evranex.com.magic.vm;
    using evranex.com.utils;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using global::model.com.magic.model;

    #endregion NameSpaces

    /// <summary>
    /// Defines the <see cref="CourseTocView" />.
    /// </summary>
    public partial class CourseTocView : UserControl
    {
        #region Common

        /// <summary>
        /// The ShowDownloadError.
        /// </summary>
        /// <param name="args">The args<see cref="FileDownloadCompletedEventArgs"/>.</param>
        /// <param name="productName">The productName<see cref="string"/>.</param>
        private void ShowDownloadError(FileDownloadCompletedEventArgs args, string productName)
        {
            // A cancelled download, or a null args, shows no message at all.
            if (args != null && !args.Cancelled)
            {
                // Each null-conditional step stops at the first null, so a status code is found
                // only when ErrorMessage is a WebException whose Response is an HttpWebResponse;
                // any other failure leaves it null and nothing is shown.
                HttpStatusCode? statusCode = ((args.ErrorMessage as WebException)?.Response as HttpWebResponse)?.StatusCode;
                if (statusCode != null)
                {
                    // Casting the enum gives the numeric HTTP code, e.g. HttpStatusCode.NotFound
                    // becomes 404, which fills {status_code} while the product name fills
                    // {product_name}.
                    int status_code = (int)statusCode;
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("PRODUCT_DOWNLOAD_ERROR_COURSE_TOC").Replace("{status_code}", status_code.ToString()).Replace("{product_name}", productName));
                }
            }
        }

        /// <summary>
        /// The Toggle_PreviewMouseLeftButtonDown.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseButtonEventArgs"/>.</param>
        private void Toggle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The toggle's DataContext is the CourseToc row it belongs to.
            var toc = (sender as ToggleButton).DataContext as CourseToc;

            // Type is lowercased, so "Menu" and "menu" are treated alike.
            string type = toc.Type.ToLower();
            // Header rows (menu, page) never launch here, so their toggle keeps working for expand
            // and collapse. Content rows launch unless the press is over the expand arrow or the
            // download icon, whose enter and leave handlers below set these flags.
            if (type != "menu" && type != "page" && !mouseOverArrow && !mouseOverDownloadImage)
            {
                // Marking the preview press handled stops the toggle from acting on it, so a
                // content row launches instead of toggling.
                e.Handled = true;

                LaunchProduct(toc);
            }
        }

        /// <summary>
        /// The Arrow_MouseEnter.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseEventArgs"/>.</param>
        private void Arrow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Read by Toggle_PreviewMouseLeftButtonDown to ignore presses on the arrow; cleared
            // again on leave.
            mouseOverArrow = true;
        }

        /// <summary>
        /// The Arrow_MouseLeave.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseEventArgs"/>.</param>
        private void Arrow_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseOverArrow = false;
        }

        /// <summary>
        /// The DownloadImage_MouseEnter.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseEventArgs"/>.</param>
        private void DownloadImage_MouseEnter(object sender, MouseEventArgs e)
        {
            // Read by Toggle_PreviewMouseLeftButtonDown so a press on the download icon is left to
            // that icon and does not launch the row.
            mouseOverDownloadImage = true;
        }

        /// <summary>
        /// The DownloadImage_MouseLeave.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseEventArgs"/>.</param>
        private void DownloadImage_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseOverDownloadImage = false;
        }

        /// <summary>
        /// The DownloadImage_Loaded.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void DownloadImage_Loaded(object sender, RoutedEventArgs e)
        {
            // The icon's DataContext is its row; if it is not a CourseToc, the handler does
            // nothing.
            Image image = sender as Image;
            CourseToc toc = image.DataContext as CourseToc;

            if (toc != null)
            {
                // add it to mapper
                int level = toc.ContentLevel;

                // GetID returns empty for link, web_link and assessment rows, and after a failed
                // lookup, so those rows are never put in mapper.
                string id = GetID(toc);
                if (!string.IsNullOrEmpty(id))
                {
                    // Each Loaded call appends another tuple; no check for an existing entry is
                    // made here.
                    mapper.Add(Tuple.Create(id, level, (object)sender));
                }

                // Only the icon inside the toggle registers its row's header id list, so each
                // header is recorded once per toggle image rather than once for each icon.
                if (image.Name.Equals("downloadImageInToggle"))
                {
                    // update Parent & Child List
                    UpdateParentChildList(toc);
                }

                // maintain image state
                MaintainDownloadImageState(toc, image);
            }
        }

        /// <summary>
        /// The UpdateParentChildList.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        private void UpdateParentChildList(CourseToc toc)
        {
            // Content rows are ignored; only menu and page rows get an id list.
            if (toc.Type.ToLower().Equals("menu") || toc.Type.ToLower().Equals("page"))
            {
                List<string> ids = new List<string>();
                // The list holds every downloadable, unlocked artifact id anywhere below the
                // header, so a product nested two levels down is listed under both of its ancestor
                // headers.
                GetAllArtifactIdsUnderHeader(toc, ref ids);

                // The list is a snapshot taken at load time; MaintainHeaderImageState rebuilds its
                // own list each time instead of reading this one.
                ParentAndChild.Add(toc, ids);
            }
        }

        /// <summary>
        /// The MaintainDownloadImageState.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        /// <param name="image">The image<see cref="Image"/>.</param>
        private void MaintainDownloadImageState(CourseToc toc, Image image)
        {
            // For a header the id is its own Id, so the product lookup below usually finds
            // nothing, and UpdateImage then leaves the icon that MaintainHeaderImageState has just
            // set.
            string id = GetID(toc);

            // Header rows also refresh their aggregate icon and count before the per-row icon
            // logic runs.
            if (toc.Type.ToLower().Equals("menu") || toc.Type.ToLower().Equals("page"))
            {
                // handle state of header-footer & Download All Button
                MaintainHeaderImageState(toc);
            }

            // get product
            var product = CourseTocVM.Instance.PVM.Find(x => x.ID == id);

            // manage image state
            MaintainDownloadImageState(product, image, toc);
        }

        /// <summary>
        /// The MaintainDownloadImageState.
        /// </summary>
        /// <param name="product">The product<see cref="ProductViewModel"/>.</param>
        /// <param name="image">The image<see cref="Image"/>.</param>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        private void MaintainDownloadImageState(ProductViewModel product, Image image, CourseToc toc)
        {
            // ContentLevel chooses the icon colour: 0 orange, 1 blue, 2 green.
            int level = toc.ContentLevel;

            // Only locked content rows get a lock icon; a header is never drawn locked here and
            // falls through to UpdateImage.
            if (CourseTocVM.Instance.GetLockStatus(toc, courseLocked) && (toc.Type.ToLower() != "menu" && toc.Type.ToLower() != "page"))
            {
                // The return keeps UpdateImage from replacing the lock icon with a download state.
                UpdateLockImageState(toc, image, level);
                return;
            }

            UpdateImage(product, image, level);
        }

        /// <summary>
        /// The UpdateLockImageState.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        /// <param name="image">The image<see cref="Image"/>.</param>
        /// <param name="level">The level<see cref="int"/>.</param>
        private void UpdateLockImageState(CourseToc toc, Image image, int level)
        {
            // A row with children shows the lock only on its toggle image and leaves its other
            // icon alone; a row without children shows the lock on whichever icon is passed.
            if (toc.CourseTocs != null && toc.CourseTocs.Count > 0)
            {
                if (image.Name.Equals("downloadImageInToggle"))
                {
                    if (level == 0)
                    {
                        // Levels above 2 match no branch, so the previous Source stays, but the
                        // image still becomes visible and tagged "lock".
                        image.Source = new BitmapImage(new Uri(ImagePath + "lock_orange.png", UriKind.Absolute));
                    }
                    else if (level == 1)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "lock_blue.png", UriKind.Absolute));
                    }
                    else if (level == 2)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "lock_green.png", UriKind.Absolute));
                    }
                    image.Visibility = Visibility.Visible;
                    // Tag holds the icon's current state as a plain string, which the other icon
                    // updates also set ("archive", "pause", "download").
                    image.Tag = "lock";
                }
            }
            else
            {
                if (level == 0)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "lock_orange.png", UriKind.Absolute));
                }
                else if (level == 1)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "lock_blue.png", UriKind.Absolute));
                }
                else if (level == 2)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "lock_green.png", UriKind.Absolute));
                }
                image.Visibility = Visibility.Visible;
                image.Tag = "lock";
            }
        }

        /// <summary>
        /// The UpdateImage.
        /// </summary>
        /// <param name="product">The product<see cref="ProductViewModel"/>.</param>
        /// <param name="image">The image<see cref="Image"/>.</param>
        /// <param name="level">The level<see cref="int"/>.</param>
        private void UpdateImage(ProductViewModel product, Image image, int level)
        {
            // With no matching product the icon is left exactly as it was.
            if (product != null)
            {
                // Downloaded is tested before downloading, so a product that reports both shows
                // the archive icon, which is orange at every level.
                if (product.IsDownloaded)
                {
                    image.Source = new BitmapImage(new Uri(ImagePath + "archive_orange.png", UriKind.Absolute));
                    image.Tag = "archive";
                    image.ToolTip = CommonUtil.GetActualText("ARCHIVE_TEXT");
                }
                else if (product.IsDownloading)
                {
                    // Same colour-by-level rule as the lock icon; at levels above 2 only Tag and
                    // ToolTip change.
                    if (level == 0)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "pause_orange.png", UriKind.Absolute));
                    }
                    else if (level == 1)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "pause_blue.png", UriKind.Absolute));
                    }
                    else if (level == 2)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "pause_green.png", UriKind.Absolute));
                    }
                    image.Tag = "pause";
                    image.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_CANCEL_TEXT");
                }
                else if (!product.IsDownloaded)
                {
                    // This branch is reached whenever the product is neither downloaded nor
                    // downloading.
                    if (level == 0)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "download_orange.png", UriKind.Absolute));
                    }
                    else if (level == 1)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "download_blue.png", UriKind.Absolute));
                    }
                    else if (level == 2)
                    {
                        image.Source = new BitmapImage(new Uri(ImagePath + "download_green.png", UriKind.Absolute));
                    }
                    image.Tag = "download";
                    image.ToolTip = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
                }
            }
        }

        /// <summary>
        /// The UpdateHeaderState.
        /// </summary>
        /// <param name="product">The product<see cref="ProductViewModel"/>.</param>
        private void UpdateHeaderState(ProductViewModel product)
        {
            // do in dispatcher thread
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The body runs later on the UI thread through BeginInvoke, because it changes
                // image elements; the call itself returns before the refresh happens. Every header
                // whose stored list contains the product ID is refreshed, so all of a product's
                // ancestor headers update together.
                IEnumerable<CourseToc> headers = ParentAndChild.Where(x => x.Value.Contains(product.ID)).Select(y => y.Key);
                foreach (CourseToc header in headers)
                {
                    // update image state
                    MaintainHeaderImageState(header);
                }
            }));
        }

        /// <summary>
        /// The MaintainHeaderImageState.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        private void MaintainHeaderImageState(CourseToc toc)
        {
            // Content rows are ignored; only menu and page rows carry aggregate state.
            if (toc.Type.ToLower().Equals("menu") || toc.Type.ToLower().Equals("page"))
            {
                var imageElements = GetImageElementsCorrespondingToProduct(toc.Id);
                var downloadCountTextBlocks = GetDownloadCountTextBlockCorrespondingToProduct(toc.Id);

                // get all artifact ids under entire header
                List<string> ids = new List<string>();
                // The id list is rebuilt here on every call, so it reflects the current lock state
                // rather than the load-time list in ParentAndChild.
                GetAllArtifactIdsUnderHeader(toc, ref ids);

                // get all unlocked products under entire header
                List<ProductViewModel> products = this.GetAllActualUnlockedProduct(ids);

                // update download count
                int productCount = ids.Count;
                int downloadedCount = products.Count(x => x.IsDownloaded);

                // hide DownloadImage if there is no artifact in header
                HideDownloadImage(products.Count, imageElements, downloadCountTextBlocks);

                // States are chosen in this order: all downloaded gives archive, then any
                // downloading gives pause, otherwise download. For example, 2 downloaded and 1
                // downloading gives pause. An empty list also counts as all downloaded.
                if (!products.Any(x => x.IsDownloaded == false))
                {
                    UpdateImageStateToArchive(imageElements, CommonUtil.GetActualText("TOC_ARCHIVE_ALL"));
                }
                else if (products.Any(x => x.IsDownloading == true))
                {
                    UpdateImageStateToPause(imageElements, CommonUtil.GetActualText("TOC_PAUSE_ALL"));
                }
                else
                {
                    UpdateImageStateToDownload(imageElements, CommonUtil.GetActualText("TOC_DOWNLOAD_ALL"));
                }

                foreach (TextBlock downloadCountTextBlock in downloadCountTextBlocks)
                {
                    // Shown as "downloaded/total", for example "2/7".
                    downloadCountTextBlock.Text = downloadedCount.ToString() + "/" + productCount.ToString();
                }
            }
        }

        /// <summary>
        /// The HideDownloadImage.
        /// </summary>
        /// <param name="productCount">The productCount<see cref="int"/>.</param>
        /// <param name="imageElements">The imageElements<see cref="IEnumerable{KeyValuePair{int, Image}}"/>.</param>
        /// <param name="downloadCountTextBlocks">The downloadCountTextBlocks<see cref="IEnumerable{TextBlock}"/>.</param>
        private void HideDownloadImage(int productCount, IEnumerable<KeyValuePair<int, Image>> imageElements, IEnumerable<TextBlock> downloadCountTextBlocks)
        {
            // This only hides; a later call with products present does not make the icon or count
            // visible again.
            if (productCount == 0)
            {
                foreach (KeyValuePair<int, Image> imageElement in imageElements)
                {
                    Image image = imageElement.Value;
                    // Only the toggle icon of the header is hidden; any other image element
                    // returned for the id keeps its visibility.
                    if (image.Name.Equals("downloadImageInToggle"))
                    {
                        image.Visibility = Visibility.Hidden;
                    }
                }

                foreach (TextBlock downloadCountTextBlock in downloadCountTextBlocks)
                {
                    downloadCountTextBlock.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The GetAllActualUnlockedProduct.
        /// </summary>
        /// <param name="ids">The ids<see cref="List{string}"/>.</param>
        /// <returns>The <see cref="List{ProductViewModel}"/>.</returns>
        private List<ProductViewModel> GetAllActualUnlockedProduct(List<string> ids)
        {
            // Result order follows ids, and an id listed twice adds its product twice.
            List<ProductViewModel> products = new List<ProductViewModel>();

            // take all ids & search in products
            foreach (string id in ids)
            {
                // An id with no entry in PVM is skipped, so it never counts as downloaded.
                var product = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
                if (product != null)
                {
                    // The lock check needs the CourseToc, which is found as Item1 of the first
                    // NavigationList tuple whose Item2 equals the id; an id with no navigation
                    // entry is dropped.
                    var element = CourseTocVM.Instance.NavigationList.FirstOrDefault(x => x.Item2.Equals(id));

                    if (element != null && !CourseTocVM.Instance.GetLockStatus(element.Item1, courseLocked))
                    {
                        products.Add(product);
                    }
                }
            }

            // The list holds only products that exist and are unlocked.
            return products;
        }

        /// <summary>
        /// The GetAllArtifactIdsUnderHeader.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        /// <param name="ids">The ids<see cref="List{string}"/>.</param>
        private void GetAllArtifactIdsUnderHeader(CourseToc toc, ref List<string> ids)
        {
            // A node's own id is collected only if it is content (not menu, page, assessment, link
            // or web_link), is not a streamed SCORM-like asset, and is unlocked. For example, a
            // menu holding a page with two videos, one of them locked, yields one id.
            string type = toc.Type.ToLower();
            if (type != "menu" && type != "page" && type != "assessment" && type != "link" && ScormAndActivityTemplateTypeCheck(toc)
                && type != "web_link" && !CourseTocVM.Instance.GetLockStatus(toc, courseLocked))
            {
                ids.Add(GetID(toc));
            }

            // The walk continues into children whether or not the node itself qualified, so the
            // children of a locked or excluded node are still checked one by one.
            if (toc.CourseTocs != null)
            {
                foreach (CourseToc ct in toc.CourseTocs)
                {
                    GetAllArtifactIdsUnderHeader(ct, ref ids);
                }
            }
        }

        /// <summary>
        /// Scorms the and activity template type check.
        /// </summary>
        /// <param name="toc">The course toc data<see cref="CourseToc"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool ScormAndActivityTemplateTypeCheck(CourseToc toc)
        {
            // The result is true (keep the item) unless the first asset is scorm, activity,
            // template or scorm_course and has a non-empty LinkURL; only AssetCourse[0] is looked
            // at.
            bool flag = true;
            if (toc.AssetCourse != null && toc.AssetCourse[0] != null)
            {
                var asset = toc.AssetCourse[0].AssetType.ToLower();
                if (asset.Equals("scorm") || asset.Equals("activity") || asset.Equals("template") || asset.Equals("scorm_course"))
                {
                    if (!string.IsNullOrEmpty(toc.AssetCourse[0].LinkURL))
                    {
                        flag = false;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// The GetAllArtifactIdsUnderArtifactUnderArtifact.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        /// <param name="ids">The ids<see cref="List{string}"/>.</param>
        private void GetAllArtifactIdsUnderArtifactUnderArtifact(CourseToc toc, ref List<string> ids)
        {
            // Only descendants are collected, never the node itself, and the header collector's
            // type and lock filters apply to each descendant.
            if (toc.CourseTocs != null)
            {
                foreach (CourseToc ct in toc.CourseTocs)
                {
                    GetAllArtifactIdsUnderHeader(ct, ref ids);
                }
            }
        }

        /// <summary>
        /// The DownloadAll_MouseDown.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseButtonEventArgs"/>.</param>
        private void DownloadAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender's current text, compared against the localized labels, selects
            // download-all, pause-all or archive-all; any other text does nothing.
            var textBox = sender as System.Windows.Controls.TextBlock;

            if (textBox.Text == CommonUtil.GetActualText("TOC_DOWNLOAD_ALL"))
            {
                // The network check comes before any UI change, so the button keeps its download
                // label when offline.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }

                // Only the top-level tree items are passed on; DownloadContent receives each one
                // with true.
                var items = trvMenu.ItemsSource as List<CourseToc>;

                // update text
                textBox.Text = CommonUtil.GetActualText("TOC_PAUSE_ALL");
                // The label, its tooltip, the course-level button text and image all switch to the
                // pause state at once, on the UI thread, before the background work starts.
                textBox.ToolTip = CommonUtil.GetActualText("TOC_PAUSE_ALL");

                // update text
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_PAUSE_ALL_BUTTON_TEXT");

                // update image
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_pause.png", UriKind.Absolute));

                // do on background thread
                Task.Run(() =>
                {
                    DownloadOnBgThread(items);
                });
            }
            else if (textBox.Text == CommonUtil.GetActualText("TOC_PAUSE_ALL"))
            {
                // This mirrors the download branch: the UI returns to the download state first,
                // then each top-level item is paused in the background.
                var items = trvMenu.ItemsSource as List<CourseToc>;

                // update text
                textBox.Text = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");
                textBox.ToolTip = CommonUtil.GetActualText("TOC_DOWNLOAD_ALL");

                // update text
                courseDownloadAllTxtBlock.Text = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");
                tocDownload.ToolTip = CommonUtil.GetActualText("COURSE_DOWNLOAD_ALL_BUTTON_TEXT");

                // update image
                courseDownloadAllImage.Source = new BitmapImage(new Uri(ImagePath + "course_download.png", UriKind.Absolute));

                // do on background thread
                Task.Run(() =>
                {
                    PauseOnBgThread(items);
                });
            }
            else if (textBox.Text == CommonUtil.GetActualText("TOC_ARCHIVE_ALL"))
            {
                // if any product is archiving then return
                if (UnlockedProducts.Any(x => x.Archiving == true))
                {
                    return;
                }

                Action callback = null;
                // The callback is handed to the Yes/No message below; when it runs, it copies
                // UnlockedProducts at that moment, so changes made later to the list do not affect
                // the background loop.
                callback = new Action(() =>
                {
                    // Clone the selected products list
                    List<ProductViewModel> products = new List<ProductViewModel>(UnlockedProducts);

                    Task.Run(() =>
                    {
                        ArchiveProduct(products);
                    });
                });
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_ARCHIVE_CONTENT_TOC_MSG"), MessageBoxButton.YesNo, callback);
            }
        }

        /// <summary>
        /// The DownloadOnBgThread.
        /// </summary>
        /// <param name="items">The items<see cref="List{CourseToc}"/>.</param>
        private void DownloadOnBgThread(List<CourseToc> items)
        {
            // Items are processed in order on the calling thread, one top-level item at a time.
            foreach (CourseToc item in items)
            {
                DownloadContent(item, true);
            }
        }

        /// <summary>
        /// The PauseOnBgThread.
        /// </summary>
        /// <param name="items">The items<see cref="List{CourseToc}"/>.</param>
        private void PauseOnBgThread(List<CourseToc> items)
        {
            // Same sequential walk as DownloadOnBgThread, with PauseContent for each item.
            foreach (CourseToc item in items)
            {
                PauseContent(item, true);
            }
        }

        /// <summary>
        /// The DownloadPercentage_Loaded.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void DownloadPercentage_Loaded(object sender, RoutedEventArgs e)
        {
            // The label's DataContext is its CourseToc row; it is registered in mapper with the
            // same (id, level, element) shape as the icons.
            Label label = sender as Label;
            CourseToc toc = label.DataContext as CourseToc;

            // add it to mapper
            int level = toc.ContentLevel;

            string id = GetID(toc);
            if (!string.IsNullOrEmpty(id))
            {
                mapper.Add(Tuple.Create(id, level, (object)sender));
            }

            ProductViewModel product = CourseTocVM.Instance.PVM.Find(x => x.ID == id);
            if (product != null)
            {
                // A value of -1 or 100 leaves the label's content unchanged; any other value is
                // shown as text, e.g. 42 becomes "42%".
                int per = product.DownloadedPercentage;
                if (per != -1 && per != 100)
                {
                    label.Content = per.ToString() + "%";
                }
            }

            // hide in case of lock
            if (CourseTocVM.Instance.GetLockStatus(toc, courseLocked))
            {
                // Locked rows collapse the label whatever the percentage.
                label.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The GetID.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string GetID(CourseToc toc)
        {
            // id stays empty until a branch assigns it, so any exception below returns an empty
            // string, which callers treat as "no id".
            string id = string.Empty;

            try
            {
                string type = toc.Type.ToLower();
                // Link, web link and assessment rows have no downloadable id, so they return empty
                // at once.
                if (type.Equals("link") || type.Equals("web_link") || type.Equals("assessment"))
                {
                    return id;
                }

                // Header rows use their own Id.
                if (type.Equals("menu") || type.Equals("page"))
                {
                    id = toc.Id;
                }
                else
                {
                    // Content rows take their id from the first asset: ProductId for mb_library,
                    // and the asset's Id for kea_library and every other library type. For
                    // example, an mb_library asset with ProductId "P1" yields "P1".
                    var asset = toc.AssetCourse[0];
                    string libraryType = asset.LibraryTypeEnum.ToLower();
                    if (libraryType.Equals("mb_library"))
                    {
                        id = asset.ProductId;
                    }
                    else if (libraryType.Equals("kea_library"))
                    {
                        id = asset.Id;
                    }
                    else
                    {
                        id = asset.Id;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures (e.g. a missing Type or an empty asset list) are logged, not rethrown.
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocView :: GetID() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            return id;
        }

        /// <summary>
        /// The DownloadCount_Loaded.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RoutedEventArgs"/>.</param>
        private void DownloadCount_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike the header refresh, this runs for every row that has a count block, content
            // rows included.
            TextBlock textBlock = sender as TextBlock;
            CourseToc toc = textBlock.DataContext as CourseToc;

            // add it to mapper
            if (toc != null)
            {
                int level = toc.ContentLevel;
                // add it to mapper
                string id = GetID(toc);
                if (!string.IsNullOrEmpty(id))
                {
                    // An id is registered only when it is non-empty, the same rule as for the
                    // icons.
                    mapper.Add(Tuple.Create(id, level, (object)sender));
                }

                // get all artifact ids under entire header
                List<string> ids = new List<string>();
                // For a content row the list holds its own id when it qualifies, plus any
                // qualifying descendants; a link row gives an empty list, so it shows "0/0".
                GetAllArtifactIdsUnderHeader(toc, ref ids);

                // get all unlocked products under entire header
                List<ProductViewModel> products = this.GetAllActualUnlockedProduct(ids);

                // update download count
                int productCount = ids.Count;
                int downloadedCount = products.Count(x => x.IsDownloaded);
                // A lone downloaded video, for example, shows "1/1", and the same video not yet
                // downloaded shows "0/1".
                textBlock.Text = downloadedCount.ToString() + "/" + productCount.ToString();
            }
        }

        /// <summary>
        /// The GetTotalItemIdsInCourseToc.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        /// <param name="ids">The ids<see cref="List{string}"/>.</param>
        private void GetTotalItemIdsInCourseToc(CourseToc toc, ref List<string> ids)
        {
            string id;
            // A content row with children adds its own id unconditionally, even when empty or
            // locked, and then adds its filtered descendants.
            if (toc.CourseTocs != null && toc.CourseTocs.Count > 0 && toc.Type.ToLower() != "menu" && toc.Type.ToLower() != "page")
            {
                id = GetID(toc);
                ids.Add(id);

                GetAllArtifactIdsUnderArtifactUnderArtifact(toc, ref ids);
            }
            else if (toc.CourseTocs != null && toc.CourseTocs.Count > 0 && (toc.Type.ToLower() == "menu" || toc.Type.ToLower() == "page"))
            {
                // A header with children uses the filtered header walk, so its own Id is not
                // included.
                GetAllArtifactIdsUnderHeader(toc, ref ids);
            }
            else
            {
                // Childless rows of any type add their own id without the lock or type filters,
                // provided it is non-empty.
                id = GetID(toc);
                if (!string.IsNullOrEmpty(id))
                {
                    ids.Add(id);
                }
            }
        }

        /// <summary>
        /// The treeViewItem_MouseLeftButtonUp.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MouseButtonEventArgs"/>.</param>
        private void treeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled before anything else keeps ancestor tree items that share
            // this handler from also launching their own rows as the release bubbles up.
            e.Handled = true;

            Image img = e.OriginalSource as Image;
            // A release on the image named downloadImage is left to that image; only the handled
            // flag is set.
            if (img != null && img.Name.Equals("downloadImage"))
            {
                return;
            }

            var toc = ((TreeViewItem)sender).DataContext as CourseToc;
            LaunchProduct(toc);
        }

        /// <summary>
        /// The LaunchProduct.
        /// </summary>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        private void LaunchProduct(CourseToc toc)
        {
            // if locked, return
            if (CourseTocVM.Instance.GetLockStatus(toc, courseLocked))
            {
                // The title replaces "###" and "***" is removed from the localized text before the
                // message is shown.
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_CONTENT_LOCKED_TEXT").Replace("***", "").Replace("###", toc.Title));
                return;
            }

            // if downloaded, launch product
            string id = GetID(toc);

            if (toc.Type.ToLower().Equals("link") || toc.Type.ToLower().Equals("web_link") || toc.Type.ToLower().Equals("assessment"))
            {
                id = toc.Id;
            }

            ProductViewModel product = CourseTocVM.Instance.PVM.Find(x => x.ID == id);

            // A product launches when it is downloaded, is a training program, or is a SCORM-like
            // asset with a LinkURL; the last two launch without a local download. Everything else
            // goes to DownloadOrPauseProduct.
            if (product != null && (product.IsDownloaded || product.Type == ProductType.TrainingProgram || ValidateScormAndActivityTemplateTypeProduct(toc)))
            {
                // return if archiving or pre-processing
                if (product.Archiving || product.IsPreProcessing)
                {
                    // An archiving or pre-processing product ignores the click completely; it
                    // neither launches nor downloads.
                    return;
                }

                // A forced update is checked before an optional one. Both record the row's Id in
                // artifactID and return without launching.
                if (product.ForceUpdate)
                {
                    // update started product artifact id
                    this.artifactID = toc.Id;

                    // show update
                    ForceUpdate(product);
                    return;
                }

                if (product.OptionalUpdate)
                {
                    // update started product artifact id
                    this.artifactID = toc.Id;

                    // show update
                    OptionalUpdate(product, toc.ContentIndex);
                    return;
                }

                // The previous session is wound down first: highlight cleared, review hidden, a
                // SCORM terminate sent, then open browser instances closed. This runs before the
                // new product's parameters are set and it is launched.
                ResetHighlightLaunchedProduct();

                // hide the review page
                reviewScreenGrid.Visibility = Visibility.Collapsed;

                //simulate onTerminate event for SCORM
                SendTinCanOnTerminate("terminated", -1d, "");

                // raise event to close previous instance of open product
                CloseBrowserInstance?.Invoke(null, EventArgs.Empty);

                //Set PDFTron product params
                CourseTocVM.Instance.SetPDFTronParams(toc, product.Type);

                // Set Scorm, ActivityTemplate, ScormCourse product params
                CourseTocVM.Instance.SetScormAndActivityTemplateParams(toc, product.Type);

                Launch(product, toc);
                // ManageNavigationImagesVisibility runs after every launch, whichever branch
                // Launch took.
                ManageNavigationImagesVisibility();
                return;
            }

            // This is reached for a null product as well; DownloadOrPauseProduct ignores it.
            DownloadOrPauseProduct(product, toc);
        }

        /// <summary>
        /// Validate the scorm,activity and templatetype product.
        /// </summary>
        /// <param name="toc">The cource toc data<see cref="CourseToc"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool ValidateScormAndActivityTemplateTypeProduct(CourseToc toc)
        {
            bool flag = false;
            // Only the first asset is tested; the result is true exactly for scorm, activity,
            // scorm_course or template assets with a non-empty LinkURL, the cases that
            // ScormAndActivityTemplateTypeCheck excludes from download counts.
            var assetCourse = toc.AssetCourse[0];
            if (assetCourse != null)
            {
                var type = assetCourse.AssetType.ToLower();
                if (type.Equals("scorm") || type.Equals("activity") || type.Equals("scorm_course") || type.Equals("template"))
                {
                    if (!string.IsNullOrEmpty(assetCourse.LinkURL))
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// The DownloadOrPauseProduct.
        /// </summary>
        /// <param name="product">The product<see cref="ProductViewModel"/>.</param>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        private void DownloadOrPauseProduct(ProductViewModel product, CourseToc toc)
        {
            if (product != null)
            {
                // if in downloading mode, pause download
                if (product.IsDownloading)
                {
                    // A download in progress is paused, so clicking a downloading row toggles it
                    // to paused.
                    Pause(toc);
                }
                else if (!product.IsDownloaded)
                {
                    // Starting a download needs the network; a paused or pending product gives
                    // only the offline message when there is none.
                    if (!Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }

                    // if not downloaded, download product
                    Download(toc);
                }
            }
        }

        /// <summary>
        /// The Launch.
        /// </summary>
        /// <param name="product">The product<see cref="ProductViewModel"/>.</param>
        /// <param name="toc">The toc<see cref="CourseToc"/>.</param>
        private void Launch(ProductViewModel product, CourseToc toc)
        {
            // The row's ContentIndex is passed to the openers and stored as
            // activeLaunchedProductIndex.
            int index = toc.ContentIndex;

            // if file is HTML
            if (product.Type == ProductType.HTML || product.Type == ProductType.Microsite || product.Type == ProductType.Document || product.Type == ProductType.VIDEO || product.Type == ProductType.AUDIO || product.Type == ProductType.Executable)
            {
                // IsDocType decides which of these file types open through OpenPage.
                if (IsDocType(product.Type))
                {
                    OpenPage(product, index);
                }
                else
                {
                    // The other file types with a LinkURL on their first asset open in the
                    // internal view, which also highlights the row and shows the navigation bar;
                    // without a LinkURL they open in the external view, with no highlight.
                    if (!string.IsNullOrEmpty(toc.AssetCourse[0].LinkURL))
                    {
                        OpenInternalViewPage(product, index);
                        HighlightLaunchedProduct();
                        ManageNavigationBarVisibility(true);
                    }
                    else
                    {
                        OpenExternalViewPage(product, index);
                    }
                }
            }
            else if (product.Type == ProductType.TrainingProgram)
            {
                // With the AssessmentV2Enable setting on, the main grid is brought forward at
                // z-index 2 over the hidden info and external-view grids, and the product is
                // stored on ReviewBtn.Tag.
                if (Config.AssessmentV2Enable)
                {
                    mainGrid.Visibility = Visibility.Visible;
                    Panel.SetZIndex(mainGrid, 2);
                    courseInfoGrid.Visibility = Visibility.Collapsed;
                    externalViewGrid.Visibility = Visibility.Collapsed;
                    ReviewBtn.Tag = product;
                }

                // Training programs record the active product and index and are highlighted before
                // OpenProduct runs.
                SetActiveLaunchedProductID(product.ID);
                activeLaunchedProductIndex = index;
                HighlightLaunchedProduct();
                product.OpenProduct();
            }
            else if (product.Type == ProductType.ASSESSMENT)
            {
                // Assessments hide all four content grids and are not highlighted.
                courseInfoGrid.Visibility = Visibility.Collapsed;
                reviewScreenGrid.Visibility = Visibility.Collapsed;
                mainGrid.Visibility = Visibility.Collapsed;
                externalViewGrid.Visibility = Visibility.Collapsed;
                // The feedback reply's save-order and review read the assessment from here.
                ReviewBtn.Tag = product;

                SetActiveLaunchedProductID(product.ID);
                activeLaunchedProductIndex = index;
                product.OpenProduct();
            }
            else
            {
                // Every other product type only records the active id and index before opening.
                SetActiveLaunchedProductID(product.ID);
                activeLaunchedProductIndex = index;
                product.OpenProduct();
            }
        }

        #endregion Common
    }
}
