/*
 * Renders one library product tile whose DataContext is a ProductViewModel, and turns clicks, key
 * presses and focus changes into view-model commands or static events that host screens listen
 * for. On load it binds download progress, selection and favourite state to the visibility of
 * buttons and the progress ring, then hides footer controls by product type. A click, or
 * Enter/Space on the thumbnail, runs BookInfoOrDownloadOrLaunch: it may refresh a themed download
 * and check the reader theme, then PerformAction picks the course contents, a direct open or the
 * book-info panel. The force-update converter is kept in a field so the static
 * ForceUpdateValueChanged event can reach it, and Dispose detaches static handlers and bindings.
 */
using CefSharp;
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace evranex.com.magic.view
{
    public partial class Product : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Created in UserControl_Loaded and kept so OnForceUpdateValueChanged can switch its
        /// ForceUpdate flag off later; stays null until Loaded gets past its setup steps with a
        /// ProductViewModel.
        /// </summary>
        private ForceUpdateVisibilityConverter _objForceUpdateVisibilityConverter;

        /// <summary>
        /// Static, so every tile raises the same event with a null sender; ShowBookInfo loads the
        /// product into BookInfoViewModel.Instance before raising it, and subscribers read it from
        /// there.
        /// </summary>
        public static event EventHandler DisplayBookInfo;

        /// <summary>
        /// Raised by Thumbnailclicked for FOLDER products, before any check for the folder's
        /// children.
        /// </summary>
        public static event EventHandler DisplayFolder;

        /// <summary>
        /// Raised right after DisplayFolder when the loaded product list holds no product whose
        /// Parent equals this folder's ID.
        /// </summary>
        public static event EventHandler DisplayFolderNA;

        /// <summary>
        /// Raised by OnCourseClick with an ObjectDataEventArgs whose Data is this tile's view
        /// model, so the handler knows which course to show.
        /// </summary>
        public static event EventHandler DisplayCourseToc;

        public Product()
        {
            InitializeComponent();
            // Static event: the subscription keeps this control reachable until Dispose removes
            // it.
            ProductViewModel.ForceUpdateValueChanged += OnForceUpdateValueChanged;
            // Labels and tooltips are localized text looked up by key; they are set once and do
            // not follow a later language change.
            authorByRunBlock.Text = CommonUtil.GetActualText("AUTHOR_BY");
            BtnArchive.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_DELETE_CONTENT");
            BtnPauseDownload.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_PAUSE_OR_CANCEL_DOWNLOAD");
            BtnResume.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_RESUME_DOWNLOAD");
            BtnDownload.ToolTip = CommonUtil.GetActualText("CLICK_OR_TAP_ENTER_TO_START_DOWNLOAD");
            KeaCourseText.ToolTip = CommonUtil.GetActualText("COURSE_TABLE_OF_CONTENTS_LABEL");
            KeaCourseText.Content = CommonUtil.GetActualText("COURSE_TABLE_OF_CONTENTS_LABEL");
            folderLabel.Content = CommonUtil.GetActualText("LIBRARY_OPEN_FOLDER_BUTTON_TEXT");
            LinkText.Content = CommonUtil.GetActualText("LINK_LAUNCH_TEXT");
            LinkText.ToolTip = CommonUtil.GetActualText("LINK_LAUNCH_TEXT");
            BtnFavorite.ToolTip = CommonUtil.GetActualText("OPTION_FAVORITE_LABEL");
            LblAssignedProduct.Content = CommonUtil.GetActualText("PRODUCT_DETAIL_ASSIGNED_LABEL_TEXT");
            BookInfobtn.ToolTip = CommonUtil.GetActualText("PRODUCT_DETAIL_BOOK_DETAILS_HEADER_TEXT");
            BtnUnFavorite.ToolTip = CommonUtil.GetActualText("PRODUCT_DETAIL_MARK_AS_FAVORITE_TEXT");
        }

        private void Clickable_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse release on the clickable area takes the same guarded route as Enter/Space on
            // the thumbnail.
            BookInfoOrDownloadOrLaunch();
        }

        private void OnDonwloadClick()
        {
            // EBOOK products only get a feature-availability message. For other types
            // SelectProduct runs unless an animation is showing, then the pause button is shown
            // and focused while Resume loses focusability, so Tab lands on the control for the
            // current download step.
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (objProduct.Type == ProductType.EBOOK)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("FEATURE_AVAILABILITY_TEXT"));
                return;
            }
            // When ShowAnimation is set the command is skipped, but the pause button is still
            // shown and focused below.
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
                Keyboard.Focus(ImgGridThumbNail);
            }
            BtnPauseDownload.Visibility = Visibility.Visible;
            BtnPauseDownload.Focusable = true;
            BtnResume.Focusable = false;
            Keyboard.Focus(BtnPauseDownload);
        }

        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            OnDonwloadClick();
        }

        private void BtnPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            // Runs SelectProduct, the same command behind the download and resume buttons, then
            // swaps focusability so keyboard focus moves from the pause button to BtnResume.
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
            }

            BtnPauseDownload.Focusable = false;
            BtnResume.Focusable = true;
            Keyboard.Focus(BtnResume);
        }

        private void BookInfoOrDownloadOrLaunch()
        {
            // The outer try logs anything not caught inside, including a DataContext that is not a
            // ProductViewModel.
            try
            {
                ProductViewModel objProduct = (this.DataContext as ProductViewModel);
                //Check if product is getting added or deleted , if yes return.
                if (ProductsViewModel.Instance.ProductsManipulation
                    || FiltersViewModel.Instance.FilterManipulation
                    || objProduct.IsPreProcessing
                    )
                    return;
                
                // Theme preparation has its own try: if it throws, the error is logged and
                // PerformAction still runs with whatever objProduct holds at that point.
                try
                {
                    // A fully downloaded product on the "themed" path (compared
                    // case-insensitively) is swapped for the object UpdateDownloadedProduct
                    // returns. For example DownloadedPercentage 100 with ProductPath "Themed" is
                    // swapped, and every check below uses the swapped object.
                    if (objProduct.DownloadedPercentage == 100 && objProduct.ProductPath != null && objProduct.ProductPath.ToLower().Equals("themed"))
                    {
                        objProduct = ProductsViewModel.Instance.UpdateDownloadedProduct(objProduct, objProduct.ID);
                    }
                    // Only downloaded BOOK products off the themed path need a reader theme; if
                    // the theme is missing, an alert shows and PerformAction is never reached. A
                    // null ProductPath throws here, is logged by the inner catch, and
                    // PerformAction still runs.
                    if (objProduct.IsDownloaded && objProduct.Type.Equals(ProductType.BOOK) && !objProduct.ProductPath.ToLower().Equals("themed"))
                    {
                        if (!objProduct.CheckTheme())
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_READER_THEME_NOT_FOUND_MSG"));
                            return;
                        }
                        objProduct.UpdateThemeDownloadCompleteStatus();
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "Product.xaml.cs :: BookInfoOrDownloadOrLaunch1() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
                PerformAction(objProduct);
            }
            catch(Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Product.xaml.cs :: BookInfoOrDownloadOrLaunch2() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Order matters: a course always goes to its table of contents, even when extracted.
        /// Links and folders open without being extracted, and anything else not yet extracted
        /// shows book info.
        /// </summary>
        private void PerformAction(ProductViewModel objProduct)
        {
            if (objProduct.Type == ProductType.COURSE)
            {
                OnCourseClick();
            }
            else if (objProduct.IsProductExtracted || objProduct.Type == ProductType.LINK || objProduct.Type == ProductType.FOLDER)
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
            // Focus goes to the thumbnail first, so keyboard focus stays on this tile whatever the
            // action opens.
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            Keyboard.Focus(ImgGridThumbNail);
            // Compares the enum's name, which matches ProductType.FOLDER.
            if (objProduct.Type.ToString() == "FOLDER")
            {
                DisplayFolder?.Invoke(null, EventArgs.Empty);
                if (ProductsViewModel.Instance.Products != null)
                {
                    IEnumerable<ProductViewModel> productVMs = ProductsViewModel.Instance.Products.Where(p => p.Parent == objProduct.ID);
                    // Where never returns null, so the emptiness test alone decides whether the
                    // folder is reported as having no content.
                    if (productVMs == null || !productVMs.Any())
                    {
                        DisplayFolderNA?.Invoke(null, EventArgs.Empty);
                    }
                }
            }

            // Runs for every product type, folders included, unless an animation is already
            // showing.
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Does nothing when the DataContext is not a ProductViewModel; any exception during
            // the setup below hides the tile instead.
            ProductViewModel objProduct = this.DataContext as ProductViewModel;

            if (objProduct == null)
                return;

            try
            {
                // The converters are this control's resources. The bool converter is reset here to
                // map true to Visible and false to Collapsed before any binding below uses it.
                BoolToVisibilityConverter conBoolVisibility = this.Resources["BoolToVisibilityConverter"] as BoolToVisibilityConverter;

                conBoolVisibility.Value_False = Visibility.Collapsed;
                conBoolVisibility.Value_True = Visibility.Visible;

                InverseBoolToVisibilityConverter conInvBoolVisibility = this.Resources["InverseBoolToVisibilityConverter"] as InverseBoolToVisibilityConverter;
                IntValueToVisibilityConverter conIntVisibility = this.Resources["IntValueToVisibilityConverter"] as IntValueToVisibilityConverter;

                // The automation name is fixed English text, not looked up by key like the other
                // labels.
                BtnPauseDownload.SetValue(AutomationProperties.NameProperty, "Cancel Download");
                
                // The favourite grid and button first follow the global FavouriteVisibility flag,
                // so all tiles toggle together; type-specific code below may set Visibility
                // directly, and BtnFavorite is bound again further down.
                fvrtGrid.SetBinding(Grid.VisibilityProperty,
                    CommonUtil.GetBinding("FavouriteVisibility",
                    conBoolVisibility,
                    ComponentVisibilityManager.Instance,
                    PropertyType.OBJECT));

                BtnFavorite.SetBinding(Button.VisibilityProperty,
                    CommonUtil.GetBinding("FavouriteVisibility",
                    conBoolVisibility,
                    ComponentVisibilityManager.Instance,
                    PropertyType.OBJECT));

                // In the explore view the footer button borders are shrunk to 22 by 22; otherwise
                // the book-info button is pushed right and the download grid left.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    SetProductFooterButtonsBorderHeightAndWidth();
                }
                else
                {
                    BookInfobtn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    downloadGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                }


                // A separate instance, so its settings don't clash with the shared
                // conIntVisibility resource, which is set up differently below.
                IntValueToVisibilityConverter conIntVisibilityMinus1 = new IntValueToVisibilityConverter();
                conIntVisibilityMinus1.SetValues("-1", true);

                BtnDownload.SetBinding(Button.VisibilityProperty,
                   CommonUtil.GetBinding("DownloadedPercentage",
                   conIntVisibilityMinus1,
                   objProduct,
                   PropertyType.OBJECT));

                // Set up like the download converter and seeded with the product's ForceUpdate
                // flag; kept in the field so the static update event can clear that flag later.
                ForceUpdateVisibilityConverter conForceUpdateVisibilityMinus1 = new ForceUpdateVisibilityConverter();
                conForceUpdateVisibilityMinus1.SetValues("-1", true);
                conForceUpdateVisibilityMinus1.ForceUpdate = objProduct.ForceUpdate;

                LblForceUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT").ToUpper();
                LblOptionalUpdate.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT").ToUpper();

                _objForceUpdateVisibilityConverter = conForceUpdateVisibilityMinus1;

                // conIntVisibility is the shared resource instance, so these settings apply to
                // every binding that uses it: Resume's visibility and focusability and the
                // progress ring.
                conIntVisibility.SetValues("-1,100", false);

                BtnResume.SetBinding(Button.VisibilityProperty,
                    CommonUtil.GetBinding("DownloadedPercentage",
                    conIntVisibility,
                    objProduct,
                    PropertyType.OBJECT));

                BtnResume.SetBinding(Button.FocusableProperty,
                    CommonUtil.GetBinding("DownloadedPercentage",
                    conIntVisibility,
                    objProduct,
                    PropertyType.OBJECT));

                ImgGridThumbNailSelect.SetBinding(Image.VisibilityProperty,
                    CommonUtil.GetBinding("Selected",
                    conBoolVisibility,
                    objProduct,
                    PropertyType.OBJECT));
                // Copied once rather than bound, so a later change to these levels on the view
                // model is not shown. For example ReadingLevel "650L" shows as "Lexile 650L".
                TxtGuidedReadingLevel.Text = objProduct.GuidedReadingLevel;
                TxtReadingLevel.Text = $"Lexile {objProduct.ReadingLevel}";

                // Each entry pairs a view-model property path with its own converter, none here;
                // the DownloadInfoConverter resource combines all four values into LblPercentage's
                // text.
                List<KeyValuePair<string, IValueConverter>> multiBindings = new List<KeyValuePair<string, IValueConverter>>()
                {
                    new KeyValuePair<string, IValueConverter>("DownloadedPercentage",null),
                    new KeyValuePair<string, IValueConverter>("IsDownloading", null),
                    new KeyValuePair<string, IValueConverter>("IsDownloaded", null),
                    new KeyValuePair<string, IValueConverter>("IsPaused", null)
                };

                // A null LaunchToolType throws at either "sso tile" test, and the catch below then
                // hides the whole tile.
                if (objProduct.Type == ProductType.RESOURCE
                    || objProduct.Type == ProductType.ASSESSMENT_TOOL
                    || objProduct.Type == ProductType.COMPONENT_MEDIA
                    || objProduct.LaunchToolType.ToLower().Equals("sso tile")
                    || objProduct.Type == ProductType.COURSE)
                {
                    fvrtGrid.Visibility = Visibility.Collapsed;
                }

                // Courses also hide the favourite button and show the course contents grid.
                if (objProduct.Type == ProductType.COURSE)
                {
                    BtnFavorite.Visibility = Visibility.Collapsed;
                    KeaCourseGrid.Visibility = Visibility.Visible;
                }

                // The footer is visible in both branches; only these link-like types also hide the
                // download and favourite buttons and get a tab index on LinkText.
                if (objProduct.Type == ProductType.LINK ||
                    objProduct.Type == ProductType.COURSE ||
                    objProduct.Type == ProductType.RESOURCE ||
                    objProduct.Type == ProductType.ASSESSMENT_TOOL ||
                    objProduct.Type == ProductType.COMPONENT_MEDIA ||
                    objProduct.LaunchToolType.ToLower().Equals("sso tile"))
                {
                    ProductFooterGrid.Visibility = Visibility.Visible;
                    // A course opens through its contents label instead.
                    LinkGrid.Visibility = objProduct.Type == ProductType.COURSE ? Visibility.Collapsed : Visibility.Visible;

                    KeyboardNavigation.SetTabIndex(LinkText, 14);

                    BtnDownload.Visibility = Visibility.Collapsed;
                    BtnFavorite.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ProductFooterGrid.Visibility = Visibility.Visible;
                }

                // Static event, so the subscription keeps this control reachable until Dispose
                // removes it.
                ProductViewModel.Download_Completed += ProductViewModel_Download_Completed;

                ProductCircularProgressbar.SetBinding(Grid.VisibilityProperty,
                    CommonUtil.GetBinding("DownloadedPercentage",
                    conIntVisibility,
                    objProduct,
                    PropertyType.OBJECT));

                // LblPercentage text is recomputed whenever any of the four download properties
                // changes.
                LblPercentage.SetBinding(TextBlock.TextProperty,
                    CommonUtil.GetMultiBinding(multiBindings,
                    (this.Resources["DownloadInfoConverter"] as DownloadInfoConverter),
                    objProduct,
                    PropertyType.OBJECT));

                // Title and author panel visibility follows the global ProductsViewModel flag, so
                // all tiles toggle together.
                wpTitleAuthor.SetBinding(WrapPanel.VisibilityProperty,
                    CommonUtil.GetBinding("TitleAuthorVisibility",
                    conBoolVisibility,
                    ProductsViewModel.Instance,
                    PropertyType.OBJECT));

                // SetBinding replaces any local value, so when favourites are enabled these
                // bindings override the Collapsed set above for courses and link-like types.
                // BtnUnFavorite uses the inverse converter on the same Favourite property.
                if (ComponentVisibilityManager.Instance.FavouriteVisibility)
                {

                    BtnFavorite.SetBinding(Button.VisibilityProperty, CommonUtil.GetBinding("Favourite",
                        conBoolVisibility, objProduct, PropertyType.OBJECT));

                    BtnUnFavorite.SetBinding(Button.VisibilityProperty, CommonUtil.GetBinding("Favourite",
                        conInvBoolVisibility, objProduct, PropertyType.OBJECT));
                }
            }
            catch (Exception)
            {
                // Any setup failure collapses the tile and locks its visibility so other code
                // cannot show it again.
                objProduct.Visible = Visibility.Collapsed;
                objProduct.AllowVisibilityChange = false;
            }
        }

        private void SetProductFooterButtonsBorderHeightAndWidth()
        {
            // Each button's template part named "btnBrd" is looked up. A part that is missing, or
            // not a Border, comes back null and SetWidth skips it.
            var bookInfoBorderElement = BookInfobtn.Template.FindName("btnBrd", BookInfobtn);
            var favBorderElement = BtnFavorite.Template.FindName("btnBrd", BtnFavorite);
            var unFavBorderElement = BtnUnFavorite.Template.FindName("btnBrd", BtnUnFavorite);
            var downloadElement = BtnDownload.Template.FindName("btnBrd", BtnDownload);
            var resumeElement = BtnResume.Template.FindName("btnBrd", BtnResume);
            var pauseElement = BtnPauseDownload.Template.FindName("btnBrd", BtnPauseDownload);

            SetWidth(bookInfoBorderElement as Border);
            SetWidth(favBorderElement as Border);
            SetWidth(unFavBorderElement as Border);
            SetWidth(downloadElement as Border);
            SetWidth(resumeElement as Border);
            SetWidth(pauseElement as Border);
        }

        private void SetWidth(Border border)
        {
            // Null is skipped, so a button whose template lacks the part keeps its size; otherwise
            // both sides become 22.
            if (border != null)
            {
                border.Width = 22;
                border.Height = 22;
            }
        }

        private void ProductViewModel_Download_Completed(object sender, EventArgs e)
        {
        }

        private void BtnArchive_Click(object sender, RoutedEventArgs e)
        {
            // After the archive prompt, focus returns to the thumbnail and any hover scale is
            // cleared.
            ArchiveProduct();
            Keyboard.Focus(ImgGridThumbNail);
            RemoveAnimation();
        }

        private void ArchiveProduct()
        {
            // The custom OK/Cancel text applies only between Register and Unregister, so each
            // return path below unregisters before leaving.
            CommonUtil.SetOkCancelButtonText(CommonUtil.GetActualText("ALERT_OK_BUTTON_TEXT"),
                                             CommonUtil.GetActualText("CANCEL_BUTTON_TEXT"));
            System.Windows.Forms.MessageBoxManager.Register();
            // && binds tighter than ||, so the first clause reads (archiving not allowed for
            // learners AND user type "LEARNER"). For example an "IND_USER" with
            // AllowIndUserToArchive false gets the permission message; user types outside these
            // three are never blocked here.
            if(!Config.AllowLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") 
                            || (!Config.AllowIndLearnerToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_LEARNER"))
                            || (!Config.AllowIndUserToArchive && LoginVM.Instance.UserTypeInJSON.Equals("IND_USER")))
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ARCHIVE_PERMISSION_MSG"));
                System.Windows.Forms.MessageBoxManager.Unregister();
                return ;
            }
            ProductViewModel objProductVM = (this.DataContext as ProductViewModel);
            // An archive already running for this product makes the click do nothing.
            if (objProductVM.Archiving)
            {
                System.Windows.Forms.MessageBoxManager.Unregister();
                return;
            }
            // Passed to ShowMessage as the callback for the OK/Cancel prompt; it archives the
            // product and deselects it.
            Action archiveProduct = new Action(() =>
            {
                ArchiveVM.Instance.ArchiveProduct(objProductVM);
                objProductVM.Selected = false;
            });
            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_ARCHIVE_CONTENT_MSG"), MessageBoxButton.OKCancel, archiveProduct);
            System.Windows.Forms.MessageBoxManager.Unregister();
        }

        private void ListThumbnailTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Caps the title at 30 pixels on its first size change, then unsubscribes so it runs
            // once. For example ActualHeight 45 becomes Height 30; ActualHeight 20 is left alone,
            // but the handler still unsubscribes.
            if (ListThumbnailTitle.ActualHeight > 30.0)
            {
                ListThumbnailTitle.Height = 30.0;
            }

            ListThumbnailTitle.SizeChanged -= ListThumbnailTitle_SizeChanged;
        }

        private void OnForceUpdateValueChanged(object sender, EventArgs e)
        {
            // The event is static, so every loaded tile clears its own converter's flag whichever
            // product raised it; tiles not yet loaded have no converter and skip this.
            if (_objForceUpdateVisibilityConverter != null)
            {
                _objForceUpdateVisibilityConverter.ForceUpdate = false;
            }

        }

        private void OptionalUpdate()
        {
            // Nothing happens while the product is archiving. Outside ONLINE mode and with no
            // animation, a Yes/No prompt with update and not-now labels offers upgradeProduct and
            // notNow; in ONLINE mode SelectProduct runs at once with no prompt.
            ProductViewModel objProductViewModel = (this.DataContext as ProductViewModel);
            if (objProductViewModel.Archiving)
            {
                objProductViewModel = null;
                return;
            }

            Action upgradeProduct = new Action(() =>
            {
                // Network availability is checked inside the action, so it is judged when the
                // update is chosen, not when the prompt opens.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    objProductViewModel = null;
                    return;
                }
                objProductViewModel.UpgradeProduct.Execute(null);
            });

            Action notNow = new Action(() =>
            {
                objProductViewModel.SelectProduct.Execute(null);
            });

            // Outside ONLINE mode with an animation showing, neither branch runs and the click has
            // no effect.
            if (!objProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.ONLINE)
            {
                CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"),
                                             CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
                System.Windows.Forms.MessageBoxManager.Register();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"),
                    MessageBoxButton.YesNo, upgradeProduct, notNow);
                System.Windows.Forms.MessageBoxManager.Unregister();
            }
            else if(ProductsViewModel.Instance.Mode== ProductMode.ONLINE)
            {
                objProductViewModel.SelectProduct.Execute(null);
            }

            objProductViewModel = null;
        }

        private void ForceUpdate()
        {
            // Follows the same pattern as OptionalUpdate, but the prompt has one relabelled OK
            // button, the accepted action runs SelectProduct instead of UpgradeProduct, and no
            // action is given for Cancel.
            ProductViewModel objProductViewModel = (this.DataContext as ProductViewModel);
            if (objProductViewModel.Archiving)
            {
                objProductViewModel = null;
                return;
            }

            Action UpgradeProduct = new Action(() =>
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    objProductViewModel = null;
                    return;
                }
                objProductViewModel.SelectProduct.Execute(null);
            });

            if (!objProductViewModel.ShowAnimation && ProductsViewModel.Instance.Mode != ProductMode.ONLINE)
            {
                CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
                System.Windows.Forms.MessageBoxManager.Register();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"),
                    MessageBoxButton.OKCancel, UpgradeProduct, null);
                System.Windows.Forms.MessageBoxManager.Unregister();
            }
            else if (ProductsViewModel.Instance.Mode == ProductMode.ONLINE)
            { 
                objProductViewModel.SelectProduct.Execute(null);
            }
           
            objProductViewModel = null;
        }

        private void GrdOptionalUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OptionalUpdate();
        }

        private void GrdForceUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ForceUpdate();
        }

        private void BtnInfo_Click(object sender, RoutedEventArgs e)
        {
            ShowBookInfo();
        }

        public void ShowBookInfo()
        {
            // Returns while products or filters are being manipulated, and does nothing at all
            // when no one subscribes to DisplayBookInfo, so the modified date is only updated when
            // a panel will show.
            if (ProductsViewModel.Instance.ProductsManipulation
            || FiltersViewModel.Instance.FilterManipulation)
                return;

            if (DisplayBookInfo != null)
            {
                ProductViewModel objPvm = (this.DataContext as ProductViewModel);

                if (objPvm != null)
                {
                    BookInfoViewModel.Instance.InitiateValues(objPvm);
                    // Every product except the one with ID "help" gets its ModifiedDate set to
                    // now, both on the view model and in the database.
                    if (objPvm.ID != "help")
                    {
                        objPvm.ModifiedDate = CommonUtil.GetCurrentDateTime();
                        DatabaseManager.Instance.UpdateModifiedDate(objPvm.ID, objPvm.ModifiedDate);
                    }
                }
                // Raised even when the DataContext is not a ProductViewModel; the panel then shows
                // whatever BookInfoViewModel already held.
                DisplayBookInfo(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A plain public method, not called by WPF; the owner must call it. It detaches the static
        /// handlers so the control can be collected, clears bindings, and nulls DataContext so
        /// handlers that read it afterwards see null.
        /// </summary>
        public void Dispose()
        {
            ProductViewModel.ForceUpdateValueChanged -= OnForceUpdateValueChanged;
            ListThumbnailTitle.SizeChanged -= ListThumbnailTitle_SizeChanged;

            ProductViewModel.Download_Completed -= ProductViewModel_Download_Completed;

            BindingOperations.ClearAllBindings(BtnArchive);
            BindingOperations.ClearAllBindings(BtnDownload);
            BindingOperations.ClearAllBindings(BtnFavorite);
            BindingOperations.ClearAllBindings(BtnPauseDownload);
            BindingOperations.ClearAllBindings(BtnArchive);
            BindingOperations.ClearAllBindings(ProductCircularProgressbar);
            BindingOperations.ClearAllBindings(ImgGridThumbNailSelect);
            BindingOperations.ClearAllBindings(viewAnimation);
            BindingOperations.ClearAllBindings(this);
            this.DataContext = null;
        }

        private void GridShelf_MouseEnter(object sender, MouseEventArgs e)
        {
            // Rebuilt on both enter and leave so the tooltip shows the product's current Name.
            UpdateGridShelfToolTip();
        }

        private void GridShelf_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateGridShelfToolTip();
        }

        private void UpdateGridShelfToolTip()
        {
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (objProduct != null)
            {
                GridShelf.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (objProduct != null)
            {
                // While downloading, the tooltip shows progress and no hover scale runs. For
                // example DownloadedPercentage 42 gives a tooltip ending ": 42%".
                if (objProduct.IsDownloading)
                {
                    Clickable.ToolTip = CommonUtil.GetActualText("DOWNLOADING_TEXT") + ": " + (objProduct.DownloadedPercentage).ToString() + "%";
                }
                else
                {
                    Addanimation();
                    Clickable.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
                }

            }
        }

        private void Clickable_MouseLeave(object sender, MouseEventArgs e)
        {
            RemoveAnimation();
        }

        public void Addanimation()
        {
            // Only products ready to open (downloaded, not preprocessing, extracted) or with an
            // update pending get the focus visual and the scale.
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (objProduct != null)
            {
                GridThumbnailBorder.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
                if ((objProduct.IsDownloaded && !objProduct.IsPreProcessing &&
                    objProduct.IsProductExtracted) || objProduct.ForceUpdate || objProduct.OptionalUpdate)
                {

                    foc.Visibility = Visibility.Visible;

                    // A new ScaleTransform is made each time and centred on the image's current
                    // size, so a 200 by 300 image scales about (100, 150). X and Y share one clock
                    // and grow together from 1.0 to 1.05 over 0.4 s.
                    DoubleAnimation imgAnimation = new DoubleAnimation(1.0,
                        1.05, new Duration(TimeSpan.FromSeconds(0.4)));
                    ScaleTransform scale = new ScaleTransform();

                    ImgGridThumbNail.RenderTransform = scale;
                    scale.CenterX = ImgGridThumbNail.ActualWidth / 2;
                    scale.CenterY = ImgGridThumbNail.ActualHeight / 2;
                    AnimationClock clock = imgAnimation.CreateClock();
                    scale.ApplyAnimationClock(ScaleTransform.ScaleXProperty, clock);
                    scale.ApplyAnimationClock(ScaleTransform.ScaleYProperty, clock);
                }
            }
        }

        public void RemoveAnimation()
        {
            // Uses the same readiness test as Addanimation, so the focus visual and transform are
            // reset only for tiles that could have been scaled.
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (objProduct != null)
            {
                GridThumbnailBorder.ToolTip = CommonUtil.GetActualText("BOOK_TITLE_TOOLTIP") + " " + objProduct.Name;
                if ((objProduct.IsDownloaded && !objProduct.IsPreProcessing && objProduct.IsProductExtracted) || objProduct.ForceUpdate || objProduct.OptionalUpdate)
                {
                    foc.Visibility = Visibility.Collapsed;
                    // Animating 1.0 to 1.0 holds the new transform at normal size for 0.6 s, so
                    // the tile returns to full size at once.
                    DoubleAnimation imgAnimation = new DoubleAnimation(1.0, 1.0, new Duration(TimeSpan.FromSeconds(0.6)));
                    ScaleTransform scale = new ScaleTransform();

                    ImgGridThumbNail.RenderTransform = scale;
                    scale.CenterX = 0;
                    scale.CenterY = 0;
                    AnimationClock clock = imgAnimation.CreateClock();
                    scale.ApplyAnimationClock(ScaleTransform.ScaleXProperty, clock);
                    scale.ApplyAnimationClock(ScaleTransform.ScaleYProperty, clock);
                }
            }
        }

        private void Clickable_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter or Space here goes straight to Thumbnailclicked, without the manipulation and
            // theme checks that BookInfoOrDownloadOrLaunch applies to a mouse click on the same
            // area.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                Thumbnailclicked();
            }
        }

        private void Clickable_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Addanimation();
        }

        private void Clickable_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RemoveAnimation();
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The link label opens the product through the same path as the thumbnail.
            Thumbnailclicked();
        }

        private void Label_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                Thumbnailclicked();
            }
        }

        private void FolderLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The folder label behaves like the thumbnail, raising the folder events for FOLDER
            // products.
            Thumbnailclicked();
        }

        private void FolderLabel_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                Thumbnailclicked();
            }
        }

        private void BtnPauseDownload_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ProductViewModel objProductViewModel = (this.DataContext as ProductViewModel);
            // Once the product is downloaded, focus leaving the pause button goes back to the
            // thumbnail.
            if (objProductViewModel != null && objProductViewModel.IsDownloaded)
            {
                Keyboard.Focus(ImgGridThumbNail);
            }
        }

        private void ImgGridThumbNail_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            if (objProduct != null)
            {
                // Help text is fixed English joined without spaces. A DownloadedPercentage below
                // zero is read out as "0"; for example -1 gives "...0Percentage Downloaded".
                if (objProduct.IsProductExtracted)
                {
                    AutomationProperties.SetHelpText(ImgGridThumbNail, "Book Title" + objProduct.Name + "Authored By" + objProduct.Author + "Download Completed");
                }
                else
                {
                    if (objProduct.DownloadedPercentage < 0)
                    {
                        AutomationProperties.SetHelpText(ImgGridThumbNail, "Book Title" + objProduct.Name + "Authored By" + objProduct.Author + "0" + "Percentage Downloaded");
                    }
                    else
                    {
                        AutomationProperties.SetHelpText(ImgGridThumbNail, "Book Title" + objProduct.Name + "Authored By" + objProduct.Author + "" + objProduct.DownloadedPercentage + "Percentage Downloaded");
                    }
                }

            }
        }

        private void ImgGridThumbNail_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space on the thumbnail takes the full guarded route, the same one a mouse
            // click on the clickable area takes.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                BookInfoOrDownloadOrLaunch();
            }
        }

        private void BtnResume_Click(object sender, RoutedEventArgs e)
        {
            ProductViewModel objProduct = (this.DataContext as ProductViewModel);
            // Resume runs SelectProduct like download and pause, but leaves focus where it is.
            if (!objProduct.ShowAnimation)
            {
                objProduct.SelectProduct.Execute(null);
            }
        }

        private void BtnFavorite_Click(object sender, RoutedEventArgs e)
        {
            // Runs AddUpdateFavaourite through the application dispatcher at Normal priority and
            // waits for it to finish.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                AddUpdateFavaourite();
            }));
        }

        
        private void AddUpdateFavaourite()
        {
            try
            {
                // An empty or null product ID leaves everything unchanged; otherwise Favourite is
                // flipped before anything is saved, so if a later step throws, the flag stays
                // flipped and the catch only clears the popup and logs.
                ProductViewModel objPVM = (this.DataContext as ProductViewModel);
                string productID = objPVM.ID;
                if (!string.IsNullOrEmpty(productID))
                {
                    objPVM.Favourite = !objPVM.Favourite;
                    // The wait popup is cleared here only when offline or on failure; when online
                    // this method leaves it showing.
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    objPVM.AddUpdateFavorite(productID, objPVM.Favourite);

                    //Remove from ProductsViewModel if not downloaded/not Assigned
                    if (!objPVM.Favourite && !objPVM.IsPaused && !objPVM.IsDownloading
                        && !objPVM.IsDownloaded && !objPVM.Assigned && !objPVM.IsPreProcessing && !objPVM.IsProductExtracted)
                    {
                        ProductsViewModel.Instance.RemoveProducts(objPVM.ID);
                    }

                    //favourite needs to be updated in both ExploreUserProduct table and Product table
                    objPVM.AddUpdateExploreUserProductInfo(objPVM.Product);
                    objPVM.AddUpdateProductFavouriteInfoInProductsInDB(objPVM.Product);

                    // On the favourite sub-tab the list is refreshed so the change shows at once;
                    // a null SubTab throws and goes to the catch.
                    if (Config.SubTab.ToLower() == "favourite")
                    {
                        ProductsViewModel.Instance.FavoriteProduct();
                    }

                    if (!Network.IsAvailable)
                    {
                        PopupViewModel.Instance.DisplayMessagePopup = false;
                        PopupViewModel.Instance.PopupMessage = string.Empty;
                        PopupViewModel.Instance.ShowAnimation = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
                PopupViewModel.Instance.ShowAnimation = false;
                HandleException.ExceptionLogging(Config.LogFile, "Product.xaml :: AddUpdateFavaourite() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void CourseLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                OnCourseClick();
            }
        }

        private void CourseLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OnCourseClick();
        }

        private void OnCourseClick()
        {
            // When course content is disabled, only a feature-availability message shows and no
            // event is raised.
            if (!Config.CourseContentSupport)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("FEATURE_AVAILABILITY_TEXT"));
                return;
            }
            ProductViewModel objProductVM = (this.DataContext as ProductViewModel);
            // The product is opened before DisplayCourseToc is raised with the view model as its
            // Data.
            objProductVM.OpenProduct();
            ObjectDataEventArgs objDataEvent = new ObjectDataEventArgs();
            objDataEvent.Data = objProductVM;
            DisplayCourseToc?.Invoke(null, objDataEvent);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A button click takes the same guarded route as a thumbnail click.
            BookInfoOrDownloadOrLaunch();
        }
    }
}
