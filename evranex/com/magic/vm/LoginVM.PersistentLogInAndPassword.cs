/*
 * Manages the saved-login side of the login view model, plus the register and forgot-password
 * actions and token validation. Clearing goes through DeletePersistentLogInFile, which first
 * blanks the shared CommonUtil login state and then removes the saved-login, profile-image and
 * filter files and the teacher image folder. CreateUpdatedPersistentLogInFile does the opposite:
 * it encrypts a built string with the class's key and IV and writes it as the saved-login file.
 * The forgot-password flow has two halves. OnSubmitForgotPassword checks the network and input and
 * sends the request, and OnForgetPasswordResponseReceived later turns the returned code into a
 * message. OnValidToken stores new tokens and reopens whichever viewer or panel was showing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using FocusVMLib;
using System.Text;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        /// <summary>
        /// Key and IV of PersistentLogIn.xml, for writing it here and reading it in MainViewModel.
        /// </summary>
        public const string PERSISTENT_LOGIN_KEY = "<PASSPHRASE>";
        public const string PERSISTENT_LOGIN_IV = "<ENCRYPTION_KEY>";

        #region private methods
        /// <summary>
        /// Called to nullify the persistent response data values
        /// </summary> 
        private void NullifyPersitentData()
        {
            // Both login flags are cleared along with the cached response strings below, so the
            // flags and the data they describe are reset together.
            CommonUtil._bPersistentLogIn = false;
            CommonUtil._bSavePersistentLogInInfo = false;
            CommonUtil._strProducts = string.Empty;
            CommonUtil._strUserDetails = string.Empty;
            CommonUtil._strNotificationsResponse = string.Empty;

            // Each sign-in provider's response string is cleared one by one; a provider field left
            // out of this list would keep its last response in memory.
            CommonUtil._strExternalLinkInfo = string.Empty;
            CommonUtil._strCleverResponseData = string.Empty;
            CommonUtil._strGoogleResponseData = string.Empty;
            CommonUtil._strSAMLResponseData = string.Empty;
            CommonUtil._strGarletixResponseData = string.Empty;
            CommonUtil._strDRAROVOCleverResponseData = string.Empty;
            CommonUtil._strSalesForceSSOResponseData = string.Empty;
            CommonUtil._strTallySSOResponseData = string.Empty;
            CommonUtil._strLTIResponseData = string.Empty;
            CommonUtil._strGG4LResponseData = string.Empty;
            CommonUtil._strPluralResponseData = string.Empty;
        }

        private void DeletePersistentLogInFile()
        {
            try
            {
                // In-memory state is cleared before any file is touched, so it is reset even if a
                // delete below throws and the outer catch only logs it.
                NullifyPersitentData();

                if (File.Exists(Config.PersistentLogIn))
                {
                    File.Delete(Config.PersistentLogIn);
                }
                if (File.Exists(Config.ProfileImagePath))
                {
                    File.Delete(Config.ProfileImagePath);
                }
                if (File.Exists(Config.FilterInfo))
                {
                    File.Delete(Config.FilterInfo);
                }
                // The teacher image folder is deleted recursively inside its own try, so a failure
                // there is logged with its stack trace and does not reach the outer handler.
                if (Directory.Exists(Config.TeacherProfileImagePath))
                {
                    try
                    {
                        Directory.Delete(Config.TeacherProfileImagePath, true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "DeletePersistentLogInFile() " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> DeletePersistentLogInFile() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        private void OnRegisterUserClick()
        {
            // When offline, the registration page is not opened. Instead the login form is
            // re-enabled, focus moves to the user name field, and only the general login error
            // shows, with the offline message.
            if (!Network.IsAvailable)
            {
                AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
            }
            else
            {
                // The registration address is the configured server URL with register.htm
                // appended.
                CommonUtil.StartWithShell(Config.ServerURL + "register.htm");
            }
        }

        private void OnSubmitForgotPassword()
        {
            if (!Network.IsAvailable)
            {
                ForgotPasswordErrorVisibility = true;
                ForgotPasswordSuccessVisibility = false;
                ForgotPasswordSuccessMsg = string.Empty;
                ForgotPasswordErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                ForgotErrfocus?.Invoke(null, EventArgs.Empty);
            }
            else
            {
                // Only a null or empty value is rejected here; any other text, whitespace
                // included, is sent to the server.
                if (string.IsNullOrEmpty(UserNameEmailId))
                {
                    ForgotPasswordErrorVisibility = true;
                    ForgotPasswordSuccessVisibility = false;
                    ForgotPasswordSuccessMsg = string.Empty;
                    ForgotPasswordErrorMsg = CommonUtil.GetActualText("LOGIN_BLANK_USERNAME_OR_EMAIL_ERROR_MSG");
                    ForgotErrfocus?.Invoke(null, EventArgs.Empty);
                }
                else
                {
                    // Both messages are hidden before sending so no stale result shows while the
                    // request is pending; the outcome is handled later in
                    // OnForgetPasswordResponseReceived.
                    ForgotPasswordSuccessMsg =string.Empty;
                    ForgotPasswordSuccessVisibility = false;
                    ForgotPasswordErrorMsg = string.Empty;
                    ForgotPasswordErrorVisibility = false;
                   _objServiceManager.SendForgetPasswordRequest(UserNameEmailId, Config.Tenant);
                }
            }
        }

        private void OnForgetPasswordResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // The response is read dynamically, so a missing userAccSrvRes or code member throws
            // at run time. The catch turns that into code 0, which falls to the default error
            // branch.
            dynamic result = e.Response;

            int code = 0;
            try
            {
                // TryParse leaves code at 0 when the text is not a number; for example, "abc"
                // gives 0 and the generic error.
                int.TryParse(result.userAccSrvRes.code.ToString(), out code);
            }
            catch (Exception ex)
            {
                code = 0;
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> OnForgetPasswordResponseReceived() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
            switch (code)
            {
                case 200:
                    // A 200 with no session data shows the email-sent message, while a 200 with
                    // session data shows the ask-teacher message. Both are success outcomes and
                    // return focus to the user name or email field.
                    if (result.userAccSrvRes.userSessionData == null)
                    {
                        ForgotPasswordSuccessMsg = CommonUtil.GetActualText("ALERT_LOGIN_EMAIL_SENT_FOR_PASSWORD_MSG");
                        ForgotPasswordErrorMsg = string.Empty;
                        RaiseMoveFocus("UserNameEmailId");
                        ForgotPasswordErrorVisibility = false;
                        ForgotPasswordSuccessVisibility = true;
                    }
                    else
                    {
                        ForgotPasswordSuccessMsg = CommonUtil.GetActualText("ALERT_LOGIN_ASK_TEACHER_FOR_PASSWORD_MSG");
                        ForgotPasswordErrorMsg = string.Empty;
                        RaiseMoveFocus("UserNameEmailId");
                        ForgotPasswordErrorVisibility = false;
                        ForgotPasswordSuccessVisibility = true;
                    }
                    break;
                // Codes 705 and 2020 both mean the user was not recognised and share the
                // incorrect-user message.
                case 705:
                case 2020:
                    ForgotPasswordSuccessMsg = string.Empty;
                    ForgotPasswordErrorMsg = CommonUtil.GetActualText("ALERT_LOGIN_INCORRECT_USER_ERROR_MSG");
                    ForgotPasswordErrorVisibility = true;
                    ForgotPasswordSuccessVisibility = false;
                    ForgotErrfocus?.Invoke(this, new EventArgs());
                    break;
                default:
                    ForgotPasswordSuccessMsg = string.Empty;
                    // Every other code, including 0 from a failed read or parse, shows the generic
                    // 500 error text for all user types.
                    ForgotPasswordErrorMsg = Errors.GetMessage(Errors.ERROR_500, "COD500: ", UserType.All);
                    ForgotPasswordErrorVisibility = true;
                    ForgotPasswordSuccessVisibility = false;
                    ForgotErrfocus?.Invoke(this, new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Static, so it can be called without a LoginVM instance. The old file is deleted and a
        /// new one created, so the file holds only the latest encrypted content. Any failure is
        /// only logged, so if the delete succeeded and a later step threw, no saved-login file
        /// remains.
        /// </summary>
        public static void CreateUpdatedPersistentLogInFile(StringBuilder objStringBuilder)
        {
            try
            {
                // The folder is created first because File.Create fails when its directory is
                // missing.
                if (!Directory.Exists(Config.UserResourcePath))
                {
                    Directory.CreateDirectory(Config.UserResourcePath);
                }
                if (File.Exists(Config.PersistentLogIn))
                {
                    File.Delete(Config.PersistentLogIn);
                }
                string encryptData = CommonUtil.EncryptString(objStringBuilder.ToString(), PERSISTENT_LOGIN_KEY, PERSISTENT_LOGIN_IV);
                using (FileStream fs = File.Create(Config.PersistentLogIn))
                {
                    // UTF8Encoding(true) is set to emit a byte order mark, but GetBytes never
                    // includes it, so the file holds just the UTF-8 bytes of the encrypted string.
                    Byte[] info = new UTF8Encoding(true).GetBytes(encryptData);
                    fs.Write(info, 0, info.Length);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> CreateUpdatedPersistentLogInFile() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        private void Instance_SavePersistentLogInData(object sender, EventArgs e)
        {
            // Adapts the event to SavePersistenLogInData; the sender and event arguments are
            // ignored.
            SavePersistenLogInData();
        }
        #endregion private methods

        #region events
        private void OnValidToken(dynamic dynObj)
        {
            // The handler stays null unless the module is "sapphire", so for every other path the
            // Invoke below does nothing.
            EventHandler tokenValidateEvent = null;
            if (_module.Equals("sapphire"))
            {
                tokenValidateEvent = OnTokenValidated;
            }
            else if (ProcessingCleverLogIn || ProcessingSalesForceSSOLogIn || ProcessingGoogleLogIn || ProcessingSAMLLogIn || ProcessingClassLinkLogIn || _module.Equals("sync") || ProcessingLTILogIn || ProcessingGG4LLogIn || ProcessingPluralLogIn)
            {
                // For a sign-in provider login in progress or the "sync" module, the module name
                // is cleared before the persistent token response is processed.
                _module = string.Empty;
                ProcessPersistentGetTokenResponse();
            }

            // Tokens are replaced only when the response carries keaTokenVO; otherwise the current
            // access and refresh tokens are kept.
            if (dynObj.keaTokenVO != null)
            {
                KeaAccessToken = dynObj.keaTokenVO.accessToken;
                RefreshToken = dynObj.keaTokenVO.refreshToken;
            }
            // Raised after the tokens are stored, so OnTokenValidated sees the new values.
            tokenValidateEvent?.Invoke(this, new EventArgs());
            
            // Only the first open view is reopened, checked in this order: assessment viewer,
            // assignment viewer, admin panel, account panel. Each branch hides the browser loading
            // popup before reopening.
            if (AssessmentManager.Instance.AssessmentViewerVisible)
            {
                ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = false;
                AssessmentManager.Instance.OpenAssessment(null, null);
            }
            else if (AssignmentsVM.Instance.AssignmentViewerVisible)
            {
                ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = false;
                AssignmentsVM.Instance.AssignmentHeaderIconClicked(null, null);
            }
            else if (AdminPanelManager.Instance.IsAdminPanelOpen)
            {
                ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = false;
                AdminPanelManager.Instance.OpenAdminPanel();
            }
            else if (AccountPanelManager.Instance.IsAccountPanelOpen)
            {
                ComponentVisibilityManager.Instance.WebBrowserLoadingPopupVisibility = false;
                AccountPanelManager.Instance.OpenAccountPanel();
            }
        }
        #endregion events
    }
}
