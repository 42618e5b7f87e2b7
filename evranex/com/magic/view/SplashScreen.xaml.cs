/*
 * This splash window refuses to close until AllowClosing(true) is called. It shows a message
 * popup, text and a progress bar bound to the popup manager. It also runs the app-upgrade prompt.
 * When asked for confirmation, it offers Yes or Not now. Yes starts the installer download, and
 * Not now discards the upgrade and raises ShowViewEvent. An installer download error marks the
 * upgrade as finished, updates the reader, and then raises ShowViewEvent. Exit events end the
 * process, and the app-exit event detaches all six handlers that SetEvents attached.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view
{
    public partial class SplashScreen : Window
    {
        public static event EventHandler ShowViewEvent;
        /// <summary>
        /// While false, every close request is cancelled in SplashScreen_Closing.
        /// </summary>
        private bool _bAllowClosing = false;

        public SplashScreen()
        {
            InitializeComponent();
            SetEvents();
            SetBindings();
        }

        public void ShowWindow()
        {
            // Setting Topmost only around Show brings the window to the front without keeping it
            // above other windows afterwards.
            Topmost = true;
            Show();
            Topmost = false;
        }

        public void AllowClosing(bool bAllow)
        {
            _bAllowClosing = bAllow;
        }

        private void SetEvents()
        {
            Closing += new CancelEventHandler(SplashScreen_Closing);
            MainViewModel.Instance.AppUpgradeVM.AppUpgradeConfirmationFromUser += AppUpgradeConfirmationFromUser;
            MainViewModel.Instance.AppUpgradeVM.ExitApplicationEvent += ExitApplication;
            LoginVM.ExitApplicationEvent += ExitApplication;
            AppUpgrade.Instance.OnInstallerDownloadError += OnInstallerDownloadError;
            App.ReleaseEventsOnAppExit += App_ReleaseEventsOnAppExit;
        }

        private void SetBindings()
        {
            MessagePopUp.SetBinding(VisibilityProperty, CommonUtil.GetBinding("DisplaySplashScreenMessagePopup", new BoolToVisibilityConverter(), MainViewModel.Instance.PopupManager, PropertyType.OBJECT));
            pbReaderDownloadSatus.SetBinding(ProgressBar.ValueProperty, CommonUtil.GetBinding("SplashScreenProgressBarValue", MainViewModel.Instance.PopupManager, PropertyType.OBJECT));
            TxtMessage.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("SplashScreenPopupMessage", MainViewModel.Instance.PopupManager, PropertyType.OBJECT));
        }

        private void SplashScreen_Closing(object sender, CancelEventArgs e)
        {
            if (!_bAllowClosing)
            {
                e.Cancel = true;
            }
        }

        private void AppUpgradeConfirmationFromUser(object sender, EventArgs e)
        {
            CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("YES_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
            // The button texts are set before the prompt. The manager is registered only until
            // ShowMessage returns.
            System.Windows.Forms.MessageBoxManager.Register();
            Action PrimaryAction = () =>
            {
                AppUpgrade.Instance.Download();
            };
            // Declining also raises ShowViewEvent, so startup goes on without the upgrade.
            Action SecondaryAction = () =>
            {
                AppUpgrade.Instance.AppUpgradeDiscarded();
                ShowView();
            };

            CommonUtil.ShowMessage(CommonUtil.GetActualText("APP_UPGRADE_USER_CONFIRMATION_MSG_TEXT"), MessageBoxButton.YesNo, PrimaryAction, SecondaryAction);
            System.Windows.Forms.MessageBoxManager.Unregister();
        }

        private void ShowView()
        {
            // This is a static event raised with a null sender, so subscribers cannot tell which
            // splash instance raised it.
            ShowViewEvent?.Invoke(null, new EventArgs());
        }

        private void OnInstallerDownloadError(object sender, EventArgs e)
        {
            AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
            // Reads the server URL. If it is null or empty, the reader is updated from the copy
            // already downloaded instead of from the server.
            if (!string.IsNullOrEmpty(Config.ServerURL))
            {
                ReaderUpdater.Instance.DownloadLatestReader();
            }
            else
            {
                ReaderUpdater.Instance.UpdateDownloadedReader();
            }
            ShowView();
        }

        private void ExitApplication(object sender, EventArgs e)
        {
            // This ends the process directly with code 0, so the cancel-on-close guard does not
            // apply.
            System.Environment.Exit(0);
        }

        private void App_ReleaseEventsOnAppExit(object sender, EventArgs e)
        {
            // The static and singleton events would keep this window reachable, so each
            // subscription made in SetEvents is removed here, including this handler itself.
            Closing -= new CancelEventHandler(SplashScreen_Closing);
            MainViewModel.Instance.AppUpgradeVM.AppUpgradeConfirmationFromUser -= AppUpgradeConfirmationFromUser;
            MainViewModel.Instance.AppUpgradeVM.ExitApplicationEvent -= ExitApplication;
            LoginVM.ExitApplicationEvent -= ExitApplication;
            AppUpgrade.Instance.OnInstallerDownloadError -= OnInstallerDownloadError;
            App.ReleaseEventsOnAppExit -= App_ReleaseEventsOnAppExit;
        }
    }
}
