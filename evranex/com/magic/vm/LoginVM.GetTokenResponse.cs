/*
 * Handles the server's token response during log-in. ProcessGetTokenResponse reads the numeric
 * code and passes it to one handler per known code; an unknown code or any exception is logged and
 * resolved by HandleLogic. Most failure handlers depend on SyncVM.Instance.SyncFlag and on whether
 * the persistent log-in file exists: during a sync they log out, some after showing a message;
 * with a persistent log-in file they log out silently; otherwise the error goes on the log-in
 * form. After the try/catch, the session-expired flag, every SSO processing flag and the stored
 * Clever response are reset.
 */
using FocusVMLib;
using MvvmFoundation.Wpf;
using System;
using System.IO;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.utils;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        #region Event Handling

        /**
        *@ProcessGetTokenResponse: Checks the code of the token response and handles it.
        *The status code 200 is a successful log-in; 3001,3002,3003,3004,3005,10000,11001 are handled as failures.
        **/
        private void ProcessGetTokenResponse(dynamic dynObj)
        {
            try
            {
                // A null response, or one whose text is empty, is not treated as a failure:
                // nothing is handled, and control goes straight to the resets at the end.
                if (dynObj != null && !string.IsNullOrEmpty(dynObj.ToString()))
                {
                    // Removing the handler before adding it keeps one subscription to
                    // SavePersistentLogInData, however many responses are processed.
                    _objServiceManager.SavePersistentLogInData -= Instance_SavePersistentLogInData;
                    _objServiceManager.SavePersistentLogInData += Instance_SavePersistentLogInData;

                    _strErrorCode = string.Empty;
                    int iResponseCode = 0;
                    // A code that does not parse leaves iResponseCode at 0, which reaches the
                    // default case. A response with no code member makes the dynamic call throw,
                    // which the catch below handles.
                    int.TryParse(dynObj.code.ToString(), out iResponseCode);

                    switch (iResponseCode)
                    {
                        case 200:
                            HandleCase200(dynObj);
                            break;
                        case 3001:
                            HandleCase3001(iResponseCode);
                            break;
                        case 3002:
                            HandleCase3002(iResponseCode, dynObj);
                            break;
                        case 3003:
                            HandleCase3003(iResponseCode);
                            break;
                        case 3004:
                            HandleCase3004(iResponseCode);
                            break;
                        case 3005:
                            HandleCase3005(iResponseCode);
                            break;
                        case 11001:
                            HandleCase11001(iResponseCode);
                            break;
                        case 10000:
                            HandleCase10000(iResponseCode);
                            break;

                        default:
                            // The COD500 prefix is set before the throw, but the catch path calls
                            // HandleLogic, which builds its own COD404 message.
                            _strErrorCode = "COD500: ";
                            throw (new InvalidOperationException(dynObj.diagMessage.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> ProcessGetTokenResponse() Unable to get response from server/persistent log-in::: " + ex.Message, string.Empty, Config.WriteLog);

                // This fallback either shows a log-in error or, during a sync, replays the stored
                // user details as a successful log-in.
                HandleLogic();
            }

            // These resets run after both the handled and the caught paths, so the next log-in
            // attempt starts with no SSO flow marked as in progress.
            _bSessionExpired = false;

            ProcessingCleverLogIn = false;
            ProcessingClassLinkLogIn = false;
            ProcessingSalesForceSSOLogIn = false;
            ProcessingGG4LLogIn = false;
            ProcessingPluralLogIn = false;
            CommonUtil._strTCMCleverResponseData = string.Empty;
        }

        private void HandleCase10000(int iResponseCode)
        {
            // For example, code 10000 gives the prefix "COD10000: ".
            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";
            LogInErrorMsg = _strErrorCode + CommonUtil.GetActualText("ID_SESSION_EXPIRED_MSG");
            AllowLogin = true;

            // During a sync the session-expired text is shown as a message and the user is logged
            // out. With a persistent log-in file the user is logged out without the inline error.
            // Otherwise the error is shown on the form.
            if (SyncVM.Instance.SyncFlag)
            {
                CommonUtil.ShowMessage(LogInErrorMsg);
                LogInErrorVisibililty = false;
                Logout(false);
            }
            else if (File.Exists(Config.PersistentLogIn))
            {
                Logout(false);
            }
            else
            {
                LogInErrorVisibililty = true;
            }
            Password = string.Empty;
            UserName = string.Empty;

            RaiseMoveFocus("UserName");

        }

        private void HandleCase11001(int iResponseCode)
        {
            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";

            // Code 11001 shows the forgot-password error and moves focus to the GarletixUserName
            // field, not the usual UserName field.
            UserErrorGarletixVisibililty = true;
            ForgotPasswordErrorMsg = CommonUtil.GetActualText("FORGOT_PASSWORD_ERROR_MSG");
            AllowLogin = true;

            if (SyncVM.Instance.SyncFlag)
            {
                // During a sync this shows whatever LogInErrorMsg already holds, because this
                // handler sets only ForgotPasswordErrorMsg.
                CommonUtil.ShowMessage(LogInErrorMsg);
                LogInErrorVisibililty = false;
                Logout(false);
            }
            else
            {
                UserErrorGarletixVisibililty = true;
            }

            GarletixUserName = string.Empty;
            Password = string.Empty;
            UserName = string.Empty;

            RaiseMoveFocus("GarletixUserName");
        }

        private void HandleCase3005(int iResponseCode)
        {
            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";
            LogInErrorMsg = _strErrorCode + CommonUtil.GetActualText("ID_COPPA_ERROR_MSG");
            AllowLogin = true;

            if (SyncVM.Instance.SyncFlag)
            {
                CommonUtil.ShowMessage(LogInErrorMsg);
                LogInErrorVisibililty = false;
                Logout(false);
            }
            else
            {
                LogInErrorVisibililty = true;
            }

            Password = string.Empty;
            UserName = string.Empty;

            RaiseMoveFocus("UserName");
        }

        private void HandleCase3002(int iResponseCode, dynamic dynObj)
        {
            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";
            if (!(SyncVM.Instance.SyncFlag))
            {
                AllowLogin = true;
                Password = string.Empty;

                RaiseMoveFocus("UserName");

                LogInErrorVisibililty = true;
                // The {{supportmail}} placeholder in the localized text is replaced with the
                // configured support address.
                LogInErrorMsg = _strErrorCode + CommonUtil.GetActualText("ID_ERROR_CODE_3002").Replace("{{supportmail}}", Config.SupportEmail);
                return;
            }

            // During a sync, code 3002 is only acted on when a session expiry is pending. The flag
            // is cleared before OnValidToken, so the response is treated as a valid token once.
            if (_bSessionExpired)
            {
                _bSessionExpired = false;
                OnValidToken(dynObj);
            }
        }

        private void HandleCase3004(int iResponseCode)
        {
            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";
            // Same three-way split as the other failure codes; outside a sync and without a
            // persistent log-in file, it ends in OnInvalidPassword.
            if (SyncVM.Instance.SyncFlag)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ID_ERROR_CODE_3004_MSG"));
                Logout(false);
            }
            else if (File.Exists(Config.PersistentLogIn))
            {
                Logout(false);
            }
            else
            {
                OnInvalidPassword();
            }
        }

        private void HandleCase3003(int iResponseCode)
        {
            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";
            // Unlike 3001 and 3004, a sync with code 3003 logs out without showing a message.
            if (SyncVM.Instance.SyncFlag)
            {
                Logout(false);
            }
            else if (File.Exists(Config.PersistentLogIn))
            {
                Logout(false);
            }
            else
            {
                OnInvalidUserName();
            }
        }

        private void HandleCase3001(int iResponseCode)
        {

            _strErrorCode = "COD" + iResponseCode.ToString() + ": ";
            if (SyncVM.Instance.SyncFlag)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ID_ERROR_CODE_3003_MSG"));
                Logout(false);
            }
            else if (File.Exists(Config.PersistentLogIn))
            {
                Logout(false);
            }
            else
            {
                OnInvalidUserName();
            }
        }

        private void HandleCase200(dynamic dynObj)
        {
            // While the redeem-code flow holds error 702, the new token goes to the redeem-code
            // check instead of completing the log-in. ErrorCode is then cleared, so the next
            // successful response takes the normal path.
            if (RedeemCodeVM.Instance.ErrorCode == "702")
            {
                Token = dynObj.token;
                RedeemCodeVM.Instance.CheckForRedeemCode(RedeemCodeVM.Instance.AccessCode, Token);
                RedeemCodeVM.Instance.ErrorCode = string.Empty;
                return;
            }
            OnGetTokenSuccess(dynObj);
        }

        private void HandleLogic()
        {
            // Outside a sync, the user sees the COD404 teacher log-in error with the password
            // cleared.
            if (!SyncVM.Instance.SyncFlag)
            {
                Password = string.Empty;

                RaiseMoveFocus("UserName");
                AllowLogin = true;
                LogInErrorVisibililty = true;
                LogInErrorMsg = Errors.GetMessage(Errors.ERROR_404_LOGIN, "COD404: ", UserType.TEACHER);
            }
            else
            {
                _bSessionExpired = false;
                // During a sync, the cached user-details JSON is passed to OnGetTokenSuccess in
                // place of a server response.
                OnGetTokenSuccess(JsonConvert.DeserializeObject(CommonUtil._strUserDetails));
            }
        }

        #endregion Event Handling

    }
}
