/*
 * Singleton that opens the admin page in the internal browser. OpenAdminPanel marks the panel
 * open, hides the teacher notification view and clears in-progress login flags, builds extra query
 * text with hideHeaderFooter and an optional language, then navigates to the platform login URL
 * with the session token substituted. Any exception along the way is logged and not rethrown.
 */
using evranex.com.magic.config;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using System;
using System.Diagnostics;
using System.Text;

namespace evranex.com.magic.vm
{
    public class AdminPanelManager
    {
        private static AdminPanelManager _objInstance;

        /// <summary>
        /// Private guarded constructor; Instance is the only way to obtain the object and a second
        /// construction throws.
        /// </summary>
        private AdminPanelManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AdminPanelManager can only be instantiated once");
            }
        }
        public static AdminPanelManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AdminPanelManager();
                }
                return _objInstance;
            }
        }

        public void OpenAdminPanel()
        {
            try
            {
                IsAdminPanelOpen = true;
                UpdateVisibilities();
                StringBuilder strbScroll;
                strbScroll = new StringBuilder();
              
                strbScroll.Append("&hideHeaderFooter=true");
                string language = MultiLanguageViewModel.Instance.GetLanguage();
                // Stays empty when no language is set or no code is found, in which case the lang
                // parameter is omitted.
                string languageCode = "";
                if (!string.IsNullOrEmpty(language))
                {
                    languageCode = MultiLanguageViewModel.Instance.GetLanguageCode(language);
                }
                if (!string.IsNullOrEmpty(languageCode))
                {
                    // Only the part before the first hyphen is sent, so "en-US" gives "&lang=en";
                    // a code without a hyphen is sent whole.
                    strbScroll.Append("&lang=" + languageCode.Split('-')[0]);
                }

                InternalBrowserManager.Instance.NavigateToURL(Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token), strbScroll.ToString());
            }
            catch (Exception ex)
            {
                // IsAdminPanelOpen may already be true when a later step fails, since it is set
                // first.
                HandleException.ExceptionLogging(Config.LogFile, "AdminPanelManager :: OpenAdminPanel() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public bool IsAdminPanelOpen { get; set; }

        private void UpdateVisibilities()
        {
            // The flag is only written when it is currently true.
            if (ComponentVisibilityManager.Instance.TeacherNotificationVisibility)
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;

            // The same five login flags are reset as when the account panel opens, whenever any
            // login view is visible.
            if (ComponentVisibilityManager.Instance.CampionLogInVisibility || ComponentVisibilityManager.Instance.GoogleLogInVisibility || ComponentVisibilityManager.Instance.SAMLSSOLogInVisibility || ComponentVisibilityManager.Instance.ClassLinkLogInVisibility || ComponentVisibilityManager.Instance.LTISSOLogInVisibility)
            {
                LoginVM.Instance.processingGarletixSSO = false;
                LoginVM.Instance.ProcessingGoogleLogIn = false;
                LoginVM.Instance.ProcessingSAMLLogIn = false;
                LoginVM.Instance.ProcessingClassLinkLogIn = false;
                LoginVM.Instance.ProcessingLTILogIn = false;
            }
        }
    }
}
