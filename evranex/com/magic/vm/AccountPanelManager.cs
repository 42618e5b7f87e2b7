/*
 * Lazily created singleton that opens the account page in the internal browser and tracks whether
 * the account panel is open. OpenAccountPanel marks the panel open, sets the header title, clears
 * LoginVM's in-progress login flags when any single sign-on login view is visible, then navigates
 * to the platform login URL with the current session token substituted. ResetValues clears both
 * state flags. AccountVisibility raises a change notification for bindings, while
 * IsAccountPanelOpen does not.
 */
using evranex.com.magic.config;
using evranex.com.magic.vm.externalComponents;
using MvvmFoundation.Wpf;
using System;
using System.Text;

namespace evranex.com.magic.vm
{
    public class AccountPanelManager : ObservableObject
    {
        private static AccountPanelManager _objInstance;

        /// <summary>
        /// Construction is private and guarded, so Instance is the only way to obtain the object; a
        /// second construction throws.
        /// </summary>
        private AccountPanelManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AccountPanelManager can only be instantiated once");
            }
        }

        public static AccountPanelManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AccountPanelManager();
                }
                return _objInstance;
            }
        }

        public bool IsAccountPanelOpen { get; set; }

        private bool _bAccountVisibility = false;
        public bool AccountVisibility { get { return _bAccountVisibility; } set { _bAccountVisibility = value; RaisePropertyChanged("AccountVisibility"); } }

        public void OpenAccountPanel()
        {
            IsAccountPanelOpen = true;
            
            MainViewModel.Instance.HeaderTitle = evranex.com.utils.CommonUtil.GetActualText("MENU_ACCOUNT_OPTION_TEXT");
            // If any of the five login views is visible, all five processing flags are reset
            // together, not only the one for the visible view.
            if(ComponentVisibilityManager.Instance.CampionLogInVisibility || ComponentVisibilityManager.Instance.GoogleLogInVisibility || ComponentVisibilityManager.Instance.SAMLSSOLogInVisibility || ComponentVisibilityManager.Instance.LTISSOLogInVisibility || ComponentVisibilityManager.Instance.ClassLinkLogInVisibility)
            {
                LoginVM.Instance.processingGarletixSSO = false;
                LoginVM.Instance.ProcessingGoogleLogIn = false;
                LoginVM.Instance.ProcessingSAMLLogIn = false;
                LoginVM.Instance.ProcessingLTILogIn = false;
                LoginVM.Instance.ProcessingClassLinkLogIn = false;
            }

            StringBuilder strbScroll;
            strbScroll = new StringBuilder();
            // The extra query text starts with '&' and is passed to NavigateToURL as a separate
            // argument from the base URL.
            strbScroll.Append("&hideHeaderFooter=true&landingPage=accountdetail.htm");

            // The [TOKEN] placeholder in the configured URL is replaced with the current login
            // token.
            InternalBrowserManager.Instance.NavigateToURL(Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token), strbScroll.ToString());
        }

        public void ResetValues()
        {
            AccountVisibility = false;
            IsAccountPanelOpen = false;
        }
    }
}
