/*
 * Renders one product tile in the explore grid, driven by the ExploreProductViewModel placed in
 * its DataContext. The Loaded handler builds, in code, the bindings from view-model properties to
 * the visibility and text of the footer buttons, progress ring, labels and selection overlay, and
 * lays the tile out by product type (folder, link-like, PSS, SSO tile). Clicks and Enter/Space
 * keys lead either to the view model's SelectProduct command, to the static DisplayFolder,
 * DisplayFolderNA and DisplayBookInfo events, or to archive, favourite and update prompts. Those
 * prompts go through singleton view models and message boxes whose captions are set by registering
 * MessageBoxManager around each dialog. The tile subscribes to the static ForceUpdateValueChanged
 * event in its constructor and drops that subscription on the event's first raise, on Unloaded or
 * in Dispose.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using evranex.com.magic.enums;
using System.Windows.Automation;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

using Application = System.Windows.Application;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ExploreProduct.xaml
    /// </summary>
    public partial class ExploreProduct : UserControl
    {
        #region Events
        /// <summary>
        /// Static, so it is shared by every tile. It is raised with a null sender, which means the
        /// product is not passed along with it. ShowBookInfo loads this tile's view model into
        /// ExploreBookInfoViewModel.Instance before raising it.
        /// </summary>
        public static event EventHandler DisplayBookInfo;
        /// <summary>
        /// Thumbnailclicked raises DisplayFolder for folder tiles. It then also raises
        /// DisplayFolderNA when no loaded product has this folder's ID as its Parent.
        /// </summary>
        public static event EventHandler DisplayFolder;
        public static event EventHandler DisplayFolderNA;
        #endregion


        #region Variable Declaration
        /// <summary>
        /// Stays null until UserControl_Loaded creates it, which is why OnForceUpdateValueChanged
        /// checks for null before clearing its ForceUpdate flag.
        /// </summary>
        ForceUpdateVisibilityConverter _objForceUpdateVisibilityConverter = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Instantiates a new instance of <see cref="ExploreProduct"/>
        /// </summary>
        /// <remarks></remarks>
        public ExploreProduct()
        {
            // Must run first, because the named elements used below (BtnArchive, folderLabel and
            // others) are created by it.
            InitializeComponent();
            // Because the event is static, it holds a delegate to this instance while subscribed.
            // OnForceUpdateValueChanged, UserControl_Unloaded and Dispose each remove it.
            ExploreProductViewModel.ForceUpdateValueChanged += OnForceUpdateValueChanged;
            // Tooltips and labels are localized strings looked up by key. They are assigned once
            // here and are not refreshed anywhere else in this control.
            BtnArchive.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_DELETE_CONTENT");
            BtnPauseDownload.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_PAUSE_OR_CANCEL_DOWNLOAD");
            BtnResume.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_RESUME_DOWNLOAD");
            BtnDownload.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_START_DOWNLOAD");

            folderLabel.Content = CommonUtil.GetActualText("LIBRARY_OPEN_FOLDER_BUTTON_TEXT");
            LinkText.Content = CommonUtil.GetActualText("LINK_LAUNCH_TEXT");
            LinkText.ToolTip = CommonUtil.GetActualText("LINK_LAUNCH_TEXT");
            BtnFavorite.ToolTip = CommonUtil.GetActualText("OPTION_FAVORITE_LABEL");
            LblAssignedProduct.Content = CommonUtil.GetActualText("PRODUCT_DETAIL_ASSIGNED_LABEL_TEXT");
            BookInfobtn.ToolTip = CommonUtil.GetActualText("PRODUCT_DETAIL_BOOK_DETAILS_HEADER_TEXT");
            BtnUnFavorite.ToolTip = CommonUtil.GetActualText("PRODUCT_DETAIL_MARK_AS_FAVORITE_TEXT");
            
        }

        /// <summary>
        /// A mouse-up on the tile's clickable area takes the full path: guards, theme check, then
        /// the type-based action.
        /// </summary>
        private void Clickable_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            BookInfoOrDownloadOrLaunch();
        }

        /// <summary>
        /// Initiate Download Process on Click of Download Button
        /// </summary>
        private void OnDonwloadClick()
        {
            // The DataContext is cast directly. A view model of another type throws here, and a
            // null DataContext fails on the next line.
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            // The product's library details are stored before SelectProduct runs, so the record is
            // written even when the busy flag below stops the command.
            objProduct.AddProductDetailsForLibraryInDB(objProduct.Product);
            // ShowAnimation also drives the busy overlay viewAnimation (bound in Loaded). While it
            // is true, SelectProduct is not executed again.
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
                Keyboard.Focus(ImgGridThumbNail);
            }
            // The pause button is shown and focused straight away so a keyboard user can cancel.
            // Resume is made unfocusable so tabbing does not land on it.
            BtnPauseDownload.Visibility = Visibility.Visible;
            BtnPauseDownload.Focusable = true;
            BtnResume.Focusable = false;

            Keyboard.Focus(BtnPauseDownload);
        }

        #endregion

        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            OnDonwloadClick();
        }

        /// <summary>
        /// Runs the same SelectProduct command as download and resume. This handler itself only
        /// moves focus from pause to resume.
        /// </summary>
        private void BtnPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
            }
            BtnPauseDownload.Focusable = false;
            BtnResume.Focusable = true;
            Keyboard.Focus(BtnResume);
        }

        /// <summary>
        /// Guards first, then the theme checks for themed or downloaded books, then PerformAction
        /// chooses between opening and showing book info.
        /// </summary>
        private void BookInfoOrDownloadOrLaunch()
        {
            try
        {
                ExploreProductViewModel objProduct =
                (ExploreProductViewModel)this.DataContext;
                // Clicks are ignored entirely while the product list or the filters are being
                // changed, or while this product is still pre-processing.
                if (ProductsViewModel.Instance.ProductsManipulation || FiltersViewModel.Instance.FilterManipulation || objProduct.IsPreProcessing)
                {
                return;
            }
            try
            {
                // Example: DownloadedPercentage 100 and ProductPath "Themed" (compared in lower
                // case). Here the instance returned by UpdateDownloadedProduct replaces
                // objProduct, and that instance is what PerformAction receives.
                if (objProduct.DownloadedPercentage == 100 && objProduct.ProductPath != null && objProduct.ProductPath.ToLower().Equals("themed"))
                {
                    objProduct = ExploreProductsViewModel.Instance.UpdateDownloadedProduct(objProduct, objProduct.ID);
                }
                else if (objProduct.IsDownloaded)
                {

                    // A downloaded book whose path is not "themed" needs CheckTheme to succeed.
                    // Otherwise a message is shown and nothing else happens.
                    if (objProduct.Type.Equals(ProductType.BOOK) && !objProduct.ProductPath.ToLower().Equals("themed"))
                    {
                        if (!objProduct.CheckTheme())
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_READER_THEME_NOT_FOUND_MSG"));
                            return;
                        }
                        else
                        {
                            // The theme was found, so its download-complete status is recorded
                            // before the book is opened.
                            objProduct.UpdateThemeDownloadCompleteStatus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This inner catch only logs, so PerformAction below still runs with whatever
                // objProduct holds at that point.
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProduct :: BookInfoOrDownloadOrLaunch1() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
                // Reached unless the theme check returned early.
                PerformAction(objProduct);
            }
        catch (Exception ex)
        {
                // The outer catch covers the cast, the guards and PerformAction. Failures there
                // are only logged.
                HandleException.ExceptionLogging(Config.LogFile,"ExploreProduct :: BookInfoOrDownloadOrLaunch2() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Example: a BOOK with IsDownloaded false goes to ShowBookInfo. A downloaded book, or any
        /// FOLDER, goes to Thumbnailclicked.
        /// </summary>
        private void PerformAction(ExploreProductViewModel objProduct)
        {
            if (objProduct.IsDownloaded || objProduct.Type == ProductType.FOLDER)
            {
                Thumbnailclicked();
            }
            else
            {
                ShowBookInfo();
            }
        }

        private void Thumbnailclicked()
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            Keyboard.Focus(ImgGridThumbNail);
            // Compares the enum member's name, which is equivalent to checking for
            // ProductType.FOLDER.
            if (objProduct.Type.ToString() == "FOLDER")
            {
                // DisplayFolder always comes before DisplayFolderNA, so listeners see the folder
                // open before being told it is empty.
                if (DisplayFolder != null) DisplayFolder(null, EventArgs.Empty);

                if (ExploreProductsViewModel.Instance.Products != null)
                {
                    // A folder is treated as empty when no product in
                    // ExploreProductsViewModel.Instance.Products has Parent equal to this ID. If
                    // that list is null, DisplayFolderNA is not raised.
                    var obj = ExploreProductsViewModel.Instance.Products.Where(p => p.Parent == objProduct.ID);

                    if (obj == null || !obj.Any())
                        if (DisplayFolderNA != null) DisplayFolderNA(null, EventArgs.Empty);
                }
            }

            // SelectProduct runs for every type, folders included, after the events, unless the
            // busy overlay is showing.
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
            }
        }

        /// <summary>
        /// Every binding in the tile is made here in code. If any step throws, the catch hides the
        /// tile for good by setting Visible to Hidden and AllowVisibilityChange to false.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            try
            {
                // Converters come from this control's Resources. If a key is missing, the as-cast
                // yields null, the next use throws, and the catch hides the tile.
                BoolToVisibilityConverter objBoolToVisibilityConverter = this.Resources["BoolToVisibilityConverter"] as BoolToVisibilityConverter;
                objBoolToVisibilityConverter.Value_False = Visibility.Collapsed;
                objBoolToVisibilityConverter.Value_True = Visibility.Visible;

                InverseBoolToVisibilityConverter objInverseBoolToVisibilityConverter = this.Resources["InverseBoolToVisibilityConverter"] as InverseBoolToVisibilityConverter;

                IntValueToVisibilityConverter objIntValueToVisibilityConverter = this.Resources["IntValueToVisibilityConverter"] as IntValueToVisibilityConverter;

                // Gives screen readers a fixed English name for the pause button.
                BtnPauseDownload.SetValue(AutomationProperties.NameProperty, "Cancel Download");


                // The button templates must already be applied so their "btnBrd" borders can be
                // found. SetWidth skips any that are not.
                SetProductFooterButtonsBorderHeightAndWidth();

                // Anonymous users only get the favourite binding, and the archive button keeps its
                // markup visibility. Other users also get the archive button bound to
                // ProductMenuVisibility.
                if (LoginVM.Instance.UserInfo.Type == UserType.ANONYMOUS)
                {
                    BtnFavorite.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("FavouriteVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
                }
                else
                {
                    BtnArchive.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ProductMenuVisibility", objBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));
                    BtnFavorite.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("FavouriteVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
                }

                // The thumbnail is 136×176. Scaled by 1.05 in Addanimation it becomes about
                // 142.8×184.8, which still fits inside this 145×187 clickable area.
                Clickable.Width = 145;
                Clickable.Height = 187;

                ImgContainer.Width = 136;
                ImgContainer.Height = 176;

                // A separate converter instance is used for the download button. SetValues changes
                // converter state, and the shared resource converter is set to different values
                // further down for resume and progress.
                IntValueToVisibilityConverter _objIntValueToVisibilityConverterForVisibilityDownloadButton = new IntValueToVisibilityConverter();
                _objIntValueToVisibilityConverterForVisibilityDownloadButton.SetValues("-1", true);
                BtnDownload.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", _objIntValueToVisibilityConverterForVisibilityDownloadButton, objProduct, PropertyType.OBJECT));

                // Kept in a field, with the product's current ForceUpdate, so that
                // OnForceUpdateValueChanged can later clear that flag.
                _objForceUpdateVisibilityConverter = new ForceUpdateVisibilityConverter();
                _objForceUpdateVisibilityConverter.SetValues("-1", true);
                _objForceUpdateVisibilityConverter.ForceUpdate = objProduct.ForceUpdate;

                // The force and optional update labels both show the same localized text in upper
                // case.
                LblForceUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT").ToUpper();
                LblOptionalUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT").ToUpper();

                // The shared resource converter is set to "-1,100" and false. Resume visibility,
                // resume focusability and the progress ring all read DownloadedPercentage through
                // it.
                objIntValueToVisibilityConverter.SetValues("-1,100", false);
                BtnResume.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", objIntValueToVisibilityConverter, objProduct, PropertyType.OBJECT));
                BtnResume.SetBinding(UIElement.FocusableProperty, CommonUtil.GetBinding("DownloadedPercentage", objIntValueToVisibilityConverter, objProduct, PropertyType.OBJECT));

                    ImgGridThumbNailSelect.Source = Resources["SelectDownloadedProduct"] as BitmapImage;
                    // The selection overlay follows the view model's Selected flag.
                    ImgGridThumbNailSelect.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("Selected", objBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));

                // The title and its tooltip are copied from Name once, not bound, so a later
                // rename does not show until the tile is loaded again.
                ListThumbnailTitle.Text = objProduct.Name;
                ListThumbnailTitle.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + ": " + objProduct.Name;

                SetTxtAuthorVisibilityAndText(objProduct);

                // These four properties feed DownloadInfoConverter through one multi-binding, so
                // the percentage label is recomputed whenever any of them changes. The per-source
                // converters are null.
                List<KeyValuePair<string, IValueConverter>> lstSourceBinding = new List<KeyValuePair<string, IValueConverter>>(){
                        new KeyValuePair<string, IValueConverter>("DownloadedPercentage",null),
                        new KeyValuePair<string, IValueConverter>("IsDownloading",null),
                         new KeyValuePair<string, IValueConverter>("IsDownloaded",null),
                         new KeyValuePair<string, IValueConverter>("IsPaused",null)
                    };
                // Folder tiles show the folder label at tab index 14, with a fixed English
                // tooltip.
                if (objProduct.Type == ProductType.FOLDER)
                {
                    FolderText.Visibility = Visibility.Visible;
                    KeyboardNavigation.SetTabIndex(folderLabel, 14);
                    FolderText.ToolTip = "Open Folder";
                    FolderText.Focusable = true;
                }

                // Link-like tiles are EXT_RESOURCE, LINK and LTI_TOOL, or any product whose
                // LaunchToolType is "sso tile" in any letter case. They show the launch link and
                // hide the favourite grid. LaunchToolType must not be null here, or this throws
                // and the tile is hidden by the catch.
                if (objProduct.Type == ProductType.EXT_RESOURCE || objProduct.Type == ProductType.LINK || objProduct.Type == ProductType.LTI_TOOL || objProduct.LaunchToolType.ToLower().Equals("sso tile"))
                {
                    LinkGrid.Visibility = Visibility.Visible;
                    LinkGrid.Focusable = true;
                    FavUnfavGrid.Visibility = Visibility.Hidden;
                }


                // Folders and link-like tiles hide the info, download and favourite buttons. The
                // favourite binding set near the end of this method replaces this local value
                // whenever FavouriteVisibility is true.
                if (objProduct.Type == ProductType.FOLDER || objProduct.Type == ProductType.EXT_RESOURCE || objProduct.Type == ProductType.LINK || objProduct.Type == ProductType.LTI_TOOL || objProduct.LaunchToolType.ToLower().Equals("sso tile"))
                {
                    ProductFooterGrid.Visibility = Visibility.Visible;
                    KeyboardNavigation.SetTabIndex(LinkText, 14);
                    BookInfobtn.Visibility = Visibility.Hidden;
                    BtnDownload.Visibility = Visibility.Hidden;
                    BtnFavorite.Visibility = Visibility.Hidden;

                }
                else
                {
                    ProductFooterGrid.Visibility = Visibility.Visible;
                }

                // With an empty GridImagePath the bitmap is never initialized and the thumbnail
                // stays blank. OnLoad reads the whole file at EndInit, so the file is not kept
                // open. A path that is not absolute throws, and the catch hides the tile.
                BitmapImage myBitmapImage = new BitmapImage();
                if (!string.IsNullOrEmpty(objProduct.GridImagePath))
                {
                    myBitmapImage.BeginInit();
                    myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    myBitmapImage.UriSource = new Uri(objProduct.GridImagePath, UriKind.Absolute);
                    myBitmapImage.EndInit();
                }

                // Low-quality scaling keeps rendering cheap for the many tiles in the grid.
                RenderOptions.SetBitmapScalingMode(myBitmapImage, BitmapScalingMode.LowQuality);
                ImgGridThumbNail.Source = myBitmapImage;
                ImgGridThumbNail.Width = 136;
                ImgGridThumbNail.Height = 176;

                // The busy overlay shows while ShowAnimation is true, the same flag that stops the
                // handlers from executing SelectProduct.
                viewAnimation.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("ShowAnimation", objBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));

                // PSS and PSSX tools (case-insensitive) turn on the password-update option and use
                // their own launch style. Archive and info are taken out of tab order, and the
                // info button loses its focus visual.
                if (objProduct.LaunchToolType.ToLower().Equals("pss") || objProduct.LaunchToolType.ToLower().Equals("pssx"))
                {
                    objProduct.PssUpdatePswdVisibility = true;
                    BtnPss_x.Style= (Style)this.FindResource("PssThumbnailButtonStyle");
                    BtnArchive.Focusable = false;
                    BookInfobtn.Focusable = false;
                    BookInfobtn.FocusVisualStyle = null;
                }
                else if (objProduct.LaunchToolType.ToLower().Equals("sso tile"))
                {
                    BtnPss_x.Content = CommonUtil.GetActualText("LTI_TOOL_LAUNCH_TEXT");
                    BtnPss_x.Style = (Style)this.FindResource("SSOTileThumbnailButtonStyle");
                    BtnArchive.Focusable = false;
                    BookInfobtn.Focusable = false;
                    BookInfobtn.FocusVisualStyle = null;
                }
                // Hidden rather than Collapsed keeps the badge's space in the layout either way.
                if (objProduct.Assigned)
                {
                    GrdAssignedProduct.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    GrdAssignedProduct.Visibility = System.Windows.Visibility.Hidden;
                }
                // The pause grid shows while downloading and the pre-processing image while
                // pre-processing. The progress ring uses the same converter as the resume button.
                GrdPauseDownload.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("IsDownloading", objBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));
                ImgPausePreProcessing.SetBinding(Image.VisibilityProperty, CommonUtil.GetBinding("IsPreProcessing", objBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));
                ProductCircularProgressbar.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("DownloadedPercentage", objIntValueToVisibilityConverter, objProduct, PropertyType.OBJECT));
                // Multi-binding over the four sources listed above.
                LblPercentage.SetBinding(TextBlock.TextProperty, CommonUtil.GetMultiBinding(lstSourceBinding, (DownloadInfoConverter)this.Resources["DownloadInfoConverter"], objProduct, PropertyType.OBJECT));
                // Title and author visibility follows one global ProductsViewModel flag, so it is
                // the same for every tile.
                wpTitleAuthor.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("TitleAuthorVisibility", objBoolToVisibilityConverter, ProductsViewModel.Instance, PropertyType.OBJECT));

                // This converter maps false to Hidden rather than Collapsed, so the expiry text
                // keeps its space when it is not shown.
                BoolToVisibilityConverter objBoolToVisibilityConverterCollapsed = new BoolToVisibilityConverter();
                objBoolToVisibilityConverterCollapsed.Value_False = System.Windows.Visibility.Hidden;
                objBoolToVisibilityConverterCollapsed.Value_True = System.Windows.Visibility.Visible;
                TxtProductExpiry.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("ExpiryPeriod", null, objProduct, PropertyType.OBJECT));
                TxtProductExpiry.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ExpiryPeriodVisibility", objBoolToVisibilityConverterCollapsed, objProduct, PropertyType.OBJECT));

                // Example: Favourite true shows BtnFavorite, and BtnUnFavorite gets the inverse
                // converter's result for the same value. Both bindings are set only when the
                // favourites feature is visible, and they replace any earlier visibility on these
                // buttons.
                if (ComponentVisibilityManager.Instance.FavouriteVisibility)
                {
                    BtnFavorite.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("Favourite", objBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));
                    BtnUnFavorite.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("Favourite", objInverseBoolToVisibilityConverter, objProduct, PropertyType.OBJECT));
                }
            }
            catch (Exception)
            {
                // Any failure during setup hides the tile and stops later visibility changes.
                objProduct.Visible = Visibility.Hidden;
                objProduct.AllowVisibilityChange = false;
            }
        }

        /// <summary>
        /// An empty author collapses the text block so it takes no space. Otherwise the text is the
        /// localized "by" prefix followed by the author.
        /// </summary>
        private void SetTxtAuthorVisibilityAndText(ExploreProductViewModel objProduct)
        {
            if (string.IsNullOrEmpty(objProduct.Author))
            {
                TxtAuthor.Visibility = Visibility.Collapsed;
                return;
            }

            TxtAuthor.Text = CommonUtil.GetActualText("AUTHOR_BY") + objProduct.Author;
        }

        /// <summary>
        /// Each button template is expected to contain a border named "btnBrd". Every such border
        /// found is sized to 22×22.
        /// </summary>
        private void SetProductFooterButtonsBorderHeightAndWidth()
        {
            object InfoBtnBrder = BookInfobtn.Template.FindName("btnBrd", BookInfobtn);
            object FavBtnBrder = BtnFavorite.Template.FindName("btnBrd", BtnFavorite);
            object UnFavBtnBrder = BtnUnFavorite.Template.FindName("btnBrd", BtnUnFavorite);
            object DownloadBtnBrder = BtnDownload.Template.FindName("btnBrd", BtnDownload);
            object ResumeBtnBrder = BtnResume.Template.FindName("btnBrd", BtnResume);
            object CancelBtnBrder = BtnPauseDownload.Template.FindName("btnBrd", BtnPauseDownload);


            SetWidth(InfoBtnBrder as Border);
            SetWidth(FavBtnBrder as Border);
            SetWidth(UnFavBtnBrder as Border);
            SetWidth(DownloadBtnBrder as Border);
            SetWidth(ResumeBtnBrder as Border);
            SetWidth(CancelBtnBrder as Border);
        }

        /// <summary>
        /// A null border, from a missing template part or a failed cast, is skipped.
        /// </summary>
        private void SetWidth(Border border)
        {
            if (border != null)
            {
                border.Width = 22;
                border.Height = 22;
            }
        }

        private void BtnArchive_Click(object sender, RoutedEventArgs e)
        {
            ArchiveBookProduct();
        }

        /// <summary>
        /// Archive the product on click of archive button
        /// </summary>
        private void ArchiveBookProduct()
        {
            ArchiveProduct();
            Keyboard.Focus(ImgGridThumbNail);
            RemoveAnimation();
        }

        /// <summary>
        /// Archive the product on click of archive option
        /// </summary>
        private void ArchiveProduct()
        {
            // The captions are set and MessageBoxManager is registered before any dialog. Each of
            // the three exits (no permission, already archiving, after the prompt) unregisters it
            // again.
            CommonUtil.SetOkCancelButtonText(CommonUtil.GetActualText("ALERT_OK_BUTTON_TEXT"),CommonUtil.GetActualText("CANCEL_BUTTON_TEXT"));
            System.Windows.Forms.MessageBoxManager.Register();

            // Example: UserTypeInJSON "LEARNER" with AllowLearnerToArchive false shows the
            // permission message and archives nothing. Other user-type strings are not restricted
            // by this check.
            if ((!Config.AllowLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("LEARNER")) || (!Config.AllowIndLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER")) ||
           (!Config.AllowIndUserToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_USER")))
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ARCHIVE_PERMISSION_MSG"));
                System.Windows.Forms.MessageBoxManager.Unregister();
                return;
            }
            ExploreProductViewModel objProductVM = (ExploreProductViewModel)this.DataContext;

            // A second archive request while one is running is dropped silently.
            if (objProductVM.Archiving) { System.Windows.Forms.MessageBoxManager.Unregister(); return; }

            // Runs only when the user confirms with OK. It archives through ArchiveVM and
            // deselects the tile.
            Action OkClickAction = () =>
            {
                ArchiveVM.Instance.ArchiveProduct(objProductVM);
                objProductVM.Selected = false;
            };

            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_ARCHIVE_CONTENT_MSG"), MessageBoxButton.OKCancel, OkClickAction);
            
            System.Windows.Forms.MessageBoxManager.Unregister();
        }

        /// <summary>
        /// Set Title height
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListThumbnailTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Caps the title block at 30 pixels. The handler then detaches itself, so only the
            // first size change is capped.
            if (ListThumbnailTitle.ActualHeight > 30)
                ListThumbnailTitle.Height = 30;

            ListThumbnailTitle.SizeChanged -= ListThumbnailTitle_SizeChanged;
        }

        #region Update over Network
        /// <summary>
        /// The handler does not check its sender, so a raise for any product clears this tile's
        /// force-update flag. It then unsubscribes, so only the first raise reaches this instance.
        /// </summary>
        private void OnForceUpdateValueChanged(object sender, EventArgs e)
        {
            if (_objForceUpdateVisibilityConverter != null)
            {
                _objForceUpdateVisibilityConverter.ForceUpdate = false;
            }

            ExploreProductViewModel.ForceUpdateValueChanged -= OnForceUpdateValueChanged;
        }

        /// <summary>
        /// Yes upgrades the product and No opens the current version through SelectProduct. The
        /// prompt appears only when the tile is not busy and the mode is not NORMAL. In NORMAL mode
        /// the product is selected without asking, and a busy tile in another mode does nothing.
        /// </summary>
        private void OptionalUpdate()
        {
            ExploreProductViewModel objExploreProductViewModel = (ExploreProductViewModel)this.DataContext;
            
            if (objExploreProductViewModel.Archiving) { objExploreProductViewModel  = null; return; }
         
            Action YesClickAction = () =>
            {
                // Network availability is checked when Yes is pressed, not before the prompt is
                // shown.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    objExploreProductViewModel = null;
                    return;
                }

                objExploreProductViewModel.UpgradeProduct.Execute(null);
            };

            Action NoClickAction = () =>
            {
                objExploreProductViewModel.SelectProduct.Execute(null);

            };


            if (!objExploreProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.NORMAL)
            {
                CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"),CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                System.Windows.Forms.MessageBoxManager.Register();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, YesClickAction, NoClickAction);
                System.Windows.Forms.MessageBoxManager.Unregister();
            }
            else if (ProductsViewModel.Instance.Mode == ProductMode.NORMAL)
            {
                objExploreProductViewModel.SelectProduct.Execute(null);
            }

            objExploreProductViewModel = null;

        }

        /// <summary>
        /// Unlike OptionalUpdate, only the OK caption is set, confirming runs SelectProduct rather
        /// than UpgradeProduct, and cancel has no action. The mode and busy rules are the same.
        /// </summary>
        private void ForceUpdate()
        {
            ExploreProductViewModel objExploreProductViewModel = (ExploreProductViewModel)this.DataContext;

            if (objExploreProductViewModel.Archiving) { objExploreProductViewModel = null; return; }

            Action YesClickAction = () =>
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    objExploreProductViewModel = null;
                    return;
                }

                objExploreProductViewModel.SelectProduct.Execute(null);

            };

          


            if (!objExploreProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.NORMAL)
            {
                CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
                System.Windows.Forms.MessageBoxManager.Register();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.OKCancel, YesClickAction, null);
                System.Windows.Forms.MessageBoxManager.Unregister();
            }
            else if (ProductsViewModel.Instance.Mode == ProductMode.NORMAL)
            {
                objExploreProductViewModel.SelectProduct.Execute(null);
            }

            objExploreProductViewModel = null;
        }
        #endregion

        /// <summary>
        /// A mouse-up on the optional-update strip opens the optional-update prompt.
        /// </summary>
        private void GrdOptionalUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OptionalUpdate();
        }


        /// <summary>
        /// A mouse-up on the force-update strip opens the force-update prompt.
        /// </summary>
        private void GrdForceUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ForceUpdate();
        }

        private void BtnInfo_Click(object sender, RoutedEventArgs e)
        {
            ShowBookInfo();
        }

        /// <summary>
        /// The guard here reads ExploreProductsViewModel.Instance, not ProductsViewModel as
        /// BookInfoOrDownloadOrLaunch does. With no DisplayBookInfo subscriber nothing happens, and
        /// the modified date is not updated either.
        /// </summary>
        public void ShowBookInfo()
        {
            if (ExploreProductsViewModel.Instance.ProductsManipulation || FiltersViewModel.Instance.FilterManipulation) return;

            if (DisplayBookInfo != null)
            {
                ExploreProductViewModel objExploreProductVM = (ExploreProductViewModel)this.DataContext;               
                if (objExploreProductVM != null)
                {
                    ExploreBookInfoViewModel.Instance.InitiateValues(objExploreProductVM);
                    // For every product except the one with ID "help", opening book info stamps
                    // the current time as its modified date, both in the view model and in the
                    // database.
                    if (objExploreProductVM.ID != "help")
                    {
                        objExploreProductVM.ModifiedDate = CommonUtil.GetCurrentDateTime();
                        DatabaseManager.Instance.UpdateModifiedDate(objExploreProductVM.ID, objExploreProductVM.ModifiedDate);
                    }
                }
                DisplayBookInfo(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Public cleanup, separate from Unloaded. It removes the static subscription so the event
        /// no longer holds this tile, clears the bindings made in Loaded on the listed elements,
        /// and drops the DataContext.
        /// </summary>
        public void Dispose()
        {
            ExploreProductViewModel.ForceUpdateValueChanged -= OnForceUpdateValueChanged;
            ListThumbnailTitle.SizeChanged -= ListThumbnailTitle_SizeChanged;
            BindingOperations.ClearAllBindings(BtnArchive);
            BindingOperations.ClearAllBindings(BtnDownload);
            BindingOperations.ClearAllBindings(BtnFavorite);
            BindingOperations.ClearAllBindings(BtnPauseDownload);
            BindingOperations.ClearAllBindings(BtnArchive);
            BindingOperations.ClearAllBindings(ProductCircularProgressbar);

            BindingOperations.ClearAllBindings(ImgGridThumbNailSelect);
            BindingOperations.ClearAllBindings(viewAnimation);
            BindingOperations.ClearAllBindings(this);
            DataContext = null;
        }



        /// <summary>
        /// The tooltip is rebuilt from the current Name each time the pointer enters the shelf.
        /// </summary>
        private void GridShelf_MouseEnter(object sender, MouseEventArgs e)
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            GridShelf.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
        }

        /// <summary>
        /// The tooltip is rebuilt on leave as well, but only while a view model is still set.
        /// </summary>
        private void GridShelf_MouseLeave(object sender, MouseEventArgs e)
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            if (objProduct != null)
            {
                GridShelf.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
            }
        }

        /// <summary>
        /// While downloading, the tooltip shows progress, for example the localized downloading
        /// text followed by ": 42%", and there is no zoom. Otherwise the tile zooms and shows its
        /// title.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            if (objProduct != null)
            {
                if (objProduct.IsDownloading)
                {
                    Clickable.ToolTip = CommonUtil.GetActualText("DOWNLOADING_TEXT") +": " + objProduct.DownloadedPercentage.ToString() + "%";
                }
                else
                {
                    Addanimation();
                    Clickable.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
                }

            }
        }

        /// <summary>
        /// Leaving the clickable area undoes the hover zoom.
        /// </summary>
        private void Clickable_MouseLeave(object sender, MouseEventArgs e)
        {
            RemoveAnimation();
        }



        /// <summary>
        /// The zoom happens only for a ready product (downloaded, extracted, not pre-processing) or
        /// one with a pending update. Each call installs a new ScaleTransform animating 1.0 to 1.05
        /// over 0.4 s about the centre, for example (68, 88) on a 136×176 image, and the scale is
        /// held at 1.05 after the animation ends.
        /// </summary>
        public void Addanimation()
        {
            ExploreProductViewModel objProduct;
            objProduct = (ExploreProductViewModel)this.DataContext;
            if (objProduct != null)
            {
                GridThumbnailBorder.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
                if ((objProduct.IsDownloaded && !objProduct.IsPreProcessing && objProduct.IsProductExtracted)
                    || (objProduct.ForceUpdate || objProduct.OptionalUpdate))
                {
                    foc.Visibility = Visibility.Visible;
                    DoubleAnimation scalexyani = new DoubleAnimation(1.0, 1.05, new Duration(TimeSpan.FromSeconds(.4)));
                    ScaleTransform mystransform = new ScaleTransform();
                    ImgGridThumbNail.RenderTransform = mystransform;
                    mystransform.CenterX = ImgGridThumbNail.ActualWidth / 2;
                    mystransform.CenterY = ImgGridThumbNail.ActualHeight / 2;
                    AnimationClock animock = scalexyani.CreateClock();
                    mystransform.ApplyAnimationClock(ScaleTransform.ScaleXProperty, animock);
                    mystransform.ApplyAnimationClock(ScaleTransform.ScaleYProperty, animock);
                }
            }
        }



        /// <summary>
        /// Uses the same readiness test as Addanimation. It installs a fresh transform animating
        /// 1.0 to 1.0, so the image returns to normal size at once, and the focus marker is hidden.
        /// </summary>
        public void RemoveAnimation()
        {
            ExploreProductViewModel objProduct;
            objProduct = (ExploreProductViewModel)this.DataContext;
            if (objProduct != null)
            {
                GridThumbnailBorder.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
                if ((objProduct.IsDownloaded && !objProduct.IsPreProcessing && objProduct.IsProductExtracted)
                    || (objProduct.ForceUpdate || objProduct.OptionalUpdate))
                {

                    foc.Visibility = Visibility.Hidden;

                    DoubleAnimation scalexyani = new DoubleAnimation(1.0, 1.0, new Duration(TimeSpan.FromSeconds(.6)));
                    ScaleTransform mystransform = new ScaleTransform();
                    ImgGridThumbNail.RenderTransform = mystransform;
                    mystransform.CenterX = 0;
                    mystransform.CenterY = 0;
                    AnimationClock animock = scalexyani.CreateClock();
                    mystransform.ApplyAnimationClock(ScaleTransform.ScaleXProperty, animock);
                    mystransform.ApplyAnimationClock(ScaleTransform.ScaleYProperty, animock);
                }
            }
        }

        /// <summary>
        /// Enter or Space here calls Thumbnailclicked directly, skipping the guards and theme
        /// checks that a mouse-up on the same area goes through.
        /// </summary>
        private void Clickable_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                Thumbnailclicked();
            }
        }

        /// <summary>
        /// Keyboard focus gets the same zoom as mouse hover.
        /// </summary>
        private void Clickable_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Addanimation();            
        }

        /// <summary>
        /// Losing keyboard focus undoes the zoom.
        /// </summary>
        private void Clickable_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RemoveAnimation();
        }

        /// <summary>
        /// Link label clicks and keys go straight to Thumbnailclicked.
        /// </summary>
        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Thumbnailclicked();
        }

        private void Label_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                Thumbnailclicked();
            }
        }

        /// <summary>
        /// Folder label clicks and keys also go straight to Thumbnailclicked.
        /// </summary>
        private void FolderLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Thumbnailclicked();
        }

        private void FolderLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
                {
                Thumbnailclicked();
            }
        }

        /// <summary>
        /// Set Keyboard focus to product image when focus moves from textblock to imagebox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPauseDownload_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Once the product is downloaded, focus leaving the pause button goes back to the
            // thumbnail.
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            if ((objProduct != null) && (objProduct.IsDownloaded))
            {
                Keyboard.Focus(ImgGridThumbNail);
            }
        }

        /// <summary>
        /// Set Keyboard focus on product image and display automation text 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGridThumbNail_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Example: Name "A", Author "B", DownloadedPercentage 40 gives "Book TitleAAuthored
            // ByB40Percentage Downloaded". A negative percentage is reported as 0.
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            if (objProduct != null)
            {
                if (objProduct.IsProductExtracted)
                {
                    AutomationProperties.SetHelpText(ImgGridThumbNail, "Book Title" + objProduct.Name + "Authored By" + objProduct.Author + "Download Completed");
                }
                else
                {
                    if (objProduct.DownloadedPercentage < 0)
                    {
                        AutomationProperties.SetHelpText(ImgGridThumbNail, "Book Title" + objProduct.Name + "Authored By" + objProduct.Author + (0).ToString() + "Percentage Downloaded");
                    }
                    else
                    {
                        AutomationProperties.SetHelpText(ImgGridThumbNail, "Book Title" + objProduct.Name + "Authored By" + objProduct.Author + objProduct.DownloadedPercentage.ToString() + "Percentage Downloaded");
                    }

                }
            }
        }

        /// <summary>
        /// Initiate process when enter key is pressed on image box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGridThumbNail_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space on the thumbnail takes the same full path as a mouse-up on the
            // clickable area.
            if(e.Key==Key.Enter || e.Key==Key.Space)
            {
                BookInfoOrDownloadOrLaunch();
            }
        }

        /// <summary>
        /// Resume runs SelectProduct unless the tile is busy. Unlike pause, it does not move focus.
        /// </summary>
        private void BtnResume_Click(object sender, RoutedEventArgs e)
        {
            ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
            }
        }

        private void BtnFavorite_Click(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke is synchronous, so the toggle has finished by the time the click
            // handler returns.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { AddUpdateFavaourite(); }));

        }

        /// <summary>
        /// The flag is flipped first and the wait popup shown, then the change is saved. The
        /// library list is then synced: favouriting a product that is not in it stores and adds it,
        /// while unfavouriting only updates an existing entry. The popup is reset only in the
        /// catch.
        /// </summary>
        private void AddUpdateFavaourite()
        {
            try
            {
                ExploreProductViewModel objProduct = (ExploreProductViewModel)this.DataContext;
                if (objProduct != null)
                {
                    string productId = objProduct.ID;
                    objProduct.Favourite = !objProduct.Favourite;

                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    objProduct.AddUpdateFavorite(productId, objProduct.Favourite);

                    if (objProduct.Favourite)
                    {
                        if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == productId) != null)
                        {
                            ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == productId).Favourite = objProduct.Favourite;
                        }
                        else
                        {
                            objProduct.AddProductDetailsForLibraryInDB(objProduct.Product);
                            ProductsViewModel.Instance.AddProduct(objProduct.Product);
                        }
                    }
                    else
                    {
                        // A product that is not in ProductsViewModel.Instance.Products is left out.
                        var libraryProduct = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == productId);
                        if (libraryProduct != null)
                        {
                            libraryProduct.Favourite = objProduct.Favourite;
                        }
                    }

                    objProduct.AddUpdateExploreUserProductInfo(objProduct.Product);
                    objProduct.AddUpdateProductFavouriteInfoInProductsInDB(objProduct.Product);
                    // On the favourites sub-tab (case-insensitive), the tile is removed from the
                    // explore list after either toggle.
                    if (Config.SubTab.ToLower() == "favourite")
                    {
                        ExploreProductsViewModel.Instance.RemoveProducts(objProduct.ID);
                    }
                }

            }

            catch (Exception ex)
            {
                // On failure the wait popup is cleared and the error logged. Favourite keeps the
                // value it was flipped to.
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
                PopupViewModel.Instance.ShowAnimation = false;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProduct.xaml :: AddUpdateFavaourite() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Subscription happens only in the constructor, so a tile that is unloaded and then loaded
        /// again no longer receives ForceUpdateValueChanged.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ExploreProductViewModel.ForceUpdateValueChanged -= OnForceUpdateValueChanged;
        }
    }
}
