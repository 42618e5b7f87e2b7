/*
 * Maps a signed-in user's type to the visibility of the analytics, bundle-download, resource,
 * admin, assessment and teacher-notification controls. Each per-type Config value is combined with
 * a global Config switch, so a control is shown only when both allow it. The rest handles sign-in
 * failures, the anonymous skip path and the start of external sign-in flows. The Clever,
 * ClassLink, Google, SAML and LTI flows share one sequence: check the network, swap the processing
 * flags, hide this screen, open a URL in the internal browser and pass OnCleverLogInButtonClick to
 * DespatchCleverLogInButtonClickEvent. Campion and company sign-in instead send a lookup through
 * ServiceManager.
 */
using System;
using System.Windows;
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;
using Newtonsoft.Json;
using System.Security.Cryptography;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Forms;
using MessageBoxButton = System.Windows.MessageBoxButton;
using System.Web;
namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, FocusVMLib.IFocusMover
    {
        /// <summary>
        /// Matching ignores case because the input is upper-cased first, and a null strUserType
        /// throws NullReferenceException there. Every branch calls the analytics, bundle and
        /// resource helpers, then sets only some of the admin, assessment and assignment flags. A
        /// flag a branch does not assign keeps whatever value it already had. For example,
        /// SUP_PUBLISHER touches neither AdminButtonVisible nor AssessmentButtonVisibility, and
        /// DISTRICT_ADMIN leaves AdminButtonVisible alone.
        /// </summary>
        private void SetUserBasedAuthentication(string strUserType)
        {
            string userType = strUserType.ToUpper();
            switch (userType)
            {
                case "LEARNER":

                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityLearner);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadLearner);
                    // Passing true does not show the resource button for learners, because
                    // SetResourceButtonVisibility forces the config flag to false for LEARNER and
                    // IND_LEARNER.
                    SetResourceButtonVisibility(true, userType);
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = Config.AssessmentButtonVisibility;
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "IND_LEARNER":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityIndLearner);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadIndLearner);
                    SetResourceButtonVisibility(true, userType);
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = Config.AssessmentButtonVisibility;
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = Config.AssessmentButtonVisibility;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "SCHOOL_ADMIN":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilitySchoolAdmin);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadSchoolAdmin);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "SUP_PUBLISHER":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilitySuperPublisher);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadSupPublisher);
                    SetResourceButtonVisibility(false, userType);
                    SetTeacherNotificationVisibility(false);
                    break;
                case "SUP_ADMIN":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilitySuperAdmin);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadSupAdmin);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "CUSTOMER_CARE":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityCustomerCare);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadCustomerCare);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "CONTENT_AUTHOR":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityContentAuthor);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadContentAuthor);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "REPORT_VIEWER":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityReportViewer);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadReportViewer);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "PARENT":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityParent);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadParent);      
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "PUBLISHER":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityPublisher);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadPublisher);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "MAGIC_SUPER_ADMIN":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityMagicSuperAdmin);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadMagicSuperAdmin);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "IND_USER":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityIndUser);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadIndUser);
                    SetResourceButtonVisibility(false, userType);
                    // IND_USER is the only type that sets the account panel visibility and calls
                    // AssessmentManager.GetCount during this mapping.
                    AccountPanelManager.Instance.AccountVisibility = Config.AccountPanelVisibility;
                    ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                    AssessmentManager.Instance.GetCount();
                    SetTeacherNotificationVisibility(false);
                    break;
                case "IND_TEACHER":                    
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityIndTeacher);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadIndTeacher);
                    // IND_TEACHER and the default branch are the only ones that pass true for
                    // teacher notifications. Whether that takes effect still depends on the sync
                    // state checked in SetTeacherNotificationVisibility.
                    SetResourceButtonVisibility(true, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    SetTeacherNotificationVisibility(true);
                    break;
                case "ECOM_USER":                    
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityEcomUser);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadEcomUser);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    SetTeacherNotificationVisibility(false);
                    break;
                case "DISTRICT_ADMIN":
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityDistrictAdmin);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadDistrictAdmin);
                    SetResourceButtonVisibility(false, userType);
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    SetTeacherNotificationVisibility(false);
                    break;
                // Covers "TEACHER" and any type not listed above, including an empty string. It is
                // the only branch that sets AssignmentButtonVisibility, and it turns it off.
                default:
                    SetAnalyticsButtonVisibility(Config.AnalyticsButtonVisibilityTeacher);
                    SetNucleiBundleDownloadAvailibility(Config.NucleiBundleDownloadTeacher);
                    SetResourceButtonVisibility(true, userType);
                    ComponentVisibilityManager.Instance.AdminButtonVisible = Config.AdminButtonVisible;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                    SetTeacherNotificationVisibility(true);
                    break;
            }
        }

        /// <summary>
        /// The global switch Config.AnalyticsButtonVisibility acts as a master gate: if it is
        /// false, no user type sees the button. With it true, the per-type value decides the
        /// result.
        /// </summary>
        private void SetAnalyticsButtonVisibility(bool bAllow)
        {
            ComponentVisibilityManager.Instance.AnalyticsButtonVisibility = Config.AnalyticsButtonVisibility & bAllow;
        }

        private void SetNucleiBundleDownloadAvailibility(bool bAllow)
        {
            // The result is written back into Config rather than into ComponentVisibilityManager,
            // so code that reads Config.AllowNucleiBundleDownload sees the per-user outcome.
            // Config.NucleiBundleDownload itself stays unchanged.
            Config.AllowNucleiBundleDownload = Config.NucleiBundleDownload & bAllow;
        }

        /// <summary>
        /// The resource button can only become visible for TEACHER or IND_TEACHER, and only when
        /// bAllow is true. At least two of the three resource sections must also be visible. For
        /// example, class and my-resources visible with teacher resources hidden gives count 2, so
        /// the button shows; with only one section visible it stays hidden.
        /// </summary>
        private void SetResourceButtonVisibility(bool bAllow, string userType)
        {
            bool classResourceFlag, teacherResourceFlag, myResourceFlag;

            // The three section flags are read from ComponentVisibilityManager as they stand at
            // call time. They must already be set before the user-type mapping runs, or the count
            // uses stale values.
            classResourceFlag = ComponentVisibilityManager.Instance.ClassResourceVisibility;
            teacherResourceFlag = ComponentVisibilityManager.Instance.TeacherResourceVisibility;
            myResourceFlag = ComponentVisibilityManager.Instance.MyResourceVisibility;
            // Both comparisons upper-case again, so the helper matches type names regardless of
            // the caller's casing.
            if (userType.ToUpper() == "LEARNER" || userType.ToUpper() == "IND_LEARNER")
            {
                Config.ResourceButtonVisbility = false;
            }
            else if (userType.ToUpper() == "TEACHER" || userType.ToUpper() == "IND_TEACHER")
            {
                int count = 0;
                if (classResourceFlag)
                {
                    count++;
                }
                if (teacherResourceFlag)
                {
                    count++;
                }
                if (myResourceFlag)
                {
                    count++;
                }
                if (count >= 2)
                {
                    Config.ResourceButtonVisbility = true;
                }
                else
                {
                    Config.ResourceButtonVisbility = false;
                }
            }
            else
            {
                Config.ResourceButtonVisbility = false;
            }
            // Config.ResourceButtonVisbility keeps the count-based answer, while the manager gets
            // that answer also gated by bAllow. The two can therefore differ when bAllow is false.
            ComponentVisibilityManager.Instance.ResourceButtonVisbility = bAllow && Config.ResourceButtonVisbility;
        }

        /// <summary>
        /// When SyncFlag is false the notification control is shown unconditionally, ignoring both
        /// bAllow and Config.TeacherNotificationsAvailable. Only with sync on are the caller's
        /// permission and the config switch applied together.
        /// </summary>
        private void SetTeacherNotificationVisibility(bool bAllow)
        {
            if (SyncVM.Instance.SyncFlag)
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = bAllow && Config.TeacherNotificationsAvailable;
            else
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = true;
        }
        /// <summary>
        /// Clears both the user name and the password so the user starts over. Login is re-enabled,
        /// and the 3003 message is prefixed with the current _strErrorCode.
        /// </summary>
        private void OnInvalidUserName()
        {
            AllowLogin = true;
            UserName = string.Empty;
            Password = string.Empty;
            LogInErrorVisibililty = true;
            // _strErrorCode is prepended as is, so it must already hold the code text in the
            // wanted format, or be empty.
            LogInErrorMsg = _strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_3003_MSG");
            // Errfocus is raised with a null sender. Its handlers must not depend on the sender to
            // find the view model.
            Errfocus?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike an invalid user name, only the password is cleared, so the entered name stays for
        /// a retry with the 3004 message.
        /// </summary>
        private void OnInvalidPassword()
        {
            AllowLogin = true;
            Password = string.Empty;
            LogInErrorVisibililty = true;
            LogInErrorMsg = _strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_3004_MSG");
            Errfocus?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// The handler unsubscribes itself before doing anything else, so one subscription reacts
        /// to one synchronize error only. It then re-enables the login button.
        /// </summary>
        private void OnSynchronizeError(object sender, SynchronizeErrorEventArgs e)
        {
            _objServiceManager.OnSynchronizeError -= OnSynchronizeError;
            AllowLogin = true;
        }

        /// <summary>
        /// A null handler is ignored. The sender is always this view model, with a fresh empty
        /// EventArgs.
        /// </summary>
        private void DispatchEvent(EventHandler handle)
        {
            if (handle != null)
            {
                handle(this, new EventArgs());
            }
        }

        /// <summary>
        /// Anonymous use runs with the ANONYMOUS type. AllowLogin stays false because the sign-in
        /// screen is closed rather than used.
        /// </summary>
        private void SkipLoginProcess()
        {
            AllowLogin = false;
            UserInfo.Type = UserType.ANONYMOUS;
            HideLoginScreen();
            // The anonymous user manager is installed before ProductsViewModel.SetEventsOnLogin
            // runs, so the product events are set up while the anonymous manager is in place.
            MainViewModel.Instance.BaseUserManager = new AnonymousUserVM();
            ProductsViewModel.Instance.SetEventsOnLogin();
            // No reader update runs without a sign-in: the shipped reader is unzipped here when it is not in place.
            ReaderUpdater.Instance.UpdateDownloadedReader();
        }

        /// <summary>
        /// Online, the normal-login flag is cleared, the Clever flag is set and this screen is
        /// hidden before the internal browser opens Config.CleverURL. Offline, login is re-enabled,
        /// focus returns to the user name, the field errors are cleared and only the inline
        /// internet error is shown.
        /// </summary>
        private void OnCleverLogin()
        {
            if (Network.IsAvailable)
            {
                ProcessingNormalLogIn = false;
                ProcessingCleverLogIn = true;
                ScreenVisibility = Visibility.Hidden;
                InternalBrowserManager.Instance.NavigateToURL(Config.CleverURL);
                DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
            }
            else
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                return;
            }
        }

        /// <summary>
        /// Follows the same sequence as OnCleverLogin, with the ClassLink flag and URL. It also
        /// hands OnCleverLogInButtonClick to the Clever dispatch helper, so both flows share that
        /// handler.
        /// </summary>
        private void OnClassLinkLogIn()
        {
            if (Network.IsAvailable)
            {
                ProcessingNormalLogIn = false;
                ProcessingClassLinkLogIn = true;
                ScreenVisibility = Visibility.Hidden;
                string classLinkUrl = Config.ClassLinkLogInURL;
                InternalBrowserManager.Instance.NavigateToURL(classLinkUrl);
                DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
            }
            else
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                return;
            }
        }
        /// <summary>
        /// The user name is URL-encoded, so a space becomes "+" and "&amp;" becomes "%26", which
        /// keeps it from splitting the query string. Config.DomainURL is joined without a
        /// separator, so it must end with "/". The URL is built before the network check. Offline,
        /// a message box appears, but AllowLogin and the inline error fields are left unchanged.
        /// </summary>
        private void OnCampionLogin()
        {
            // An empty or null GarletixUserName does nothing and shows no message.
            if (!string.IsNullOrEmpty(GarletixUserName))
            {
                string campionServiceURL = Config.DomainURL + "api/campionsso/security/usercheck.json?username=" + HttpUtility.UrlEncode(GarletixUserName) + "&isDevice=true&version=2.0";
                if (Network.IsAvailable)
                {
                    ServiceManager.Instance.GetCampionFirstCheck(campionServiceURL);
                }
                else
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                }
            }
        }

        /// <summary>
        /// An empty or null CompanyName does nothing and shows no message. Otherwise the encoded
        /// name is sent to the device configuration lookup. Config.CompanyConfigURL is joined
        /// directly and must end with "/". Offline, only a message box is shown.
        /// </summary>
        private void OnCompanyLogin()
        {
            if(!string.IsNullOrEmpty(CompanyName))
            {
                string CompanyURL = Config.CompanyConfigURL + "services/configuration/getDeviceConfigInfo.json?deviceType=desktop&companyName=" + HttpUtility.UrlEncode(CompanyName);

                if (Network.IsAvailable)
                {
                    ServiceManager.Instance.GetCompanyCheck(CompanyURL);
                }
                else
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                }
            }
        }

        /// <summary>
        /// When LTI SSO sign-in is visible, a fixed launch address is used instead of
        /// Config.GoogleLoginURL. Offline, this flow shows both the inline error and a message box,
        /// unlike the Clever, ClassLink and SAML flows.
        /// </summary>
        private void OnGoogleLogin()
        {
            if (Network.IsAvailable)
            {
                ProcessingNormalLogIn = false;
                ProcessingGoogleLogIn = true;
                ScreenVisibility = Visibility.Hidden;
                if (ComponentVisibilityManager.Instance.LTISSOLogInVisibility == true)
                {
                    // Only "&deviceType=desktop" is encoded, becoming "%26deviceType%3ddesktop",
                    // so it stays inside the nested service value. The trailing
                    // "&externalSystem=google" is left raw and becomes a parameter of the outer
                    // auth address.
                    string googleLTI = "https://reader.lms.example/sapi/account/auth?service=https%3A//lti-web.lms.example/tool/launch.html%3FtoolDomain%3Dwww.booktool.example%26resourceId%3D00000000000000000%26resourceName%3DBookTool_EB118%26resourceURL%3Dhttps%3A//www.booktool.example/lti-launch.htm%26autoLaunch%3Dtrue" + HttpUtility.UrlEncode("&deviceType=desktop") + "&externalSystem=google";
                    InternalBrowserManager.Instance.NavigateToURL(googleLTI);
                }
                else
                {
                    InternalBrowserManager.Instance.NavigateToURL(Config.GoogleLoginURL);
                }                                       
                DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
            }
            else
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
        }
        /// <summary>
        /// Opens the SAML school identity-provider page under Config.DomainURL, with desktop as the
        /// source type. Config.DomainURL must end with "/". Offline, only the inline internet error
        /// is shown, with no message box.
        /// </summary>
        private void OnSAMLLogin()
        {
            if (Network.IsAvailable)
            {
                ProcessingNormalLogIn = false;
                ProcessingSAMLLogIn = true;
                ScreenVisibility = Visibility.Hidden;
                // The SAML path is appended directly to Config.DomainURL, the same base used by
                // the Campion lookup.
                InternalBrowserManager.Instance.NavigateToURL(Config.DomainURL + "school/idpSchool.htm?samlSourceType=desktop");
                DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
            }
            else
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                return;
            }
        }

        /// <summary>
        /// Opens a fixed LTI launch address in which deviceType=desktop is a plain top-level
        /// parameter, unlike the encoded form in the Google LTI branch. Offline, this flow also
        /// shows both the inline error and a message box.
        /// </summary>
        private void OnLTILogin()
        {
            if (Network.IsAvailable)
            {
                ProcessingNormalLogIn = false;
                ProcessingLTILogIn = true;
                ScreenVisibility = Visibility.Hidden;
                string LTIURL = "https://lti-web.lms.example/tool/launch.html?toolDomain=www.booktool.example&resourceId=00000000000000000&resourceName=BookTool_EB118&resourceURL=https://www.booktool.example/lti-launch.htm&autoLaunch=true&deviceType=desktop";
                InternalBrowserManager.Instance.NavigateToURL(LTIURL);
                DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
            }
            else
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
        }
    }
}
