using evranex.com.magic.vm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using evranex.com.utils;
using evranex.com.magic.enums;
using System.Windows.Media.Imaging;
using evranex.com.magic.config;
using System.Windows.Threading;
using FormWindowState = System.Windows.Forms.FormWindowState;
using HtmlAgilityPack;
using System.IO;
using evranex.com.magic.WindowFormAndBrowser;
using evranex.com.magic.vm.externalComponents;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for TeacherAndSAUserInfo.xaml
    /// </summary>
    public partial class TeacherAndSAUserInfo : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised with a null sender and new EventArgs by ShowMultiLanguagePopUp; that handler does
        /// nothing besides raising it.
        /// </summary>
        public static event EventHandler ShowMultiLanguagePopUpEvent;
        /// <summary>
        /// Raised for three views, not just the privacy page: Alt+P privacy, server details and
        /// accessibility. Each caller sets its own flag (PrivacyPolicyViewVisibility,
        /// LanConfigurationInfoViewModel.Instance.Visibility or AccessibilityPopupVisibility) just
        /// before raising it.
        /// </summary>
        public static event EventHandler DisplayPrivacyPolicy;
        /// <summary>
        /// Raised through CloseOpenedPopups with a null sender before logout by click or Enter,
        /// before the accessibility item by mouse, and in the Alt+P, Alt+T, Alt+B and Alt+U paths.
        /// Alt+G, the keyboard accessibility path and the browser-dialog items do not raise it.
        /// </summary>
        public static event EventHandler CloseOpenedPopUps;
        /// <summary>
        /// Set true just before each browser dialog's ShowDialog call in this class, and cleared by
        /// dt_Tick one second after that dialog's Closed event. It is per instance, unlike the
        /// static About and redeem flags below.
        /// </summary>
        private bool _isSupportWindowOpened = false;

        /// <summary>
        /// Guards ShowAboutBox against a second About box. SetIsAboutBoxOpened sets it, and within
        /// this class only the public static OnAboutBoxClosed clears it. Until that method is
        /// called, every About request returns early.
        /// </summary>
        private static bool _isAboutBoxOpened=false;
        /// <summary>
        /// Same guard for the redeem-code dialog. It is set before RedeemCodeBox.ShowDialog and
        /// cleared through OnRedeemBoxClosed. Being static, it is shared by every instance of this
        /// control.
        /// </summary>
        private static bool _isRedeemBoxOpened =false;
        /// <summary>
        /// Separate from _isAboutBoxOpened. ShowAboutBox sets it, and AboutBoxReopenTimer_Tick
        /// clears it one second after the box closes. OnAboutBoxOpen, the Alt+B path, checks this
        /// flag, so Alt+B stays ignored for that second even after OnAboutBoxClosed has run.
        /// </summary>
        private static bool _isaboutWindowOpened = false;
        #region Properties
        public bool Teach_Noti_Check { get; set; } = false;
        public bool admin_check { get; set; } = false;
        public bool Noti_Check { get; set; } = false;
        public bool Sync_Check { get; set; } = false;
        public bool assignment_check { get; set; } = false;
        public bool Assessment_Check { get; set; } = false;
        /// <summary>
        /// Raised by OnProfileMouseUp.
        /// </summary>
        public static event EventHandler DisplayProfileView;
        /// <summary>
        /// Raised by CreateAndUpdateChangeLanguageModel only after the language visibility flags
        /// are set and MultiLanguageViewModel.Instance.CreateView has run, so listeners see the
        /// updated flags.
        /// </summary>
        public static event EventHandler LoadLanguages;
        #endregion Properties
        #region Constructor

        public TeacherAndSAUserInfo()
        {
            // Must come first: every named element used below is created by InitializeComponent
            // and is null before it runs.
            InitializeComponent();
            AccessKeyManager.Register("U", ImgLogOutMenuIndicator);
            AccessKeyManager.Register("B", AboutBox1grid); 
            AccessKeyManager.Register("P", PrivacyPolicy);
            AccessKeyManager.Register("I", accessGrid);
            AccessKeyManager.Register("G", LogOut);
          
           
            AccessKeyManager.Register("T", Support);
           
            // PreviewKeyDown tunnels down from this control, so Esc pressed on any element inside
            // it reaches HandleEsc before that element sees the key.
            PreviewKeyDown += HandleEsc;
            // The close-menu event comes from LibrarySection or ExploreSection, chosen by which
            // view is showing at construction. Both are static events, so this instance stays
            // referenced by them until ClearViewData removes the handler.
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                LibrarySection.CloseUserLogOutPopUp += LibrarySection_CloseTeacherAndSAUserLogOutPopUp;
            }
            else
            {
                ExploreSection.CloseUserLogOutPopUp += LibrarySection_CloseTeacherAndSAUserLogOutPopUp;
            }
			
            // These static events from other views return keyboard focus to the menu indicator
            // when those views close. The privacy one does so only while no book info view is
            // showing.
            UcPrivacyPolicy.HidePrivacyPolicy += UcPrivacyPolicy_HidePrivacyPolicy;
            LanConfigurationInfo.HidePrivacyPolicy += LanConfigurationInfo_HidePrivacyPolicy;
            AboutBox.AboutBoxClosed += AboutBox_AboutBoxClosed;
            Accessibility.HideAccessibility += Accessibility_HideAccessibility;
            // Labels and tooltips are looked up by resource key through CommonUtil.GetActualText
            // once, at construction.
            accessGrid.Text = CommonUtil.GetActualText("ACCESSIBILITY_MENU_TEXT");
            Accessgrid.ToolTip = CommonUtil.GetActualText("ACCESSIBILITY_MENU_TEXT");
            accountLbl.Content = CommonUtil.GetActualText("MENU_ACCOUNT_OPTION_TEXT");
            Account.ToolTip = CommonUtil.GetActualText("MENU_ACCOUNT_OPTION_TEXT");
            AboutUsBoxgrid.ToolTip = CommonUtil.GetActualText("NAVIGATION_MENU_ABOUT_US_TEXT");
            RedeemCodeGrid.ToolTip = CommonUtil.GetActualText("NAVIGATION_MENU_REDEEM_CODE_TEXT");
            Support.ToolTip = CommonUtil.GetActualText("NAVIGATION_MENU_SUPPORT_TEXT");
            ImgLogOutMenuIndicator.ToolTip = CommonUtil.GetActualText("OPEN_USER_MENU_TOOLTIP");
            AboutBox1.Text = CommonUtil.GetActualText("OPTION_ABOUT_LABEL");
            AboutBox1grid.ToolTip = CommonUtil.GetActualText("OPTION_ABOUT_LABEL");
            changeLanguageLabel.Content = CommonUtil.GetActualText("OPTION_CHANGE_LANGUAGE_LABEL");
            Change_Language.ToolTip = CommonUtil.GetActualText("OPTION_CHANGE_LANGUAGE_LABEL");
            ZendeskHelpGrid.ToolTip = CommonUtil.GetActualText("OPTION_HELP_LABEL");
            helpgrid.ToolTip = CommonUtil.GetActualText("OPTION_HELP_LABEL");
            Help_Grid.Text = CommonUtil.GetActualText("OPTION_HELP_LABEL");
            zendeskHelpGrid.Text = CommonUtil.GetActualText("OPTION_HELP_LABEL");
            LogOutgrid.ToolTip = CommonUtil.GetActualText("OPTION_LOGOUT_LABEL");
            LogOut.Text = CommonUtil.GetActualText("OPTION_LOGOUT_LABEL");
            PrivacyPolicygrid.ToolTip = CommonUtil.GetActualText("OPTION_PRIVACY_POLICY_LABEL");
            PrivacyPolicy.Text = CommonUtil.GetActualText("OPTION_PRIVACY_POLICY_LABEL");
            TermsOfUse.Text = CommonUtil.GetActualText("TERM_OF_USE_TEXT");
            TermsOfUsegrid.ToolTip = CommonUtil.GetActualText("TERM_OF_USE_TEXT");
            CopyrightGrid.ToolTip = CommonUtil.GetActualText("TITLE_ACTIVITY_COPYRIGHT");
            copyrightTxtBlock.Text = CommonUtil.GetActualText("TITLE_ACTIVITY_COPYRIGHT");
            AboutUsBox.Text = CommonUtil.GetActualText("NAVIGATION_MENU_ABOUT_US_TEXT");
            ServerDetailsTxt.Text = CommonUtil.GetActualText("SERVER_DETAILS_TEXT");
            // The server-details tooltip reuses the string just loaded into its label, so both
            // always match.
            ServerDetails.ToolTip = ServerDetailsTxt.Text;

        }
        #endregion Constructor

        #region Events
        private void Accessibility_HideAccessibility(object sender, EventArgs e)
        {
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }

        private void AboutBox_AboutBoxClosed(object sender, EventArgs e)
        {
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }

        private void Njs_Closed(object sender, EventArgs e)
        {
            // Focus returns to the indicator only while BookInfoVisibility is false, so focus is
            // not pulled away while book info is shown.
            if (!ComponentVisibilityManager.Instance.BookInfoVisibility)
                Keyboard.Focus(ImgLogOutMenuIndicator);
        }

        private void LanConfigurationInfo_HidePrivacyPolicy(object sender, EventArgs e)
        {
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }

        private void UcPrivacyPolicy_HidePrivacyPolicy(object sender, EventArgs e)
        {            
            if (!ComponentVisibilityManager.Instance.BookInfoVisibility)
                Keyboard.Focus(ImgLogOutMenuIndicator);
        }

        private void HandleEsc(object sender,
                                       System.Windows.Input.KeyEventArgs e)
        {
            // Esc closes the menu and returns focus to the indicator. Other keys pass on untouched
            // because e.Handled is never set here.
            if (e.Key == Key.Escape)
            {
                LogoutPopup.IsOpen = false;
                Keyboard.Focus(ImgLogOutMenuIndicator);
            }
        }

        private void ShowPopup(object sender, MouseButtonEventArgs e)
        {
         
            // Each item's visibility is re-read from Config every time the menu opens, so Config
            // values changed after Loaded apply on the next open. The language item alone follows
            // ComponentVisibilityManager instead of Config.
            AboutBox1.Visibility = Config.ShowAboutBox ? Visibility.Visible : Visibility.Collapsed;
            PrivacyPolicy.Visibility = Config.ShowPrivacyPolicy ? Visibility.Visible : Visibility.Collapsed;
            Support.Visibility = Config.ShowSupport ? Visibility.Visible : Visibility.Collapsed;
            PopupUserNameGrid.Visibility = Config.ShowPopupUserName ? Visibility.Visible : Visibility.Collapsed;
            accessGrid.Visibility = Config.Accessibility ? Visibility.Visible : Visibility.Collapsed;
            AboutUsBoxgrid.Visibility = Config.ShowAboutUsBox ? Visibility.Visible : Visibility.Collapsed;
            TermsOfUsegrid.Visibility = Config.ShowTermsOfUse ? Visibility.Visible : Visibility.Collapsed;
        
            RedeemCodeGrid.Visibility = Config.ShowRedeemBox ? Visibility.Visible : Visibility.Collapsed;
            ZendeskHelpGrid.Visibility = Config.ShowZendeskSupport ? Visibility.Visible : Visibility.Collapsed;
            helpgrid.Visibility = Config.isLocalHelpVisible ? Visibility.Visible : Visibility.Collapsed;

            Change_Language.Visibility = ComponentVisibilityManager.Instance.MultiLanguageVisibility ? Visibility.Visible : Visibility.Collapsed;

            // The popup and the dropdown toggle are updated together, so the toggle's checked
            // state matches the open menu.
            LogoutPopup.IsOpen = true;
            LogoutDropdown.IsChecked= true;
        }

        private void ShowPopup(object sender, RoutedEventArgs e)
        {
            // Routed-event overload of the handler above, with the same visibility updates and
            // opening steps.
            AboutBox1.Visibility = Config.ShowAboutBox ? Visibility.Visible : Visibility.Collapsed;
            PrivacyPolicy.Visibility = Config.ShowPrivacyPolicy ? Visibility.Visible : Visibility.Collapsed;
            Support.Visibility = Config.ShowSupport ? Visibility.Visible : Visibility.Collapsed;
            PopupUserNameGrid.Visibility = Config.ShowPopupUserName ? Visibility.Visible : Visibility.Collapsed;
            accessGrid.Visibility = Config.Accessibility ? Visibility.Visible : Visibility.Collapsed;
            AboutUsBoxgrid.Visibility = Config.ShowAboutUsBox ? Visibility.Visible : Visibility.Collapsed;
            TermsOfUsegrid.Visibility = Config.ShowTermsOfUse ? Visibility.Visible : Visibility.Collapsed;
            RedeemCodeGrid.Visibility = Config.ShowRedeemBox ? Visibility.Visible : Visibility.Collapsed;
            ZendeskHelpGrid.Visibility = Config.ShowZendeskSupport ? Visibility.Visible : Visibility.Collapsed;
            helpgrid.Visibility = Config.isLocalHelpVisible ? Visibility.Visible : Visibility.Collapsed;

            Change_Language.Visibility = ComponentVisibilityManager.Instance.MultiLanguageVisibility ? Visibility.Visible : Visibility.Collapsed;

            LogoutPopup.IsOpen = true;
            LogoutDropdown.IsChecked = true;
        }

        private void OnLogout()
        {
            // No logout while SyncVM.Instance.SyncFlag is set. The request is dropped, not queued,
            // and no message is shown.
            if (SyncVM.Instance.SyncFlag)
            {
                  return;
            }

            // The logout itself is delegated to the login manager, and every caller here passes
            // false.
            MainViewModel.Instance.LoginManager.Logout(false);

        }

        private void Logout(object sender, MouseButtonEventArgs e)
        {
            // Other views' popups are closed before logout starts.
            CloseOpenedPopups();
            OnLogout();
        }

        private void OpenAccountPanel()
        {
            // Offline, the localized no-internet alert is shown and nothing else changes. Online,
            // CommonUtil.PerformActionForProfileView must also return true, or the click does
            // nothing.
            if (Network.IsAvailable)
            {
                if (CommonUtil.PerformActionForProfileView())
                {
                    // The header is retitled and its assessment, sync, assignment and notification
                    // buttons are hidden. Then the menu closes, the account panel and internal
                    // browser are shown and the loading popup is raised.
                    MainViewModel.Instance.HeaderTitle = CommonUtil.GetActualText("MENU_ACCOUNT_OPTION_TEXT");
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    ComponentVisibilityManager.Instance.SyncVisibility = false;
                    ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                    ComponentVisibilityManager.Instance.NotificationVisibility = false;
                    ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                    LogoutPopup.IsOpen = false;
                    AccountPanelManager.Instance.IsAccountPanelOpen = true;
                    ((ExternalComponent)InternalBrowserManager.Instance).Visible = true;
                    ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = true;
                    // Token validation runs last, after the loading popup is visible, with an
                    // empty string as its argument.
                    LoginVM.Instance.ValidateToken(String.Empty);
                }
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }


        private void Account_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenAccountPanel();
        }

        private static void SetIsAboutWindowOpened (bool value)
        {
            _isaboutWindowOpened= value;
        }

        private static void SetIsAboutBoxOpened()
        {
            _isAboutBoxOpened = true;
        }




        private void ShowAboutBox()
        {
            // A request made while the box is flagged open is ignored.
            if (_isAboutBoxOpened)
            {
                return;
            }
            LogoutPopup.IsOpen = false;
            // Owned by the main window so it stays above it; ShowActivated gives it focus when
            // shown.
            AboutBox aboutBox = new AboutBox { Owner = System.Windows.Application.Current.MainWindow, ShowActivated = true };
            LogoutPopup.IsOpen = false;
            // Both flags are set before ShowDialog because ShowDialog blocks until the box closes;
            // set afterwards, they would read false while the box is open.
            SetIsAboutBoxOpened();
            // AboutBox_Closed starts the timer that clears _isaboutWindowOpened; _isAboutBoxOpened
            // is left for OnAboutBoxClosed.
            aboutBox.Closed += AboutBox_Closed;
            SetIsAboutWindowOpened(true);
            aboutBox.ShowDialog();
        }

        private void AboutBox_Closed(object sender, EventArgs e)
        {
            // A new one-shot timer is made for each close, and its tick clears
            // _isaboutWindowOpened one second later. Focus moves to the indicator at once, not
            // after the delay.
            var dt = new DispatcherTimer();
            dt.Tick += AboutBoxReopenTimer_Tick;
            dt.Interval = new TimeSpan(0, 0, 1);
            dt.Start();
           
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }
        private void AboutBoxReopenTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and unhooked on its first tick, so it fires once. A running
            // DispatcherTimer is held by the dispatcher, so stopping it also lets it be collected.
            DispatcherTimer dt = (DispatcherTimer)sender;
            dt.Stop();
            dt.Tick -= AboutBoxReopenTimer_Tick;
            SetIsAboutWindowOpened(false);
        }

        private void AboutBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShowAboutBox();
        }



        private void ShowPrivacyPolicy()
        {
            DisplayPrivacyPolicyPopUp();
        }

        private void DisplayPrivacyPolicyPopUp()
        {
            // Offline shows the no-internet alert instead. Online, the menu closes and
            // LoginVM.Instance.GetVisibilityvalues is called. The dynamic help file is then
            // blanked and refilled before the privacy URL is shown.
            if (Network.IsAvailable)
            {
                LogoutPopup.IsOpen = false;
                LoginVM.Instance.GetVisibilityvalues();
                // These two file rewrites sit outside the try below, so an error while loading or
                // saving the help file propagates out of this method instead of being logged.
                ClearvaluesFromHelp();
                PutUserInfoinHelpHTML();
                ChromiumBrowserDialog objDialog = new ChromiumBrowserDialog();
                try
                {
                    objDialog.UseWaitCursor = true;
                    // The window icon is built from the embedded FavIcon resource stream. A
                    // failure here or in any later step is caught and logged, and the dialog is
                    // then not shown.
                    objDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
                    objDialog.LoadUrl(Config.PrivacyPolicyUrl);
                    objDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    objDialog.Text = Config.ApplicationName;
                    objDialog.ShowInTaskbar = false;

                    // ChildWindowFullScreenMode picks a maximized or a normal window;
                    // StartPosition centers the normal one on screen.
                    if (Config.ChildWindowFullScreenMode)
                    {
                        objDialog.WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        objDialog.WindowState = FormWindowState.Normal;
                    }
                    // The Closed hook clears _isSupportWindowOpened one second after close. The
                    // flag is set before the modal ShowDialog call, which blocks until the window
                    // is closed.
                    objDialog.Closed += ObjDialog_Closed;
                    _isSupportWindowOpened = true;
                    objDialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: DisplayPrivacyPolicyPopUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }
        private void PrivacyPolicy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShowPrivacyPolicy();
        }

        private void LibrarySection_CloseTeacherAndSAUserLogOutPopUp(object sender, EventArgs e)
        {
            // Raised by the library or explore section to close this menu.
            LogoutPopup.IsOpen = false;
        }

        private void DisplayServerDetailsPopUp()
        {
            // The flag is set before the event is raised, so listeners see the server-details view
            // requested. No network check is made, unlike the browser dialogs.
            LanConfigurationInfoViewModel.Instance.Visibility = true;
            DisplayPrivacyPolicy?.Invoke(null, EventArgs.Empty);
            LogoutPopup.IsOpen = false;
        }

        private void ServerDetails_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayServerDetailsPopUp();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // One binding from CommonUtil.GetBinding for FirstName on LoginVM.Instance.UserInfo
            // feeds both the header greeting and the name inside the menu.
            var binding = CommonUtil.GetBinding("FirstName", LoginVM.Instance.UserInfo, PropertyType.OBJECT);
            HelloUser.SetBinding(TextBlock.TextProperty, binding);
            UserNameTxt.SetBinding(TextBlock.TextProperty, binding);
            // The placement rectangle spans from (-(wPanel.Width + 3), 0) to (0, 12), and
            // Rect(Point, Point) normalizes the corners. With a panel width of 200 it becomes x =
            // -203, y = 0, width 203, height 12, starting 203 units left of the placement target.
            Point point = new Point();
            Point point2 = new Point();
            point.X = -1 * (wPanel.Width+3) ;
            
            point2.Y = 12 ;
            Rect recwindow = new Rect(point, point2);
            LogoutPopup.PlacementRectangle = recwindow;
            // The greeting is hidden in the explore view; the name row inside the menu is governed
            // separately by Config.ShowPopupUserName.
            HelloUser.Visibility = ComponentVisibilityManager.Instance.ExploreViewVisibility ? Visibility.Collapsed : Visibility.Visible;


            // Same visibility rules as ShowPopup, applied once at load so the items are right
            // before the menu first opens.
            PrivacyPolicy.Visibility = Config.ShowPrivacyPolicy ? Visibility.Visible : Visibility.Collapsed;
            AboutBox1.Visibility = Config.ShowAboutBox ? Visibility.Visible : Visibility.Collapsed;
            RedeemCodeGrid.Visibility = Config.ShowRedeemBox ? Visibility.Visible : Visibility.Collapsed;
            ZendeskHelpGrid.Visibility = Config.ShowZendeskSupport ? Visibility.Visible : Visibility.Collapsed;
            Support.Visibility = Config.ShowSupport ? Visibility.Visible : Visibility.Collapsed;
            PopupUserNameGrid.Visibility = Config.ShowPopupUserName ? Visibility.Visible : Visibility.Collapsed;
            Accessgrid.Visibility = Config.Accessibility ? Visibility.Visible : Visibility.Collapsed;
            helpgrid.Visibility = Config.isLocalHelpVisible ? Visibility.Visible : Visibility.Collapsed;
            AboutUsBoxgrid.Visibility = Config.ShowAboutUsBox ? Visibility.Visible : Visibility.Collapsed;
            TermsOfUsegrid.Visibility = Config.ShowTermsOfUse ? Visibility.Visible : Visibility.Collapsed;
            Change_Language.Visibility = ComponentVisibilityManager.Instance.MultiLanguageVisibility ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ClearViewData();
        }

        private void ClearViewData()
        {
            try
            {
                // The section to detach from is chosen from the current ExploreViewVisibility and
                // Config.ExploreCurrentTab, not the value seen at construction. In the explore
                // view, any tab other than "explore" (compared lower-cased) removes the library
                // handler. A null ExploreCurrentTab throws from ToLower; the exception is caught
                // and logged below and the remaining cleanup is skipped.
                if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    LibrarySection.CloseUserLogOutPopUp -= LibrarySection_CloseTeacherAndSAUserLogOutPopUp;
                }
                else if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ExploreSection.CloseUserLogOutPopUp -= LibrarySection_CloseTeacherAndSAUserLogOutPopUp;
                }
                else
                {
                    LibrarySection.CloseUserLogOutPopUp -= LibrarySection_CloseTeacherAndSAUserLogOutPopUp;
                }
                
                // The Loaded and Unloaded handlers are removed too, so if this instance is loaded
                // again, UserControl_Loaded no longer runs.
                LogoutPopup.Closed -= LogoutPopup_Closed;
                UcPrivacyPolicy.HidePrivacyPolicy -= UcPrivacyPolicy_HidePrivacyPolicy;
                LanConfigurationInfo.HidePrivacyPolicy -= LanConfigurationInfo_HidePrivacyPolicy;
                this.Loaded -= UserControl_Loaded;
                this.Unloaded -= UserControl_Unloaded;

                // As the last steps, the header profile image flag is turned off, the indicator
                // and notification area are collapsed and DataContext is dropped.
                ComponentVisibilityManager.Instance.HeaderUserProfileImage = false;
                ImgLogOutMenuIndicator.Visibility = Visibility.Collapsed;
                notification_grid.Visibility = Visibility.Collapsed;
                this.DataContext = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo::ClearViewData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ShowMultiLanguagePopUp(object sender, MouseButtonEventArgs e)
        {
            // Only raises the event. The language popup itself is opened by
            // Change_Language_MouseUp through the view model.
            ShowMultiLanguagePopUpEvent?.Invoke(null, new EventArgs());
        }

        private void UserInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps the arrow for its hover image from the application's resources and
            // recolors the greeting. The color resource is fetched with FindResource, turned into
            // a string and parsed by BrushConverter, so its ToString must yield a color such as
            // "#FF336699", as a Color or SolidColorBrush does. A missing key makes FindResource
            // throw.
            ImgLogOutMenuIndicator.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/indicationArrowHover.png", UriKind.Absolute));
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            HelloUser.Foreground = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("HeaderIconsSelectedText").ToString());
        }

        private void UserInfo_MouseLeave(object sender, MouseEventArgs e)
        {
            // Undoes UserInfo_MouseEnter: normal arrow image and normal greeting color.
            ImgLogOutMenuIndicator.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/indicationArrow.png", UriKind.Absolute));
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            HelloUser.Foreground = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("HeaderIconsNormalText").ToString());
        }

        private void Account_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            // Hover pattern shared by the item handlers below: enter paints the row with the
            // PopupItemSeparator resource and leave restores PopupBg, through the same
            // string-to-brush conversion as the greeting color.
            Account.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupItemSeparator").ToString());
        }

   

        private void Account_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Account.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupBg").ToString());
        }

        private void AboutBox_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            AboutBox1grid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupItemSeparator").ToString());
        }

        private void AboutBox_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            AboutBox1grid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupBg").ToString());
        }

        private void PrivacyPolicy_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            PrivacyPolicygrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupItemSeparator").ToString());
        }

        private void PrivacyPolicy_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            PrivacyPolicygrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupBg").ToString());
        }

        private void Change_Language_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Change_Language.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupItemSeparator").ToString());
        }

        private void Change_Language_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Change_Language.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupBg").ToString());
        }

        private void LogOut_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            LogOutgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupItemSeparator").ToString());
        }

        private void LogOut_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            LogOutgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupBg").ToString());
        }

        private void ServerDetails_MouseEnter(object sender, MouseEventArgs e)
        {
           
        }

        private void ServerDetails_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void AboutUsBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayAboutUsPopUp();
        }

        private void AboutUsBox_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            AboutUsBoxgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void AboutUsBox_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            AboutUsBoxgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());

        }
        private void AboutUsBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter and Space activate the item as a click does; the other KeyDown handlers below
            // follow the same rule.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
            {
                DisplayAboutUsPopUp();
            }
        }

        private void AboutUsBox_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
        }

        private void DisplayAboutUsPopUp()
        {
            // About Us shares DisplayPopUp with Terms of Use; only the URL differs.
            DisplayPopUp(Config.AboutUsUrl);
        }

        private void Support_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Support.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupItemSeparator").ToString());
        }

        private void Support_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Support.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.
                FindResource("PopupBg").ToString());
        }

        private void AccessGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Accessgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void AccessGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Accessgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }

        private void Help_Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            helpgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void Help_Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            helpgrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }

        private void Support_Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Support_Grid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void Support_Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            Support_Grid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }
        private void Support_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplaySupportPopUp();
        }


        public void PutUserInfoInSupportHtml()
        {
            try
            {

                // Nothing happens when the template at Config.SupportFileTemplatePath is missing.
                // Any support file already at Config.SupportFilePath is then left as it is and
                // still loaded by the dialog.
                if (File.Exists(Config.SupportFileTemplatePath))
                {
                    string supportContent = File.ReadAllText(Config.SupportFileTemplatePath);
                    // The email is the login ID only when CommonUtil.IsValidEmail accepts it, else
                    // empty. The customer name falls back to the tenant in upper case, so an empty
                    // CustomerName with tenant "demo" gives "DEMO".
                    string email = CommonUtil.IsValidEmail(LoginVM.Instance.UserInfo.LoginID) ? LoginVM.Instance.UserInfo.LoginID : "";
                    // A null FirstName makes the Replace below remove the UserName token, because
                    // String.Replace treats a null replacement as empty.
                    string userName = LoginVM.Instance.UserInfo.FirstName;
                    string customerName = string.IsNullOrEmpty(Config.CustomerName) ? Config.Tenant.ToUpper() : Config.CustomerName;
                    //replace the place holder
                    supportContent = supportContent.Replace("UserEmail", email).Replace("UserName", userName).Replace("CustomerName", customerName);
                    // The placeholders are bare words, so every occurrence of UserEmail, UserName
                    // or CustomerName in the template is replaced. The text
                    // "&disable[requester]=true" is then removed when no valid email was found,
                    // and "&disable[name]=true" only when a first name exists; otherwise both stay
                    // in the written page.
                    if (!CommonUtil.IsValidEmail(email))
                    {
                        supportContent = supportContent.Replace("&disable[requester]=true", "");
                    }
                    if (!string.IsNullOrEmpty(userName))
                    {
                        supportContent = supportContent.Replace("&disable[name]=true", "");
                    }

                    // The text is parsed with HtmlAgilityPack and saved to Config.SupportFilePath
                    // after any old file there is deleted, leaving the template unchanged.
                    // Failures are logged, not rethrown, so callers go on to open their dialog.
                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(supportContent);

                    if (File.Exists(Config.SupportFilePath))
                    {
                        File.Delete(Config.SupportFilePath);
                    }
                    doc.Save(Config.SupportFilePath);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: PutUserInfoInSupportHtml() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        private void ClearvaluesFromHelp()
        {
            // Sets the Value attribute of each listed element in the dynamic help file to an empty
            // string and saves the file in place. GetElementbyId returns null for a missing id, so
            // a help file lacking any of these elements makes this throw, and the exception
            // reaches the caller.
            HtmlDocument help = new HtmlDocument();
            help.Load(Config.DynamicHelpPath);
            help.GetElementbyId("assessmentID").SetAttributeValue("Value", "");
            help.GetElementbyId("homeworkDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("NotiDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("AdminDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("AboutDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("SupportDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("FilterDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("UserProfileDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("SortByDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("AboutDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("LogoutID").SetAttributeValue("Value", "");
            help.GetElementbyId("SearchDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("SideloadDTop").SetAttributeValue("Value", "");
            help.GetElementbyId("LibraryID").SetAttributeValue("Value", "");
            help.Save(Config.DynamicHelpPath);

        }
        private bool VerifyConditions()
        {
            return !ComponentVisibilityManager.Instance.BookInfoVisibility &&
            !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility &&
            !LanConfigurationInfoViewModel.Instance.Visibility &&
            !MultiLanguageViewModel.Instance.Visibility &&
            !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility &&
            ComponentVisibilityManager.Instance.Accessibility &&
            !PopupViewModel.Instance.DisplayMessagePopup;
        }
        private void LogOut_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {

            // Pattern shared by the access-key handlers below. A press without Alt, made while
            // PopupViewModel reports another popup open, or failing VerifyConditions, is cancelled
            // by clearing e.Target and marking it handled, so the registered element is not
            // activated.
            if (e.Key == "G")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (VerifyConditions())
                        {
                            // Logout runs only when LoginVM.Instance.AllowLogin is false; when it
                            // is true nothing happens and the key is not cancelled. Unlike the
                            // click and Enter paths, CloseOpenedPopups is not called first.
                            if (!LoginVM.Instance.AllowLogin)
                            {
                                OnLogout();
                            }
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }

            }

        }
        private void PrivacyPolicy_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "P")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (VerifyConditions())
                        {
                            // Alt+P shows the in-app privacy view by raising DisplayPrivacyPolicy
                            // with PrivacyPolicyViewVisibility set, not the browser dialog that
                            // click and Enter open.
                            // LanConfigurationInfoViewModel.Instance.Visibility is cleared first,
                            // so the server-details view is not requested at the same time.
                            CloseOpenedPopups();

                            LanConfigurationInfoViewModel.Instance.Visibility = false;
                            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = true;
                            DisplayPrivacyPolicy?.Invoke(null, EventArgs.Empty);
                            LogoutPopup.IsOpen = false;
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        private void ServerDetails_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            // Every access key routed to the server-details item is cancelled, whatever the key or
            // modifiers.
            e.Target = null;
            e.Handled = true;
        }

        private void DisplaySupportPopUp()
        {
            // Here the network check is an early return. The support file is rewritten with the
            // current user's data before the dialog loads it.
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
            LogoutPopup.IsOpen = false;
            PutUserInfoInSupportHtml();
            ChromiumBrowserDialog objDialog = new ChromiumBrowserDialog();
            try
            {
                objDialog.UseWaitCursor = true;
               
                objDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
                
                // The local support file is loaded through a file URI. Uri.AbsoluteUri escapes
                // characters such as spaces, so a folder named "App Data" is requested as
                // "App%20Data".
                objDialog.LoadUrl(new Uri("file:///" + Config.SupportFilePath).AbsoluteUri);
                objDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                objDialog.Text = Config.ApplicationName;
                objDialog.ShowInTaskbar = false;

                if (Config.ChildWindowFullScreenMode)
                {
                    objDialog.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    objDialog.WindowState = FormWindowState.Normal;
                }
                objDialog.Closed += ObjDialog_Closed;
                _isSupportWindowOpened = true;
                objDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: DisplaySupportPopUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        private void Accessibility_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "I")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {

                        if (ComponentVisibilityManager.Instance.Accessibility && !PopupViewModel.Instance.DisplayMessagePopup)
                        {
                            if(SyncVM.Instance.SyncFlag)
                            {
                                return;
                            }

                            DisplayAccessibility();
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }

        }
        private void ObjDialog_Closed(object sender, EventArgs e)
        {
            // Closed handler shared by every browser dialog here. A new one-shot timer clears
            // _isSupportWindowOpened one second later, while focus returns to the indicator at
            // once.
            var dt = new DispatcherTimer();
            dt.Tick += dt_Tick;
            dt.Interval = new TimeSpan(0, 0, 1);
            dt.Start();
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }
        private void dt_Tick(object sender, EventArgs e)
        {
            // Stopped and unhooked on its first tick, so it fires only once.
            DispatcherTimer dt = (DispatcherTimer)sender;
            dt.Stop();
            dt.Tick -= dt_Tick;
            _isSupportWindowOpened = false;
        }

        private void AboutBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ShowAboutBox();
            }
        }
        /// <summary>
        /// Alt+T is ignored for UserType.LEARNER, and also while a browser dialog is open or within one
        /// second of it closing.
        /// </summary>
        private void Support_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "T")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (VerifyConditions())
                        {
                            // Popups and the menu are closed before the learner and open-dialog
                            // checks, so even an Alt+T that opens nothing still closes the menu
                            // and raises CloseOpenedPopUps.
                            CloseOpenedPopups();
                            LogoutPopup.IsOpen = false;
                            if (!LoginVM.Instance.UserInfo.Type.Equals(UserType.LEARNER) && !_isSupportWindowOpened)
                            {
                                DisplaySupportPopUp();
                            }
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        private void BtnAbout_Click(object sender, RoutedEventArgs e)
        {
            ShowAboutBox();
        }

        /// <summary>
        /// Alt+B opens the About box only for UserType.SCHOOL_ADMIN. For any other type the key is cancelled.
        /// </summary>
        private void AboutBox_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "B")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (VerifyConditions())
                        {
                            if (LoginVM.Instance.UserInfo.Type.Equals(UserType.SCHOOL_ADMIN))
                            {
                                OnAboutBoxOpen();
                            }
                            else
                            {
                                e.Target = null;
                                e.Handled = true;
                                return;
                            }
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        private void OnAboutBoxOpen()
        {
            // Adds the one-second _isaboutWindowOpened guard on top of the _isAboutBoxOpened check
            // inside ShowAboutBox, and closes other popups only when it goes ahead.
            if (!_isaboutWindowOpened)
            {
                CloseOpenedPopups();

                ShowAboutBox();
            }
        }

        private void UserInfo2_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "U")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (VerifyConditions())
                        {
                            // During a sync, Alt+U returns without opening the menu and without
                            // cancelling the key.
                            if (SyncVM.Instance.SyncFlag)
                            {
                                return;
                            }

                            CloseOpenedPopups();
                            LogoutPopup.IsOpen = true;
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                            return;
                        }
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible matters. Focus is deferred with BeginInvoke at ContextIdle,
            // which runs after pending layout and render work, when the newly shown elements can
            // accept focus. The target choice matches LogoutPopup_Opened.
            if ((bool)e.NewValue)
            {
               this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    if (ComponentVisibilityManager.Instance.ShowPopupUserName)
                    {
                        Keyboard.Focus(UserNameTxt);
                    }
                    else if (Account.Visibility == Visibility.Collapsed)
                    {
                        AboutBox1.Focus();
                    }
                    else
                    {
                        Account.Focus();
                    }
                }));
            }
        }

        public static void OnAboutBoxClosed()
        {
            // Clears the guard that ShowAboutBox checks; until this is called, every later About
            // request returns early.
            _isAboutBoxOpened = false;
        }

        private void LogoutPopup_Opened(object sender, EventArgs e)
        {
            LogoutPopup.IsOpen = true;
            // Focus goes to the first suitable item: the user-name text when
            // ComponentVisibilityManager.Instance.ShowPopupUserName is set, else About when the
            // Account item is collapsed, else Account.
            if (ComponentVisibilityManager.Instance.ShowPopupUserName)
            {
                Keyboard.Focus(UserNameTxt);
            }
            else if (Account.Visibility == Visibility.Collapsed)
            {
                AboutBox1.Focus();
            }
            else
            {
                Account.Focus();
            }
        }
        private void LogoutPopup_Closed(object sender, EventArgs e)
        {
            // When the menu closes, focus goes back to the indicator.
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }
        private void LogoutPopup_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                LogoutPopup.IsOpen = false;
                Keyboard.Focus(ImgLogOutMenuIndicator);
            }
        }

        private void HelloUser_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space opens the menu unless a sync is running; any other key moves focus to
            // the indicator instead.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if(SyncVM.Instance.SyncFlag)
                {
                    return;
                }

                LogoutPopup.IsOpen = true;
            }
            else
            {
                Keyboard.Focus(ImgLogOutMenuIndicator);
            }

        }

        private void PrivacyPolicy_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ShowPrivacyPolicy();
            }
        }

        private void Show_language_popup()
        {
            ShowMultilanguagePopUp();
        }
        private void Change_Language_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Show_language_popup();
        }

        private void Change_Language_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                Show_language_popup();
            }
        }

        private void ShowMultilanguagePopUp()
        {
            // Language flags and the view are prepared before the popup is shown. When the
            // localization file is missing, the popup is still shown with whatever flags earlier
            // calls set.
            CreateAndUpdateChangeLanguageModel();
            MultiLanguageViewModel.Instance.Visibility = true;

            LogoutPopup.IsOpen = false;
        }
        private void ServerDetails_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                DisplayServerDetailsPopUp();
            }
        }

        private void Account_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                OpenAccountPanel();
            }
        }
        
        private void ImgLogOutMenuIndicator_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        public void Revert_Focus()
        {
            // Focus is restored to the indicator only while the menu is closed, so an open menu
            // keeps its focus.
            if (!LogoutPopup.IsOpen)
            {
                Keyboard.Focus(ImgLogOutMenuIndicator);
            }
        }

        private void CloseOpenedPopups()
        {
            // Null-conditional raise: nothing happens when no view subscribes.
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
        }

        private void LogOut_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseOpenedPopups();
                OnLogout();
            }
        }
        private void Support_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                // Enter or Space opens support without the learner and open-dialog checks that
                // Alt+T applies.
                DisplaySupportPopUp();
            }
        }

        private void LogoutPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the menu resets the hover look and moves keyboard focus to the indicator.
            ImgLogOutMenuIndicator.Source = new BitmapImage(new Uri("pack://application:,,,/resources/images/indicationArrow.png", UriKind.Absolute));
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            HelloUser.Foreground = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("HeaderIconsNormalText").ToString());            
            Keyboard.Focus(ImgLogOutMenuIndicator);
        }

        private void DisplayHelpPopUp()
        {
            // Unlike the other browser dialogs, local help has no network check, and the help file
            // is refilled without first being blanked by ClearvaluesFromHelp. The refill sits
            // outside the try, so its errors propagate.
            LogoutPopup.IsOpen = false;
            LoginVM.Instance.GetVisibilityvalues();
            PutUserInfoinHelpHTML();
            ChromiumBrowserDialog objDialog = new ChromiumBrowserDialog();
            try
            {
                objDialog.UseWaitCursor = true;
                objDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
                objDialog.LoadUrl(Config.localHelpUrl);
                objDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                objDialog.Text = Config.ApplicationName;
                objDialog.ShowInTaskbar = false;
                if (Config.ChildWindowFullScreenMode)
                {
                    objDialog.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    objDialog.WindowState = FormWindowState.Normal;
                }
                objDialog.Closed += ObjDialog_Closed;
                _isSupportWindowOpened = true;
                objDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: DisplayHelpPopUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void WPanel_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // On key-up, Esc closes the menu only when wPanel itself holds focus and the menu
                // is open.
                if (wPanel.IsFocused && LogoutPopup.IsOpen)
                {
                    LogoutPopup.IsOpen = false;
                    Keyboard.Focus(ImgLogOutMenuIndicator);
                }
            }
        }

        private void Help_Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                DisplayHelpPopUp();
            }
        }

        private void Help_Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayHelpPopUp();
        }

        private void PutUserInfoinHelpHTML()
        {
            LoginVM loginVM = LoginVM.Instance;
            HtmlDocument help = new HtmlDocument();
            // Each shown value is the inverse of the view-model flag: AssessmentVisibility true
            // writes "False" to assessmentID, and false writes "True". The other ids get fixed
            // values, with SideloadDTop the only one set to "True". The file is saved in place at
            // Config.DynamicHelpPath.
            var isAssessmentShown = loginVM.AssessmentVisibility ? "False" : "True";
            var isAssignmentShown = loginVM.AssignmentVisibility ? "False" : "True";
            var isNotificationShown = loginVM.NotificationVisibility ? "False" : "True";
            var isAdminShown = loginVM.AdminVisibility ? "False" : "True";
            help.Load(Config.DynamicHelpPath);
            help.GetElementbyId("assessmentID").SetAttributeValue("Value", isAssessmentShown);
            help.GetElementbyId("homeworkDTop").SetAttributeValue("Value", isAssignmentShown);
            help.GetElementbyId("NotiDTop").SetAttributeValue("Value", isNotificationShown);
            help.GetElementbyId("AdminDTop").SetAttributeValue("Value", isAdminShown);
            help.GetElementbyId("AboutDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("SupportDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("FilterDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("UserProfileDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("SortByDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("AboutDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("LogoutID").SetAttributeValue("Value", "False");
            help.GetElementbyId("SearchDTop").SetAttributeValue("Value", "False");
            help.GetElementbyId("SideloadDTop").SetAttributeValue("Value", "True");
            help.GetElementbyId("LibraryID").SetAttributeValue("Value", "False");
            help.Save(Config.DynamicHelpPath);

        }

        private void AccessGrid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                // Keyboard activation closes this menu but does not raise CloseOpenedPopUps,
                // unlike the mouse path below.
                LogoutPopup.IsOpen = false;
                DisplayAccessibility();
            }
        }

        private void AccessGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseOpenedPopups();
            LogoutPopup.IsOpen = false;
            DisplayAccessibility();
        }

        private void DisplayAccessibility()
        {
            // Sets the accessibility flag, then raises DisplayPrivacyPolicy, the same event the
            // privacy and server-details views use.
            ComponentVisibilityManager.Instance.AccessibilityPopupVisibility = true;
            DisplayPrivacyPolicy?.Invoke(null, EventArgs.Empty);
        }

        private void LogoutDropdown_Keyup(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                // Enter or Space on the dropdown toggle opens the menu; no sync check is made
                // here.
                LogoutPopup.IsOpen = true;
            }
        }

        private void RedeemCodeBox_MouseLeave(object sender, MouseEventArgs e)
        {
           
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            RedeemCodeGrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }

        private void RedeemCodeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ShowRedeemCodeBox();
            }
        }

        private void RedeemCodeBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ShowRedeemCodeBox();
        }

        private void RedeemCodeBox_MouseEnter(object sender, MouseEventArgs e)
        {
           
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            RedeemCodeGrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void ShowRedeemCodeBox()
        {
            if (Network.IsAvailable)
            {
                // A request made while the static guard is set is ignored, even from another
                // instance of this control.
                if (_isRedeemBoxOpened)
                {
                    return;
                }
                LogoutPopup.IsOpen = false;
                RedeemCodeBox redeemBox = new RedeemCodeBox();
                // Owned by the main window and activated on show, as the About box is. The guard
                // is set before ShowDialog, which blocks until the box closes.
                redeemBox.Owner = System.Windows.Application.Current.MainWindow;
                redeemBox.ShowActivated = true;
                    SetIsRedeemBoxOpened();
                redeemBox.ShowDialog();
            }
            else
            {
                // The same localized no-internet alert is used by every network-gated item in this
                // class.
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

            private static void SetIsRedeemBoxOpened()
            {
                _isRedeemBoxOpened = true;
            }
        public static void OnRedeemBoxClosed()
        {
            _isRedeemBoxOpened = false;
        }
        #endregion Events

        private void CopyrightGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            CopyrightGrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void CopyrightGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            CopyrightGrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }

        private void CopyrightGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayCopyrightPopUp();
        }

        private void CopyrightGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                DisplayCopyrightPopUp();
            }
        }
        private void DisplayCopyrightPopUp()
        {
            if (Network.IsAvailable)
            {
                LogoutPopup.IsOpen = false;
                PutUserInfoInSupportHtml();
                ChromiumBrowserDialog objDialog = new ChromiumBrowserDialog();
                try
                {
                    objDialog.UseWaitCursor = true;
                    objDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
                    objDialog.LoadUrl(Config.CopyrightUrl);
                    objDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    objDialog.Text = Config.ApplicationName;
                    objDialog.ShowInTaskbar = false;

                    if (Config.ChildWindowFullScreenMode)
                    {
                        objDialog.WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        objDialog.WindowState = FormWindowState.Normal;
                    }
                    objDialog.Closed += ObjDialog_Closed;
                    _isSupportWindowOpened = true;
                    objDialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Errors are logged with the method name in the message and not rethrown, so a
                    // failed dialog leaves the user at the closed menu.
                    HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: DisplayCopyrightPopUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

        #region Zendesk help
        /// <summary>
        /// Holds the page text that PutUserInfoInZendeskHtml read before the user's details were
        /// written in, so the revert can write it back as read. It is null when nothing is held.
        /// </summary>
        private string _zendeskTemplateContent;

        private void Zendesk_Help_Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                DisplayZendeskHelpPopUp();
            }
        }

        private void Zendesk_Help_Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            ZendeskHelpGrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void Zendesk_Help_Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            ZendeskHelpGrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }

        private void Zendesk_Help_Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayZendeskHelpPopUp();
        }

        private void DisplayZendeskHelpPopUp()
        {
            if (Network.IsAvailable)
            {
                // The user's name and email are written into the page file before the modal dialog
                // opens. RevertUserInfoInZendeskHtml runs after ShowDialog returns, so the file
                // holds those details only while the window is open. The revert sits outside the
                // try, so it also runs when showing the dialog fails.
                LogoutPopup.IsOpen = false;
                LoginVM.Instance.GetVisibilityvalues();
                PutUserInfoInZendeskHtml();
                // This dialog always opens as a normal window with a minimize box;
                // ChildWindowFullScreenMode is not consulted.
                ChromiumBrowserDialog objDialog = new ChromiumBrowserDialog { WindowState = FormWindowState.Normal, MinimizeBox = true };
                try
                {
                    objDialog.UseWaitCursor = true;
                   
                    objDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
                    objDialog.LoadUrl(new Uri("file:///" + Config.ZendeskHelpPath).AbsoluteUri);
                    objDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    objDialog.Text = Config.ApplicationName;
                    objDialog.ShowInTaskbar = false;
                    objDialog.Closed += ObjDialog_Closed;
                    _isSupportWindowOpened = true;
                    objDialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: DisplayZendeskHelpPopUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
                RevertUserInfoInZendeskHtml();
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

        private void PutUserInfoInZendeskHtml()
        {
            try
            {

                if (File.Exists(Config.ZendeskHelpPath))
                {
                    string zendeskContent = File.ReadAllText(Config.ZendeskHelpPath);
                    // The untouched text is kept before any replacement, so the revert can restore
                    // it instead of reversing the substitutions.
                    _zendeskTemplateContent = zendeskContent;
                    string email = CommonUtil.IsValidEmail(LoginVM.Instance.UserInfo.LoginID) ? LoginVM.Instance.UserInfo.LoginID : "";
                    // The full name is first and last name joined by a space, so a null last name
                    // leaves a trailing space. These tokens carry angle brackets (<UserEmail>,
                    // <UserName>), unlike the bare words in the support template.
                    string userName = LoginVM.Instance.UserInfo.FirstName + " " + LoginVM.Instance.UserInfo.LastName;
                    //replace the place holder
                    zendeskContent = zendeskContent.Replace("<UserEmail>", email).Replace("<UserName>", userName);

                    HtmlDocument doc = new HtmlDocument();
                    // Written back through HtmlAgilityPack to the same path it was read from,
                    // after the old file is deleted.
                    doc.LoadHtml(zendeskContent);

                    if (File.Exists(Config.ZendeskHelpPath))
                    {
                        File.Delete(Config.ZendeskHelpPath);
                    }
                    doc.Save(Config.ZendeskHelpPath);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: PutUserInfoInZendeskHtml() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Puts the placeholders back by restoring the content read before they were filled. If
        /// none was kept, every occurrence of the email and full-name text is replaced instead. An
        /// empty email is skipped because String.Replace throws ArgumentException on an empty
        /// search string.
        /// </summary>
        private void RevertUserInfoInZendeskHtml()
        {
            try
            {

                if (File.Exists(Config.ZendeskHelpPath))
                {
                    string zendeskContent = File.ReadAllText(Config.ZendeskHelpPath);
                    //replace actual user name to <UserName> and email to <UserEmail>.
                    string email = CommonUtil.IsValidEmail(LoginVM.Instance.UserInfo.LoginID) ? LoginVM.Instance.UserInfo.LoginID : "";
                    string userName = LoginVM.Instance.UserInfo.FirstName + " " + LoginVM.Instance.UserInfo.LastName;
                    //replace the actual user details to actual place holder
                    if (_zendeskTemplateContent != null)
                    {
                        zendeskContent = _zendeskTemplateContent;
                        // Cleared after use, so a later revert without a new fill falls back to
                        // reverse replacement instead of restoring stale text.
                        _zendeskTemplateContent = null;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(email))
                        {
                            zendeskContent = zendeskContent.Replace(email, "<UserEmail>");
                        }
                        zendeskContent = zendeskContent.Replace(userName, "<UserName>");
                    }

                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(zendeskContent);

                    // The file is rewritten even when it already held the template, so each help
                    // open saves it twice: once to fill, once to revert.
                    if (File.Exists(Config.ZendeskHelpPath))
                    {
                        File.Delete(Config.ZendeskHelpPath);
                    }
                    //set the html back.
                    doc.Save(Config.ZendeskHelpPath);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAUserInfo.xaml.cs :: RevertUserInfoInZendeskHtml() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        private void TermsOfUse_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                DisplayTermsOfUsePopUp();
            }
        }

        private void TermsOfUse_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DisplayTermsOfUsePopUp();
        }

        private void TermsOfUse_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            TermsOfUsegrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupBg").ToString());
        }

        private void TermsOfUse_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            TermsOfUsegrid.Background = (System.Windows.Media.Brush)converter.ConvertFromString(Application.Current.FindResource("PopupItemSeparator").ToString());
        }

        private void DisplayTermsOfUsePopUp()
        {
            DisplayPopUp(Config.TermsOfUseUrl);
        }

        private void DisplayPopUp(string url)
        {
            if (Network.IsAvailable)
            {
                // Shared by About Us and Terms of Use. After the network check, the dynamic help
                // file is blanked and refilled as for the privacy page, then the given URL is
                // shown in a modal browser dialog.
                LogoutPopup.IsOpen = false;
                LoginVM.Instance.GetVisibilityvalues();
                ClearvaluesFromHelp();
                PutUserInfoinHelpHTML();
                ChromiumBrowserDialog objDialog = new ChromiumBrowserDialog();
                try
                {
                    objDialog.UseWaitCursor = true;
                    objDialog.Icon = new System.Drawing.Icon(CommonUtil.GetImageStreamFromAppResources(Config.FavIcon));
                    objDialog.LoadUrl(url);
                    objDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    objDialog.Text = Config.ApplicationName;
                    objDialog.ShowInTaskbar = false;

                    if (Config.ChildWindowFullScreenMode)
                    {
                        objDialog.WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        objDialog.WindowState = FormWindowState.Normal;
                    }
                    objDialog.Closed += ObjDialog_Closed;
                    _isSupportWindowOpened = true;
                    objDialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAHeaderPanel.xaml.cs :: DisplayPopUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

        /// <summary>
        /// The event is raised with a null sender. Wired to the name's MouseLeftButtonDown and
        /// handled there, so the menu's ToggleButton around it neither captures the mouse nor
        /// opens the menu.
        /// </summary>
        private void OnProfileMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            DisplayProfileView?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Create and Updates 
        /// all the languages to change language popup.
        /// </summary>
        private void CreateAndUpdateChangeLanguageModel()
        {
            if (File.Exists(Config.LocalizationFilePath))
            {
                // Codes come from CommonUtil.FetchSupportedLanguages. The order matters: flags
                // first, then CreateView, then LoadLanguages, so listeners see finished state.
                List<string> languages = CommonUtil.FetchSupportedLanguages();
                UpdateLanguageVisibilities(languages);
                MultiLanguageViewModel.Instance.CreateView();
                LoadLanguages?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Controls the visibility of the languages 
        /// in the change language popup.
        /// </summary>
        /// <param name="languages"></param>
        private void UpdateLanguageVisibilities(List<string> languages)
        {
            // Codes are compared with the part before the hyphen, so "en-US".Split('-')[0] is
            // "en". An entry must equal "en", "ar", "es", "sq" or "fil" exactly and
            // case-sensitively; "en-US" or "EN" does not match. Flags are only ever set true here,
            // so a language shown by an earlier call stays visible. A null list throws from Any().
            if (languages.Any())
            {
                foreach (string language in languages)
                {
                    if (language.Equals("en-US".Split('-')[0]))
                    {
                        ComponentVisibilityManager.Instance.EnglishUsLanguageVisibility = true;
                        continue;
                    }
                    if (language.Equals("ar-SA".Split('-')[0]))
                    {
                        ComponentVisibilityManager.Instance.ArebicLanguageVisibility = true;
                        continue;
                    }
                    if (language.Equals("es-ES".Split('-')[0]))
                    {
                        ComponentVisibilityManager.Instance.SpanishLanguageVisibility = true;
                        continue;
                    }
                    if(language.Equals("sq-AL".Split('-')[0]))
                    {
                        ComponentVisibilityManager.Instance.AlbanianLanguageVisibility = true ;
                        continue;
                    }
                    if (language.Equals("fil-PH".Split('-')[0]))
                    {
                        ComponentVisibilityManager.Instance.FilipinoLanguageVisibility = true;
                        continue;
                    }
                }
            }
        }
    }
}
