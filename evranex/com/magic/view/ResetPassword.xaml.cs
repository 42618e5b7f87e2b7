/*
 * Lets a signed-in user change their password. The update control is enabled only when the old
 * field is non-empty and both new fields have at least 6 characters, and these checks rerun on
 * every password change. On click, a network check and an equality check of new and confirm come
 * first; only then are the old and new passwords encrypted with the configured key and IV and sent
 * with the user's GUID, the IV, the tenant ID and the access token. Going back hides the control,
 * clears the fields and raises a static event for the profile view.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ResetPassword.xaml
    /// </summary>
    public partial class ResetPassword : UserControl
    {
        /// <summary>
        /// Static event raised with a null sender when the user leaves this view, so subscribers
        /// need no reference to an instance.
        /// </summary>
        public static event EventHandler BackToProfileView;

        public ResetPassword()
        {
            InitializeComponent();
            confirmNewPasswordValidationMsg.Text = CommonUtil.GetActualText("ALERT_PASSWORD_LENGTH");//"Password must have atleast 6 characters";
            newPasswordValidationMsg.Text = CommonUtil.GetActualText("ALERT_PASSWORD_LENGTH");//"Password must have atleast 6 characters";
            changePasswordTxtBlock.Text = CommonUtil.GetActualText("PROFILE_CHANGE_PASSWORD_TEXT");//"Change Password";
            PlaceHolderHelper.SetPlaceHolderText(confirmNewPassword, CommonUtil.GetActualText("PROFILE_CONFIRM_PASSWORD_TEXT"));//"Confirm New Password"
            oldPasswordValidationMsg.Text = CommonUtil.GetActualText("ALERT_FIELD_EMPTY");//"This Field can't be left empty";
            WaterMarkTextHelper.SetWatermarkText(newPassword, CommonUtil.GetActualText("PROFILE_NEW_PASSWORD_TEXT"));//"New Password"
            WaterMarkTextHelper.SetWatermarkText(oldPassword, CommonUtil.GetActualText("PROFILE_OLD_PASSWORD_TEXT"));//"Old Password"
            updateTxtBlock.Text = CommonUtil.GetActualText("PROFILE_UPDATE_TEXT");//"Update";
        }

        private void OnChangePasswordClick(object sender, MouseButtonEventArgs e)
        {
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));//"Please check your internet connection and try again."
                return;
            }
            // Check the New Password and confirm New Password
            if (ValidateNewAndConfirmNewPassword() == false)
            {
                // A mismatch disables the update control until another password change reruns
                // ValidateUpdateButton, and the confirm message is switched to the mismatch text.
                updateGrid.IsEnabled = false;
                updateGrid.Opacity = 0.5;
                confirmNewPasswordValidationMsg.Text = CommonUtil.GetActualText("ALERT_PASSWORD_MISMATCH");//"Password doesn't match";
                confirmNewPasswordValidationMsg.Visibility = Visibility.Visible;
            }
            else
            {
                // Perform Api call here
                string oldPword = CommonUtil.EncryptString(this.oldPassword.Password, Config.strKey, Config.strIV);
                // Both passwords are encrypted with the same key and IV; the IV is also passed to
                // the service call.
                string newPword = CommonUtil.EncryptString(this.newPassword.Password, Config.strKey, Config.strIV);

                ServiceManager.Instance.ChangeProfilePassword(
                                                               oldPword,
                                                               newPword,
                                                               LoginVM.Instance.UserInfo.GUID,
                                                               Config.strIV,
                                                               Config.KeaTenantID,
                                                               LoginVM.Instance.KeaAccessToken
                                                             );
            }
        }

        /// <summary>
        /// Exact, case-sensitive ordinal comparison; two empty passwords count as equal, though the
        /// button rules normally prevent that case.
        /// </summary>
        private bool ValidateNewAndConfirmNewPassword()
        {
            bool isValid = false;
            if (newPassword.Password.Equals(confirmNewPassword.Password))
            {
                isValid = true;
            }
            return isValid;
        }

        public void ClearFields()
        {
            oldPassword.Password = string.Empty;
            newPassword.Password = string.Empty;
            confirmNewPassword.Password = string.Empty;
            // The messages are collapsed after the passwords are cleared, so any message that
            // change handlers show during the clearing is hidden again.
            oldPasswordValidationMsg.Visibility = Visibility.Collapsed;
            newPasswordValidationMsg.Visibility = Visibility.Collapsed;
            confirmNewPasswordValidationMsg.Visibility = Visibility.Collapsed;
        }

        private void OnBackButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            ClearFields();
            BackToProfileView?.Invoke(null, EventArgs.Empty);
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pw = sender as PasswordBox;
            // Fields are told apart by their XAML name: the old field needs only one character,
            // the new one six. Any other name only rechecks the button.
            if (pw.Name == "oldPassword")
            {
                oldPasswordValidationMsg.Visibility = pw.Password.Length > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (pw.Name == "newPassword")
            {
                newPasswordValidationMsg.Visibility = pw.Password.Length >= 6 ? Visibility.Collapsed : Visibility.Visible;
            }
            ValidateUpdateButton();
        }

        private void ValidateUpdateButton()
        {
            // Checks lengths only; whether new and confirm match is checked on click.
            if ((oldPassword.Password.Length > 0) && (newPassword.Password.Length >= 6) && (confirmNewPassword.Password.Length >= 6))
            {
                updateGrid.IsEnabled = true;
                updateGrid.Opacity = 1;
            }
            else
            {
                updateGrid.IsEnabled = false;
                updateGrid.Opacity = 0.5;
            }
        }

        private void OnConfirmPasswordTextChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox inputTextBox = sender as PasswordBox;
            // The text is reset to the length message on each change, since a failed update
            // replaced it with the mismatch message.
            confirmNewPasswordValidationMsg.Text = CommonUtil.GetActualText("ALERT_PASSWORD_LENGTH");//"Password must have atleast 6 characters";
            confirmNewPasswordValidationMsg.Visibility = inputTextBox.Password.Length >= 6 ? Visibility.Collapsed : Visibility.Visible;
            ValidateUpdateButton();
        }
    }
}
