/*
 * A popup that shows localized congratulation and join-success text, and hides itself when its OK
 * button is clicked.
 */
using System.Windows.Controls;
using evranex.com.utils;
using System.Windows;

namespace evranex.com.magic.view
{
    public partial class JoinClassSuccessPopup : UserControl
    {
        public JoinClassSuccessPopup()
        {
            InitializeComponent();
            btnOk.Content = CommonUtil.GetActualText("ALERT_OK_BUTTON_TEXT");
            congratulationsTxtBlock.Text = CommonUtil.GetActualText("CONGRATULATIONS_TEXT");
            successTxtBlock.Text = CommonUtil.GetActualText("JOIN_CLASS_SUCCESS_TEXT");
        }
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Collapsing hides the control and frees its layout space while keeping it in the
            // visual tree, so it can be shown again by resetting Visibility.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
