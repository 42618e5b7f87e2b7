/*
 * Drives the main shelf screen of a WPF user control. On load it attaches handlers to many static
 * and singleton events from headers, popups, products and the login manager, sets localized texts,
 * and binds tab toggle visibilities to ComponentVisibilityManager. After login it chooses a
 * primary view and a header control by user type and places them in UserViewGrid and Header,
 * keeping them in _objBaseView and _objUserHeaderPanel so logout can remove them. Most navigation
 * ends in ShowShelf, which resets shared visibility flags on the singletons, closes the profile
 * view when allowed and reselects the Library, Explore or My Library toggle. The toggle check
 * states are set together through ButtonSelection, and the book-info panels flip between shown and
 * hidden each time their events fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using System.IO;
using System.Threading;
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.model;
using evranex.com.magic.events;
using evranex.com.magic.view.PDFTron;
using evranex.com.magic.enums;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ShelfView.xaml
    /// </summary>
    public partial class ShelfView : UserControl
    {        

        #region Private Fields

        /// <summary>
        /// Created only by DisplayProfileView, and only while null. ClearProfile and
        /// CanCloseProfileView remove it from grid and set it back to null, so the next request
        /// builds a fresh one.
        /// </summary>
        ProfileView profileView;
        
        /// <summary>
        /// The primary view last placed by AddPrimaryView. OnLogout removes it from UserViewGrid
        /// and sets it to null.
        /// </summary>
        private UserControl _objBaseView;
        /// <summary>
        /// The header control last placed by AddHeaderControl. It is removed before a new one is
        /// added, and again on logout.
        /// </summary>
        private UserControl _objUserHeaderPanel;
        /// <summary>
        /// The last component type handled by CommonEventHandler_ShowComponentEvent. A repeat of
        /// the same type returns early, so the switch runs only when the type changes.
        /// </summary>
        private Component _objSelectedComponent;
        
        /// <summary>
        /// Built once by InitializePDFTron, and only when PdfTronViewVisibility is true. The same
        /// instance is reused for every document window and is passed to the course table of
        /// contents. It stays null while that flag is false.
        /// </summary>
        private PDFTronView pdfTronView;
        #endregion

        /// <summary>
        /// Static events raised with a null sender and EventArgs.Empty. DeselectAllIcons is raised
        /// first in each Select...Icon method, before that method checks its own toggle. ShowSearch
        /// and HideSearch come only from DecideSearchVisibility, and CloseOpenedPopUps only from
        /// CloseOpenedPopups. OnLibraryCalled and OnExploreCalled fire at the start of
        /// LoadExploreLibrary and LoadExplore.
        /// </summary>
        public static event EventHandler DeselectAllIcons;
        public static event EventHandler ShowSearch;
        public static event EventHandler HideSearch;
        public static event EventHandler CloseOpenedPopUps;
        public static event EventHandler OnLibraryCalled;
        public static event EventHandler OnExploreCalled;

        /// <summary>
        /// Only the access key and the visibility hook are set here. Event wiring, texts and
        /// bindings wait for OnLoaded.
        /// </summary>
        public ShelfView()
        {            
            InitializeComponent();
            AccessKeyManager.Register("L", Library); //Library was getting updated with a random key, hence added this line to change the element
            // Each time the control becomes visible, focus is moved to Logo_img (see
            // ShelfControl_IsVisibleChanged).
            IsVisibleChanged += ShelfControl_IsVisibleChanged;
        }

        #region Events
        /// <summary>
        /// Attaches handlers with += to static events and singleton instances, then sets localized
        /// texts, tooltips and visibility bindings. Part way through, it starts the login path:
        /// SkipLogin in read-only mode, or the persistent login check otherwise.
        /// UserControl_Unloaded detaches the handlers it lists.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TeacherAndSAHeaderPanel.ShowHomeButton += ShowHomeButton;
            LearnerLogoutPopup.DisplayPrivacyPolicy += ShowPrivacyPolicy;
            TeacherAndSAUserInfo.DisplayPrivacyPolicy += ShowPrivacyPolicy;
            TeacherAndSAUserInfo.DisplayProfileView += DisplayProfileView;
            LearnerLogoutPopup.DisplayProfileView += DisplayProfileView;
            UcPrivacyPolicy.HidePrivacyPolicy += DecideVisbileComponent;
            ComponentViewManager.HidePrivacyPolicy += DecideVisbileComponent;
            Accessibility.HideAccessibility += DecideVisbileComponent;
            LanConfigurationInfo.HidePrivacyPolicy += DecideVisbileComponent;
            evranex.com.magic.view.externalComponents.WebBrowserControl.Browsertoback += WebBrowserControl_browsertoback;
            LearnerHeaderPanel.DeselectLibraryIcon += HeaderPanel_DeselectLibraryIcon;
            TeacherAndSAHeaderPanel.DeselectLibraryIcon += HeaderPanel_DeselectLibraryIcon;
            CommonUtil.BackToLibrary += OnBackToLibrary;            
            LearnerHeaderPanel.BackToLibrary += OnBackToLibrary;
            WebBrowser.CallbackObjectForJs.BackToLibrary += OnBackToLibrary;
            ProfileView.BackToLibrary += OnBackToLibrary;
            MainViewModel.Instance.LoginManager.LoginSuccess += OnLoginSuccess;
            MainViewModel.Instance.LoginManager.OnLogout += OnLogout;
            evranex.com.magic.events.ComponentViewManager.ShowComponentEvent += CommonEventHandler_ShowComponentEvent;
            LoginVM.Instance.OnCleverLogInButtonClick += OnCleverLogInButtonClick;

            // Explore and library sources share the same folder and shelf-load handlers. Book info
            // has separate handlers for each side because each toggles its own visibility flag.
            ExploreProductsViewModel.DisplayBookInfo += ShowHideExploreBookInfo;
            ExploreProduct.DisplayBookInfo += ShowHideExploreBookInfo;
            ExploreProduct.DisplayFolder += Product_DisplayFolder;
            ExploreProduct.DisplayFolderNA += Product_DisplayFolderNA;
            ExploreSection.HideFolder += LibrarySection_HideFolder;
            ExploreSection.Shelfload += LibrarySection_shelfload;
            ExploreBookInfo.HideBookInfo += ShowHideExploreBookInfo;
            MobyReadManager.OnMobyReadLaunched += MobyReadManager_OnMobyReadLaunched;
            ProductsViewModel.DisplayBookInfo += ShowHideBookInfo;
            Product.DisplayBookInfo += ShowHideBookInfo;
            BookInfo.HideBookInfo += ShowHideBookInfo;
            Product.DisplayFolder += Product_DisplayFolder;
            Product.DisplayFolderNA += Product_DisplayFolderNA;
            LibrarySection.HideFolder += LibrarySection_HideFolder;
            LibrarySection.Shelfload += LibrarySection_shelfload;
            Product.DisplayCourseToc += ShowCourseToc;
            NotificationItem.DisplayCourseToc += ShowCourseToc;
            CourseTocView.DisplayWebView += CourseTocView_DisplayWebView;
            ProductsViewModel.Instance.NavigateToDOCEvent += ProductsViewModel_NavigateToDOCEvent;
            

            txtDashboardTitle.Text = CommonUtil.GetActualText("DASHBOARD_ICON_TEXT");
            txtExploreDashboardTitle.Text = CommonUtil.GetActualText("DASHBOARD_ICON_TEXT");
            txtLibraryTeacherTitle.Text = CommonUtil.GetActualText("LIBRARY_ICON_TEXT");
            // The panel follows BookInfoVisibility through the converter. ShowHideBookInfo only
            // flips that flag and never touches the element directly.
            this.ViewBookInfo.SetBinding(Grid.VisibilityProperty, CommonUtil.GetBinding("BookInfoVisibility", new BoolToVisibilityConverter(), ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            // Both home buttons start hidden. ShowHomeButton and the admin-panel branch of
            // CommonEventHandler_ShowComponentEvent show them, and PerformActionsForShelfCase
            // hides them again.
            HomeButton.Visibility = Visibility.Hidden;
            ExploreHomeButton.Visibility = Visibility.Hidden;
            // With no LoginID, the four tab toggles start hidden until OnLoginSuccess sets them.
            // For ExploreLibrary, MobyRead and Library, the bindings set further down replace
            // these local values.
            if (LoginVM.Instance.UserInfo.LoginID == null)
            {
                Explore.Visibility = Visibility.Hidden;
                ExploreLibrary.Visibility = Visibility.Hidden;
                Library.Visibility = Visibility.Hidden;
                MobyRead.Visibility = Visibility.Hidden;
            }
            // Set before SkipLogin or CheckPersistentLogIn runs below.
            LoginVM.Instance.ShelfViewLoaded = true;

            HomeButton.ToolTip = CommonUtil.GetActualText("HOME_ICON_TOOLTIP");
            ExploreHomeButton.ToolTip = CommonUtil.GetActualText("HOME_ICON_TOOLTIP");
            Library.ToolTip = CommonUtil.GetActualText("LIBRARY_TOOLTIP");
            Branding.ToolTip = Config.ApplicationName;
            LanConfigurationInfo.SetBinding(LanConfigurationInfo.VisibilityProperty, CommonUtil.GetBinding("Visibility", new BoolToVisibilityConverter(), LanConfigurationInfoViewModel.Instance, PropertyType.OBJECT));
            MultiLanguageView.SetBinding(Multilanguage_popup.VisibilityProperty, CommonUtil.GetBinding("Visibility", new BoolToVisibilityConverter(), MultiLanguageViewModel.Instance, PropertyType.OBJECT));
            CourseTocView.SetBinding(CourseTocView.VisibilityProperty, CommonUtil.GetBinding("CourseTocViewVisibility", new BoolToVisibilityConverter(), ComponentVisibilityManager.Instance, PropertyType.OBJECT));     

            System.Windows.Input.Keyboard.Focus(Logo_img);
            // In read-only mode the SkipLogin command runs with a null parameter and the start is
            // logged. Otherwise MainViewModel checks for a persistent login.
            if (Config.ReadOnlyMode)
            {
                LoginVM.Instance.SkipLogin.Execute(null);
                HandleException.ExceptionLogging(Config.LogFile, "REACHDREADONLY Phase1", "Start", Config.WriteLog);
            }
            else
            {

                MainViewModel.Instance.CheckPersistentLogIn();

            }


            ExploreViewBookInfo.SetBinding(ExploreBookInfo.VisibilityProperty, CommonUtil.GetBinding("ExploreBookInfoVisibility", new BoolToVisibilityConverter(), ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            // Unlike the converters created with default settings above, this one maps false to
            // Collapsed, so a hidden toggle takes no layout space. The one instance is shared by
            // the three bindings below.
            BoolToVisibilityConverter objConverter = new BoolToVisibilityConverter { Value_False = Visibility.Collapsed, Value_True = Visibility.Visible };
            // SetBinding replaces any local value assigned earlier, such as the Hidden set above
            // for these three toggles.
            ExploreLibrary.SetBinding(ToggleButton.VisibilityProperty, CommonUtil.GetBinding("ExploreLibraryVisibility", objConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            MobyRead.SetBinding(ToggleButton.VisibilityProperty, CommonUtil.GetBinding("MobyReadVisibility", objConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            Library.SetBinding(ToggleButton.VisibilityProperty, CommonUtil.GetBinding("LibraryVisibility", objConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            Explore.ToolTip = CommonUtil.GetActualText("TAB_BAR_EXPLORE_LABEL_TEXT");
            txtExplore.Text = CommonUtil.GetActualText("TAB_BAR_EXPLORE_LABEL_TEXT");
            txtMyLibraryTitle.Text = CommonUtil.GetActualText("TAB_BAR_MY_LIBRARY_LABEL");
            ExploreLibrary.ToolTip = CommonUtil.GetActualText("TAB_BAR_MY_LIBRARY_LABEL");
            TxtMessage.Text = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
        }
        /// <summary>
        /// Every back-to-library source wired in OnLoaded ends here: CommonUtil,
        /// LearnerHeaderPanel, the web callback object and ProfileView.
        /// </summary>
        private void OnBackToLibrary(object sender, EventArgs e)
        {
            ShowShelf();
        }
        /// <summary>
        /// Acts only when the network is available, no profileView exists yet and the profile
        /// section is enabled. A second request while one exists does nothing. The view is added to
        /// grid hidden, and its data is requested with the user's GUID, the tenant ID and the
        /// access token; this method does not make it visible.
        /// </summary>
        private void DisplayProfileView(object sender, EventArgs e)
        {
            if (Network.IsAvailable)
            {
                if (null == profileView && !Config.ProfileSectionDisabled)
                {
                    //If the product view is open then close the product view
                    if (InternalBrowserManager.Instance.Visible)
                    {
                        // ShowShelf is called first here. Because profileView is still null, its
                        // CanCloseProfileView check returns true and the shelf reset runs in full.
                        ShowShelf();
                    }
                    // The wait popup is raised before the view is built and the data request
                    // starts.
                    MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                    MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
                    profileView = new ProfileView();
                    profileView.Visibility = Visibility.Hidden;
                    grid.Children.Add(profileView);
                    ServiceManager.Instance.GetProfileData(LoginVM.Instance.UserInfo.GUID, Config.KeaTenantID, LoginVM.Instance.KeaAccessToken);
                }
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

        /// <summary>
        /// Ignored while the course table of contents is open. The sender must be a
        /// ProductViewModel and the args a CustomDataEventArgs. Any other type gives null from the
        /// as casts, and the NullReferenceException that follows is caught and logged below.
        /// </summary>
        private void ProductsViewModel_NavigateToDOCEvent(object sender, EventArgs args)
        {
            if (!Config.IsCourseTocOpen) 
            {
                try
                {
                    // Runs before the path check, so the viewer exists even when the path turns
                    // out empty. If PdfTronViewVisibility is false, pdfTronView stays null and the
                    // OpenDoc call throws into the catch.
                    InitializePDFTron();
                    ProductViewModel product = sender as ProductViewModel;
                    string fileToOpen = (args as CustomDataEventArgs).Data;
                    // A null or empty path opens nothing and shows no window.
                    if (!string.IsNullOrEmpty(fileToOpen))
                    {
                        // The document opens before a window takes the viewer, so a failing open
                        // leaves the viewer free for the next one.
                        pdfTronView.OpenDoc(fileToOpen, Path.GetFileName(fileToOpen), product.ID, null, null, product.IsPrintable, product.IsDownloadable, "mb_library");
                        // A maximized, non-resizable modal window owned by this control's window.
                        // Because ShowDialog blocks until the window closes, the next line runs
                        // only after the user closes the viewer.
                        Window view = new Window { Title = "PdfTron View", Content = pdfTronView, WindowState = System.Windows.WindowState.Maximized, ResizeMode = System.Windows.ResizeMode.NoResize, Owner = Window.GetWindow(this) };
                        view.ShowDialog();
                        // Detaches pdfTronView from the closed window. A WPF element can have only
                        // one logical parent, so the same instance can then become the Content of
                        // the next window.
                        view.Content = null;
                    }
                }
                catch (Exception exception)
                {
                    // Errors from opening or showing the document are logged and not rethrown.
                    HandleException.ExceptionLogging(Config.LogFile, "ShelfView :: ProductsViewModel_NavigateToDOCEvent() " + exception.Message, exception.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Creates the shared viewer at most once, set to focusable and stretched to fill its host.
        /// Called both before a document opens and before the course table of contents is shown.
        /// </summary>
        private void InitializePDFTron()
        {
            if (pdfTronView == null && ComponentVisibilityManager.Instance.PdfTronViewVisibility)
            {

                pdfTronView = new PDFTronView();
                pdfTronView.Focusable = true;
                pdfTronView.HorizontalAlignment = HorizontalAlignment.Stretch;
                pdfTronView.VerticalAlignment = VerticalAlignment.Stretch;
            }

        }
        /// <summary>
        /// Reverses ShowCourseToc: re-enables shelfGrid, returns mRead to ParentGrid and web and
        /// video to ExternalComponents, then shows the shelf. It expects the three elements to be
        /// detached, as ShowCourseToc leaves them, because Add throws for an element that still has
        /// a parent.
        /// </summary>
        private void CourseTocView_DisplayWebView(object sender, EventArgs e) 
        {
            shelfGrid.IsEnabled = true;
            ParentGrid.Children.Add(mRead);
            ExternalComponents.Children.Add(web);
            ExternalComponents.Children.Add(video);
            ShowShelf();
        }
        /// <summary>
        /// When course content is not supported, only a message is shown. Otherwise the shelf grid
        /// is disabled and mRead, web and video are detached from their panels, so CourseTocView
        /// can host them until CourseTocView_DisplayWebView puts them back.
        /// </summary>
        private void ShowCourseToc(object sender, EventArgs e)
        { 
             if (!Config.CourseContentSupport)
             {
                 CommonUtil.ShowMessage(CommonUtil.GetActualText("FEATURE_AVAILABILITY_TEXT"));
             }
             else 
             {
                InitializePDFTron();
                shelfGrid.IsEnabled = false;
                ParentGrid.Children.Remove(mRead);
                ExternalComponents.Children.Remove(web);
                ExternalComponents.Children.Remove(video);
                // The wait popup is shown without animation while the table of contents loads.
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.ShowAnimation = false;

                // The event data must be an ObjectDataEventArgs carrying a ProductViewModel. By
                // this point the shelf is already disabled and the elements are already detached.
                ProductViewModel product = ((e as ObjectDataEventArgs).Data as ProductViewModel);
                // The call runs on a new thread, a foreground thread by default, so this handler
                // returns at once. The thread receives the detached elements and the shared
                // pdfTronView.
                System.Threading.Thread threadNavigate = new System.Threading.Thread(() =>
                {
                   CourseTocView.ShowCourseToc(product, mRead, web, video, pdfTronView);
                });

                threadNavigate.Start();
             }
        }

        /// <summary>
        /// While the panel is open, ButtonSelection leaves only MobyRead checked. When it is
        /// closed, only MobyRead is unchecked and the other toggles keep their state.
        /// </summary>
        private void MobyReadManager_OnMobyReadLaunched(object sender, EventArgs e)
        {
            if (MobyReadManager.Instance.IsMobyReadPanelOpen)
            {
                ButtonSelection(false, false, false, true);
            }
            else 
            {
                MobyRead.IsChecked = false;
            }
        }   

        /// <summary>
        /// After returning to the shelf, focus goes to Explore in explore mode or to Library
        /// otherwise. This repeats the Library focus that ShowShelf already sets in non-explore
        /// mode.
        /// </summary>
        private void WebBrowserControl_browsertoback(object sender, EventArgs e)
        {
            this.ShowShelf();
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                Keyboard.Focus(Explore);
            }
            else
            {
                Keyboard.Focus(Library);
            }

        }
        /// <summary>
        /// Returns focus to the logo each time a library or explore section raises Shelfload.
        /// </summary>
        private void LibrarySection_shelfload(object sender, EventArgs e)
        {
            Keyboard.Focus(Logo_img);
        }
        #region Shelf management

        /// <summary>
        /// These three folder handlers change the Library toggle only when the explore view is off.
        /// Entering a folder hides Library; leaving a folder, or a folder being unavailable, shows
        /// it. In explore mode they do nothing.
        /// </summary>
        void Product_DisplayFolderNA(object sender, EventArgs e)
        {
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                Library.Visibility = Visibility.Visible;
            }
        }
        private void LibrarySection_HideFolder(object sender, EventArgs e)
        {
            if(!(ComponentVisibilityManager.Instance.ExploreViewVisibility ))
            {
                Library.Visibility = Visibility.Visible;
            }
        }
        private void Product_DisplayFolder(object sender, EventArgs e)
        {
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                Library.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The order matters. DeselectAllIcons is raised before Library is checked, so listeners
        /// clear their state first. After the privacy flag is cleared, DecideVisbileComponent
        /// recomputes whether Library itself is visible.
        /// </summary>
        public void SelectLibraryIcon()
        {
            DeselectAllIcons?.Invoke(null, EventArgs.Empty);
            ComponentVisibilityManager.Instance.SelectedComponent = CommonUtil.GetActualText("LIBRARY_ICON_TEXT");
            Library.IsChecked = true;
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;

            DecideVisbileComponent(null, null);
        }

        public void SelectExploreIcon()
        {
            DeselectAllIcons?.Invoke(null, EventArgs.Empty);
            // The explore label is stored upper-cased. SelectLibraryIcon and
            // SelectExploreLibraryIcon store their text exactly as GetActualText returns it.
            ComponentVisibilityManager.Instance.SelectedComponent = CommonUtil.GetActualText("TAB_BAR_EXPLORE_LABEL_TEXT").ToUpper();
            Explore.IsChecked = true;
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
            DecideVisbileComponent(null, null);

        }

        /// <summary>
        /// Same as SelectLibraryIcon but checks the ExploreLibrary toggle. Both library variants
        /// store the same SelectedComponent text.
        /// </summary>
        public void SelectExploreLibraryIcon()
        {
            DeselectAllIcons?.Invoke(null, EventArgs.Empty);
            ComponentVisibilityManager.Instance.SelectedComponent = CommonUtil.GetActualText("LIBRARY_ICON_TEXT");
            ExploreLibrary.IsChecked = true;
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
            DecideVisbileComponent(null, null);
        }

        /// <summary>
        /// Same body as Deselect_Lib: unchecks Library, clears the privacy flag and recomputes
        /// visibility. Unlike the Select methods, it does not raise DeselectAllIcons.
        /// </summary>
        public void HeaderPanel_DeselectLibraryIcon(object sender, EventArgs e)
        {
            this.Library.IsChecked = false;
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
            DecideVisbileComponent(null, null);
        }
        public void Deselect_Lib()
        {
            this.Library.IsChecked = false;
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
            DecideVisbileComponent(null, null);
        }
        #endregion

        /// <summary>
        /// Runs synchronously on the control's dispatcher, so it behaves the same whichever thread
        /// raises LoginSuccess. It sets the tab toggles first, then replaces the primary view and
        /// header for the logged-in user type.
        /// </summary>
        private void OnLoginSuccess(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // In explore mode, Library is hidden and Explore and ExploreLibrary are shown. The
                // tab saved in Config.ExploreCurrentTab is then restored: "Library" lower-cases to
                // "library" and checks ExploreLibrary, while any other value is rewritten to
                // "explore" and checks Explore.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    Explore.Visibility = Visibility.Visible;
                    ExploreLibrary.Visibility = Visibility.Visible;
                    Library.Visibility = Visibility.Hidden;
                    MobyRead.Visibility = ComponentVisibilityManager.Instance.MobyReadVisibility ? Visibility.Visible : Visibility.Collapsed; ;
                    // SelectExploreIcon stores the explore label in SelectedComponent even when
                    // the library tab is restored just below.
                    SelectExploreIcon();

                    if (Config.ExploreCurrentTab.ToLower() != "library")
                    {
                        Config.ExploreCurrentTab = "explore";

                        ButtonSelection(false, true, false, false);
                    }
                    else {
                        ButtonSelection(false, false, true, false);
                    }


                }
                else
                {
                    // In library-only mode, Library is shown, the home button is hidden, drmBorder
                    // is made transparent and the library icon is selected.
                    Library.Visibility = Visibility.Visible;

                    HomeButton.Visibility = Visibility.Hidden;
                    drmBorder.Background = System.Windows.Media.Brushes.Transparent;
                    SelectLibraryIcon();

                }

                UpdateMobyReadTextAndTooltip();
                // LEARNER gets StudentView with LearnerHeaderPanel. ANONYMOUS gets
                // AnonymousUserView, with a header only when ShowLoginScreen is set. Every other
                // type gets TeacherAndSAView with its header. All of them use
                // MainViewModel.Instance as DataContext.
                switch (MainViewModel.Instance.LoginManager.UserInfo.Type)
                {
                    case UserType.LEARNER:
                        AddPrimaryView(new StudentView(), MainViewModel.Instance);
                        AddHeaderControl(new LearnerHeaderPanel(), MainViewModel.Instance);                        
                        break;

                    case UserType.ANONYMOUS:
                        AddPrimaryView(new AnonymousUserView(), MainViewModel.Instance);
                        if (ComponentVisibilityManager.Instance.ShowLoginScreen)
                        {
                            AddHeaderControl(new AnonymousUserHeaderPanel(), MainViewModel.Instance);
                        }

                        break;
                    default:
                        AddPrimaryView(new TeacherAndSAView(), MainViewModel.Instance);
                        AddHeaderControl(new TeacherAndSAHeaderPanel(), MainViewModel.Instance);                                          
                        break;
                }

                // The privacy flag is cleared only after the views are in place.
                ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;

            }));
        }

        /// <summary>
        /// Learners get the read-out-loud label and every other user type gets the oral fluency
        /// label, on both the text and the tooltip.
        /// </summary>
        private void UpdateMobyReadTextAndTooltip()
        {
            if (LoginVM.Instance.UserInfo.Type == UserType.LEARNER)
            {
                  mobyReadText.Text = CommonUtil.GetActualText("TAB_BAR_READ_OUT_LOUD_TEXT");
                  MobyRead.ToolTip = CommonUtil.GetActualText("TAB_BAR_READ_OUT_LOUD_TEXT");
            }
            else
            {
               mobyReadText.Text = CommonUtil.GetActualText("TAB_BAR_ORAL_FLUENCY_TEXT");
               MobyRead.ToolTip = CommonUtil.GetActualText("TAB_BAR_ORAL_FLUENCY_TEXT");
            }
        }

        /// <summary>
        /// Rebuilds only the primary view for a tab switch. Learner and teacher headers added at
        /// login stay in place, while the anonymous header is rebuilt and, through
        /// AddHeaderControl, replaces the previous one.
        /// </summary>
        private void LaunchExplorerOrLibraryOnlyPrimaryView()
        {
            switch (MainViewModel.Instance.LoginManager.UserInfo.Type)
            {
                case UserType.LEARNER:
                    AddPrimaryView(new StudentView(), MainViewModel.Instance);                    
                    break;

                case UserType.ANONYMOUS:
                    AddPrimaryView(new AnonymousUserView(), MainViewModel.Instance);
                    if (ComponentVisibilityManager.Instance.ShowLoginScreen)
                    {
                        AddHeaderControl(new AnonymousUserHeaderPanel(), MainViewModel.Instance);
                    }

                    break;
                default:
                    AddPrimaryView(new TeacherAndSAView(), MainViewModel.Instance);
                    break;
            }
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
        }

        /// <summary>
        /// Replaces the view shown before (each tab builds a new one), so _objBaseView is the only
        /// view and the one OnLogout removes.
        /// </summary>
        private void AddPrimaryView(UserControl objView, object objDataContext)
        {
            // Clear removes every child of UserViewGrid, not only the view recorded in
            // _objBaseView.
            UserViewGrid.Children.Clear();
            this._objBaseView = objView;
            objView.DataContext = objDataContext;
            UserViewGrid.Children.Add(objView);
            UserViewGrid.Visibility = Visibility.Visible;
            // Search visibility is re-announced after each new primary view.
            DecideSearchVisibility();
        }

        /// <summary>
        /// Raises exactly one of ShowSearch or HideSearch, according to the current SearchVisible
        /// flag.
        /// </summary>
        private void DecideSearchVisibility()
        {
            if (ComponentVisibilityManager.Instance.SearchVisible)
            {
                ShowSearch?.Invoke(null, EventArgs.Empty);
            }
            else
            {
                HideSearch?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Header grid must define at least one column, because the header goes into the last
        /// one and Count - 1 must not be negative.
        /// </summary>
        private void AddHeaderControl(UserControl objHeaderControls, object objDataContext)
        {
            // The anonymous header is added again on every tab, so the one before goes first.
            Header.Children.Remove(this._objUserHeaderPanel);
            this._objUserHeaderPanel = objHeaderControls;
            objHeaderControls.DataContext = objDataContext;
            Grid.SetColumn(objHeaderControls, Header.ColumnDefinitions.Count - 1);
            Header.Children.Add(objHeaderControls);
        }

        /// <summary>
        /// Removes the primary view and header recorded at login, hides the explore and MobyRead
        /// toggles, sets the user type to NONE and closes the profile view. Any exception is
        /// logged, and the steps after the failing one are skipped.
        /// </summary>
        private void OnLogout(object sender, EventArgs e)
        {
            try
            {
                UserViewGrid.Children.Remove(_objBaseView);
                Header.Children.Remove(_objUserHeaderPanel);            
                Explore.Visibility = Visibility.Hidden;
                ExploreLibrary.Visibility = Visibility.Hidden;
                MobyRead.Visibility = Visibility.Hidden;

                this._objBaseView = null;
                this._objUserHeaderPanel = null;
                Branding.Cursor = Cursors.Arrow;
                // Later calls to UpdateMobyReadTextAndTooltip and UpdateVisibilities read this
                // type, so until the next login they take the non-learner branches.
                LoginVM.Instance.UserInfo.Type = UserType.NONE;

                ClearProfile();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ShelfView.xaml.cs :: OnLogout() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Acts only while Config.IsProfileViewOpen is set. It removes the view if it is still in
        /// grid, clears its data, drops the reference and clears the flag. When the flag is false,
        /// a view still in grid is left for CanCloseProfileView to remove.
        /// </summary>
        private void ClearProfile()
        {
            try
            {
                if (Config.IsProfileViewOpen)
                {
                    if (grid.Children.Contains(profileView))
                    {
                        grid.Children.Remove(profileView);
                    }
                    profileView.ClearAllData();
                    profileView = null;
                    Config.IsProfileViewOpen = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ShelfView: ClearProfile() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Hides the Library toggle as soon as the Clever login button is clicked.
        /// </summary>
        private void OnCleverLogInButtonClick(object sender, EventArgs e)
        {
            Library.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Runs synchronously on the dispatcher. The type is recorded before the switch, so a
        /// repeated type returns early. For example, SHELF then SHELF runs once, while SHELF, WEB,
        /// SHELF runs all three.
        /// </summary>
        private void CommonEventHandler_ShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (this._objSelectedComponent == e.Type)
                {
                    return;
                }
                else
                {
                    this._objSelectedComponent = e.Type;
                }

                switch (e.Type)
                {
                    // SHELF takes its own reset path and returns, skipping the search, Library,
                    // cursor and admin-panel steps below.
                    case Component.SHELF:
                        {
                            PerformActionsForShelfCase();
                            return;
                        }
                    case Component.WEB:
                        {
                            // Only WEB keeps the user views visible; every other non-shelf
                            // component hides them.
                            UserViewGrid.Visibility = Visibility.Visible;
                            break;
                        }
                    default:
                        {
                            UserViewGrid.Visibility = Visibility.Hidden;
                            break;
                        }
                }

                DecideSearchVisibility();
                // Library is shown for any component other than the two primary views, unless the
                // explore view is active.
                if (e.Type != Component.STUDENTVIEW && e.Type != Component.TEACHERANDSAPRIMARYVIEW && !ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    Library.Visibility = Visibility.Visible;
                }
                Branding.Cursor = Cursors.Hand;
                
                // With the admin panel open, non-explore mode shows HomeButton. Explore mode
                // checks only ExploreHomeButton and makes the user views visible again, undoing
                // the Hidden set in the default case above.
                if (AdminPanelManager.Instance.IsAdminPanelOpen)
                {
                    if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        HomeButton.Visibility = Visibility.Visible;
                    }
                    else { 
                        ButtonSelection(true, false, false, false);

                        ExploreHomeButton.Visibility = Visibility.Visible;
                        UserViewGrid.Visibility = Visibility.Visible;
                    }

                }
            }));
        }

        /// <summary>
        /// The shelf reset for SHELF events. The branding cursor returns to Arrow, user views show,
        /// search is re-announced, the browser and both home buttons are hidden, and the admin
        /// panel flag is cleared. Sync is shown only when Config.ShowSync is set, while user info
        /// is always shown.
        /// </summary>
        private void PerformActionsForShelfCase()
        {
            Branding.Cursor = Cursors.Arrow;
            UserViewGrid.Visibility = Visibility.Visible;
            DecideSearchVisibility();
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                Library.Visibility = Visibility.Visible;
            }
            
            ComponentVisibilityManager.Instance.BrowserVisibility = false;
            HomeButton.Visibility = Visibility.Hidden;
            ExploreHomeButton.Visibility = Visibility.Hidden;
            AdminPanelManager.Instance.IsAdminPanelOpen = false;

            if (Config.ShowSync)
            {
                ComponentVisibilityManager.Instance.SyncVisibility = true;
            }
            ComponentVisibilityManager.Instance.UserInfoVisibility = true;

        }

        /// <summary>
        /// Event-handler form of ShowShelf.
        /// </summary>
        private void ShowShelfView(object sender, EventArgs e)
        {
            ShowShelf();
        }

        /// <summary>
        /// The first three flags are set on the calling thread; the rest runs synchronously on the
        /// dispatcher. Inside a folder (CurrentFolderProductId not empty), it shows the SHELF
        /// component but keeps Library, user info and sync hidden, and reselects no icon. Otherwise
        /// it does the full reset, ending with the Library or Explore icon selected.
        /// </summary>
        public void ShowShelf()
        {
            ComponentVisibilityManager.Instance.AssessmentTitleGridVisibilityOnWebPage = false;
            ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = false;
            Config.OnNotificationClicked = false;
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (!String.IsNullOrEmpty(ProductsViewModel.Instance.CurrentFolderProductId))
                {
                    ComponentViewManager.ShowComponent(Component.SHELF);
                    ComponentVisibilityManager.Instance.BrowserVisibility = false;
                    Library.Visibility = Visibility.Hidden;
                    ComponentVisibilityManager.Instance.UserInfoVisibility = false;
                    ComponentVisibilityManager.Instance.SyncVisibility = false;
                }
                else
                {
                    // When the profile view refuses to close, nothing below runs, but the three
                    // flags set before the dispatcher call have already changed.
                    if (!CanCloseProfileView())
                    {
                        return;
                    }
                    UpdateVisibilities();
                    UpdateAssignmentAssessmentVisibilities();
                    UpdateMobyReadVisibility();
                    AdminPanelManager.Instance.IsAdminPanelOpen = false;
                    AccountPanelManager.Instance.IsAccountPanelOpen = false;


                    if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        Library.Visibility = Visibility.Visible;
                    }
                    
                    ComponentVisibilityManager.Instance.UserInfoVisibility = true;

                    // Kiosk users get the resets but not the SHELF component.
                    if (LoginVM.Instance.UserInfo.Type != UserType.KIOSKUSER)
                    {
                        ComponentViewManager.ShowComponent(Component.SHELF);

                    }
                    ComponentVisibilityManager.Instance.BrowserVisibility = false;
                    if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        SelectLibraryIcon();
                        Keyboard.Focus(Library);
                    }
                    else
                    {
                        SelectExplore();
                    }
                }
            }));
        }

        /// <summary>
        /// Compares Config.ExploreCurrentTab case-insensitively. "explore" selects and focuses
        /// Explore, "library" selects and focuses ExploreLibrary, and any other value selects
        /// nothing.
        /// </summary>
        private void SelectExplore()
        {

            if (Config.ExploreCurrentTab.ToLower() == "explore")
            {
                SelectExploreIcon();
                Keyboard.Focus(Explore);
            }
            else if (Config.ExploreCurrentTab.ToLower() == "library")
            {
                SelectExploreLibraryIcon();
                Keyboard.Focus(ExploreLibrary);
            }
        }

        /// <summary>
        /// Closes the MobyRead panel and unchecks its toggle only if the panel is open.
        /// </summary>
        private void UpdateMobyReadVisibility()
        {
            if (MobyReadManager.Instance.IsMobyReadPanelOpen)
            {
                MobyReadManager.Instance.IsMobyReadPanelOpen = false;
                MobyRead.IsChecked = false;
                
            }

        }

        /// <summary>
        /// Resets the header title and loader, hides the browser, raises CloseOpenedPopUps, and
        /// shows logo, user info and sync without checking Config.ShowSync.
        /// </summary>
        private void UpdateVisibilities()
        {
            MainViewModel.Instance.ShowBrowerNavigatingLoader = false;
            MainViewModel.Instance.HeaderTitle = string.Empty;
            ComponentVisibilityManager.Instance.BrowserVisibility = false;
            this.CloseOpenedPopups();
            ComponentVisibilityManager.Instance.LogoVisibility = true;
            ComponentVisibilityManager.Instance.UserInfoVisibility = true;
            ComponentVisibilityManager.Instance.SyncVisibility = true;
            //To update AssessmentVisibility, AssignmentVisibility and NotificationVisibility
            //Since value stored irrespective of user role -- We are setting the visibility only for learner
            if (LoginVM.Instance.UserInfo.Type == UserType.LEARNER)
            {
                // Learners get the configured assessment, assignment and notification values
                // copied back. Other roles keep their current values.
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = Config.AssessmentButtonVisibility;
                ComponentVisibilityManager.Instance.AssignmentButtonVisibility = Config.AssignmentButtonVisibility;
                ComponentVisibilityManager.Instance.NotificationVisibility = Config.NotificationVisibility;
            }

            string userType = LoginVM.Instance.UserTypeInJSON;
            // The JSON type strings are compared exactly, so case matters.
            if (userType == "IND_TEACHER" || userType == "TEACHER")
            {
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = Config.TeacherNotificationsAvailable;
            }
        }

        /// <summary>
        /// Recomputes the assessment button for individual and e-commerce users, then closes
        /// whichever assessment or assignment viewer is open and refreshes its count.
        /// </summary>
        private void UpdateAssignmentAssessmentVisibilities()
        {
            //For Ind_User, we need to check whether any product has Assessment as an attachment
            if (LoginVM.Instance.UserTypeInJSON == "IND_USER" || LoginVM.Instance.UserTypeInJSON == "ECOM_USER")
            {
                // True only when at least one product has type ASSESSMENT and the configured flag
                // is also true. For example, products of types BOOK and ASSESSMENT with the flag
                // true give true; with the flag false they give false. Find returns null when no
                // product matches.
                if (ProductsViewModel.Instance.Products.ToList().Find((objProductViewModel) => objProductViewModel.Type.Equals(ProductType.ASSESSMENT)) != null && Config.AssessmentButtonVisibility)
                {
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = true;
                }
                else
                {
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                }
            }

            // If both viewers are flagged, this block clears both flags and calls only
            // AssessmentManager.GetCount, so the assignment block below is skipped.
            if (AssessmentManager.Instance.AssessmentViewerVisible)
            {
                AssessmentManager.Instance.AssessmentViewerVisible = false;
                AssignmentsVM.Instance.AssignmentViewerVisible = false;
                AssessmentManager.Instance.GetCount();
            }
            if (AssignmentsVM.Instance.AssignmentViewerVisible)
            {
                AssignmentsVM.Instance.AssignmentViewerVisible = false;
                AssessmentManager.Instance.AssessmentViewerVisible = false;
                AssignmentsVM.Instance.GetCount();
            }
        }

        /// <summary>
        /// Returns true when profileView is not in grid. With unsaved data it asks OK/Cancel: OK
        /// runs action, which removes and clears the view, and the other two callbacks run action2,
        /// which sets the captured flag to false. Without unsaved data the view is removed
        /// silently. The flag is read when the method returns.
        /// </summary>
        private bool CanCloseProfileView()
        {
            bool canCloseProfileView = true;
            if (grid.Children.Contains(profileView))
            {
                Action action = new Action(() =>
                {
                    grid.Children.Remove(profileView);
                    profileView.ClearAllData();
                    profileView = null;
                    evranex.com.magic.config.Config.IsProfileViewOpen = false;
                });

                Action action2 = new Action(() =>
                {
                    canCloseProfileView = false;
                });

                if (evranex.com.magic.config.Config.IsProfileViewOpen)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("PROFILE_UNSAVED_DATA_ALERT_MESSAGE"), MessageBoxButton.OKCancel, action, action2, action2);
                }
                else
                {
                    grid.Children.Remove(profileView);
                    profileView.ClearAllData();
                    profileView = null;
                }
            }
            return canCloseProfileView;
        }

        /// <summary>
        /// In explore mode only ExploreHomeButton is checked first; the admin panel opens in both
        /// modes.
        /// </summary>
        private void ShowAdminPanel(object sender, RoutedEventArgs e)
        {
            if ( ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                ButtonSelection(true, false, false, false);

            }
            
            AdminPanelManager.Instance.OpenAdminPanel();
        }

        /// <summary>
        /// Raised by TeacherAndSAHeaderPanel; it only shows HomeButton.
        /// </summary>
        private void ShowHomeButton(object sender, EventArgs e)
        {
            this.HomeButton.Visibility = Visibility.Visible;
        }

        private void LibraryButtonStudent_Click(object sender, RoutedEventArgs e)
        {
            this.ShowShelf();
        }

        /// <summary>
        /// Detaches the listed handlers from the static events they were added to in OnLoaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            LearnerLogoutPopup.DisplayPrivacyPolicy -= ShowPrivacyPolicy;
            TeacherAndSAUserInfo.DisplayPrivacyPolicy -= ShowPrivacyPolicy;
            UcPrivacyPolicy.HidePrivacyPolicy -= DecideVisbileComponent;
            ComponentViewManager.HidePrivacyPolicy -= DecideVisbileComponent;
            LanConfigurationInfo.HidePrivacyPolicy -= DecideVisbileComponent;
            LearnerHeaderPanel.DeselectLibraryIcon -= HeaderPanel_DeselectLibraryIcon;
            TeacherAndSAHeaderPanel.DeselectLibraryIcon -= HeaderPanel_DeselectLibraryIcon;
            MainViewModel.Instance.LoginManager.LoginSuccess -= OnLoginSuccess;
            MainViewModel.Instance.LoginManager.OnLogout -= OnLogout;
            Product.DisplayFolder -= Product_DisplayFolder; 
            Product.DisplayBookInfo -= ShowHideBookInfo;

            ExploreProduct.DisplayFolder -= Product_DisplayFolder;

            ExploreProduct.DisplayBookInfo -= ShowHideExploreBookInfo;

            ProductsViewModel.DisplayBookInfo -= ShowHideBookInfo;
            ExploreProductsViewModel.DisplayBookInfo -= ShowHideExploreBookInfo;
            BookInfo.HideBookInfo -= ShowHideBookInfo;
            ExploreBookInfo.HideBookInfo -= ShowHideExploreBookInfo;
           
            LibrarySection.HideFolder -= LibrarySection_HideFolder;
            ExploreSection.HideFolder -= LibrarySection_HideFolder;
        }

        /// <summary>
        /// Only while the login screen is shown: hides the Clever login screen and clears each
        /// listed in-progress login flag.
        /// </summary>
        public void ShowBrand()
        {
            if (ComponentVisibilityManager.Instance.ShowLoginScreen)
            {                
                LoginVM.Instance.HideCleverLogInScreen();                
                LoginVM.Instance.ProcessingCleverLogIn = false;
                LoginVM.Instance.ProcessingClassLinkLogIn = false;
                LoginVM.Instance.ProcessingSalesForceSSOLogIn = false;
                LoginVM.Instance.processingGarletixSSO = false;
                LoginVM.Instance.ProcessingSAMLLogIn = false;
                LoginVM.Instance.ProcessingLTILogIn = false;
                LoginVM.Instance.ProcessingGG4LLogIn = false;
                LoginVM.Instance.ProcessingPluralLogIn = false;
            }
        }

        /// <summary>
        /// Hides the assignment viewer, the internal browser and Library while the privacy policy
        /// shows. DecideVisbileComponent restores the viewer or browser from
        /// ComponentViewManager.ComponentType afterwards.
        /// </summary>
        private void ShowPrivacyPolicy(object sender, EventArgs e)
        {
            MainViewModel.Instance.AssignmentsManager.AssignmentViewerVisible = false;
            MainViewModel.Instance.InternalBrowserManager.Visible = false;
            Library.Visibility = Visibility.Hidden;
        }      

        /// <summary>
        /// Undoes ShowPrivacyPolicy. NOTIFICATION shows the assignment viewer and WEB shows the
        /// internal browser; the other listed types and any unlisted type change nothing here.
        /// </summary>
        private void DecideVisbileComponent(object sender, EventArgs e)
        {
            switch (ComponentViewManager.ComponentType)
            {
                case Component.NOTIFICATION:
                    {
                        MainViewModel.Instance.AssignmentsManager.AssignmentViewerVisible = true;
                        break;
                    }
                case Component.WEB:
                    {
                        MainViewModel.Instance.InternalBrowserManager.Visible = true;
                        break;
                    }
                case Component.SHELF:
                    {
                        break;
                    }
                case Component.PRIMARY_VIEW:
                    {
                        break;
                    }
                case Component.KIOSKUSERVIEW:
                    {
                        break;
                    }
                case Component.ANONYMOUSUSERRVIEW:
                    {
                        break;
                    }
            }
            // MyResourcesBackButtonVisibility hides Library. Library becomes visible only when all
            // four flags are false. If, for example, only BookInfoVisibility is true, neither
            // branch runs and Library keeps its current state.
            if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                Library.Visibility = Visibility.Hidden;
            }
            if (!ComponentVisibilityManager.Instance.BookInfoVisibility && !ComponentVisibilityManager.Instance.ExploreBookInfoVisibility && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                Library.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Runs on the application dispatcher at Normal priority and waits for it. Each call flips
        /// BookInfoVisibility, so one handler serves both the display and hide events. Opening
        /// hides Library and disables Branding; closing resets the view model, returns to the
        /// shelf, re-enables Branding and focuses the logo.
        /// </summary>
        public void ShowHideBookInfo(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                     new Action(() =>
                                     {
                                         try
                                         {
                                             if (ComponentVisibilityManager.Instance.BookInfoVisibility)
                                             {
                                                 ComponentVisibilityManager.Instance.BookInfoVisibility = false;
                                                 BookInfoViewModel.Instance.Reset();
                                                 
                                                 ShowShelf();
                                                 Branding.IsEnabled = true;
                                                 Keyboard.Focus(Logo_img);
                                             }
                                             else
                                             {
                                                 ComponentVisibilityManager.Instance.BookInfoVisibility = true;
                                                 Library.Visibility = Visibility.Hidden;
                                                 Branding.IsEnabled = false;
                                             }
                                         }
                                         catch (Exception ex)
                                         {
                                             HandleException.ExceptionLogging(Config.LogFile, "ShelfView.xaml.cs :: ShowHideBookInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
                                         }
                                     }));
        }

        /// <summary>
        /// The explore counterpart of ShowHideBookInfo. On close, if the resources back button is
        /// visible, Library stays hidden and ShowShelf is skipped, so the resources view remains.
        /// </summary>
        public void ShowHideExploreBookInfo(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                     new Action(() =>
                                     {
                                         try
                                         {
                                             if (ComponentVisibilityManager.Instance.ExploreBookInfoVisibility)
                                             {
                                                 ComponentVisibilityManager.Instance.ExploreBookInfoVisibility = false;
                                                 ExploreBookInfoViewModel.Instance.Reset();
                                                 if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
                                                 {
                                                     Library.Visibility = Visibility.Hidden;
                                                     
                                                 }

                                                 else { 
                                                     ShowShelf();

                                                 }
                                                 Branding.IsEnabled = true;
                                                 Keyboard.Focus(Logo_img);
                                             }
                                             else
                                             {
                                                 ComponentVisibilityManager.Instance.ExploreBookInfoVisibility = true;
                                                 Library.Visibility = Visibility.Hidden;
                                                 Branding.IsEnabled = false;
                                             }
                                         }
                                         catch (Exception ex)
                                         {
                                             HandleException.ExceptionLogging(Config.LogFile, "ShelfView.xaml.cs :: ShowHideExploreBookInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
                                         }
                                     }));
        }

        /// <summary>
        /// Raises the static CloseOpenedPopUps event; UpdateVisibilities calls this during each
        /// full shelf reset.
        /// </summary>
        private void CloseOpenedPopups()
        {
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
        }


        /// <summary>
        /// Only the "L" key is handled. With Alt held and no popup open, it returns to the shelf
        /// and focuses Library, unless a book info, resources, LAN, language or privacy overlay is
        /// showing. Without Alt, or with a popup open, setting Target to null and Handled to true
        /// stops the access key from activating any element.
        /// </summary>
        private void Library_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "L")
            {
                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility && !ComponentVisibilityManager.Instance.ExploreBookInfoVisibility && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
                    {
                        ShowShelf();
                        Keyboard.Focus(this.Library);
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
        /// Same pattern for "Q", which opens the admin panel under the same overlay conditions.
        /// </summary>
        private void HomeButton_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "Q")
            {
                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility && !ComponentVisibilityManager.Instance.ExploreBookInfoVisibility && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
                    {
                        AdminPanelManager.Instance.OpenAdminPanel();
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
        /// Same behaviour as Library_AccessKeyPressed.
        /// </summary>
        private void MyLibrary_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "L")
            {
                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility && !ComponentVisibilityManager.Instance.ExploreBookInfoVisibility && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
                    {
                        ShowShelf();
                        Keyboard.Focus(this.Library);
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
        /// Same as Library_AccessKeyPressed, except the overlay condition does not include
        /// BookInfoVisibility.
        /// </summary>
        void Explore_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "L")
            {
                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.ExploreBookInfoVisibility && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility && !LanConfigurationInfoViewModel.Instance.Visibility && !MultiLanguageViewModel.Instance.Visibility && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
                    {
                        ShowShelf();
                        Keyboard.Focus(this.Library);
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Focus is moved only on becoming visible. It is queued at ContextIdle, so it runs after
        /// pending layout and rendering work, and BeginInvoke returns at once.
        /// </summary>
        private void ShelfControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((bool)e.NewValue == true))
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                                     new Action(() =>
                                     {
                                         System.Windows.Input.Keyboard.Focus(this.Logo_img);
                                     }));
            }
        }

        /// <summary>
        /// Enter and Space return to the shelf. Other keys are left unhandled.
        /// </summary>
        private void Branding_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
            {
                this.ShowShelf();
            }
        }

        private void TxtLibraryTeacherTitle_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
            {
                this.ShowShelf();
            }
        }

        /// <summary>
        /// A null or empty token means no session. In that case it shows the SHELF component and
        /// the login screen and clears a subset of the SSO flags. With a token it returns to the
        /// shelf.
        /// </summary>
        private void Branding_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (String.IsNullOrEmpty(LoginVM.Instance.Token))
            {
                ComponentViewManager.ShowComponent(Component.SHELF);
                LoginVM.Instance.ScreenVisibility = Visibility.Visible;
                LoginVM.Instance.processingGarletixSSO = false;
                LoginVM.Instance.ProcessingGoogleLogIn = false;
                LoginVM.Instance.ProcessingSAMLLogIn = false;
                LoginVM.Instance.ProcessingClassLinkLogIn = false;
                LoginVM.Instance.ProcessingLTILogIn = false;
            }
            else
            {
                ShowShelf();
            }
        }

        /// <summary>
        /// Learners and anonymous users load Explore directly. Other types return to the shelf
        /// first.
        /// </summary>
        private void Explore_Click(object sender, RoutedEventArgs e)
        {
            UserType userType = MainViewModel.Instance.LoginManager.UserInfo.Type;
            if (userType == UserType.LEARNER || userType == UserType.ANONYMOUS)
            {
                this.LoadExplore();
            }
            else
            {

                this.ShowShelf();
                this.LoadExplore();

            }
        }

        /// <summary>
        /// OnExploreCalled fires first. The sort, tab ("explore") and sub-tab ("all") are then
        /// reset, Explore is checked, filters are pushed and the three filter flags are cleared.
        /// After that the explore products update and the primary view is rebuilt. ShowShelf runs
        /// again if the browser is still visible.
        /// </summary>
        private void LoadExplore()
        {
            OnExploreCalled?.Invoke(null, EventArgs.Empty);
            CommonUtil.SortBy = "Title";
            CommonUtil._bPersistentLogIn = false;
            Config.ExploreCurrentTab = "explore";
            Config.SubTab = "all";
            ButtonSelection(false, true, false, false);
            FiltersViewModel.Instance.UpdateFiltersToServerFromLibraryView();
            FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
            ProductsViewModel.Instance.AssignedFilterApplied = false;
            ProductsViewModel.Instance.FavoriteFilterApplied = false;
            ProductsViewModel.Instance.ExploreLibraryFilterApplied = false;

            ExploreProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            ScrollableFilters.ResetIFilterVM();

            LaunchExplorerOrLibraryOnlyPrimaryView();
            PopupViewModel.Instance.DisplaySplashScreenMessagePopup = false;
            if (ComponentVisibilityManager.Instance.BrowserVisibility)
            {
                ShowShelf();
            }
        }

        /// <summary>
        /// The student resources tab is shown only for LEARNER or IND_LEARNER JSON types, and only
        /// when class and my resources are both visible, no sync is running and the current tab is
        /// "library". Showing it selects class resources over shared. LoadExploreLibrary sets the
        /// tab to "library" before calling this, so that last condition holds there.
        /// </summary>
        private void ShowHideStudentResourcesTab()
        {
            string userType = LoginVM.Instance.UserTypeInJSON;
            if (userType == "LEARNER" || userType == "IND_LEARNER")
            {
                if (ComponentVisibilityManager.Instance.ClassResourceVisibility &&
                    ComponentVisibilityManager.Instance.MyResourceVisibility &&
                    !SyncVM.Instance.SyncFlag &&
                    Config.ExploreCurrentTab.ToLower() == "library")
                {
                    ComponentVisibilityManager.Instance.StudentResourceTabVisibility = true;
                    StudentResourceTabVM.Instance.SharedReourceSelected = false;
                    StudentResourceTabVM.Instance.ClassReourceSelected = true;
                }
                else {
                    ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                }
            }
            else {
                ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
            }
        }

        /// <summary>
        /// Same pattern as Explore_Click, for the My Library tab.
        /// </summary>
        private void MyLibrary_Click(object sender, RoutedEventArgs e)
        {


            UserType userType = MainViewModel.Instance.LoginManager.UserInfo.Type;
            if (userType == UserType.LEARNER || userType == UserType.ANONYMOUS)
            {
                this.LoadExploreLibrary();
            }
            else
            {
                this.ShowShelf(); 
                    
                this.LoadExploreLibrary();

            }
        }

        /// <summary>
        /// Mirrors LoadExplore for the library tab, but sets ExploreLibraryFilterApplied to true
        /// instead of false and shows an animated wait popup, which is not closed in this method.
        /// Config.ExploreCurrentTab must be "library" before ShowHideStudentResourcesTab runs,
        /// because that method tests it.
        /// </summary>
        private void LoadExploreLibrary()
        {
            OnLibraryCalled?.Invoke(null, EventArgs.Empty);
            Library.Visibility = Visibility.Hidden;
            CommonUtil.SortBy = "Title";

            ProductsViewModel.Instance.UpdateLibraryProductsForFavourite();

            CommonUtil._bPersistentLogIn = false;

            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
            CommonUtil.IsContentScrollLoad = false;
            Config.ExploreCurrentTab = "library";
            Config.SubTab = "all";
            ButtonSelection(false, false, true, false);

            ProductsViewModel.Instance.AssignedFilterApplied = false;
            ProductsViewModel.Instance.FavoriteFilterApplied = false;
            ProductsViewModel.Instance.ExploreLibraryFilterApplied = true;
            FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
            ScrollableFilters.ResetIFilterVM();
            ShowHideStudentResourcesTab();

            FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();

            ProductsViewModel.Instance.UpdateDownloadExploreLibraryProducts();

            LaunchExplorerOrLibraryOnlyPrimaryView();
            if (ComponentVisibilityManager.Instance.BrowserVisibility)
            {
                ShowShelf();
            }
        }

        /// <summary>
        /// Sets all four toggles together. ExploreHomeButton is also visible only while selected,
        /// otherwise collapsed. For example, (false, true, false, false) checks only Explore and
        /// collapses ExploreHomeButton.
        /// </summary>
        private void ButtonSelection(bool exploreHomeSelected, bool exploreSelected, bool librarySelected, bool mobyReadSelected)
        {
            ExploreHomeButton.IsChecked = exploreHomeSelected;
            ExploreHomeButton.Visibility = exploreHomeSelected ? Visibility.Visible : Visibility.Collapsed;
            Explore.IsChecked = exploreSelected;
            ExploreLibrary.IsChecked = librarySelected;
            MobyRead.IsChecked = mobyReadSelected;
        }

        /// <summary>
        /// Opens the MobyRead panel only when the network is available; otherwise it shows the
        /// offline message.
        /// </summary>
        private void MobyRead_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Network.IsAvailable)
            {
                 MobyReadManager.Instance.OpenMobyReadPanel();               
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

    }
}
