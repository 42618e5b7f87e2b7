/*
 * Runs the steps after sign-in: validating the JWT, copying user details from a dynamic server
 * response, and sending the user to a screen chosen by screen type. UpdateUserDetails fills
 * UserInfo, takes credentials from the response for external sign-in flows, and maps the JSON type
 * string to a UserType while setting feature visibility. PostGetTokentSuccess, also reached
 * through OnUserFilterReceived, turns away some screen types and sets up the rest through
 * PrepareView. It then starts analytics sync and a lock-screen timer. CommonUtil._bPersistentLogIn
 * decides whether filters are checked and whether a login event is logged.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.CompilerServices;


using MvvmFoundation.Wpf;
using evranex.com.utils;
using evranex.com.magic.vo;
using evranex.com.magic.config;
using evranex.com.magic.vm.Analytics;
using evranex.com.magic.model;
using evranex.com.magic.enums;

using FocusVMLib;
using System.Web;


namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void ValidateJWTToken()
        {
            if (Network.IsAvailable)
            {
                // The token is URL-encoded before it is passed on; when the network is unavailable
                // no validation request is made.
                ServiceManager.Instance.ValidateJWTToken(HttpUtility.UrlEncode(JWTToken)); 
            }
        }

        private void PostGetTokentSuccess()
        {

            ComponentVisibilityManager.Instance.LogoVisibility = true;
            // The library is shown only while the explore view is hidden.
            ComponentVisibilityManager.Instance.LibraryVisibility = !ComponentVisibilityManager.Instance.ExploreViewVisibility;

            // Trimming and upper-casing make the match case-insensitive, so " screen_one " selects
            // the SCREEN_ONE case.
            switch (ScreenType.Trim().ToUpper())
            {
                // These users are turned away: the form is reset, login info is not persisted, and
                // the return skips sync, analytics and the timer.
                case "SCREEN_THREE" : case "PARENT":
                    OnLoginOfUnallowedUsers();
                    CommonUtil._bSavePersistentLogInInfo = false;
                    return;
                case "SCREEN_ONE":
                    PrepareView("SCREEN_ONE");
                    CommonUtil._bSavePersistentLogInInfo = true;
                    break;
                // Any other screen type, including an empty one, gets the teacher and school admin
                // view.
                default:
                    PrepareView("SCREEN_TWO");
                    CommonUtil._bSavePersistentLogInInfo = true;
                    break;
            }

            // Filters are checked only on a fresh sign-in while online; a restored persistent
            // session skips this.
            if (!CommonUtil._bPersistentLogIn && Network.IsAvailable)
            {
                FiltersViewModel.Instance.CheckForFilters();
            }

            GetVisibilityvalues();
            AnalyticsManager.Instance.StartSynchronizationProcess();
            ProductsViewModel.Instance.SetEventsOnLogin();

            // A restored persistent session is not logged as a new login.
            if (!CommonUtil._bPersistentLogIn)
            {
                LogLoginLogoutEvent(Verbs.Login, "login");
            }

            // The interval is five seconds, so LockScreenTimer_Tick fires every five seconds while
            // the timer runs.
            DispatcherTimer lockScreenTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 5) };
            lockScreenTimer.Tick += new EventHandler(LockScreenTimer_Tick);
            lockScreenTimer.Start(); 
        }

        private void PrepareView(string view)
        {

            if (Config.ShowSync)
                ComponentVisibilityManager.Instance.SyncVisibility = true;
                        
            // During a sync the existing BaseUserManager is reused and only synced, so it must
            // already have been set by an earlier PrepareView.
            if (!SyncVM.Instance.SyncFlag)
            {
                // A persistent login hides the login screen directly instead of raising
                // LoginSuccess.
                if (CommonUtil._bPersistentLogIn)
                {
                    HideLoginScreen();
                }
                else {
                    DispatchEvent(LoginSuccess);
                }
                // Only the exact string "SCREEN_ONE" gets LearnerVM; every other value gets
                // TeacherAndSchoolAdminVM.
                if (view == "SCREEN_ONE")
                {
                    MainViewModel.Instance.BaseUserManager = new LearnerVM();
                    
                }
                else
                {
                    MainViewModel.Instance.BaseUserManager = new TeacherAndSchoolAdminVM();
                }
                MainViewModel.Instance.BaseUserManager.PrepareView();
            }
            else
            {
                MainViewModel.Instance.BaseUserManager.Sync();
            }

        }
      
        private void OnUserFilterReceived(object sender, EventArgs e)
        {
            // The handler unsubscribes first, so one subscription leads to one call of
            // PostGetTokentSuccess.
            FiltersViewModel.Instance.OnUserFilterReceived -= OnUserFilterReceived;
            PostGetTokentSuccess();
        }

        /// <summary>
        /// Clears the credentials, allows another attempt, and moves focus to the user field of
        /// whichever sign-in form is visible.
        /// </summary>
        private void OnLoginOfUnallowedUsers()
        {
            UserName = string.Empty;
            Password = string.Empty;
            AllowLogin = true;
            if (ComponentVisibilityManager.Instance.CampionLogInVisibility)
                RaiseMoveFocus("GarletixUserName");
            else if(ComponentVisibilityManager.Instance.CompanyScreenVisibility)
                RaiseMoveFocus("CompanyName");
            else
                RaiseMoveFocus("UserName");
            LogInErrorVisibililty = true;
            // The {{EvraNex}} placeholder in the message is replaced with the configured
            // application name.
            LogInErrorMsg = CommonUtil.GetActualText("ALERT_PUBLISHER_TYPE_USER_MSG").Replace("{{EvraNex}}", Config.ApplicationName);
        }

        /// <summary>
        /// Returns the response's id as a string; if reading or converting it throws, the error is
        /// logged and an empty string is returned.
        /// </summary>
        private string FindId(dynamic dynObj)
        {
            string strCode = "";
            try
            {
                strCode = dynObj.id.ToString();
                
                return strCode;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FindId() " + ex.Message, ex.StackTrace, Config.WriteLog);
                return strCode;
            }
        }

        private void UpdateUserNamePassword(dynamic dynObj)
        {
            // Credentials come from the response only for external sign-in flows or when the
            // Campion login is visible; otherwise the typed values stay.
            if (this.ProcessingCleverLogIn || this.ProcessingSalesForceSSOLogIn || ComponentVisibilityManager.Instance.CampionLogInVisibility || this.ProcessingGoogleLogIn || this.ProcessingClassLinkLogIn || this.ProcessingSAMLLogIn || this.ProcessingLTILogIn || this.ProcessingGG4LLogIn || this.ProcessingPluralLogIn)
            {
                this.UserName = dynObj.userName;
                string strPass = FindId(dynObj);
                // The id acts as the password, for example id 42 gives Password "42"; with no id,
                // the user name is used as the password too.
                if (!string.IsNullOrEmpty(strPass))
                {
                    this.Password = strPass.ToString().Trim();
                }
                else
                {
                    this.Password = dynObj.userName;
                }
            }
        }

        private bool UpdateUserDetails(dynamic dynObj)
        {
            bool bErrorFlag = false;

            this.UserInfo.FirstName = dynObj.firstName;
            this.UserInfo.LastName = dynObj.lastName;
            this.UserInfo.Title = dynObj.title;
            this.UserInfo.GUID = dynObj.guid;
            this.UserInfo.TenantID = dynObj.tenantId;
            this.UserInfo.OtherSystemUserId = dynObj.otherSystemUserId;
            this.UserInfo.OtherSystemUserRole = dynObj.otherSystemUserRole;

            UpdateUserNamePassword(dynObj);

            // The raw type is kept in UserTypeInJSON before it is case-folded for matching.
            string type = dynObj.type;
            UserTypeInJSON = type;

            // Matching ignores case, so "learner" maps to UserType.LEARNER.
            switch (type.ToUpper())
            {
                 case "LEARNER": case "IND_LEARNER":
                    this.UserInfo.Type = UserType.LEARNER; 
                    SetUserBasedAuthentication(type);
                    break;
                case "SCHOOL_ADMIN":
                    this.UserInfo.Type = UserType.SCHOOL_ADMIN;
                    SetUserBasedAuthentication(type);
                    break;
                // All of these roles, including PARENT, are grouped as ADMINISTRATOR.
                case "SUP_PUBLISHER": case "SUP_ADMIN": case ("CUSTOMER_CARE"): case ("CONTENT_AUTHOR"): case ("REPORT_VIEWER"): case ("PUBLISHER"): case ("MAGIC_SUPER_ADMIN"): case("PARENT"):
                    this.UserInfo.Type = UserType.ADMINISTRATOR;
                    SetUserBasedAuthentication(type);
                    break;
                // Individual users lose the admin button; the assessment button is hidden only
                // when no sync is running.
                case "IND_USER":
                    this.UserInfo.Type = UserType.INDIVIDUAL;
                    AssessmentManager.Instance.GetCount();
                    AccountPanelManager.Instance.AccountVisibility = Config.AccountPanelVisibility;
                    ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                    if(!SyncVM.Instance.SyncFlag)
                        ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;//Assessment feature is privileged
                    SetUserBasedAuthentication(type);
                    break;
                case "IND_TEACHER":
                    this.UserInfo.Type = UserType.INDIVIDUAL;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;//Assessment feature is privileged
                    AccountPanelManager.Instance.AccountVisibility = Config.AccountPanelVisibility;
                    SetUserBasedAuthentication(type);
                    break;
                case "ECOM_USER":
                    this.UserInfo.Type = UserType.INDIVIDUAL;
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;//Assessment feature is privileged
                    SetUserBasedAuthentication(type);
                    break;

                case "DISTRICT_ADMIN":
                    this.UserInfo.Type = UserType.DISTRICT_ADMIN;
                    SetUserBasedAuthentication(type);
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;//Assessment feature is privileged
                    break;
                // An unrecognised type is treated as an individual user with assessments hidden.
                default:
                    this.UserInfo.Type = UserType.INDIVIDUAL;
                    SetUserBasedAuthentication(type);
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;//Assessment feature is privileged if the user type is not determined.
                    break;
            }

            // Nothing in this method sets the flag, so the result is false whenever the method
            // returns.
            return bErrorFlag;
        }
    }
}
