using evranex.com.utils;
using evranex.com.magic.vm;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace evranex.com.magic.view
{
    /// <summary>
    ///This file provide fuctionality for LAN input controller view.
    /// </summary>
    public partial class LanConfigurationInfo : UserControl
    {
        /// <summary>
        /// To set the focus from this view to privacy policy view
        /// </summary>
        public static event EventHandler HidePrivacyPolicy;

        /// <summary>
        /// Sets localized button, placeholder and label text; the visibility and Escape handlers
        /// are attached once for the control's lifetime.
        /// </summary>
        public LanConfigurationInfo()
        {
            InitializeComponent();
            this.IsVisibleChanged += LoginControl_IsVisibleChanged;
            // PreviewKeyDown tunnels, so Escape reaches this handler before the text and password
            // boxes see it.
            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);

            //To set lable into the buttion
            BtnOk.Content = CommonUtil.GetActualText("ALERT_OK_BUTTON_TEXT");
            BtnCancel.Content = CommonUtil.GetActualText("CANCEL_BUTTON_TEXT");

            //To set the placeholder in TextBox
            PlaceHolderHelper.SetPlaceHolderText(txtPwd, CommonUtil.GetActualText("LOGIN_PLACEHOLDER_PASSWORD"));
            PlaceHolderHelper.SetPlaceHolderText(txtUserName, CommonUtil.GetActualText("LOGIN_PLACEHOLDER_USERNAME"));


            //To set the Label into the LAN text fields
            serverDetailsLabel.Content = CommonUtil.GetActualText("SERVER_DETAILS_TEXT");
            PlaceHolderHelper.SetPlaceHolderText(txtIP, CommonUtil.GetActualText("SERVER_PATH_TEXT"));
        }

        /// <summary>
        /// To handle the ok button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
           
            // BtnOk has IsDefault set in the XAML, so Enter in any field also ends up here.
            ProcessOkClick();
        }

        /// <summary>
        /// To process the ok button click
        /// </summary>
        private void ProcessOkClick()
        {
            // Path and user name are trimmed, but the password is kept exactly as typed. Empty
            // fields are not rejected and are saved as they are.
            string ipAddress = txtIP.Text.Trim();
            string userName = txtUserName.Text.Trim();
            string password = txtPwd.Password;
     
            // These fields must be filled before the file write below, which is given this same
            // instance to save.
            LanConfigurationInfoViewModel.Instance.LocalContentPath = ipAddress.Trim();
            LanConfigurationInfoViewModel.Instance.UserName = userName;
            LanConfigurationInfoViewModel.Instance.Password = password;

            //To store the local settings into the configuration file.
            LanConfigurationInfoViewModel.Instance.CreateUpdatedUserLanConfigurationFile(LanConfigurationInfoViewModel.Instance);
            // The pop-up hides only after the file call returns; if that call throws, it stays
            // open.
            HideLanConfigurationPopUp();
        }


        /// <summary>
        /// To change the IP TextField Background image while focus is in TextField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtIP_GotFocus(object sender, RoutedEventArgs e)
        {
            ImgIp.Source = new BitmapImage(new Uri(@"pack://application:,,,/resources/images/url_selected.png"));
            BrushConverter brushConverter = new BrushConverter();
            // The resource is turned into text and parsed by BrushConverter, so it may hold a
            // Color, a solid colour brush or a colour string; FindResource throws if the key is
            // missing.
            BrdrIp.BorderBrush = (Brush)brushConverter.ConvertFromString(Convert.ToString(Application.Current.FindResource("LANInputFieldBorderSelected")));
        }

        /// <summary>
        /// To change the IP TextField Background image while focus break from TextField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtIP_LostFocus(object sender, RoutedEventArgs e)
        {
            ImgIp.Source = new BitmapImage(new Uri(@"pack://application:,,,/resources/images/url_normal.png"));
            BrushConverter brushConverter = new BrushConverter();
            BrdrIp.BorderBrush = (Brush)brushConverter.ConvertFromString(Convert.ToString(Application.Current.FindResource("LANInputFieldBorderNormal")));
        }

        /// <summary>
        /// To change the UserName TextField Background image while focus is in TextField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            ImgUserName.Source = new BitmapImage(new Uri(@"pack://application:,,,/resources/images/username_selected.png"));
            BrushConverter brushConverter = new BrushConverter();
            BrdrUserName.BorderBrush = (Brush)brushConverter.ConvertFromString(Convert.ToString(Application.Current.FindResource("LANInputFieldBorderSelected")));
        }

        /// <summary>
        /// To change the UserName TextField Background image while focus break from TextField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            ImgUserName.Source = new BitmapImage(new Uri(@"pack://application:,,,/resources/images/username_normal.png"));
            BrushConverter brushConverter = new BrushConverter();
            BrdrUserName.BorderBrush = (Brush)brushConverter.ConvertFromString(Convert.ToString(Application.Current.FindResource("LANInputFieldBorderNormal")));
        }

        /// <summary>
        /// To change the Password TextField Background image while focus is in TextField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPwd_GotFocus(object sender, RoutedEventArgs e)
        {
            ImgPassword.Source = new BitmapImage(new Uri(@"pack://application:,,,/resources/images/pasword_selected.png"));
            BrushConverter brushConverter = new BrushConverter();
            BrdrPassword.BorderBrush = (Brush)brushConverter.ConvertFromString(Convert.ToString(Application.Current.FindResource("LANInputFieldBorderSelected")));
        }

        /// <summary>
        /// To change the Password TextField Background image while focus break from TextField
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPwd_LostFocus(object sender, RoutedEventArgs e)
        {
            ImgPassword.Source = new BitmapImage(new Uri(@"pack://application:,,,/resources/images/pasword_normal.png"));
            BrushConverter brushConverter = new BrushConverter();
            BrdrPassword.BorderBrush = (Brush)brushConverter.ConvertFromString(Convert.ToString(Application.Current.FindResource("LANInputFieldBorderNormal")));
        }

        /// <summary>
        /// To hide the LAN controller view while close button press
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            HideLanConfigurationPopUp();
        }
        /// <summary>
        /// To hide the LAN configurationPopup view
        /// </summary>
        private void HideLanConfigurationPopUp()
        {
            // Shared by OK, Cancel, the X button and Escape. The event is raised with a null
            // sender, so handlers must not rely on it.
            LanConfigurationInfoViewModel.Instance.Visibility = false;
            HidePrivacyPolicy?.Invoke(null, EventArgs.Empty);
        }
        #region On screen keybaord functionality

        /// <summary>
        /// To display on screen keyboard while select the Server Path textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtIP_TouchUp(object sender, TouchEventArgs e)
        {
            // All three fields use this handler in the XAML, so touching any of them opens the
            // on-screen keyboard and moves the panel to the top of the overlay.
            CommonUtil.DisplayKeyBoard();
            GrdLAN.VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// To move the LAN view to actual position after the touch up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_TouchUp(object sender, TouchEventArgs e)
        {
            // Restores the centred position the XAML gives the panel.
            GrdLAN.VerticalAlignment = VerticalAlignment.Center;
        }
        #endregion

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Focus is posted at ContextIdle so it runs after pending layout and rendering;
                // calling Focus directly inside the visibility change can fail because the box is
                // not yet focusable.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => { txtIP.Focus(); }));
            }

        }

        void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                HideLanConfigurationPopUp();
                // Marks Escape handled so it is not routed any further once the pop-up hides.
                e.Handled = true;
            }
        }
    }
}
