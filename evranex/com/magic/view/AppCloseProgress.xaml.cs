/*
 * Window shown while the application shuts down, titled with the application name and showing
 * progress that callers set through UpdateProgressbar. Its Closing handler cancels every close
 * attempt until AllowClosing(true) is called.
 */
using evranex.com.magic.config;
using evranex.com.utils;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for AppCloseProgress.xaml
    /// </summary>
    public partial class AppCloseProgress : Window
    {
        private bool _bAllowClosing = false;
        public AppCloseProgress()
        {
            InitializeComponent();

            Title = Config.ApplicationName;
            lblClosing.Content = CommonUtil.GetActualText("CLOSING_APP_TEXT") + " " + Config.ApplicationName;

            Closing += AppCloseProgress_Closing;
        }

        public void ShowWindow()
        {
            // Setting Topmost and then clearing it brings the window in front when shown, without
            // keeping it above other windows afterwards.
            Topmost = true;
            Show();
            Topmost = false;
        }

        public void AllowClosing(bool bAllow)
        {
            _bAllowClosing = bAllow;
        }

        public void UpdateProgressbar(int iPercentage)
        {
            pb.Value = iPercentage;
        }

        private void AppCloseProgress_Closing(object sender, CancelEventArgs e)
        {
            // Closing by the user or by code is refused while the flag is false, which is its
            // initial value.
            if(!_bAllowClosing)
            {
                e.Cancel = true;
            }
        }
    }
}
