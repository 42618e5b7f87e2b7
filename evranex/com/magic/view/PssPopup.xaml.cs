/*
 * Popup control that collects a provider username and password next to an item thumbnail and
 * header text. The constructor fills the fixed labels with localized text. On Loaded the control
 * takes the view model from MainViewModel and subscribes to its display and focus events, and
 * Unloaded removes them. When the view model raises its display event, SetValues copies the
 * header, the body text, the stored credentials and the thumbnail into the controls. User input
 * goes back through the update, save and close calls on PssViewModel.Instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.utils;
using System.Windows.Automation;
using System.Windows.Threading;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for PssPopup.xaml
    /// </summary>
    public partial class PssPopup : UserControl
    {
        #region ** DATA MEMBERS **

        /// <summary>
        /// Assigned only in UserControl_Loaded, and both SetValues and UserControl_Unloaded
        /// dereference it, so they rely on Loaded having run first.
        /// </summary>
        PssViewModel _objPssVM;

        #endregion

        #region ** CONSTRUCTOR **

        public PssPopup()
        {
            InitializeComponent();

            // Each time the control becomes visible, keyboard focus moves to the username box.
            IsVisibleChanged += LoginControl_IsVisibleChanged;

            BtnCancel.Content = CommonUtil.GetActualText("CANCEL_BUTTON_TEXT");
            pssPasswordTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_TYPE_PSSX_PASSWORD_LABEL");
            TxtBookInfo.Text = CommonUtil.GetActualText("PRODUCT_TYPE_PSSX_PASSWORD_SETUP_TEXT");
            pssUsernameTxtBlock.Text = CommonUtil.GetActualText("PRODUCT_TYPE_PSSX_USERNAME_LABEL");
            updateBtn.Content = CommonUtil.GetActualText("UPDATE_CONTENT_TEXT");
        }

        #endregion

        #region ** USERCONTROL EVENTS **

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _objPssVM = MainViewModel.Instance.PssVM;
                // UserControl_Unloaded removes these three handlers, so the view model stops
                // calling into this control once it leaves the visual tree.
                _objPssVM.DisplayPssPopUpView += DisplayPssPopup;
                _objPssVM.MoveFocusToPssPassword += _objPssVM_MoveFocusToPssPassword;
                _objPssVM.MoveFocusToPssUserName += _objPssVM_MoveFocusToPssUserName;

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssPopup.xaml.cs :: UserControl_Loaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void _objPssVM_MoveFocusToPssPassword(object sender, EventArgs e)
        {
            txtPassword.Focus();
        }

        private void _objPssVM_MoveFocusToPssUserName(object sender, EventArgs e)
        {
            txtUserName.Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _objPssVM.DisplayPssPopUpView -= DisplayPssPopup;
            _objPssVM.MoveFocusToPssPassword -= _objPssVM_MoveFocusToPssPassword;
            _objPssVM.MoveFocusToPssUserName -= _objPssVM_MoveFocusToPssUserName;
        }

        private void DisplayPssPopup(object sender, EventArgs e)
        {
            SetValues();
        }

        #endregion
        #region ** FUNCTION **
        private void SetValues()
        {
            ImgGridThumbNail.Width = 136d;
            ImgGridThumbNail.Height = 176d;
            // The file name is the view model's ID followed by the extension built from "." and
            // "png", under the configured thumbnail folder.
            string source = Config.GridThumbnailPath + _objPssVM.ID + CommonUtil.ConcatenateString(".", "png");
            ImgGridThumbNail.Source = CommonUtil.GetImageSource(source);
            LblPssHeader.Text = PssViewModel.Instance.HeaderText;
            // The automation names repeat the visible text, so screen readers announce the same
            // header and body that sighted users see.
            AutomationProperties.SetName(LblPssHeader, PssViewModel.Instance.HeaderText);
            AutomationProperties.SetName(LblPssBody, PssViewModel.Instance.BodyText1);
            AutomationProperties.SetHelpText(ImgGridThumbNail, BookInfoViewModel.Instance.Title);
            LblPssBody.Text = PssViewModel.Instance.BodyText1;
            txtUserName.Text = PssViewModel.Instance.ProviderUserName;
            // PasswordBox.Password is not a dependency property and cannot be data-bound, so the
            // stored password is copied in here in code.
            txtPassword.Password = PssViewModel.Instance.ProviderPassword;           
        }
        #endregion
        #region ** EVENTS **

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PssViewModel.Instance.OnClosePopup();
        }
        private void txtPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // The password is pushed on every key release, so the view model holds the current
            // value even before Save.
            PssViewModel.Instance.UpdatePassword(txtPassword.Password);
        }
        private void Save(object sender, RoutedEventArgs e)
        {
            // Both fields are pushed again right before OnSave. This keeps the view model current
            // even when the text changed without a key release, for example by a mouse paste.
            PssViewModel.Instance.UpdateUserName(txtUserName.Text);
            PssViewModel.Instance.UpdatePassword(txtPassword.Password);            
            PssViewModel.Instance.OnSave();
        }

        private void LoginControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible triggers focus; hiding the control does nothing.
            if ((bool)e.NewValue)
            {
                // ContextIdle priority delays the focus call until layout and rendering have
                // finished, because focusing the box before it is ready may not take effect.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(
                () =>
                {
                    txtUserName.Focus();
                })
                );
            }
        }
        #endregion
    }
}
