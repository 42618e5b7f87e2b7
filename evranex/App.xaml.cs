using System;
using System.IO;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.view;

namespace evranex
{
    /// <summary>
    /// The reader's start.
    /// </summary>
    public partial class App : Application
    {
        public static event EventHandler ReleaseEventsOnAppExit;

        /// <summary>
        /// The shipped files go where Config looks before MainView is built; MainView shows the
        /// splash itself and is brought forward whenever the splash hands on to it.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Installer.InstallMissingFiles(Path.Combine(Config.ApplicationPath, "resources"), Path.GetDirectoryName(Config.TenantInfo), Config.DatabasePath);
            MainWindow = new MainView();
            com.magic.view.SplashScreen.ShowViewEvent += (sender, args) => Dispatcher.Invoke(() => MainWindow.Activate());
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (ReleaseEventsOnAppExit != null)
            {
                ReleaseEventsOnAppExit(this, EventArgs.Empty);
            }
            base.OnExit(e);
        }
    }
}
