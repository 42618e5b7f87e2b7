/*
 * Drives the library view: it lays out the product shelf, runs the two sort combo boxes and the
 * two search boxes, slides the filter panel open and shut, switches the library tabs, and pages
 * products in from the server as the user scrolls. The constructor does the full setup only
 * outside the explore view, or when the current explore tab is the library. That setup subscribes
 * to static and singleton events, which ClearViewData removes again on unload or when explore is
 * called. On load, a 100 ms timer binds the product collection and prepares the view, then the
 * persistent-login and localization checks run. UpdateShelfHeight shares the panel width among the
 * covers and caps the panel height by the row count.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using model.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;
using System.Threading;
using System.Windows.Data;
namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for LibrarySection.xaml
    /// </summary>
    public partial class LibrarySection : UserControl
    {

        #region Public Events
        /// <summary>
        /// Static events raised with a null sender. CloseOpenedPopUps raises this one and the next
        /// two together, so that any view listening can close its own pop-up.
        /// </summary>
        public static event EventHandler CloseProductMenuPopUp;
        public static event EventHandler CloseUserLogOutPopUp;
        public static event EventHandler CloseNotificationPopUp;
        /// <summary>
        /// Raised at the start of every UpdateShelfHeight pass, before the panel null check, so it
        /// fires even before any WrapPanel has loaded.
        /// </summary>
        public static event EventHandler SetBookInfoBindings;
        /// <summary>
        /// Raised once from UserControl_Loaded, after the bindings and sort views are wired and
        /// just before the first shelf height pass.
        /// </summary>
        public static event EventHandler Shelfload;
        /// <summary>
        /// HideFolder is raised by GoBack, MoveToFilter when the filter close button loses focus
        /// while filters are visible, and LoadLanguages after the language view model is rebuilt.
        /// </summary>
        public static event EventHandler HideFolder;
        public static event EventHandler MoveToFilter;
        public static event EventHandler LoadLanguages;
        #endregion

        #region Private Fields
        /// <summary>
        /// The two flags make the open and close animations exclusive. Each flag is set when its
        /// animation starts and cleared by the Completed handler, so clicks during the 100 ms
        /// animation are ignored.
        /// </summary>
        private bool _isFilterOpening = false;
        private bool _isFilterClosing = false;
        /// <summary>
        /// SetScrollableFilterItemBindingToView rebinds only when the filter count is greater than
        /// this value. The code shown only ever assigns it 0: on load, on sync reset and in
        /// ClearViewData.
        /// </summary>
        private int iFilterVM;
        /// <summary>
        /// The shelf WrapPanel, captured in WrapPanel_Loaded and cleared in ClearViewData.
        /// UpdateShelfHeight returns early while it is null.
        /// </summary>
        private WrapPanel _objPanel;
        /// <summary>
        /// Covers whose widths AnimateThumbnailShufling animates. It is created empty in
        /// LibraryInitialize and set to null in ClearViewData, so both users check it for null.
        /// </summary>
        private List<ProductViewGrid> _objList;

        /// <summary>
        /// dHorizontalOffSet is the filter strip's offset at the end of the last touch drag. dWidth
        /// is the live offset during a drag, which becomes the new start once the drag completes.
        /// </summary>
        private double dHorizontalOffSet;
        private double dWidth;
        //DoubleAnimation 
        DoubleAnimation doubleAnimationOpen = new DoubleAnimation(0, 280, TimeSpan.FromMilliseconds(100));
        /// <summary>
        /// The open animation always runs from 0 to 280. This close animation has no From value, so
        /// it narrows the filter button grid from its current width to 110 in 100 ms. Its Completed
        /// handler, FilterViewClosed, ends the close sequence.
        /// </summary>
        DoubleAnimation doubleAnimationCloseGrid = new DoubleAnimation(110, TimeSpan.FromMilliseconds(100));

        /// <summary>
        /// MIN_WIDTH is reset to 200 at the start of each UpdateShelfHeight pass and then widened
        /// by the leftover share. The widened value is the one the covers are animated to.
        /// </summary>
        private double MIN_WIDTH = 200;
        /// <summary>
        /// A cover slot is 250 high, or 250 + 80 = 330 when titles and authors are shown.
        /// UpdateShelfHeight adds a 15 unit gap per row.
        /// </summary>
        private double HEIGHT = 250;
        private double TITLE_AUTHOR_HEIGHT = 80;
        //DoubleAnimation 
        DoubleAnimation doubleAnimationClose = new DoubleAnimation(0, TimeSpan.FromMilliseconds(100));
        /// <summary>
        /// Created only in LibraryInitialize. On the plain InitializeComponent path it stays null,
        /// which is why ClearViewData checks it before disposing.
        /// </summary>
        private GdprPopUp gdprPopup;
        /// <summary>
        /// Set by the first bottom-of-list scroll while offline, so the offline switch happens
        /// once. The first online scroll after that clears it and reloads from page 1.
        /// </summary>
        private bool isSwitchedToOfflineMode = false;
        #endregion
        
        #region Constructor
        /// <summary>
        /// There are three branches. Outside explore, or when the explore tab is "library"
        /// (compared in lower case), the full LibraryInitialize runs with its event wiring.
        /// Otherwise only the XAML is loaded, so none of the handlers in LibraryInitialize are
        /// attached.
        /// </summary>
        public LibrarySection()
        {
            Focusable = true;
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                LibraryInitialize();
            }
            else if (Config.ExploreCurrentTab.ToLower() == "library")
            {
                LibraryInitialize();
            }
            else
            {
                InitializeComponent();
            }
            // The localized texts below are set on every path, so these named elements must exist
            // whichever initialization branch ran.
            imageInfo.ToolTip = CommonUtil.GetActualText("ALERT_PERSISTED_OFFLINE_BOOKS_HELP_INFO");
            BtnBack.ToolTip = CommonUtil.GetActualText("BACK_TO_LIBRARY_TOOLTIP");
            getAllContent.Text = CommonUtil.GetActualText("BUTTON_TEXT_GET_ALL_BOOKS");
            libraryFilterByTxtBlock.Text = CommonUtil.GetActualText("FILTER_SORT_BY_HEADER_TEXT");
            exploreFilterByTxtBlock.Text = CommonUtil.GetActualText("FILTER_SORT_BY_HEADER_TEXT");
            BtnFilterButton.Content = CommonUtil.GetActualText("LIBRARY_CLEAR_ALL_FILTER_LABEL");
            TxtChHeader.Text = CommonUtil.GetActualText("TAB_BAR_MY_LIBRARY_LABEL");
            libraryLabel.Text = CommonUtil.GetActualText("TAB_BAR_MY_LIBRARY_LABEL");
            PlaceHolderHelper.SetPlaceHolderText(txtSearch, CommonUtil.GetActualText("LIBRARY_SEARCH_BY_PLACEHOLDER_TEXT"));
            PlaceHolderHelper.SetPlaceHolderText(txtHeaderFilterSearch, CommonUtil.GetActualText("LIBRARY_SEARCH_BY_PLACEHOLDER_TEXT"));
            FilterToggleButton.ToolTip = FilterToggleButton.Content = CommonUtil.GetActualText("OPTION_FILTER_LABEL");
            HeaderFilterSearchGrid.ToolTip = CommonUtil.GetActualText("SEARCH_ICON_TOOLTIP");
            SearchGrid.ToolTip = CommonUtil.GetActualText("SEARCH_ICON_TOOLTIP");
            offlineBooksLabel.Content = CommonUtil.GetActualText("SUFFIX_TEXT_OFFLINE_BOOKS");
            redeemBtn.Content = CommonUtil.GetActualText("TEXT_REDEEM_EBOOKS_LIBRARY");
            AllBooksToggleBtn.Content = AllBooksTeacherToggleBtn.Content = CommonUtil.GetActualText("OPTION_ALL_BOOKS_LABEL");
            AssignedBooksToggleBtn.Content = CommonUtil.GetActualText("OPTION_MY_ASSIGNED_BOOKS_LABEL");
            MyFavoritesToggleBtn.Content = MyFavoritesTeacherToggleBtn.Content = CommonUtil.GetActualText("TAB_BAR_MY_FAVORITES_LABEL");
        }

        /// <summary>
        /// Loads the XAML first, because every line after it uses named elements. It then creates
        /// the GDPR popup and the cover list, registers access keys, subscribes to the events that
        /// ClearViewData later removes, and picks the learner or teacher tab row.
        /// </summary>
        private void LibraryInitialize()
        {
            InitializeComponent();
             gdprPopup = new GdprPopUp();
            _objList = new List<ProductViewGrid>();

            // "E" is registered for both search boxes. HandleSearchAccessKeyPressedEvent then
            // decides per box whether the key reaches it, based on Alt and the open overlays.
            AccessKeyManager.Register("O", CmbxSort);
            AccessKeyManager.Register("E", txtSearch);
            AccessKeyManager.Register("E", txtHeaderFilterSearch);
            AccessKeyManager.Register("F", FilterToggleButton);

            // Refocuses the back button each time the view becomes visible, when the back button
            // is showing.
            IsVisibleChanged += LibraryControl_IsVisibleChanged;

            // Each of these sources raises CloseOpenedPopUps, and all of them route to the same
            // handler, which closes the product menu, logout and notification pop-ups.
            NotificationIcon.CloseOpenedPopUps += OnCloseOpenedPopUps;
            TeacherAndSAHeaderPanel.CloseOpenedPopUps += OnCloseOpenedPopUps;
            TeacherAndSAUserInfo.CloseOpenedPopUps += OnCloseOpenedPopUps;
            UcPrivacyPolicy.HidePrivacyPolicy += UcPrivacyPolicy_HidePrivacyPolicy;
            LearnerHeaderPanel.CloseOpenedPopUps += OnCloseOpenedPopUps;
            Filters.CloseOpenedPopUps += OnCloseOpenedPopUps;
            ShelfView.CloseOpenedPopUps += OnCloseOpenedPopUps;
            // A sync can reset the filter counter through this event.
            SyncVM.Instance.ResetFilterViewCount += Instance_ResetFilterViewCount;
            Product.DisplayFolder += Product_DisplayFolder;
            Product.DisplayFolderNA += Product_DisplayFolderNA;
            SyncVM.ExploreLibrarySyncProductsInfo += SyncVM_ExploreLibrarySyncProductsInfo;
            ServiceManager.HidePopUp += ServiceManager_HidePopUp;
            // In the explore view, a user who is not a learner loses column 1 of the learner
            // header grid and the Assigned tab is collapsed.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility && LoginVM.Instance.UserInfo.Type != enums.UserType.LEARNER
                && LoginVM.Instance.UserInfo.Type != enums.UserType.LEARNER)
            {
                LibraryLearnerHeaderGrid.ColumnDefinitions.RemoveAt(1);
                AssignedBooksToggleBtn.Visibility = Visibility.Collapsed;
            }
            // Both rows of tabs share one cell: a learner sees the learner's row (with Assigned),
            // every other user the teacher's.
            bool bLearner = LoginVM.Instance.UserInfo.Type == enums.UserType.LEARNER;
            LibraryLearnerHeaderGrid.Visibility = bLearner ? Visibility.Visible : Visibility.Collapsed;
            LibraryTeacherHeaderGrid.Visibility = bLearner ? Visibility.Collapsed : Visibility.Visible;
            // The Completed handlers clear the open and close guard flags. Without them every
            // later open or close would be ignored.
            doubleAnimationOpen.Completed += FilterViewOpened;
            doubleAnimationCloseGrid.Completed += FilterViewClosed;
            // The server reply about localization can start a download of a newer localization
            // file.
            ServiceManager.Instance.OnLozalizationResponseReceived += OnLozalizationResponseReceived;
        }

        /// <summary>
        /// Reads the first data entry of the dynamic response. The file is downloaded when it is
        /// missing locally or when the server version is newer than the one stored in the database,
        /// and only if a resource path is given.
        /// </summary>
        private void OnLozalizationResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic response = e.Response;

            if (response != null && response.data != null)
            {
                double newLocalizationFileVersion;
                // If the version does not parse, it stays 0. Then only a missing file triggers a
                // download, unless the database also holds 0 or less, in which case 0 is not
                // greater and nothing downloads.
                Double.TryParse(Convert.ToString(response.data[0].localizationVersion.Value), out newLocalizationFileVersion);
                if (!File.Exists(Config.LocalizationFilePath) || CanDownloadLocalizationFile(newLocalizationFileVersion))
                {
                    string localizationURL = Convert.ToString(response.data[0].resourcePath.Value);
                    if (!string.IsNullOrEmpty(localizationURL))
                    {
                        DownloadFile(localizationURL, Config.LocalizationFilePath, newLocalizationFileVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the server version with the version in the LocalizationInfo table. With several
        /// rows the last one read wins, and with no rows the stored version is 0. For example,
        /// server 2.5 against stored 2.0 gives true, and 2.0 against 2.0 gives false. Any
        /// exception, including a missing table or an unparsable value, returns true, so a download
        /// is attempted.
        /// </summary>
        private bool CanDownloadLocalizationFile(double localizationVersionFromServer)
        {
            bool result = false;
            try
            {
                DataSet dsLocalizationFileVersionNum = DatabaseManager.Instance.FetchLocalizationFileVersion();
                if (dsLocalizationFileVersionNum != null && dsLocalizationFileVersionNum.Tables.Count > 0)
                {
                    DataRowCollection drcLocalizationInfo = dsLocalizationFileVersionNum.Tables["LocalizationInfo"].Rows;
                    double localizationVerNumFromDB = 0;
                    foreach (DataRow row in drcLocalizationInfo)
                    {
                        localizationVerNumFromDB = double.Parse(row["Version"].ToString());
                    }
                    if (localizationVersionFromServer > localizationVerNumFromDB)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                result = true;
                HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::CanDownloadLocalizationFile() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return result;
        }

        /// <summary>
        /// Passes the server version as ExtraInfo text so that the completion handler can parse it
        /// back and store it. The same downloader instance carries the completion callback.
        /// </summary>
        private void DownloadFile(string localizationURL, string localizationFilePath, double localizationVersionFromServer)
        {
            DownloadFileAsyncExtended downloader = new DownloadFileAsyncExtended();
            downloader.DownloadCompleted+=OnLocalizationFileDownloadCompleted;
            DownloadParams objParams = new DownloadParams()
            {
                Uri = new Uri(localizationURL),
                Path = localizationFilePath,
                ExtraInfo = localizationVersionFromServer.ToString()
            };
            downloader.DowloadFileAsync(localizationURL, localizationFilePath, objParams, false, true);
        }

        /// <summary>
        /// Stores the version carried in the download parameters, inserting or updating it, and
        /// then rebuilds the language choices from the new file.
        /// </summary>
        private void OnLocalizationFileDownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams objParams = (DownloadParams)e.UserToken;
            double newLocalizationFileVer = Double.Parse(objParams.ExtraInfo);
            AddUpdateLocalizationVersionInDB(newLocalizationFileVer);
            CreateAndUpdateChangeLanguageModel();
        }

        /// <summary>
        /// Does nothing if the localization file is absent. Otherwise it turns on visibility flags
        /// for the languages the file supports, rebuilds the multi-language view and raises
        /// LoadLanguages. Errors are logged.
        /// </summary>
        private void CreateAndUpdateChangeLanguageModel()
        {
            try
            {
                if (File.Exists(Config.LocalizationFilePath))
                {
                    List<string> languages = CommonUtil.FetchSupportedLanguages();
                    UpdateLanguageVisibilities(languages);
                    MultiLanguageViewModel.Instance.CreateView();
                    LoadLanguages?.Invoke(null,EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::CreateAndUpdateChangeLanguageModel() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Each entry is compared with the part of a culture name before the hyphen: "en-US"
        /// becomes "en", "fil-PH" becomes "fil", and so on. A match only ever sets its flag to
        /// true, and flags are never cleared here. Unrecognised codes are ignored.
        /// </summary>
        private void UpdateLanguageVisibilities(List<string> languages)
        {
            if (languages.Any())
            {
                foreach (string lan in languages)
                {
                    if (lan.Equals("en-US".Split(new char[] { '-' })[0]))
                    {
                        ComponentVisibilityManager.Instance.EnglishUsLanguageVisibility = true;
                    }
                    else if (lan.Equals("ar-SA".Split(new char[] { '-' })[0]))
                    {
                        ComponentVisibilityManager.Instance.ArebicLanguageVisibility = true;
                    }
                    else if (lan.Equals("es-ES".Split(new char[] { '-' })[0]))
                    {
                        ComponentVisibilityManager.Instance.SpanishLanguageVisibility = true;
                    }
                    else if (lan.Equals("sq-AL".Split(new char[] { '-' })[0]))
                    {
                        ComponentVisibilityManager.Instance.AlbanianLanguageVisibility = true;
                    }
                    else if (lan.Equals("fil-PH".Split(new char[] { '-' })[0]))
                    {
                        ComponentVisibilityManager.Instance.FilipinoLanguageVisibility = true;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the version when LocalizationInfo has no row, and updates it otherwise. Nothing
        /// is written if no table is returned.
        /// </summary>
        private void AddUpdateLocalizationVersionInDB(double version)
        {
            DataSet ds = DatabaseManager.Instance.FetchLocalizationFileVersion();
            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables["LocalizationInfo"].Rows.Count == 0)
                {
                    DatabaseManager.Instance.InsertLocalizationFileVersion(version);
                }
                else
                {
                    DatabaseManager.Instance.UpdateLocalizationFileVersion(version);
                }
            }
        }

        private void ServiceManager_HidePopUp(object sender, EventArgs e)
        {
            PopupViewModel.Instance.DisplayMessagePopup = false;
        }

        /// <summary>
        /// When the folder view goes away, the search grid reappears, but only outside explore,
        /// where the library's own search grid is used.
        /// </summary>
        private void Product_DisplayFolderNA(object sender, EventArgs e)
        {
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                SearchGrid.Visibility = Visibility.Visible;
            }
        }

        private void Product_DisplayFolder(object sender, EventArgs e)
        {
            SearchGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sends keyboard focus back to the back button after the privacy policy closes, if the
        /// back button is shown and book info is not.
        /// </summary>
        private void UcPrivacyPolicy_HidePrivacyPolicy(object sender, EventArgs e)
        {
            if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !ComponentVisibilityManager.Instance.BookInfoVisibility)
            {
                Keyboard.Focus(BtnBack);
            }
        }

        /// <summary>
        /// This method is accessed when initial sync is fully completed
        /// Will reset the filters count as it is stackin 2 or 3 times when we let
        /// the user access the initial sync
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_ResetFilterViewCount(object sender, EventArgs e)
        {
            iFilterVM = 0;
        }
        /// <summary>
        /// The whole body runs through Dispatcher.Invoke, and Loaded is removed first so the setup
        /// runs once per control. The persistent-login and language steps at the end run even if
        /// the setup throws, because they sit after the catch.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    iFilterVM = 0;
                    Loaded -= UserControl_Loaded;
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        ShelfView.OnExploreCalled += ShelfView_OnExploreCalled;
                        ServiceManager.Instance.OnExploreLibraryProductsInfoReceived += OnExploreLibraryProductsInfoReceived;
                        // In explore, the control also listens for explore navigation and for the
                        // explore library product reply, which it handles once, and refreshes the
                        // collections view.
                        ProductsViewModel.Instance.UpdateView(enums.ViewUpdateBeginPoint.COLELCTIONS);
                    }

                    //create delay for timer so load products will not get overridden should not be in sec=0
                    DispatcherTimer t = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
                    // The tick handler stops and unhooks its own timer, so this is a single 100 ms
                    // deferral and not a repeating timer.
                    t.Tick += TimerPrepareGridView_Tick;
                    t.Start();

                    FilterToggleButton.Click += FilterToggleButton_Click;
                    FilterToggleButton.MouseEnter += FilterToggleButton_MouseEnter;
                    FilterToggleButton.MouseLeave += FilterToggleButton_MouseLeave;

                    if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        // Outside explore the filter strip is rebound whenever the filters view
                        // asks. In explore it is bound once below from a flattened copy of the
                        // filter buttons.
                        Filters.BindScrollableFilterItemsToView += SetScrollableFilterItemBindingToView;
                    }
                    MainViewModel.Instance.BaseUserManager.ProductsAdded += BaseUserManager_ProductsAdded;
                    ProductsViewModel.Instance.UpdateLibraryHeight += Instance_TitleAuthorVisibilityChanged;
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        ScrollableFilterItemBindingToView();
                    }

                    // Converts true to Visible and false to Collapsed, so hidden elements take no
                    // layout space.
                    BoolToVisibilityConverter objBoolToVisibilityConverter = new BoolToVisibilityConverter() { Value_True = Visibility.Visible, Value_False = Visibility.Collapsed };

                    BtnCloseFilterView.SetBinding(Button.VisibilityProperty, CommonUtil.GetBinding("FilterCloseBtnVisibility", objBoolToVisibilityConverter, FiltersViewModel.Instance, enums.PropertyType.OBJECT));
                    BrdrFilterButton.SetBinding(Border.VisibilityProperty, CommonUtil.GetBinding("FilterCloseBtnVisibility", objBoolToVisibilityConverter, FiltersViewModel.Instance, enums.PropertyType.OBJECT));
                    GridScrollableFilterClearAll.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("ClearAllVisibility", objBoolToVisibilityConverter, FiltersViewModel.Instance, enums.PropertyType.OBJECT));
                    FilterScrollViewer.SetBinding(ScrollViewer.VisibilityProperty, CommonUtil.GetBinding("ClearAllVisibility", objBoolToVisibilityConverter, FiltersViewModel.Instance, enums.PropertyType.OBJECT));
                    // Uses the FiltersVM held by MainViewModel as data context, while the bindings
                    // around it use the FiltersViewModel singleton.
                    BtnFilterButton.DataContext = MainViewModel.Instance.FiltersVM;
                    LblNoContent.SetBinding(TextBlock.VisibilityProperty, CommonUtil.GetBinding("NoContent", objBoolToVisibilityConverter, ProductsViewModel.Instance, enums.PropertyType.OBJECT));
                    RedeemCodeGrid.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("RedeemTabVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, enums.PropertyType.OBJECT));
                    JoinClassGrid.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("JoinClassVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, enums.PropertyType.OBJECT));
                    StudentResourcesTabView.SetBinding(UserControl.VisibilityProperty, CommonUtil.GetBinding("StudentResourceTabVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, enums.PropertyType.OBJECT));
                    OfflineContentGrid.SetBinding(StackPanel.VisibilityProperty, CommonUtil.GetBinding("OfflineContentGridVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, enums.PropertyType.OBJECT));
                    GetAllContentGrid.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("GetAllContentGridVisibility", objBoolToVisibilityConverter, ComponentVisibilityManager.Instance, enums.PropertyType.OBJECT));
                    getAllContentLbl.SetBinding(Label.ContentProperty, CommonUtil.GetBinding("OfflineContentCount", ProductsViewModel.Instance, enums.PropertyType.OBJECT));
                    SelectedFilterCount.SetBinding(Label.ContentProperty, CommonUtil.GetBinding("SelectedFitersCountMessage", FiltersViewModel.Instance, enums.PropertyType.OBJECT));
                    LblNoContent.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("NoTitleFoundMessage", ProductsViewModel.Instance, enums.PropertyType.OBJECT));
                    BaseUserVM.SetSelectedSortText += SortingVM_SetSelectedSortText;
                    SortingVM.RepopulateSortView += SortingVM_RepopulateSortView;
                    // The options are there from sign-in on; a sync only rebuilds them.
                    SortingVM_RepopulateSortView(null, EventArgs.Empty);
                    // Both handlers run once right away, so the combo boxes have items and a
                    // selected entry before any sync event arrives.
                    SortingVM_SetSelectedSortText(null, EventArgs.Empty);
                    BtnSeartchCancel.SetBinding(Button.VisibilityProperty, CommonUtil.GetBinding("SearchCancelVisibility", objBoolToVisibilityConverter, ProductsViewModel.Instance, enums.PropertyType.OBJECT));
                    HeaderFilterBtnSearchCancel.SetBinding(Button.VisibilityProperty, CommonUtil.GetBinding("SearchCancelVisibility", objBoolToVisibilityConverter, ProductsViewModel.Instance, enums.PropertyType.OBJECT));
                    ShelfView.ShowSearch += ShowSearch;
                    ShelfView.HideSearch += HideSearch;
                    ProductsViewModel.Instance.ProductOptionalUpdate += Instance_ProductOptionalUpdate;
                    ProductsViewModel.Instance.ProductForceUpdate += Instance_ProductForceUpdate;
                    Shelfload?.Invoke(null,EventArgs.Empty);
                    // The first shelf height pass. If the WrapPanel has not loaded yet, it only
                    // raises SetBookInfoBindings and returns.
                    UpdateShelfHeight();

                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        SearchGrid.Visibility = Visibility.Collapsed;
                        GrdSort.Visibility = Visibility.Collapsed;
                        LibraryHeaderTextGrid.Visibility = Visibility.Collapsed;
                        // In explore the library's own search, sort and header are collapsed. The
                        // header search box is shown again if a search text survives from earlier.
                        PersistSearch();
                        //In case of unathorized error app getting crashed while redirected to login view
                        //because user select certain language and unathorized error gets occured then
                        //PopupViewModel.DisplayMessagePopup is set to true and you will get block screen on login view
                        PopupViewModel.Instance.DisplayMessagePopup = false;
                        PopupViewModel.Instance.ShowAnimation = false;
                    }
                    else
                    {
                        // Outside explore the filter toggle is set to font size 16.
                        FilterToggleButton.FontSize = 16;
                    }

                    //Update Join class label and command text and header  language wise
                    joinClassButton.Content = CommonUtil.GetActualText("TEXT_JOIN_CLASS_LIBRARY").ToUpper();
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::UserControl_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
                // Runs after the try block, so the login checks and the language rebuild still
                // happen when the setup above throws.
                HandlePersistentLoginCase();
                CreateAndUpdateChangeLanguageModel();
            });
        }

        /// <summary>
        /// Acts only after a persistent login. The checks run at ContextIdle priority, after
        /// pending layout and input work. A tampered clock with products loaded logs the user out.
        /// On the matching tenant an expired login does the same. Otherwise the app and reader
        /// upgrade checks run, then the GDPR popup.
        /// </summary>
        private void HandlePersistentLoginCase()
        {
            if (CommonUtil._bPersistentLogIn)
            {
                this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    try
                    {
                        //When user's device clock is tampered the profile will still be saved
                        //in AutoLogoutInfo table of database with the right/incorrect date which was set before tamper
                        //We are checking this condition here
                        if (ClockTamper.IsClockTampered() && ProductsViewModel.Instance.Products.Count > 0)
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("LOGIN_CORRECT_CLOCK_MSG"), MessageBoxButton.OK, null);
                            LoginVM.Instance.Logout(false);
                            return;
                        }
                        // The tenant name is compared in lower case, so any casing of the
                        // configured value matches.
                        if (Config.Tenant.ToLower() == "ftk" && CheckForAutoLogout())
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("LOGIN_APP_AGAIN_ALERT_MESSAGE"), MessageBoxButton.OK, null);
                            LoginVM.Instance.Logout(false);
                        }
                        else
                        {
                            HandleAppAndReaderUpgrade();
                            HandleGDPR();
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::HandlePersistentLoginCase() " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                }));
            }
        }

        /// <summary>
        /// Waits 2000 ms on a task, then shows the GDPR popup only if GDPR is enabled and not yet
        /// accepted.
        /// </summary>
        private void HandleGDPR()
        {
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(2000);
                if (Config.GdprEnabled && !Config.GdprPopupAccepted)
                {
                    gdprPopup.DisplayPopup();
                }
            });
        }

        /// <summary>
        /// Runs only when library optimization is off. Online, the app upgrade check takes
        /// precedence; without an upgrade, the app step is marked complete and the reader download
        /// starts. Offline, both processes are marked complete so that nothing waits on them.
        /// </summary>
        private void HandleAppAndReaderUpgrade()
        {
            if (!Config.LibraryOptimizationEnable)
            {
                if (utils.Network.IsAvailable)
                {
                    if (Config.AppUpgradeAvailable)
                    {
                        AppUpgrade.Instance.CheckForAppUpgrade();
                    }
                    else
                    {
                        AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
                        ReaderUpdater.Instance.DownloadLatestReader();
                    }
                }
                else
                {
                    AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
                    ReaderUpdater.Instance.ReaderUpdateProcessCompleted = true;
                }
            }
        }

        /// <summary>
        /// Reads only the first row of AutoLogoutInfo, whose login time is stored encrypted. The
        /// current time is formatted with the invariant culture and parsed by the same helper, so
        /// both values go through one parser.
        /// </summary>
        private bool CheckForAutoLogout()
        {
            bool result = false;
            DateTime dtCurrTime = CommonUtil.GetFormatedDateTime(System.DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            using (DataSet dsAutoLogoff = DatabaseManager.Instance.FetchDataFromAutoLogoutInfoTable())
            {
                if (dsAutoLogoff != null && dsAutoLogoff.Tables.Count > 0 && dsAutoLogoff.Tables["AutoLogoutInfo"].Rows.Count > 0)
                {
                    DataRow drow = dsAutoLogoff.Tables["AutoLogoutInfo"].Rows[0];
                    if (drow != null)
                    {
                        //decrypt value
                        DateTime dtLoginTime = CommonUtil.GetFormatedDateTime(StringCipher.Decrypt(drow["LoginTime"].ToString(), DatabaseManager.ENCRYPT_DECRYPT_KEY));
                        // Days counts whole days only. For example, a difference of 30 days and 23
                        // hours gives 30 and keeps the login, while 31 days logs out. With no row,
                        // the result stays false.
                        if (dtCurrTime.Subtract(dtLoginTime).Days > 30)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the header search box when a search text is already set on the products view
        /// model, so a search made earlier stays visible after reload.
        /// </summary>
        private void PersistSearch()
        {
            if (!string.IsNullOrEmpty(ProductsViewModel.Instance.SearchText))
            {
                ShowHideHeaderFilterSearch(true);
            }
            else
            {
                ShowHideHeaderFilterSearch(false);
            }
        }

        /// <summary>
        /// The sender is the product view model that raised the event, and the cast relies on that.
        /// </summary>
        private void Instance_ProductOptionalUpdate(object sender, EventArgs e)
        {
            OptionalUpdate((ProductViewModel)sender);
        }

        private void Instance_ProductForceUpdate(object sender, EventArgs e)
        {
            ForceUpdate((ProductViewModel)sender);
        }

        /// <summary>
        /// MessageBoxManager is registered just around ShowMessage, so the custom Update and Not
        /// now texts apply only to this box. Yes upgrades the product when online, or shows the
        /// no-internet alert when offline. No opens the product as it is.
        /// </summary>
        private void OptionalUpdate(ProductViewModel product)
        {
            Action yesAction = () =>
            {
                if (utils.Network.IsAvailable == false)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    product = null;
                }
                else
                {
                    product.UpgradeProduct.Execute(null);
                }
            };
            Action noAction = () =>
            {
                product.SelectProduct.Execute(null);
            };
            //Change the text from yes/no to button
            CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
            MessageBoxManager.Register();
            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, yesAction, noAction);
            MessageBoxManager.Unregister();
        }

        /// <summary>
        /// Same pattern with an OK/Cancel box. OK opens the product when online, and Cancel has no
        /// action. Note that this path calls SelectProduct and not UpgradeProduct.
        /// </summary>
        private void ForceUpdate(ProductViewModel product)
        {
            Action okAction = () =>
            {
                if (utils.Network.IsAvailable == false)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    product = null;
                }
                else
                {
                    product.SelectProduct.Execute(null);
                }
            };
            CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
            MessageBoxManager.Register();
            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.OKCancel, okAction, null);
            MessageBoxManager.Unregister();
        }

        /// <summary>
        /// ShowSearch is ignored in explore, which keeps the library search grid hidden there.
        /// HideSearch always collapses it.
        /// </summary>
        private void ShowSearch(object sender, EventArgs e)
        {
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                SearchGrid.Visibility = Visibility.Visible;
            }
        }

        private void HideSearch(object sender, EventArgs e)
        {
            SearchGrid.Visibility = Visibility.Collapsed;
        }

        //Bind sorting to combobox
        private void SetBindingToSortView(ItemsControl objElement)
        {
            // Binds the combo box to the Items of the sort manager held by MainViewModel. Both
            // combo boxes share one source, so they list the same options.
            SortingVM objSortingVM = MainViewModel.Instance.SortManager;
            Binding objBinding = CommonUtil.GetBinding("Items", objSortingVM, enums.PropertyType.OBJECT);
            objElement.SetBinding(ComboBox.ItemsSourceProperty, objBinding);
        }

        private void SortingVM_RepopulateSortView(object sender, EventArgs e)
        {
            SetBindingToSortView(this.CmbxSort);
            SetBindingToSortView(this.HeaderFilterCmbxSort);
        }

        /// <summary>
        /// Looks for the first selected sort item. For example, in items [A, B*, C] B is selected,
        /// giving index 1. With no item selected, the loop ends with iIndex equal to Items.Count.
        /// Only CmbxSort is updated here, not the header combo box.
        /// </summary>
        private void SortingVM_SetSelectedSortText(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                int iIndex = 0;
                for (iIndex = 0; iIndex < SortingVM.Instance.Items.Count; iIndex++)
                {
                    if (SortingVM.Instance.Items[iIndex].Selected)
                    {
                        break;
                    }
                }
                CmbxSort.SelectedIndex = iIndex;
            });
        }

        /// <summary>
        /// Binds the product repeater to the collection view, prepares the view, then signals
        /// library loaded outside explore. That signal is skipped only when optimization is on and
        /// the network is up, where server paging loads the products instead.
        /// </summary>
        void TimerPrepareGridView_Tick(object sender, EventArgs e)
        {
            DispatcherTimer t = sender as DispatcherTimer;
            t.Stop();
            t.Tick -= TimerPrepareGridView_Tick;
            SetBindingToView(GridViewItemsControl);
            MainViewModel.Instance.BaseUserManager.PrepareView();

            //Do not called library loaded when explore is visible
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.LibraryOptimizationEnable && !utils.Network.IsAvailable)
                {
                    MainViewModel.Instance.BaseUserManager.LibraryLoaded();
                }
                else if (!Config.LibraryOptimizationEnable)
                {
                    MainViewModel.Instance.BaseUserManager.LibraryLoaded();
                }
            }
        }

        #endregion

        #region Private Methods

        //Binding filter items to repeater
        private void SetScrollableFilterItemBindingToView(object sender, EventArgs e)
        {
            if (MainViewModel.Instance.FiltersVM.Filters.Count > iFilterVM)
            {
                FiltersViewModel objFilterVM = MainViewModel.Instance.FiltersVM;

                Binding objBinding = CommonUtil.GetBinding("Filters", objFilterVM, enums.PropertyType.OBJECT);
                ScrollableFilterItemsControl.SetBinding(ItemsControl.ItemsSourceProperty, objBinding);
            }
        }

        /// <summary>
        /// This method binds scroll filter items with filter view model
        /// </summary>
        private void ScrollableFilterItemBindingToView()
        {
            try
            {
                if (Config.ExploreCurrentTab.ToLower() == "library")
                {
                    FiltersViewModel objFilterVM = MainViewModel.Instance.FiltersVM;
                    if(objFilterVM != null && objFilterVM.Filters != null && objFilterVM.Filters.Count > 0)                    {
                        BindScrollableFilterItemsControl();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::ScrollableFilterItemBindingToView() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Create a new list containing all filter buttons so this list becomes the single source
        /// of truth for the horizontal repeater as we are using virtualized control and that was
        /// causing the crashes with original filters VM
        /// </summary>
        private void BindScrollableFilterItemsControl()
        {
            FilterButtonsCollection filterButtons = new FilterButtonsCollection();
            filterButtons.AllFilterButtons = new List<FilterButtonViewModel>();
            foreach (FilterViewModel filter in MainViewModel.Instance.FiltersVM.Filters)
            {
                if(filter.FilterButtons != null && filter.FilterButtons.Count > 0)
                {
                    foreach (FilterButtonViewModel button in filter.FilterButtons)
                    {
                        filterButtons.AllFilterButtons.Add(button);
                    }
                }               
            }

            if (filterButtons.AllFilterButtons.Count > 0)
            {
                Binding objBinding = CommonUtil.GetBinding("AllFilterButtons",
                    filterButtons, enums.PropertyType.OBJECT);
                ScrollableFilterItemsControl.SetBinding(ItemsControl.ItemsSourceProperty, objBinding);
            }
        }


        //Binding products to repeater
        private void SetBindingToView(ItemsControl objElement)
        {
            ProductsViewModel objMgr = MainViewModel.Instance.ProductsVM;
            // Assigns the ItemsSource directly, not through a binding, so the repeater shows the
            // collection view's current sorting and filtering.
            objElement.ItemsSource = objMgr.CollectionView;
        }

        /// <summary>
        /// Touch dragging moves the filter strip opposite to the finger. For example, a drag that
        /// starts at offset 100 and moves the finger 40 to the left (X = -40) scrolls to 140.
        /// FilterManipulation stays true while the drag lasts.
        /// </summary>
        private void FilterScrollViewer_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            dWidth = dHorizontalOffSet - e.CumulativeManipulation.Translation.X;
            FilterScrollViewer.ScrollToHorizontalOffset(dWidth);
            FiltersViewModel.Instance.FilterManipulation = true;
        }

        /// <summary>
        /// Keeps the end offset as the next drag's start, clamped to the range 0 to ExtentWidth -
        /// ViewportWidth. For example, with extent 900 and viewport 600, a value of 350 becomes
        /// 300.
        /// </summary>
        private void FilterScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            dHorizontalOffSet = dWidth;

            if (dHorizontalOffSet < 0)
                dHorizontalOffSet = 0;
            else if (dHorizontalOffSet > FilterScrollViewer.ExtentWidth - FilterScrollViewer.ViewportWidth)
                dHorizontalOffSet = FilterScrollViewer.ExtentWidth - FilterScrollViewer.ViewportWidth;
            FiltersViewModel.Instance.FilterManipulation = false;
        }

        /// <summary>
        /// The button toggles the panel based on the view model's visibility flag, not its own
        /// checked state.
        /// </summary>
        private void FilterToggleButton_Click(object sender, EventArgs e)
        {
            if (!FiltersViewModel.Instance.FilterViewVisibility)
                OpenFilterView();
            else
                CloseFilterView();
        }

        private void OpenFilterView()
        {
            // A call is ignored while either animation runs. The panel width and the button grid
            // width both go from 0 to 280, and FilterViewOpened clears the flag.
            if (_isFilterOpening || _isFilterClosing) return;
            _isFilterOpening = true;
            FiltersViewModel.Instance.FilterCloseBtnVisibility = true;
            FiltersViewModel.Instance.FilterViewVisibility = true;
            Filters.BeginAnimation(WidthProperty, doubleAnimationOpen);
            GrdFilterButton.BeginAnimation(WidthProperty, doubleAnimationOpen);
        }

        /// <summary>
        /// FilterViewVisibility stays true until the grid animation completes, because
        /// FilterViewClosed is what clears it. When persistence is enabled, the filter selection is
        /// saved to the server each time the panel closes.
        /// </summary>
        private void CloseFilterView()
        {
            if (_isFilterClosing || _isFilterOpening) return;
            _isFilterClosing = true;
            Filters.BeginAnimation(WidthProperty, doubleAnimationClose);
            FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
            GrdFilterButton.BeginAnimation(WidthProperty, doubleAnimationCloseGrid);
            BtnCloseFilterView.Focusable = false;
            if (Config.FilterPersistenceEnable)
            {
                ServiceManager.Instance.SaveDRMPersistentFilterInfo(LoginVM.Instance.Token);
            }
        }

        private void FilterViewOpened(object sender, EventArgs e)
        {
            _isFilterOpening = false;
            _isFilterClosing = false;
        }

        /// <summary>
        /// Hides the filter view only after the close animation ends, then releases both guards.
        /// </summary>
        private void FilterViewClosed(object sender, EventArgs e)
        {
            FiltersViewModel.Instance.FilterViewVisibility = false;
            _isFilterOpening = false;
            _isFilterClosing = false;
        }

        private void BtnCloseFilterView_Click(object sender, RoutedEventArgs e)
        {
            CloseFilterView();
        }

        /// <summary>
        /// Clears the toggle's checked state when the filter popup closes.
        /// </summary>
        private void FilterPopUp_Closed(object sender, EventArgs e)
        {
            FilterToggleButton.IsChecked = false;
        }

        /// <summary>
        /// Hovering checks the toggle and leaving unchecks it, so its checked look follows the
        /// mouse and not the panel state.
        /// </summary>
        private void FilterToggleButton_MouseEnter(object senter, MouseEventArgs e)
        {
            FilterToggleButton.IsChecked = true;
        }

        private void FilterToggleButton_MouseLeave(object senter, MouseEventArgs e)
        {
            FilterToggleButton.IsChecked = false;
        }

        //Responsiveness start
        private void WrapPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Captures the panel and defers the first height pass to ContextIdle priority, after
            // layout has given the panel an ActualWidth. The pass runs only when the cover list is
            // non-empty.
            _objPanel = (WrapPanel)sender;
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
            {
                if (_objList != null && _objList.Any())
                {
                    UpdateShelfHeight();
                }
            }));
        }

        /// <summary>
        /// Sets each product's height to 330 when titles and authors show, or 250 otherwise, then
        /// recomputes the shelf height.
        /// </summary>
        private void Instance_TitleAuthorVisibilityChanged(object sender, EventArgs e)
        {
            foreach (ProductViewModel product in ProductsViewModel.Instance.Products)
            {
                if (ProductsViewModel.Instance.TitleAuthorVisibility)
                {
                    product.ProductHeight = HEIGHT + TITLE_AUTHOR_HEIGHT;
                }
                else
                {
                    product.ProductHeight = HEIGHT;
                }
            }
            UpdateShelfHeight();
        }

        /// <summary>
        /// In explore, the download state of explore library products is refreshed first. In every
        /// case the shelf is then resized for the new product count.
        /// </summary>
        private void BaseUserManager_ProductsAdded(object sender, EventArgs e)
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                ProductsViewModel.Instance.UpdateDownloadExploreLibraryProducts();
            }
            UpdateShelfHeight();
        }

        /// <summary>
        /// Sets the new module width according to the available width on changing the window size.
        /// </summary>
        private void UpdateShelfHeight()
        {
            // Runs synchronously on the control's dispatcher, so callers from any of the events
            // above see the panel height updated on return.
            this.Dispatcher.Invoke(() =>
            {
                SetBookInfoBindings?.Invoke(null,EventArgs.Empty);
                if (_objPanel == null)
                {
                    return;
                }
                MIN_WIDTH = 200;
                // The usable width is the panel width less 30. For example, a panel 1130 wide
                // gives 1100, which holds floor(1100 / 200) = 5 covers using 1000.
                double dDefinedWidth = (_objPanel.ActualWidth) - 30;
                int iNoOfProductPerRow = Convert.ToInt32(Math.Floor(dDefinedWidth / MIN_WIDTH));
                double dSumOfWidth = iNoOfProductPerRow * MIN_WIDTH;
                // The leftover width is shared among the covers of one row. Continuing the
                // example, (1100 - 1000) / 5 = 20, so each cover becomes 220 wide. With no cover
                // that fits, the covers keep their 200 width.
                double dRemainingWidth = iNoOfProductPerRow > 0 ? (dDefinedWidth - dSumOfWidth) / iNoOfProductPerRow : 0;
                MIN_WIDTH = MIN_WIDTH + dRemainingWidth;

                //For last row if product are very less the width must be expanded check this
                iNoOfProductPerRow = Convert.ToInt32(Math.Round(dDefinedWidth / MIN_WIDTH));
                // The widened covers still fill the usable width, so in the example round(1100 /
                // 220) = 5. A zero result is raised to 1 so the row-count division below always
                // has a divisor.
                if (iNoOfProductPerRow.Equals(0))
                {
                    iNoOfProductPerRow = 1;
                }
                // The row count rounds up. For example, 12 products at 5 per row give ceil(2.4) =
                // 3 rows.
                int iRowCount = Convert.ToInt32(Math.Ceiling(((double)MainViewModel.Instance.ProductsVM.Products.Count / (double)iNoOfProductPerRow)));
                double dCalculatedHeight = HEIGHT;
                if (ProductsViewModel.Instance.TitleAuthorVisibility)
                {
                    dCalculatedHeight = HEIGHT + TITLE_AUTHOR_HEIGHT;
                }
                // In the example, with titles shown: 3 × (330 + 15) = 1035. The per-row gap of 15
                // is added to each slot.
                _objPanel.MaxHeight = (iRowCount) * (dCalculatedHeight + 15);
                AnimateThumbnailShufling();
            });
        }
        /// <summary>
        /// Animation for moving book covers while changing size
        /// </summary>
        private void AnimateThumbnailShufling()
        {
            // Each cover gets a fresh 200 ms width animation to the widened MIN_WIDTH, starting
            // from its current width.
            if (_objList != null)
            {
                foreach (ProductViewGrid objViewGrid in _objList)
                {
                    DoubleAnimation animation = new DoubleAnimation(MIN_WIDTH, TimeSpan.FromMilliseconds(200));
                    objViewGrid.BeginAnimation(WidthProperty, animation);
                }
            }
        }

        /// <summary>
        /// Below a width of 1050 the child header text is collapsed to make room. At 1050 or above
        /// it is shown.
        /// </summary>
        private void DecideChildHeaderTextVisibility()
        {
            if (MainGridLibrary.ActualWidth < 1050)
            {
                TxtChHeader.Visibility = Visibility.Collapsed;
            }
            else
            {
                TxtChHeader.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// The header text check runs on every resize, while the shelf pass runs only once the
        /// WrapPanel exists.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DecideChildHeaderTextVisibility();
            if (_objPanel != null)
            {
                UpdateShelfHeight();
            }
        }
        //Responsiveness end

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both unload and explore navigation tear down the view. Removing a handler that is
            // not attached is a no-op, so running ClearViewData twice is harmless.
            ClearViewData();
        }

        private void ShelfView_OnExploreCalled(object sender, EventArgs e)
        {
            ClearViewData();
        }

        /// <summary>
        /// Static and singleton events keep references to their handlers, so every subscription
        /// made in LibraryInitialize and UserControl_Loaded is removed here. After that the
        /// bindings, data context, panel, cover list and resources are dropped, and the GDPR popup
        /// is disposed. Any exception is logged, and the steps after the one that threw are
        /// skipped.
        /// </summary>
        private void ClearViewData()
        {
            try
            {
                iFilterVM = 0;
                Filters.CloseOpenedPopUps -= OnCloseOpenedPopUps;

                ProductsViewModel.Instance.UpdateLibraryHeight -= Instance_TitleAuthorVisibilityChanged;

                if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    Filters.BindScrollableFilterItemsToView -= SetScrollableFilterItemBindingToView;
                }

                BaseUserVM.SetSelectedSortText -= SortingVM_SetSelectedSortText;
                NotificationIcon.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                TeacherAndSAHeaderPanel.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                TeacherAndSAUserInfo.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                UcPrivacyPolicy.HidePrivacyPolicy -= UcPrivacyPolicy_HidePrivacyPolicy;
                LearnerHeaderPanel.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                ShelfView.ShowSearch -= ShowSearch;
                ShelfView.HideSearch -= HideSearch;
                Loaded -= UserControl_Loaded;
                SizeChanged -= OnSizeChanged;
                Unloaded -= UserControl_Unloaded;
                ProductsViewModel.Instance.ProductOptionalUpdate -= Instance_ProductOptionalUpdate;
                ProductsViewModel.Instance.ProductForceUpdate -= Instance_ProductForceUpdate;
                FilterToggleButton.Click -= FilterToggleButton_Click;
                FilterToggleButton.MouseEnter -= FilterToggleButton_MouseEnter;
                FilterToggleButton.MouseLeave -= FilterToggleButton_MouseLeave;
                Product.DisplayFolder -= Product_DisplayFolder;
                Product.DisplayFolderNA -= Product_DisplayFolderNA;
                ShelfView.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                ShelfView.OnExploreCalled -= ShelfView_OnExploreCalled;
                SyncVM.Instance.ResetFilterViewCount -= Instance_ResetFilterViewCount;
                SyncVM.ExploreLibrarySyncProductsInfo -= SyncVM_ExploreLibrarySyncProductsInfo;
                ServiceManager.HidePopUp -= ServiceManager_HidePopUp;
                SortingVM.RepopulateSortView -= SortingVM_RepopulateSortView;
                ServiceManager.Instance.OnExploreLibraryProductsInfoReceived -= OnExploreLibraryProductsInfoReceived;
                // BaseUserManager may be null here, so the unsubscription is guarded.
                if (MainViewModel.Instance.BaseUserManager != null)
                {
                    MainViewModel.Instance.BaseUserManager.ProductsAdded -= BaseUserManager_ProductsAdded;
                }
                BindingOperations.ClearAllBindings(FilterToggleButton);
                BindingOperations.ClearAllBindings(GridViewItemsControl);
                DataContext = null;
                _objPanel = null;
                _objList = null;
                if (Resources != null)
                {
                    Resources.Clear();
                }
                if(gdprPopup != null)
                {
                    gdprPopup.Dispose();
                }
                ServiceManager.Instance.OnLozalizationResponseReceived -= OnLozalizationResponseReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::ClearViewData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
           }

        /// <summary>
        /// The panel unhooks its own Loaded and Unloaded handlers, so a reused panel does not
        /// report to this control again.
        /// </summary>
        private void WrapPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            var panel = (WrapPanel)sender;
            panel.Loaded -= WrapPanel_Loaded;
            panel.Unloaded -= WrapPanel_Unloaded;
        }
        /// <summary>
        /// Raises the three close events in a fixed order: product menu, user logout, then
        /// notifications.
        /// </summary>
        private void CloseOpenedPopUps()
        {
            CloseProductMenuPopUp?.Invoke(null, EventArgs.Empty);
            CloseUserLogOutPopUp?.Invoke(null, EventArgs.Empty);
            CloseNotificationPopUp?.Invoke(null, EventArgs.Empty);
        }

        private void OnCloseOpenedPopUps(object sender, EventArgs e)
        {
            CloseOpenedPopUps();
        }

        /// <summary>
        /// Only a change to visible matters. The focus move is posted at ContextIdle priority so it
        /// happens after the layout of the newly shown view.
        /// </summary>
        private void LibraryControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
                    {
                        Keyboard.Focus(BtnBack);
                    }
                    
                }));
            }
        }

        /// <summary>
        /// Manipulation deltas are measured against this control, and any open pop-up is closed as
        /// a drag starts.
        /// </summary>
        private void FilterScrollViewer_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            CloseOpenedPopUps();
        }

        private void CmbxSort_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Reacts only when the sender is a combo box with items. The message depends on
                // the view: the library text outside explore or on the library tab, and a
                // please-wait text on other explore tabs.
                if (sender is System.Windows.Controls.ComboBox && ((ComboBox)sender).Items.Count > 0)
                {
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        if(Config.ExploreCurrentTab.ToLower() == "library")
                        {
                            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                        }
                        else
                        {
                            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                        }
                    }
                    else
                    {
                        PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    }
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    // The 10 ms one-shot timer defers SortNow to a later dispatcher pass, after
                    // the popup flags set above have been processed.
                    DispatcherTimer t = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 10) };
                    t.Tick += SortNow;
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::CmbxSort_SelectionChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void cmbItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Added for every combobox
            //calling the selection method here instead of the selectionChanger
            //due to unexpected behaviour of not selecting the first item from the combobox
            //even the popup message was shown every time without calling any other handler
            SortItemVM selItem = (sender as ComboBoxItem).DataContext as SortItemVM;
            if (selItem != null)
            {
                CmbxSort.SelectedItem = selItem;
                // The selected item becomes the combo box selection and the service's sort type
                // before any data is loaded, so later server pages use it.
                ServiceManager.Instance.SortingType = selItem.Type;
                DisplayPopupMessage();
                
                #region With Library Optimization change
                // With optimization on, there are three cases. MyBooks_Asc sorts the offline
                // catalogue from the database on the client. An online sort over a resource other
                // than MY_RESOURCE, with no download-status filter, reloads page 1 from the
                // server. Any other case only selects the item locally.
                if (Config.LibraryOptimizationEnable)
                {
                    //When any sorting is applied on Must Have category the whole
                    //catalog is already saved in DB and no need to query from web service
                    //while client side sorting is applied
                    if (selItem.Type == enums.SortType.MyBooks_Asc)
                    {
                        MainViewModel.Instance.BaseUserManager.GetOfflineProducts();
                        ProductsViewModel.Instance.SearchClick.Execute(null);
                        selItem.ItemSelect.Execute(null);
                        ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                    }
                    else if (utils.Network.IsAvailable && ResourceVM.Instance.SelectedResource != ResourceType.MY_RESOURCE && !DownloadFilterEnable())
                    {
                        // Offset 2 is the next page to fetch after the page-1 request below, and
                        // clearing the products lets the new order start fresh.
                        CommonUtil.Offset = 2;
                        ProductsViewModel.Instance.ClearAllProducts();
                        //In case of sorting change due to selection in the combobox, the StartCount is being updated
                        //with selectedsorttype's value which should not be the case as it can result in data miss
                        //if all those fetched products were not retained.
                        SortingVM.Instance.SelectedSortType = selItem.Type;
                        ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token, 1
                               , ResourceVM.Instance.SelectedResource, selItem.Type);
                    }
                    else
                    {
                        selItem.ItemSelect.Execute(null);
                    }
                }
                #endregion
                
                #region Without Library Optimization change
                else
                {
                    selItem.ItemSelect.Execute(null);
                }
                #endregion
            }
        }

        /// <summary>
        /// Chooses the loading message the same way as CmbxSort_SelectionChanged and shows the
        /// popup with its animation.
        /// </summary>
        private void DisplayPopupMessage()
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "library")
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                }
                else
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                }
            }
            else
            {
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
            }
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
        }
        //When Combobox select item
        private void SortNow(object sender, EventArgs e)
        {
            // Stops and unhooks the single-use timer, so the sort runs once per selection. With
            // nothing selected, the loading popup is hidden again. On success the popup is left
            // shown.
            DispatcherTimer t = (DispatcherTimer)sender;
            t.Stop();
            t.Tick -= SortNow;

            SortItemVM objItem = (SortItemVM)CmbxSort.SelectedItem;
            if (objItem != null)
            {
                objItem.ItemSelect.Execute(null);
            }
            else
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
            }
        }

        /// <summary>
        /// Shows a loading popup, please-wait in explore and the library text otherwise, then
        /// defers the header sort by a 10 ms timer.
        /// </summary>
        private void HeaderFilterCmbxSort_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            }
            else
            {
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
            }
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
            DispatcherTimer t = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 10) };
            t.Tick += HeaderFilterSortNow;
            t.Start();
        }

        private void HeaderFilterSortNow(object sender, EventArgs e)
        {
            DispatcherTimer t = (DispatcherTimer)sender;
            t.Stop();
            t.Tick -= HeaderFilterSortNow;

            // Unlike SortNow, this hides the popup on both paths, and returns focus to the header
            // combo box after a sort.
            SortItemVM objItem = (SortItemVM)HeaderFilterCmbxSort.SelectedItem;
            if (objItem != null)
            {
                objItem.ItemSelect.Execute(null);
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
                PopupViewModel.Instance.ShowAnimation = false;
                Keyboard.Focus(HeaderFilterCmbxSort);
            }
            else
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
                PopupViewModel.Instance.ShowAnimation = false;
            }
        }

        #region Search Section
        /// <summary>
        /// Only the Return key searches. With optimization on the search goes through
        /// SearchProducts. Otherwise the view model filters locally and the collections view is
        /// refreshed.
        /// </summary>
        private void TxtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txtSearch.IsReadOnly = false;
                //LibraryOptimization change
                if (Config.LibraryOptimizationEnable)
                {
                    SearchProducts();
                }
                else
                {
                    ProductsViewModel.Instance.SearchClick.Execute(null);
                    ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                }
            }
        }

        private void SearchProducts()
        {
            // Copies the view model's search text into the shared utility before the request, and
            // resets paging so that a server search starts at page 1, with page 2 next.
            utils.CommonUtil.SearchText = ProductsViewModel.Instance.SearchText;
            DisplayLoadingPopUp(CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG"));
            utils.CommonUtil.Offset = 2;
            // Server-side search needs a network, a resource other than MY_RESOURCE, a sort other than
            // MyBooks_Asc and no download-status filter. In every other case the search runs over
            // the products held offline.
            if (utils.Network.IsAvailable && ResourceVM.Instance.SelectedResource != ResourceType.MY_RESOURCE &&
                SortingVM.Instance.SelectedSortType != enums.SortType.MyBooks_Asc && !DownloadFilterEnable())
            {
                ProductsViewModel.Instance.ClearAllProducts();
                ProductsViewModel.Instance.SearchFilterApplied = true;
                ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token, 1
                       , ResourceVM.Instance.SelectedResource, SortingVM.Instance.SelectedSortType);
            }
            else
            {
                MainViewModel.Instance.BaseUserManager.GetOfflineProducts();
                ProductsViewModel.Instance.SearchClick.Execute(null);
                // The offline search ends here, so the loading popup shown above is hidden right
                // away. The server path leaves it to the service flow.
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
            }
        }

        /// <summary>
        /// The header search always filters locally, whatever the optimization setting.
        /// </summary>
        private void TxtHeaderFilterSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txtHeaderFilterSearch.IsReadOnly = false;
                ProductsViewModel.Instance.SearchClick.Execute(null);
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }
        }

        /// <summary>
        /// Starts the executable at the given path through the shell, then asks its main window to
        /// close and releases the Process handle. Errors, including a missing file, are logged.
        /// </summary>
        private void DisplayKeyBoard()
        {
            try
            {
                Process p = CommonUtil.StartWithShell(@"C:\Program Files\Common Files\Microsoft Shared\ink\TabTip.exe");
                p.CloseMainWindow();
                p.Close();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LibrarySection::DisplayKeyBoard() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void TxtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            // The underline colour comes from an application resource and is converted from its
            // text form. The focused and unfocused handlers swap between the selected and normal
            // resource and icon.
            BrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineSelectedColor")));
            ImgSearchBtn.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_selected.png", UriKind.Absolute));
        }

        private void TxtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            BrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineColor")));
            ImgSearchBtn.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_normal.png", UriKind.Absolute));
        }

        private void TxtHeaderFilterSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            HeaderFilterSearchBrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineSelectedColor")));
            HeaderFilterImgSearchBtn.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_selected.png", UriKind.Absolute));
        }

        private void TxtHeaderFilterSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            HeaderFilterSearchBrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineColor")));
            HeaderFilterImgSearchBtn.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_normal.png", UriKind.Absolute));
        }

        /// <summary>
        /// With optimization on, cancelling clears the search text and reruns SearchProducts, which
        /// reloads the unfiltered products through the same paths. Otherwise the view model's
        /// cancel command is used.
        /// </summary>
        private void BtnSeartchCancel_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Focus();
            //LibraryOptimization change
            if (Config.LibraryOptimizationEnable)
            {
                ProductsViewModel.Instance.SearchText = string.Empty;
                SearchProducts();
            }
            else
            {
                ProductsViewModel.Instance.SearchCancel.Execute(null);
            }
        }

        /// <summary>
        /// Clears both the box and the shared search text, cancels the search, collapses the header
        /// search and moves focus back to its icon.
        /// </summary>
        private void HeaderFilterBtnSearchCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            txtHeaderFilterSearch.Text = string.Empty;
            utils.CommonUtil.SearchText = string.Empty;
            ProductsViewModel.Instance.SearchCancel.Execute(null);
            ShowHideHeaderFilterSearch(false);
            HeaderFilterImgSearchBtn.Focus();
        }

        /// <summary>
        /// Closes pop-ups, focuses the box and runs the same search as pressing Return in it.
        /// </summary>
        private void ImgSearchBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseOpenedPopUps();
            txtSearch.Focus();
            //LibraryOptimization change
            if (Config.LibraryOptimizationEnable)
            {
                SearchProducts();
            }
            else
            {
                ProductsViewModel.Instance.SearchClick.Execute(null);
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }
        }

        /// <summary>
        /// Return or Space on the icon opens the header search box and puts focus in it, like a
        /// mouse click.
        /// </summary>
        private void HeaderFilterImgSearchBtn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseOpenedPopUps();
                ShowHideHeaderFilterSearch(true);
                txtHeaderFilterSearch.Focus();
            }
        }

        private void HeaderFilterImgSearchBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseOpenedPopUps();
            ShowHideHeaderFilterSearch(true);
            txtHeaderFilterSearch.Focus();
        }

        /// <summary>
        /// Return or Space opens the drop-down. Shift+Tab moves focus back to the library search
        /// box.
        /// </summary>
        private void CmbxSort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CmbxSort.IsDropDownOpen = true;
            }
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (Keyboard.IsKeyDown(Key.Tab))
                {
                    Keyboard.Focus(txtSearch);
                }
            }
        }

        private void HeaderFilterCmbxSort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                HeaderFilterCmbxSort.IsDropDownOpen = true;
            }
            // Any Shift key sends focus back to the header search box. Tab alone keeps focus on
            // the combo box, and in both cases the box stops being a tab stop.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                HeaderFilterCmbxSort.IsTabStop = false;
                Keyboard.Focus(txtHeaderFilterSearch);
            }
            else if (Keyboard.IsKeyDown(Key.Tab))
            {
                HeaderFilterCmbxSort.IsTabStop = false;
                HeaderFilterCmbxSort.Focus();
            }
        }

        /// <summary>
        /// Return or Space rebinds the clear-all grid's visibility, using a converter with its
        /// default mapping.
        /// </summary>
        private void BtnFilterButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                BoolToVisibilityConverter objBoolToVisibilityConverter = new BoolToVisibilityConverter();
                GridScrollableFilterClearAll.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("ClearAllVisibility", objBoolToVisibilityConverter, FiltersViewModel.Instance, enums.PropertyType.OBJECT));
            }
        }

        /// <summary>
        /// The keyboard version of BtnSeartchCancel_Click, with the same optimization split.
        /// </summary>
        private void BtnSeartchCancel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                txtSearch.Focus();
                //LibraryOptimization change
                if (Config.LibraryOptimizationEnable)
                {
                    ProductsViewModel.Instance.SearchText = string.Empty;
                    SearchProducts();
                }
                else
                {
                    ProductsViewModel.Instance.SearchCancel.Execute(null);
                }
            }
        }

        /// <summary>
        /// Unlike the mouse handler, this leaves the text and the header search layout as they are
        /// and only cancels the search.
        /// </summary>
        private void HeaderFilterBtnSearchCancel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                txtHeaderFilterSearch.Focus();
                ProductsViewModel.Instance.SearchCancel.Execute(null);
            }
        }

        #endregion

        private void CmbxSort_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            HandleSortAccessKeyPressedEvent(CmbxSort, e);
        }

        private void HeaderFilterCmbxSort_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            HandleSortAccessKeyPressedEvent(HeaderFilterCmbxSort, e);
        }

        /// <summary>
        /// Acts only on "O". Focus moves to the combo box only with Alt held, no popup open, no
        /// book info, back button, LAN configuration, language or privacy view showing,
        /// accessibility on and no message popup. In every other case the target is cleared and the
        /// key is marked handled, so the combo box gets nothing.
        /// </summary>
        private void HandleSortAccessKeyPressedEvent(ComboBox comboBox, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "O")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility &&
                        !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        CloseOpenedPopUps();
                        Keyboard.Focus(comboBox);
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        private void TxtSearch_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            HandleSearchAccessKeyPressedEvent(txtSearch, e);
        }

        private void TxtHeaderFilterSearch_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            HandleSearchAccessKeyPressedEvent(txtHeaderFilterSearch, e);
        }

        /// <summary>
        /// Same gate for "E", but on success only Target is set and the event is not marked
        /// handled. This is how the one key reaches whichever of the two search boxes raised it.
        /// </summary>
        private void HandleSearchAccessKeyPressedEvent(TextBox textBoxSearch, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "E")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility &&
                        !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        e.Target = textBoxSearch;
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same gate for "F", with the extra rule that no sync may be running. Success targets the
        /// filter toggle and marks the key handled.
        /// </summary>
        private void FilterToggleButton_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "F")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility &&
                        !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility && !PopupViewModel.Instance.DisplayMessagePopup
                        && !SyncVM.Instance.SyncFlag)
                    {
                        e.Target = FilterToggleButton;
                        e.Handled = true;
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Raises MoveToFilter only while filters are visible, so that tabbing past the close
        /// button lands in the filter list.
        /// </summary>
        private void BtnCloseFilterView_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ComponentVisibilityManager.Instance.FilterVisibility)
            {
                //Focus on filters in libaray
                MoveToFilter?.Invoke(null,EventArgs.Empty);
            }
        }

        private void BtnCloseFilterView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseFilterView();
            }
        }

        private void BtnBack_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                GoBack();
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// Reloads the library products, focuses the filter toggle and hides the back button. It
        /// then restores whichever search grid belongs to the current view from its stored
        /// visibility flag, and shows the library.
        /// </summary>
        private void GoBack()
        {
            ProductsViewModel.Instance.GetProductsOnBackToLibrary();
            Keyboard.Focus(FilterToggleButton);
            ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;
            HideFolder?.Invoke(null, EventArgs.Empty);
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                SearchGrid.Visibility = ComponentVisibilityManager.Instance.SearchVisible ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                HeaderFilterSearchGrid.Visibility = ComponentVisibilityManager.Instance.HeaderFilterSearchVisibility ? Visibility.Visible : Visibility.Collapsed;
            }
            ComponentVisibilityManager.Instance.LibraryVisibility = true;
        }

        #region Tab commands
        
        private void AllBooksToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            AllBooksLoad();
        }

        private void AllBooksTeacherToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            AllBooksLoad();
        }

        /// <summary>
        /// Runs on the application's dispatcher. Selecting All books clears the assigned and
        /// favourite filters, sets the explore library filter and reopens the filter view. The tab
        /// values are stored in Config for later use.
        /// </summary>
        private void AllBooksLoad()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                Config.ExploreCurrentTab = "library";
                Config.SubTab = "all";
                ButtonSelection(true, false, false);
                ProductsViewModel.Instance.AssignedFilterApplied = false;
                ProductsViewModel.Instance.FavoriteFilterApplied = false;
                ProductsViewModel.Instance.ExploreLibraryFilterApplied = true;
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                MessagePopUp.Visibility = Visibility.Collapsed;
                FiltersViewModel.Instance.FilterViewVisibility = true;
            }));
        }

        private void AssignedBooksToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            AsssignedBooksLoad();
        }

        /// <summary>
        /// The tab flags are set before AssignedClick runs, so the command sees assigned as the
        /// only active filter. The collections view is refreshed afterwards.
        /// </summary>
        private void AsssignedBooksLoad()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                Config.ExploreCurrentTab = "library";
                Config.SubTab = "assigned";
                ButtonSelection(false, true, false);
                ProductsViewModel.Instance.AssignedFilterApplied = true;
                ProductsViewModel.Instance.FavoriteFilterApplied = false;
                ProductsViewModel.Instance.ExploreLibraryFilterApplied = false;
                ProductsViewModel.Instance.AssignedClick.Execute(null);
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }));
        }

        private void MyFavoritesToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            MyFavouritesBooksLoad();
        }

        private void MyFavoritesTeacherToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            MyFavouritesBooksLoad();
        }

        /// <summary>
        /// Same order as the assigned tab, with the favourite flag and command.
        /// </summary>
        private void MyFavouritesBooksLoad()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                Config.ExploreCurrentTab = "library";
                Config.SubTab = "favourite";
                ButtonSelection(false, false, true);
                ProductsViewModel.Instance.AssignedFilterApplied = false;
                ProductsViewModel.Instance.FavoriteFilterApplied = true;
                ProductsViewModel.Instance.ExploreLibraryFilterApplied = false;
                ProductsViewModel.Instance.FavoriteClick.Execute(null);
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }));
        }

        private void ButtonSelection(bool allBooks, bool assignedBooks, bool myFavorites)
        {
            // The teacher's row has no Assigned tab.
            AllBooksToggleBtn.IsChecked = AllBooksTeacherToggleBtn.IsChecked = allBooks;
            AssignedBooksToggleBtn.IsChecked = assignedBooks;
            MyFavoritesToggleBtn.IsChecked = MyFavoritesTeacherToggleBtn.IsChecked = myFavorites;
        }

        /// <summary>
        /// Header Search Grid when search button is clicked on ellipsis grid
        /// </summary>
        /// <param name="visibility"></param>
        private void ShowHideHeaderFilterSearch(bool visibility)
        {
            // Shows the header search box, underline, cancel button and icon in place of the
            // header grid and search button, or the reverse. Exactly one of the two groups is
            // visible.
            if (visibility)
            {
                HeaderFilterSearchBrdrUnderline.Visibility = Visibility.Visible;
                HeaderFilterBtnSearchCancel.Visibility = Visibility.Visible;
                txtHeaderFilterSearch.Visibility = Visibility.Visible;
                HeaderFilterSearchIcon.Visibility = Visibility.Visible;
                LibraryHeaderGrid.Visibility = Visibility.Collapsed;
                HeaderFilterImgSearchBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                HeaderFilterSearchBrdrUnderline.Visibility = Visibility.Collapsed;
                HeaderFilterBtnSearchCancel.Visibility = Visibility.Collapsed;
                txtHeaderFilterSearch.Visibility = Visibility.Collapsed;
                HeaderFilterSearchIcon.Visibility = Visibility.Collapsed;
                LibraryHeaderGrid.Visibility = Visibility.Visible;
                HeaderFilterImgSearchBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Moves keyboard focus into the message text whenever the message popup's visibility
        /// changes while the popup is flagged to display.
        /// </summary>
        private void MessagePopUp_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PopupViewModel.Instance.DisplayMessagePopup)
            {
                Keyboard.Focus(TxtMessage);
            }
        }

        private void OnExploreLibraryProductsInfoReceived(object sender, EventArgs e)
        {
            // The handler removes itself first, so the explore product reply is handled once per
            // load.
            ServiceManager.Instance.OnExploreLibraryProductsInfoReceived -= OnExploreLibraryProductsInfoReceived;
            CheckContentAvailability();
        }

        /// <summary>
        /// After a sync, the explore filter strip is rebound from the refreshed filters, then the
        /// shelf is resized if content is shown.
        /// </summary>
        private void SyncVM_ExploreLibrarySyncProductsInfo(object sender, EventArgs e)
        {
            //for filter binding
            ScrollableFilterItemBindingToView();
            CheckContentAvailability();
        }

        /// <summary>
        /// Resizes the shelf only when at least one product is visible. A null list or a list of
        /// hidden products leaves the height as it is.
        /// </summary>
        private void CheckContentAvailability()
        {
            if (ProductsViewModel.Instance.Products != null && ProductsViewModel.Instance.Products.Any(p => p.Visible == Visibility.Visible))
            {
                ContentAvailable();
            }
        }

        private void ContentAvailable()
        {
            UpdateShelfHeight();
        }

        #endregion

        #region Redeem Code
        /// <summary>
        /// Offline, only the no-internet alert appears. Online, the redeem dialog opens as a modal
        /// dialog owned by the main window.
        /// </summary>
        private void OnRedeemClick(object sender, RoutedEventArgs e)
        {
            if (!utils.Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
            else
            {
                RedeemCodeBox redeemBox = new RedeemCodeBox();
                redeemBox.Owner = Application.Current.MainWindow;
                redeemBox.ShowActivated = true;
                redeemBox.ShowDialog();
            }
        }
        #endregion
        #region Join Class

        /// <summary>
        /// Reuses the redeem dialog for joining a class. The flag and the relabelled header and
        /// button set it apart. Entry is kept as typed, not case-converted, and limited to 9
        /// characters.
        /// </summary>
        private void OnJoinClassClick(object sender, RoutedEventArgs e)
        {
            if (!utils.Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
            else
            {
                RedeemCodeBox joinClassBox = new RedeemCodeBox();
                joinClassBox.Owner = Application.Current.MainWindow;
                joinClassBox.ShowActivated = true;
                joinClassBox.JoinClassClicked = true;
                PlaceHolderHelper.SetPlaceHolderText(joinClassBox.txtBoxRedeem, "xxxxxxxx");
                joinClassBox.txtBoxRedeem.CharacterCasing = CharacterCasing.Normal;
                joinClassBox.txtBoxRedeem.MaxLength = 9;
                joinClassBox.headerTxtBlock.Text = CommonUtil.GetActualText("TEXT_JOIN_CLASS_POPUP_HEADER");
                joinClassBox.headerTxtBlock.FontWeight = FontWeights.Bold;
                joinClassBox.btnAction.Content = CommonUtil.GetActualText("TEXT_JOIN_CLASS_POPUP_JOIN_BUTTON").ToUpper();
                joinClassBox.ShowDialog();
            }
        }
        #endregion

        #region Search Session

        /// <summary>
        /// Paging only applies with optimization on. Online, with a resource other than MY_RESOURCE
        /// and no download-status filter, reaching the bottom loads more from the server. Offline,
        /// the first bottom reach switches once to offline products.
        /// </summary>
        private void OnLibraryScroll(object sender, ScrollChangedEventArgs e)
        {
            if (Config.LibraryOptimizationEnable)
            {
                if (utils.Network.IsAvailable && ResourceVM.Instance.SelectedResource != ResourceType.MY_RESOURCE &&
                    !DownloadFilterEnable() && RequestForMoreProducts(e))
                {
                    HandleScrollInOnlineMode();
                }
                else if (!utils.Network.IsAvailable && !isSwitchedToOfflineMode
                    && RequestForMoreProducts(e))
                {
                    HandleScrollInOfflineMode(e);
                }
            }
        }

        /// <summary>
        /// Shows a switching message that a 2 s one-shot timer hides. The offline products are
        /// loaded and the list returns to the top, and the flag stops this from repeating on later
        /// scrolls.
        /// </summary>
        private void HandleScrollInOfflineMode(ScrollChangedEventArgs e)
        {
            DisplayLoadingPopUp(CommonUtil.GetActualText("SWITCH_TO_OFFLINE_MODE"));
            isSwitchedToOfflineMode = true;
            DispatcherTimer t = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 2) };
            t.Tick += HidePopUp;
            t.Start();
            MainViewModel.Instance.BaseUserManager.GetOfflineProducts();
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            scrollViewer.ScrollToTop();
        }

        /// <summary>
        /// Coming back online clears the offline flag and reloads from page 1, with Offset reset to
        /// 2. Otherwise the next page is requested only while fewer products are held than the
        /// reported total. Offset++ passes its current value and then increases it, so with Offset
        /// 2 this requests page 2 and the next scroll requests page 3.
        /// </summary>
        private void HandleScrollInOnlineMode()
        {
            if (isSwitchedToOfflineMode)
            {
                isSwitchedToOfflineMode = false;
                utils.CommonUtil.Offset = 2;
                string popUpText = CommonUtil.GetActualText("BACK_TO_ONLINE") + " " + CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                DisplayLoadingPopUp(popUpText);
                ProductsViewModel.Instance.ClearAllProducts();
                ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token, 1
                       , ResourceVM.Instance.SelectedResource, SortingVM.Instance.SelectedSortType);
            }
            else if (ProductsViewModel.Instance.Products.Count != utils.CommonUtil.TotalProducts)
            {
                DisplayLoadingPopUp(CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG"));
                ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token,
                    utils.CommonUtil.Offset++, ResourceVM.Instance.SelectedResource,
                    SortingVM.Instance.SelectedSortType);
            }
        }

        /// <summary>
        /// An empty product list scrolls back to the top first. The result is true only when the
        /// list is scrolled past the top to exactly the bottom, the event is not yet handled, and
        /// no message popup is showing, so one scroll to the bottom requests at most one page.
        /// </summary>
        private bool RequestForMoreProducts(ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            if (ProductsViewModel.Instance.Products.Count == 0)
            {
                scrollViewer.ScrollToTop();
            }
            double verticalOffset = scrollViewer.VerticalOffset;
            return verticalOffset > 0 && verticalOffset == scrollViewer.ScrollableHeight && !e.Handled && !MainViewModel.Instance.PopupManager.DisplayMessagePopup;
        }

        private void DisplayLoadingPopUp(string popUpMsg)
        {
            PopupViewModel.Instance.PopupMessage = popUpMsg;
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
        }

        /// <summary>
        /// After the 2 s delay, reapplies the sort to the offline products, stops the single-use
        /// timer and hides the popup.
        /// </summary>
        private void HidePopUp(object sender, EventArgs e)
        {
            MainViewModel.Instance.BaseUserManager.SetSorting();
            DispatcherTimer t = (DispatcherTimer)sender;
            t.Stop();
            t.Tick -= HidePopUp;
            PopupViewModel.Instance.DisplayMessagePopup = false;
        }

        /// <summary>
        /// True when any user-selected filter belongs to the "DownloadStatus" category. The server
        /// paths are skipped then, because that state is known only on the client. A null list
        /// gives false.
        /// </summary>
        private bool DownloadFilterEnable()
        {
            if (utils.CommonUtil.UserSelectedFilters != null)
            {
                return utils.CommonUtil.UserSelectedFilters.Any(x => x.categoryid == "DownloadStatus");
            }
            return false;
        }

        #endregion

        #region Get All Content
        /// <summary>
        /// Offline, the no-internet alert appears. Online, a confirmation box appears, and OK marks
        /// get-all-content, shows the loading popup, resets paging to 2, clears the products and
        /// starts the normal, non-paged product flow.
        /// </summary>
        private void OnGetAllContentClick(object sender, RoutedEventArgs e)
        {
            if (!utils.Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
            else
            {
                Action yesAction = delegate
                {
                    Config.GetAllContentClicked = true;
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    utils.CommonUtil.Offset = 2;
                    ProductsViewModel.Instance.ClearAllProducts();
                    ServiceManager.Instance.ProcessNormalFlow(utils.CommonUtil._strProducts,
                        LoginVM.Instance.UserName, LoginVM.Instance.Token);
                };
                utils.CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_GET_ALL_BOOKS"),
                    MessageBoxButton.OKCancel, yesAction);
            }
        }

        private void imageInfo_TouchUp(object sender, TouchEventArgs e)
        {
            imageInfoTooltip.IsOpen = true;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2);
            // Each touch opens the tooltip and starts its own 2 s timer, which closes the tooltip
            // and stops itself.
            timer.Tick += (s, args) =>
            {
                imageInfoTooltip.IsOpen = false;
                timer.Stop();
            };
            timer.Start();
        }
        #endregion

        #endregion
    }
}
