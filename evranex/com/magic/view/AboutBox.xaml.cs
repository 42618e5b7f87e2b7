using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;

using evranex.com.utils;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using evranex.com.magic.config;
using System.Diagnostics;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public static event EventHandler AboutBoxClosed;
        public AboutBox()
        {
            InitializeComponent();
            PreviewKeyDown += HandleEsc;
            Title =CommonUtil.GetActualText("OPTION_ABOUT_LABEL_ACTIVITY_TEXT")  +" "+ Config.ApplicationName;
            if (ComponentVisibilityManager.Instance.CopyrightVisibility == false)
            {
                Width = MaxWidth = 300;
                Height = MaxHeight = 300;
            }
            else
            {
                Width = MaxWidth = 480;
                Height = MaxHeight = 330;
            }
            // Placeholder text; Window_Loaded replaces it with the name and version.
            AppVersion.Content = CommonUtil.GetActualText("APP_VERSION");
            CopyrightInfo.Content = CommonUtil.GetActualText("NAVIGATION_MENU_COPYRIGHT_TEXT");
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                AppVersion.Content = Config.ApplicationName + " "+ assembly.GetName().Version.Major.ToString()+"." + assembly.GetName().Version.Minor + "." + assembly.GetName().Version.Build;
                // Loads the reader list only while it is empty, then searches it by name. If no
                // reader matches, the reader version label keeps its design-time content.
                if (ReaderUpdater.Instance.LstAllReaders.Count == 0)
                {
                    ReaderUpdater.Instance.Readers();
                }

                Reader reader = ReaderUpdater.Instance.LstAllReaders.Find(delegate (Reader objTemp) { return objTemp.Name == "sapphire"; });

                if (reader != null)
                {
                    ReaderVersion.Content = CommonUtil.GetActualText("READER_VERSION") + " " + reader.Version.ToString();
                    img.SetValue(AutomationProperties.HelpTextProperty, "About window with reader version" + reader.Version.ToString() + CommonUtil.GetActualText("POWERED_BY_APP_TEXT") + " evranex");
                }

                string b = "EvraNex".Replace(" ", string.Empty);
                PoweredBy.Text = CommonUtil.GetActualText("POWERED_BY_APP_TEXT") + " " + b;
                // Maps true to Visible and false to Collapsed, so hidden labels take no layout
                // space. Both bindings read ComponentVisibilityManager properties.
                BoolToVisibilityConverter converter = new BoolToVisibilityConverter
                {
                    Value_False = Visibility.Collapsed,
                    Value_True = Visibility.Visible
                };
                lblPoweredByLinkVisibilty.SetBinding(Label.VisibilityProperty
                            , CommonUtil.GetBinding("PoweredByLinkVisibility", converter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
                CopyrightInfo.SetBinding(Label.VisibilityProperty
                            , CommonUtil.GetBinding("CopyrightVisibility", converter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AboutBox :: Window_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the load and unload handlers so this instance does not react again.
            Loaded -= new RoutedEventHandler(Window_Loaded);
            Unloaded -= new RoutedEventHandler(Window_Unloaded);
            UpdateClose();
        }
        /// <summary>
        /// UpdateClose() - When popUp gets closed this gets notified it after 1 secs and then to panels
        /// </summary>
        private void UpdateClose()
        {
            // One-shot timer: UpdateCloseNow stops it on the first tick, so the panels are
            // notified once, about a second after AboutBoxClosed. AboutBoxClosed itself is raised
            // immediately with a null sender.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 1);
            timer.Tick += UpdateCloseNow;
            timer.Start();
            if (AboutBoxClosed != null)
            {
                AboutBoxClosed(null, EventArgs.Empty);
            }
        }

        private void UpdateCloseNow(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            TeacherAndSAUserInfo.OnAboutBoxClosed();
            LearnerLogoutPopup.OnAboutBoxClosed();
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking the key handled keeps Escape from reaching other handlers after the
                // window closes.
                aboutwindow.Close();
                var Parent = new TeacherAndSAUserInfo();
                Parent.Revert_Focus();
                e.Handled = true;
            }
        }

        private void PoweredBy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            {
                // Without a network only an alert is shown; otherwise the website is opened
                // through the shell.
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                }
                else

                    CommonUtil.StartWithShell("https://www.getevranex.example");

            }
        }

        /// <summary>
        /// Losing activation also returns focus, through a newly created TeacherAndSAUserInfo.
        /// </summary>
        private void Aboutwindow_Deactivated(object sender, EventArgs e)
        {
            var Parent = new TeacherAndSAUserInfo();
            Parent.Revert_Focus();
        }
    }
}
