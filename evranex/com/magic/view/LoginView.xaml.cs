using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.view
{
    /// <summary>
    /// The sign-in screen, bound to LoginVM: user name and password, forgot password, the single
    /// sign-on buttons the tenant offers and the company screen.
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
            TxtUserNameLabel.Text = CommonUtil.GetActualText("LOGIN_PLACEHOLDER_USERNAME");
            TxtPasswordLabel.Text = CommonUtil.GetActualText("LOGIN_PLACEHOLDER_PASSWORD");
            TxtUserError.Text = CommonUtil.GetActualText("ENTER_USERNAME_MSG_TOOLTIP");
            TxtPasswordError.Text = CommonUtil.GetActualText("ERROR_EMPTY_PASSWORD");
            BtnSubmit.Content = CommonUtil.GetActualText("USER_LOGIN_SCREEN_LOGIN_TEXT");
            BtnForgotPassword.Content = CommonUtil.GetActualText("USER_LOGIN_SCREEN_FORGOT_PASSWORD_LABEL");
            BtnRegister.Content = CommonUtil.GetActualText("REGISTER_HERE_TEXT");
            BtnClever.Content = CommonUtil.GetActualText("BUTTON_LOGIN_CLEVER");
            BtnGoogle.Content = CommonUtil.GetActualText("BUTTON_LOGIN_GOOGLE_CLASSROOM");
            BtnClassLink.Content = CommonUtil.GetActualText("LOGIN_SCREEN_LOGIN_WITH_CLASSLINK_TEXT");
            BtnCompanyNext.Content = CommonUtil.GetActualText("USER_LOGIN_SCREEN_NEXT_TEXT");
            TxtGarletixError.Text = CommonUtil.GetActualText("ALERT_USER_DOES_NOT_EXIST_CAMPION_MSG");
            // LoginVM announces only a cleared password (an error such as 3004, sign-out): the box is emptied too.
            LoginVM.Instance.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Password")
                {
                    Dispatcher.Invoke(() => { if (PwdPassword.Password.Length > 0) PwdPassword.Clear(); });
                }
            };
            TxtForgotPasswordHeader.Text = CommonUtil.GetActualText("RESETPASSWORD_HEADER_TEXT");
            BtnForgotPasswordSubmit.Content = CommonUtil.GetActualText("USER_LOGIN_SCREEN_NEXT_TEXT");
        }

        private void PwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            LoginVM.Instance.Password = PwdPassword.Password;
        }

        /// <summary>
        /// The company box hands its text on when it loses focus (LoginVM trims it, so on every key
        /// no space could be typed); Enter on the default button leaves the focus in the box.
        /// </summary>
        private void BtnCompanyNext_Click(object sender, RoutedEventArgs e)
        {
            TxtCompanyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }
    }
}
