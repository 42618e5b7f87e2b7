/*
 * Handles three REST replies in the login view model: fetching a token, validating it, and
 * validating the JWT. A token reply, or a validation reply with code 200, is processed, fed to the
 * hotspot user list, kept as a string in CommonUtil and saved as persistent login data. A JWT
 * reply with content leads on to loading user config and localization, and an empty one fetches a
 * new JWT.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using FocusVMLib;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public partial class LoginVM:ObservableObject, IFocusMover
    {
        private void OnGetTokenResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // Unhooks the synchronize-error handler as soon as a token reply arrives.
            _objServiceManager.OnSynchronizeError -= new EventHandler<SynchronizeErrorEventArgs>(OnSynchronizeError);

            // These two calls sit outside the try, so their exceptions are not logged by this
            // method.
            ProcessGetTokenResponse(e.Response);
            UpdateHotspotVisibleUserList(e.Response);
            try
            {
                CommonUtil._strUserDetails = Convert.ToString(e.Response);
                SavePersistenLogInData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM :: OnGetTokenResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }


        private void OnValidateTokenResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                int responseCode;
                // A non-numeric code leaves responseCode at 0, which expires the session, while a
                // missing code throws and is only logged, so the session is not expired.
                int.TryParse(((dynamic)e.Response).code.ToString(), out responseCode);
                if (responseCode == 200)
                {
                    OnValidToken(e.Response);
                    UpdateHotspotVisibleUserList(e.Response);
                    CommonUtil._strValidationServiceResponse = Convert.ToString(e.Response);
                    SavePersistenLogInData();
                }
                else
                {
                    ExpireSession();
                }
            }
            catch (Exception ex)
            {
               HandleException.ExceptionLogging(Config.LogFile, "LoginVM :: OnValidateTokenResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnValidateJWTTokenResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                // Either an empty reply or an empty data member counts as an invalid JWT and leads
                // to fetching a new one.
                if (string.IsNullOrEmpty(e.Response.ToString()) || string.IsNullOrEmpty(((dynamic)e.Response).data.ToString()))
                {
					GetJWTToken();
				}
                else
                {
					_objServiceManager.GetPDFTronUserConfig(JWTToken);
					_objServiceManager.GetLocalization(JWTToken, UserInfo.TenantID);
				}
            }
            catch (Exception ex)
            {
				// Any failure while checking the reply also falls back to fetching a new JWT
				// before the error is logged.
				GetJWTToken();
                HandleException.ExceptionLogging(Config.LogFile, "OnValidateJWTTokenResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

    }
}
