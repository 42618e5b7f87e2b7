/*
 * Shows a GDPR consent popup and records the user's acceptance in Config. The constructor
 * subscribes to two ServiceManager response events, and the "get" response decides whether the
 * popup is needed. DisplayPopup then hosts this control in a modal window that loads the GDPR
 * HTML. The Agree click sends the save request, and the "save" response updates Config, may open
 * the assessment, and closes the window. Dispose must be called to detach the handlers from the
 * ServiceManager singleton.
 */
using CefSharp;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;

namespace evranex.com.magic.view {
    /// <summary>
    /// Interaction logic for GdprPopUp.xaml
    /// </summary>
    public partial class GdprPopUp : UserControl {
        /// <summary>
        /// Created at most once by DisplayPopup and never reset to null, so later DisplayPopup
        /// calls do nothing.
        /// </summary>
        private System.Windows.Window window;

        public GdprPopUp() {
            InitializeComponent();
            // The singleton keeps these handlers, and with them this control, alive until Dispose
            // removes them.
            ServiceManager.Instance.GetUserPrivacyResponseReceived += OnGetUserPrivacyResponseReceived;
            ServiceManager.Instance.SaveUserPrivacyResponseReceived += OnSaveUserPrivacyResponseReceived;

            webBrowser.RequestHandler = new RequestHandler();
            webBrowser.LifeSpanHandler = new LifeSpanHandler();

            gdprAgreeTxtBlock.Text = CommonUtil.GetActualText("TEXT_GDPR_I_AGREE");
            gdprTitleTxtBlock.Text = CommonUtil.GetActualText("TEXT_GDPR_TITLE");
        }

        /// <summary>
        /// Any response other than code 200, including null, marks consent as not accepted and
        /// shows "Error". The window is closed whether or not the save succeeded.
        /// </summary>
        private void OnSaveUserPrivacyResponseReceived(object sender, RestServiceResponseEventArgs e) {
            try {
                dynamic response = e.Response;
                if (response != null && response.code == 200) {
                    Config.GdprPopupAccepted = true;
                    Config.GdprPopupVisible = false;
                    // Opens the assessment only when no message popup is showing.
                    if (!PopupViewModel.Instance.DisplayMessagePopup) {
                        LoginVM.Instance.OpenAssessment();
                    }
                }
                else {
                    Config.GdprPopupAccepted = false;
                    CommonUtil.ShowMessage("Error");
                }
                if (window != null) {
                    window.Close();
                }
            }
            catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "GdprPopUp :: OnSaveUserPrivacyResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Acts only on a non-null code 200 response; other responses leave Config and the popup
        /// unchanged.
        /// </summary>
        private void OnGetUserPrivacyResponseReceived(object sender, RestServiceResponseEventArgs e) {
            dynamic response = e.Response;
            if (response != null && response.code == 200) {
                // A gdprApproval of "approved" in any letter case takes priority over the
                // userPrivacy list.
                if (response.gdprApproval != null && response.gdprApproval.ToString().ToLower().Equals("approved")) {
                    Config.GdprPopupAccepted = true;
                    return;
                }
                if (response.userPrivacy != null && response.userPrivacy.Count > 0) {
                    // Only the first userPrivacy entry is checked.
                    if (Convert.ToBoolean(response.userPrivacy[0].accept)) {
                        Config.GdprPopupAccepted = true;
                    }
                    else {
                        DisplayPopup();
                    }
                    return;
                }
                DisplayPopup();
            }
        }

        public void DisplayPopup() {
            if (window == null) {
                // Runs on the UI thread, so it can be called from a response handler. Because
                // ShowDialog blocks, Invoke does not return until the window closes.
                this.Dispatcher.Invoke(() => {
                    window = new System.Windows.Window {
                        Content = this,
                        Width = 650,
                        ResizeMode = System.Windows.ResizeMode.NoResize,
                        Owner = System.Windows.Application.Current.MainWindow,
                        ShowInTaskbar = false,
                        WindowStyle = System.Windows.WindowStyle.None
                    };
                    window.Loaded += OnWindowLoaded;
                    webBrowser.Load(Config.GdprHtmlPath);
                    Config.GdprPopupVisible = true;
                    window.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Centres the popup over the main window, then moves it 75 units down. For example, a main
        /// window with Left 100 and Width 1000 and a popup 650 wide gives Left = 100 + (1000 - 650)
        /// / 2 = 275.
        /// </summary>
        private void OnWindowLoaded(object sender, System.Windows.RoutedEventArgs e) {
            var childWindow = sender as System.Windows.Window;
            var mainWindow = System.Windows.Application.Current.MainWindow;
            childWindow.Left = mainWindow.Left + (mainWindow.Width - childWindow.ActualWidth) / 2;
            childWindow.Top = mainWindow.Top + (mainWindow.Height - childWindow.ActualHeight) / 2 + 75;
        }

        private void OnAgreeClick(object sender, MouseButtonEventArgs e) {
            // Without a network, no request is sent, the popup stays open, and an alert is shown.
            if (Network.IsAvailable) {
                ServiceManager.Instance.SaveUserPrivacy(Config.KeaTenantID, LoginVM.Instance.Token);
            }
            else {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

        public void Dispose() {
            ServiceManager.Instance.GetUserPrivacyResponseReceived -= OnGetUserPrivacyResponseReceived;
            ServiceManager.Instance.SaveUserPrivacyResponseReceived -= OnSaveUserPrivacyResponseReceived;
        }

        /// <summary>
        /// Hovering makes the Agree area fully opaque, and leaving restores 0.5. The background is
        /// set to the same NormalColor brush in both cases.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e) {
            var converter = new System.Windows.Media.BrushConverter();
            agreeGrid.Opacity = 1;
            agreeGrid.Background = (Brush)converter.ConvertFromString(Application.Current.FindResource("NormalColor").ToString());
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e) {
            var converter = new System.Windows.Media.BrushConverter();
            agreeGrid.Opacity = 0.5;
            agreeGrid.Background = (Brush)converter.ConvertFromString(Application.Current.FindResource("NormalColor").ToString());
        }
    }
}
