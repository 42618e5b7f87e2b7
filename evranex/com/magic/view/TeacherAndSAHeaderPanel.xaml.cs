/*
 * Builds the header strip for teacher and school-admin users, with sync, assessment, admin and
 * user-profile controls, and keeps its visibility in step with the ComponentVisibilityManager,
 * AssessmentManager and LoginVM singletons. The constructor and Loaded handler set up access keys,
 * localized texts and bindings, and subscribe to static events. Unloaded runs ClearViewData, which
 * removes the ShelfView, ComponentViewManager and AssessmentManager subscriptions and collapses
 * everything. Click, key and Alt+letter handlers all funnel into DisplayAssessment, DisplayAdmin
 * or a sync call. These are gated on the same checks: no LAN-configuration or multi-language view
 * open, and the network available. The panel tells other views to act by raising its three static
 * events with a null sender.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using HandleException = evranex.com.utils.HandleException;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for TeacherAndSAHeaderPanel.xaml
    /// </summary>
    public partial class TeacherAndSAHeaderPanel : UserControl
    {
        /// <summary>
        /// Holds the user-info instance created in UserControl_Loaded or BtnUserProfile_Click;
        /// GrdUserProfile_GotKeyboardFocus moves keyboard focus to its HelloUser element.
        /// </summary>
        TeacherAndSAUserInfo teacherAndSAUserInfo;
        /// <summary>
        /// These events are static, so each subscriber stays referenced until it unsubscribes. The
        /// panel raises them with a null sender, so listeners cannot tell which panel raised them.
        /// </summary>
        public static event EventHandler DeselectLibraryIcon;
        public static event EventHandler CloseOpenedPopUps;
        public static event EventHandler ShowHomeButton;
        public TeacherAndSAHeaderPanel()
        {
            InitializeComponent();

            // Resets this LoginVM flag to false every time a header panel is constructed.
            LoginVM.Instance.processingGarletixSSO = false;

            TeacherAndSAUserInfo userInfo = new TeacherAndSAUserInfo();
            // Registers Alt+letter access keys. The AccessKeyPressed handlers below check both the
            // letter and the Alt modifier. P and G go to elements of the local userInfo instance
            // rather than to this panel.
            AccessKeyManager.Register("S", this.BtnSync);
            AccessKeyManager.Register("P", userInfo.PrivacyPolicy);
            AccessKeyManager.Register("G", userInfo.LogOut);
            AccessKeyManager.Register("A", this.GrdAssessmentButton);
            AccessKeyManager.Register("M", this.AdminButton);
            // Maps false to Collapsed, not Hidden, so hidden icons give up their layout space. The
            // same converter drives the SyncGrid, NtfcnIcon and AdminButton bindings.
            BoolToVisibilityConverter converter = new BoolToVisibilityConverter { Value_False = Visibility.Collapsed };

            //To make sure it is not bypassed.
            SyncGrid.SetBinding(VisibilityProperty, CommonUtil.GetBinding("SyncVisibility", converter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));

            // Subscriptions to static events, removed again in ClearViewData when the control
            // unloads; while subscribed, the static events keep this panel reachable.
            ComponentViewManager.ShowComponentEvent += OnShowComponentEvent;
            ShelfView.DeselectAllIcons += DeselectAllIcons;
            CustomValueConverter customValueConverter = new CustomValueConverter();
            // The profile tooltip follows the logged-in user's FirstName through
            // CustomValueConverter.
            BindingBase binding = CommonUtil.GetBinding("FirstName", customValueConverter, LoginVM.Instance.UserInfo, PropertyType.OBJECT);
            GrdUserProfile.SetBinding(ToolTipProperty, binding);
            // Replaces userInfo with a new visible instance and opens its logout popup.
            userInfo = new TeacherAndSAUserInfo
            {
                Visibility = Visibility.Visible
            };
            userInfo.LogoutPopup.IsOpen = true;

            // Outside explore view, the notification icon and admin button follow manager
            // properties and the explore admin button is removed. In explore view, AdminButton is
            // collapsed outright and ExploreAdminButton keeps its XAML visibility.
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                this.ExploreAdminButton.Visibility = Visibility.Collapsed;
                this.NtfcnIcon.SetBinding(VisibilityProperty, CommonUtil.GetBinding("TeacherNotificationVisibility", converter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));

                this.AdminButton.SetBinding(VisibilityProperty, CommonUtil.GetBinding("AdminButtonVisible", converter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            }
            else
            {
                this.AdminButton.Visibility = Visibility.Collapsed;
            }

            // Texts come from CommonUtil.GetActualText by resource key, so they follow the
            // configured locale.
            AdminButton.ToolTip = CommonUtil.GetActualText("ADMIN_ICON_TOOLTIP");
            ExploreAdminButton.ToolTip = CommonUtil.GetActualText("ADMIN_ICON_TOOLTIP");
            txtSyncTitle.Text = CommonUtil.GetActualText("HEADER_SYNC_TITLE_TEXT");
            BtnSync.ToolTip = CommonUtil.GetActualText("SYNC_TOOLTIP");
            lblAssessmentTitle.Text = CommonUtil.GetActualText("TAB_BAR_ASSESSMENT_OPTION_TEXT");
            txtExploreLibraryTeacherTitle.Text = CommonUtil.GetActualText("TABBAR_ADMIN_TEXT");
            txtLibraryTeacherTitle.Text = CommonUtil.GetActualText("TABBAR_ADMIN_TEXT");

            UpdateWidth();
        }

        /// <summary>
        /// updating the width and margin for specified languges like french and espanol
        /// </summary>
        private void UpdateWidth()
        {
            // "en-US".Split('-')[0] yields "en". Any Config.Locale other than "en", such as "fr",
            // gets an 80-wide admin button with 5 units of margin on the left and right.
            if (Config.Locale != "en-US".Split('-')[0])
            {
                AdminButton.Width = 80;
                AdminButton.Margin = new Thickness(5, 0, 5, 0);
            }
        }

        private void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
            // The admin button is shown only on the teacher's shelf, only when the user type is
            // neither IND_USER nor ECOM_USER, and only when Config.AdminButtonVisible is set.
            // Every other component hides it.
            if (e.Type == evranex.com.magic.enums.Component.SHELF)
            {
                // Example: UserTypeInJSON "TEACHER" with Config.AdminButtonVisible true gives
                // true, while "ECOM_USER" gives false. The AdminButton binding set in the
                // constructor then shows or collapses the button.
                ComponentVisibilityManager.Instance.AdminButtonVisible = LoginVM.Instance.UserTypeInJSON != "IND_USER" &&
                                                                            LoginVM.Instance.UserTypeInJSON != "ECOM_USER" &&
                                                                            Config.AdminButtonVisible;
            }
            else
            {
                ComponentVisibilityManager.Instance.AdminButtonVisible = false;
            }
        }
        private void ShowAdminPanel(object sender, RoutedEventArgs e)
        {
            // All the admin entry points (click, key, access key) go through DisplayAdmin, so its
            // network and profile-view checks apply to every one of them.
            this.DisplayAdmin();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh user-info instance is made on each load and its logout popup opened; the
            // field now refers to this instance.
            teacherAndSAUserInfo = new TeacherAndSAUserInfo { Visibility = Visibility.Visible };
            teacherAndSAUserInfo.LogoutPopup.IsOpen = true;

            // These two subscriptions are made on load rather than in the constructor.
            AssessmentManager.Instance.SelectAssessmentIcon += SelectAssessmentIcon;
            SyncVM.RevertSyncFocus += SyncVM_RevertSyncFocus;

            // The converter comes from the XAML resources and is configured with SetValues before
            // the two visibility bindings below use the same instance.
            IValueConverter converter = this.Resources["IntValueToVisibilityConverter"] as IValueConverter;
            (converter as IntValueToVisibilityConverter).SetValues("0", false);
            BoolToVisibilityConverter boolToVisibility = new BoolToVisibilityConverter();
            // The label shows the unread count, while the label and its border both take their
            // visibility from UnreadAssessments.
            lblAssessmentUnreadCount.SetBinding(ContentProperty, CommonUtil.GetBinding("UnreadAssessmentCount", null, MainViewModel.Instance.AssessmentManager, PropertyType.OBJECT));
            lblAssessmentUnreadCount.SetBinding(VisibilityProperty, CommonUtil.GetBinding("UnreadAssessments", converter, MainViewModel.Instance.AssessmentManager, PropertyType.OBJECT));
            BrdrAssessmentUnreadCount.SetBinding(VisibilityProperty, CommonUtil.GetBinding("UnreadAssessments", converter, MainViewModel.Instance.AssessmentManager, PropertyType.OBJECT));

            boolToVisibility.Value_False = Visibility.Collapsed;
            boolToVisibility.Value_True = Visibility.Visible;
            this.GrdAssessmentButton.SetBinding(VisibilityProperty, CommonUtil.GetBinding("AssessmentButtonVisibility", boolToVisibility, ComponentVisibilityManager.Instance, PropertyType.OBJECT));

            // In explore view the sync caption is hidden. syncImage and SyncRotate are both shrunk
            // to 24x24 with a right margin of 20, so the two stay the same size.
            this.txtSyncTitle.Visibility = ComponentVisibilityManager.Instance.ExploreViewVisibility ? Visibility.Collapsed : Visibility.Visible;
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                this.syncImage.Width = 24;
                this.syncImage.Height = 24;

                this.SyncRotate.Width = 24;
                this.SyncRotate.Height = 24;

                this.syncImage.Margin = new Thickness(5, 0, 20, 0);
                this.SyncRotate.Margin = new Thickness(5, 0, 20, 0);
            }
        }

        private void SyncVM_RevertSyncFocus(object sender, EventArgs e)
        {
            // When SyncVM raises RevertSyncFocus, any popup message is hidden.
            PopupViewModel.Instance.HidePopUpMessage();
        }

        //To remove the event listeners
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The event is marked handled before the panel's listeners and bindings are torn down.
            e.Handled = true;
            ClearViewData();
        }

        private void ClearViewData()
        {
            try
            {
                // Removes the static-event subscriptions so the shared managers stop calling into,
                // and referencing, an unloaded panel.
                ShelfView.DeselectAllIcons -= DeselectAllIcons;
                ComponentViewManager.ShowComponentEvent -= OnShowComponentEvent;
                ComponentViewManager.SelectDeselectViewIcon -= ComponentViewManager_SelectDeselectViewIcon;
                AssessmentManager.Instance.SelectAssessmentIcon -= SelectAssessmentIcon;

                // Bindings are cleared so the manager singletons no longer drive these elements;
                // the collapse below then sets plain local values.
                BindingOperations.ClearAllBindings(lblAssessmentUnreadCount);
                BindingOperations.ClearAllBindings(BrdrAssessmentUnreadCount);
                BindingOperations.ClearAllBindings(NtfcnIcon);
                BindingOperations.ClearAllBindings(SyncGrid);
                BindingOperations.ClearAllBindings(GrdAssessmentButton);

                GrdAssessmentButton.Visibility =
                    lblAssessmentUnreadCount.Visibility =
                    BrdrAssessmentUnreadCount.Visibility =
                    NtfcnIcon.Visibility =
                    SyncGrid.Visibility =
                    GrdUserProfile.Visibility =
                    AdminButton.Visibility =
                    ExploreAdminButton.Visibility =
                    ParentStackPanel.Visibility = Visibility.Collapsed;

                // Raises Unloaded by hand on ParentStackPanel so Unloaded handlers attached to
                // that element run as well. Then the DataContext reference is dropped.
                ParentStackPanel.RaiseEvent(new RoutedEventArgs(UnloadedEvent));
                this.DataContext = null;
            }
            catch (Exception e)
            {
                // Failures are only logged, so an exception partway through leaves the remaining
                // steps undone without stopping the unload.
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSAHeaderPanel::ClearViewData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }


        //Display the correct icon when Assessments is opened through Admin panel
        private void ComponentViewManager_SelectDeselectViewIcon(object sender, EventArgs e)
        {
            // Acts only when the current component is ASSESSMENT_SHELF. The library icon is
            // deselected, the selected component is named with the homework text, and the
            // assessment toggle is unchecked.
            if (ComponentViewManager.ComponentType.Equals(evranex.com.magic.enums.Component.ASSESSMENT_SHELF))
            {
                DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);
                ComponentVisibilityManager.Instance.SelectedComponent = CommonUtil.GetActualText("TAB_BAR_HOMEWORK_OPTION_TEXT");
                TbAssessment.IsChecked = false;
            }
        }

        //When user clickes teh sync icon
        private void BtnSync_Click(object sender, RoutedEventArgs e)
        {
            // Popups are closed before the network check, so even an offline click closes them.
            CloseOpenedPopups();

            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
            else
            {
                // The sync starts only when PerformActionForProfileView returns true.
                if (CommonUtil.PerformActionForProfileView())
                {
                    MainViewModel.Instance.SyncViewModel.Sync();
                }
            }
        }

        //When used clicks on the Assessment tab in Header panel
        private void ShowAssessment(object sender, MouseButtonEventArgs e)
        {
            DisplayAssessment();
        }

        private void DisplayAssessment()
        {
            // Nothing happens while the LAN-configuration or multi-language view is visible.
            if (!LanConfigurationInfoViewModel.Instance.Visibility && !MultiLanguageViewModel.Instance.Visibility)
            {
                CloseOpenedPopups();
                // The header title is set before the network check, so offline the title still
                // changes while the toggle is reset to unchecked.
                MainViewModel.Instance.HeaderTitle = CommonUtil.GetActualText("TAB_BAR_ASSESSMENT_OPTION_TEXT");

                if (!Network.IsAvailable)
                {
                    TbAssessment.IsChecked = false;
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }
                // Setting these flags to false collapses the assessment and sync controls through
                // their bindings. A second Alt+A is then swallowed by OpenAssessment, because
                // AssessmentButtonVisibility is false.
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility =
                    ComponentVisibilityManager.Instance.SyncVisibility =
                    ComponentVisibilityManager.Instance.AssignmentButtonVisibility =
                    ComponentVisibilityManager.Instance.NotificationVisibility =
                    ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                AssessmentManager.Instance.OpenAssessment();
            }
        }

        //When assessment icon is selected
        private void SelectAssessmentIcon(object sender, EventArgs e)
        {
            // AssessmentManager raises this event. The library icon is cleared first so that only
            // the assessment toggle shows as selected.
            DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);
            TbAssessment.IsChecked = true;
            ComponentVisibilityManager.Instance.SelectedComponent = CommonUtil.GetActualText("TAB_BAR_ASSESSMENT_OPTION_TEXT");
        }

        private void DeselectAllIcons(object sender, EventArgs e)
        {
            // ShelfView raises DeselectAllIcons, which unchecks both header toggles.
            AdminButton.IsChecked = false;
            TbAssessment.IsChecked = false;
        }

        private void SyncGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            // The resource's string form is parsed by BrushConverter, so it must be text that
            // BrushConverter accepts, such as a hex color. The `as` cast yields null if the
            // SyncHover resource is not a BitmapImage.
            txtSyncTitle.Foreground = (Brush)converter.ConvertFromString(Application.Current.FindResource("HeaderIconsSelectedText").ToString());
            syncImage.Source = this.Resources["SyncHover"] as System.Windows.Media.Imaging.BitmapImage;
        }

        private void SyncGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            // Reverses the hover state, using the normal text resource and the SyncNormal image.
            txtSyncTitle.Foreground = (Brush)converter.ConvertFromString(Application.Current.FindResource("HeaderIconsNormalText").ToString());
            syncImage.Source = this.Resources["SyncNormal"] as System.Windows.Media.Imaging.BitmapImage;
        }

        private void CloseOpenedPopups()
        {
            // The panel closes nothing itself; it only raises the static event, and subscribers do
            // the closing.
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
        }

        private void GrdUserProfile_KeyDown(object sender, KeyEventArgs e)
        {
            // Key presses on the profile grid only ensure that it stays visible.
            GrdUserProfile.Visibility = Visibility.Visible;
        }

        private void GrdUserProfile_KeyUp(object sender, KeyEventArgs e)
        {
            GrdUserProfile.Visibility = Visibility.Visible;
        }

        private void BtnUserProfile_Click(object sender, RoutedEventArgs e)
        {
            GrdUserProfile.Visibility = Visibility.Visible;
            // Each click makes a new user-info instance, replacing the field, and opens its logout
            // popup.
            teacherAndSAUserInfo = new TeacherAndSAUserInfo();
            teacherAndSAUserInfo.LogoutPopup.IsOpen = true;
        }

        private void BtnSync_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            // Handles only S pressed with Alt. Any failed check below sets Target to null and
            // marks the event handled, so the access key is not delivered to BtnSync.
            if (e.Key == "S")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        // Alt+S acts only when no book info, MyResources back button, LAN
                        // configuration, multi-language, privacy-policy view or message popup is
                        // showing, and Accessibility is true.
                        if (!ComponentVisibilityManager.Instance.BookInfoVisibility &&
                            !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility &&
                            !LanConfigurationInfoViewModel.Instance.Visibility &&
                            !MultiLanguageViewModel.Instance.Visibility &&
                            !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility &&
                            ComponentVisibilityManager.Instance.Accessibility &&
                            !PopupViewModel.Instance.DisplayMessagePopup)
                        {
                            // Focus is set again after the popups close, so BtnSync holds focus
                            // once the close handlers have run.
                            Keyboard.Focus(BtnSync);
                            CloseOpenedPopups();
                            Keyboard.Focus(BtnSync);
                            if (!Network.IsAvailable)
                            {
                                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                            }
                            else
                            {
                                Sync();
                            }
                        }
                        else
                        {
                            e.Target = null;
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        e.Target = null; ;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null; ;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// To start Sync
        /// </summary>
        private void Sync()
        {
            // The sync runs only while SyncVM.Instance.SyncFlag is true; afterwards focus moves to
            // SyncGrid.
            if (SyncVM.Instance.SyncFlag)
            {
                MainViewModel.Instance.SyncViewModel.Sync();
                Keyboard.Focus(SyncGrid);
            }
        }

        private void TxtLibraryTeacherTitle_KeyDown(object sender, KeyEventArgs e)
        {
            // Return or Space opens the admin panel directly through AdminPanelManager. This path
            // skips DisplayAdmin's profile-view check and its visibility changes.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseOpenedPopups();
                if (!Network.IsAvailable)
                {
                    AdminButton.IsChecked = false;
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }

                DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);

                AdminPanelManager.Instance.OpenAdminPanel();
            }
        }

        /// <summary>
        /// Alt+M uses the same checks as Alt+S. It also requires IsValidUser, and otherwise
        /// swallows the key the same way.
        /// </summary>
        private void AdminButton_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "M")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (!ComponentVisibilityManager.Instance.BookInfoVisibility &&
                            !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility &&
                            !LanConfigurationInfoViewModel.Instance.Visibility &&
                            !MultiLanguageViewModel.Instance.Visibility &&
                            !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility &&
                            ComponentVisibilityManager.Instance.Accessibility &&
                            !PopupViewModel.Instance.DisplayMessagePopup)
                        {
                            CloseOpenedPopups();
                            if (IsValidUser())
                            {
                                DisplayAdmin();
                            }
                            else
                            {
                                e.Target = null; ;
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            e.Target = null; ;
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        e.Target = null; ;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null; ;
                    e.Handled = true;
                }
            }
        }

        private bool IsValidUser()
        {
            // The match is exact and case-sensitive: "TEACHER" passes, "teacher" or "IND_USER"
            // does not.
            return (LoginVM.Instance.UserTypeInJSON.Equals("TEACHER") ||
                LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") ||
                LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN"));
        }

        private void AdminButton_KeyDown(object sender, KeyEventArgs e)
        {
            // Return or Space on the admin button follows the same path as a click.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                this.DisplayAdmin();
            }
        }

        private void TbAssessment_Click(object sender, RoutedEventArgs e)
        {
            DisplayAssessment();
        }

        private void GrdUserProfile_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus on the profile grid is passed straight to the HelloUser element of the current
            // user-info instance.
            Keyboard.Focus(teacherAndSAUserInfo.HelloUser);
        }

        private void TxtSyncTitle_KeyDown(object sender, KeyEventArgs e)
        {
            // The Right arrow moves keyboard focus from the sync caption to the profile grid.
            if (e.Key == Key.Right)
            {
                Keyboard.Focus(GrdUserProfile);
            }
        }

        private void GrdAssessmentButton_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            // Alt+A uses the same checks as Alt+S. Offline, it unchecks the assessment toggle and
            // shows the no-internet message.
            if (e.Key == "A")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    if (PopupViewModel.Instance.IsPopupClosed())
                    {
                        if (!ComponentVisibilityManager.Instance.BookInfoVisibility &&
                            !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility &&
                            !LanConfigurationInfoViewModel.Instance.Visibility &&
                            !MultiLanguageViewModel.Instance.Visibility &&
                            !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility &&
                            ComponentVisibilityManager.Instance.Accessibility &&
                            !PopupViewModel.Instance.DisplayMessagePopup)
                        {
                            if (!Network.IsAvailable)
                            {
                                TbAssessment.IsChecked = false;
                                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                            }
                            else
                            {
                                OpenAssessment(e);
                            }
                        }
                        else
                        {
                            e.Target = null; ;
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        e.Target = null; ;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null; ;
                    e.Handled = true;
                }
            }
        }

        private void OpenAssessment(AccessKeyPressedEventArgs e)
        {
            // Opens assessments only while the assessment button is meant to be visible; otherwise
            // the access key is swallowed.
            if (ComponentVisibilityManager.Instance.AssessmentButtonVisibility)
            {
                CloseOpenedPopups();
                DisplayAssessment();
            }
            else
            {
                e.Target = null; ;
                e.Handled = true;
            }
        }

        private void DisplayAdmin()
        {
            // Like DisplayAssessment, this does nothing while the LAN-configuration or
            // multi-language view is visible. Here the header title is set only after the network
            // check passes.
            if (!LanConfigurationInfoViewModel.Instance.Visibility && !MultiLanguageViewModel.Instance.Visibility)
            {
                this.CloseOpenedPopups();
                if (!Network.IsAvailable)
                {
                    AdminButton.IsChecked = false;
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    return;
                }

                MainViewModel.Instance.HeaderTitle = CommonUtil.GetActualText("TABBAR_ADMIN_TEXT");
                // When PerformActionForProfileView refuses, the admin toggle is just unchecked and
                // nothing else changes.
                if (CommonUtil.PerformActionForProfileView())
                {

                    DeselectLibraryIcon?.Invoke(null, EventArgs.Empty);
                    Keyboard.Focus(AdminButton);
                    // Hides the assessment, sync, assignment, teacher-notification and admin
                    // controls while the admin panel is open.
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility =
                    ComponentVisibilityManager.Instance.SyncVisibility =
                    ComponentVisibilityManager.Instance.AssignmentButtonVisibility =
                    ComponentVisibilityManager.Instance.TeacherNotificationVisibility =
                    ComponentVisibilityManager.Instance.AdminButtonVisible = false;

                    // Asks listeners to show the home button, marks the admin panel open, and
                    // shows the internal browser with its loading popup.
                    ShowHomeButton?.Invoke(null, EventArgs.Empty);
                    AdminPanelManager.Instance.IsAdminPanelOpen = true;
                    InternalBrowserManager.Instance.Visible = true;
                    ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = true;

                    // Token validation is requested with an empty string once the browser state is
                    // set.
                    LoginVM.Instance.ValidateToken(string.Empty);
                }
                else
                {
                    AdminButton.IsChecked = false;
                }
            }
        }

        private void TbAssessment_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The help text is rebuilt each time the toggle gets focus, so screen readers hear the
            // current unread count.
            AutomationProperties.SetHelpText(TbAssessment, MainViewModel.Instance.AssessmentManager.UnreadAssessments + "unread assessments");
        }
    }
}
