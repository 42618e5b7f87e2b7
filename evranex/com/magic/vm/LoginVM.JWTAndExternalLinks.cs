/*
 * Handles two server responses for the login view model. The token response stores the JWT, then
 * sends the follow-up requests that need it. The external link fetch sends the singleton's Token.
 * Its reply is processed only when the nested code is 200, and otherwise ends the session.
 */
using MvvmFoundation.Wpf;
using System;
using System.Windows;
using evranex.com.magic.model;
using evranex.com.magic.events;
using System.Diagnostics;
using evranex.com.magic.config;
using evranex.com.utils;
using System.Security.Cryptography;
using FocusVMLib;
using System.Windows.Controls;
using System.Windows.Automation;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Instance of this class should be made available in all VM classes. This is a
    /// singleton viewModel that has information about the logged in user.
    /// </summary>
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void OnGetJWTTokenResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic objResponse = e.Response;
            // If the response or its data member is null, no token is stored, no follow-up request
            // is sent and the popup is not hidden.
            if (objResponse != null && objResponse.data != null)
            {
                // The token is stored first because every request below passes it.
                JWTToken = objResponse.data.token;
                if (Config.AssignmentV2Enable)
                {
                    _objServiceManager.GetAssignmentV2Count(UserName, Config.Tenant, JWTToken);
                }
                if (Config.AssessmentV2Enable)
                {
                    _objServiceManager.GetAssessmentV2Count(JWTToken);
                }
                PopupViewModel.Instance.HidePopUpMessage();

                _objServiceManager.GetPDFTronUserConfig(JWTToken);
                //Get Lang Translations from API
                _objServiceManager.GetLocalization(JWTToken, UserInfo.TenantID);
            }
        }

        private void FetchExternalLinkInfoFromServer()
        {
            // This passes the singleton's Token property, not JWTToken.
            _objServiceManager.FetchExternalLinkInfoFromServer(Instance.Token);
        }

        private void OnExternalLinkResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                int tryCode;
                // TryParse leaves tryCode at 0 when the text is not a number, so a malformed code
                // falls through to ExpireSession.
                int.TryParse(((dynamic)e.Response).userTypeUrlLinkSrvRes.code.ToString(), out tryCode);
                if (tryCode == 200)
                {
                    ProcessExternalLinkInfo(e.Response);
                }
                else
                {
                    ExpireSession();
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a failure reading the nested members, are only logged here.
                // The session is not expired in that case.
                HandleException.ExceptionLogging(Config.LogFile
                                         , "OnExternalLinkResponseReceived() " + ex.Message
                                         , ex.StackTrace
                                         , Config.WriteLog);
            }


        }
    }
}
