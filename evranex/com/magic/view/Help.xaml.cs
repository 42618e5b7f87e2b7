/*
 * Code-behind for a help view that, after the XAML tree is built, fills the back button tooltip,
 * heading text and privacy-policy tooltip from localized strings.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.view
{
    public partial class Help : UserControl
    {
        public Help()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the named elements assigned
            // here.
            this.BtnBack.ToolTip = CommonUtil.GetActualText("BACK_TO_LIBRARY_TOOLTIP");
            this.helpTxtBlock.Text = CommonUtil.GetActualText("OPTION_HELP_LABEL");
            this.privacyPolicyGrid.ToolTip = CommonUtil.GetActualText("OPTION_PRIVACY_POLICY_LABEL");  
        }
    }
}
