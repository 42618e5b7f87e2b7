using evranex.com.utils;

namespace evranex.com
{
    /// <summary>
    /// The texts the menu XAML reads with x:Static, in the language current when the view loads.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// These four and Zendesk_HelpCentre_Text are fixed English strings, so they stay the same
        /// whatever language is current.
        /// </summary>
        public static string Menu { get { return "Menu"; } }
        public static string MenuOpen { get { return "Open menu"; } }
        public static string ContinueChanging { get { return "Continue changing"; } }
        public static string Press_For_Menu { get { return "Press for menu"; } }
        /// <summary>
        /// Each keyed getter calls GetActualText on every read, and nothing is cached here. A view
        /// shows a new language only when it reads the property again.
        /// </summary>
        public static string OpenUserMenuTooltip { get { return CommonUtil.GetActualText("OPEN_USER_MENU_TOOLTIP"); } }
        public static string NavigationMenuRedeemCodeText { get { return CommonUtil.GetActualText("NAVIGATION_MENU_REDEEM_CODE_TEXT"); } }
        public static string MenuAccountOptionText { get { return CommonUtil.GetActualText("MENU_ACCOUNT_OPTION_TEXT"); } }
        public static string OptionAboutLabel { get { return CommonUtil.GetActualText("OPTION_ABOUT_LABEL"); } }
        public static string NavigationMenuAboutUsText { get { return CommonUtil.GetActualText("NAVIGATION_MENU_ABOUT_US_TEXT"); } }
        public static string TERM_OF_USE_TEXT { get { return CommonUtil.GetActualText("TERM_OF_USE_TEXT"); } }
        public static string OptionPrivacyPolicyLabel { get { return CommonUtil.GetActualText("OPTION_PRIVACY_POLICY_LABEL"); } }
        public static string OptionChangeLanguageLabel { get { return CommonUtil.GetActualText("OPTION_CHANGE_LANGUAGE_LABEL"); } }
        public static string NavigationMenuSupportText { get { return CommonUtil.GetActualText("NAVIGATION_MENU_SUPPORT_TEXT"); } }
        public static string OptionHelpLabel { get { return CommonUtil.GetActualText("OPTION_HELP_LABEL"); } }
        public static string Zendesk_HelpCentre_Text { get { return "Help Centre"; } }
        public static string Accessibility_Menu_Text { get { return CommonUtil.GetActualText("ACCESSIBILITY_MENU_TEXT"); } }
        public static string TITLE_ACTIVITY_COPYRIGHT { get { return CommonUtil.GetActualText("TITLE_ACTIVITY_COPYRIGHT"); } }
        public static string OptionLogoutLabel { get { return CommonUtil.GetActualText("OPTION_LOGOUT_LABEL"); } }
    }
}
