/*
 * Header for a user who is not logged in. It shows the localized login text in its label, and its
 * mouse-button handler asks the main view model's login manager to log out, passing false.
 */
using evranex.com.utils;
using System.Windows.Controls;
using System.Windows.Input;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for AnonymousUserHeaderPanel.xaml
    /// </summary>
    public partial class AnonymousUserHeaderPanel : UserControl
    {
        public AnonymousUserHeaderPanel()
        {
            InitializeComponent();
            logInLabel.Content = CommonUtil.GetActualText("USER_LOGIN_SCREEN_LOGIN_TEXT");
        }

        private void Logout(object sender, MouseButtonEventArgs e)
        {
            vm.MainViewModel _oVM = DataContext as vm.MainViewModel;
            _oVM.LoginManager.Logout(false);
        }
    }
}
