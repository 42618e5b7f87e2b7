using System;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.view
{
    /// <summary>
    /// A learner's user menu: profile, redeem code, about, privacy policy, language and logout,
    /// each handed on as the teacher's menu (TeacherAndSAUserInfo) does.
    /// </summary>
    public partial class LearnerLogoutPopup : UserControl
    {
        public static event EventHandler DisplayPrivacyPolicy;
        public static event EventHandler DisplayProfileView;
        public static event EventHandler LoadLanguages;

        private static bool _bIsAboutBoxOpened;
        private static bool _bIsRedeemBoxOpened;

        public LearnerLogoutPopup()
        {
            InitializeComponent();
            DataContext = LoginVM.Instance.UserInfo;
        }

        /// <summary>
        /// AboutBox calls this when it closes; until then the menu opens no second one.
        /// </summary>
        public static void OnAboutBoxClosed()
        {
            _bIsAboutBoxOpened = false;
        }

        /// <summary>
        /// RedeemCodeBox calls this when it closes; until then the menu opens no second one.
        /// </summary>
        public static void OnRedeemBoxClosed()
        {
            _bIsRedeemBoxOpened = false;
        }

        private void BtnMenu_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = true;
        }

        private void Profile_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = false;
            DisplayProfileView?.Invoke(null, EventArgs.Empty);
        }

        private void RedeemCode_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = false;
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
            if (!_bIsRedeemBoxOpened)
            {
                _bIsRedeemBoxOpened = true;
                new RedeemCodeBox { Owner = Application.Current.MainWindow, ShowActivated = true }.ShowDialog();
            }
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = false;
            if (!_bIsAboutBoxOpened)
            {
                _bIsAboutBoxOpened = true;
                new AboutBox { Owner = Application.Current.MainWindow, ShowActivated = true }.ShowDialog();
            }
        }

        private void PrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = false;
            LanConfigurationInfoViewModel.Instance.Visibility = false;
            ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = true;
            DisplayPrivacyPolicy?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// The languages the localization file offers were marked when the library loaded.
        /// </summary>
        private void ChangeLanguage_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = false;
            MultiLanguageViewModel.Instance.CreateView();
            LoadLanguages?.Invoke(null, EventArgs.Empty);
            MultiLanguageViewModel.Instance.Visibility = true;
        }

        /// <summary>
        /// No logout while a sync runs, as for teachers.
        /// </summary>
        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            LogoutPopup.IsOpen = false;
            if (!SyncVM.Instance.SyncFlag)
            {
                MainViewModel.Instance.LoginManager.Logout(false);
            }
        }
    }
}
