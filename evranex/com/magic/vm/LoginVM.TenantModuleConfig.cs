/*
 * Handles the tenant module configuration reply during login and then starts token retrieval.
 * OnTenantModuleConfigInfoReceived checks the reply code, copies the GDPR and 781/783 flags into
 * Config, stores the device config JSON in CommonUtil and calls ProcessTenantModuleConfigInfo.
 * That method either starts a 100 ms timer for a persistent login, or populates the config and
 * requests a token: sync validates the token, SSO logins go through CallGetToken, and other logins
 * send UserName and Password. CallGetToken sends the first non-empty provider reply held in
 * CommonUtil to GetToken in that provider's argument slot, then clears it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MvvmFoundation.Wpf;
using evranex.com.magic.model;
using evranex.com.magic.events;
using Newtonsoft.Json.Linq;
using evranex.com.utils;
using evranex.com.magic.config;
using FocusVMLib;
using NAudio.Wave;
using System.Windows.Controls;
using System.Net.Mail;
using System.Net.NetworkInformation;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        /// <summary>
        /// Nothing happens on an empty reply or a code other than 200. Any exception is logged and
        /// passed to ProcessTenantModuleConfigError with the reply, which is still null if the
        /// failure came before it was assigned.
        /// </summary>
        private void OnTenantModuleConfigInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic respTenantConfigData = null;

            try
            {
                // Convert.ToString turns a null Response into an empty string, so a null reply
                // skips the whole block.
                if (!string.IsNullOrEmpty(Convert.ToString(e.Response)))
                {
                    respTenantConfigData = e.Response;

                    // The members are read dynamically, so a reply without a code member throws at
                    // run time and lands in the catch block.
                    if (respTenantConfigData.code.Value.Equals(200))
                    {
                        // An absent flag reads as null and falls back to false.
                        Config.GdprEnabled = respTenantConfigData?.gdprEnabled ?? false;
                        Config.Ignore781and783 = respTenantConfigData?.ignore781and783 ?? false;
                        // The JSON is stored before the next call so the steps that follow can
                        // read it from CommonUtil.
                        CommonUtil._strTenantConfigInfo = respTenantConfigData.configDeviceJson;
                        ProcessTenantModuleConfigInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM :: OnTenantModuleConfigInfoReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
                ProcessTenantModuleConfigError(respTenantConfigData);
            }
        }

        private void ProcessTenantModuleConfigInfo()
        {
            // A persistent login skips populating the config and requesting a token. It only
            // refreshes stored data when syncing, then hands off to PersistentLogInTimer_Tick.
            if (CommonUtil._bPersistentLogIn == true)
            {
                if (SyncVM.Instance.SyncFlag == true)
                {
                    UpdatePersistentData();
                }

                // PersistentLogInTimer_Tick takes over once the timer fires on the dispatcher.
                DispatcherTimer timer = new DispatcherTimer();
                // The arguments are days, hours, minutes, seconds and milliseconds, so the
                // interval is 100 ms.
                timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                timer.Tick += PersistentLogInTimer_Tick;
                timer.Start();
            }
            else
            {
                PopulateTenantModuleConfigInfo();

                // The handler is attached before any token request, so errors from that request
                // reach OnSynchronizeError.
                _objServiceManager.OnSynchronizeError += OnSynchronizeError;

                if (SyncVM.Instance.SyncFlag == true)
                {
                    // A sync checks the existing token instead of requesting a new one.
                    ValidateToken("sync");
                }
                else
                {
                    // If any SSO flag is set, CallGetToken takes over and reads the stored
                    // provider reply instead of using UserName and Password.
                    if (ProcessingCleverLogIn == true || ProcessingSalesForceSSOLogIn == true || processingGarletixSSO == true || ProcessingGoogleLogIn == true || ProcessingSAMLLogIn == true || ProcessingClassLinkLogIn == true || ProcessingTallySSOLogIn == true || ProcessingLTILogIn == true || ProcessingGG4LLogIn == true || ProcessingPluralLogIn == true)
                    {
                        CallGetToken();
                    }
                    else
                    {
                        // For a plain credential login, all eleven provider-specific arguments are
                        // empty.
                        _objServiceManager.GetToken(UserName, Password, "", "", "", "", "", "", "", "", "", "", "");
                    }
                }
            }
        }

        /// <summary>
        /// Each branch puts its reply in a different GetToken argument. The branch order decides
        /// which provider wins if several replies are stored. If none is stored, no request is
        /// sent.
        /// </summary>
        private void CallGetToken()
        {
            if (!string.IsNullOrEmpty(CommonUtil._strCleverResponseData))
            {
                // Strips the wrapper, e.g. {"CleverResponse": {"a":1}} becomes {"a":1}. Only the
                // last "}}" in the string loses a brace.
                string cleverData = CommonUtil._strCleverResponseData.Replace("{\"CleverResponse\": ", "");
                int lastBraces = cleverData.LastIndexOf("}}", StringComparison.Ordinal);
                // Remove with a count of 1 drops only the first brace of the pair.
                if (lastBraces >= 0) cleverData = cleverData.Remove(lastBraces, 1);
                ServiceManager.Instance.GetToken(CleverAccessCode, CleverAccessCode, cleverData, "", "", "", "", "", "", "", "", "", "");
                // The stored reply is cleared so a later call does not send it again.
                CommonUtil._strCleverResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strClassLinkResponseData))
            {
                ServiceManager.Instance.GetToken(ClassLinkAccessCode, ClassLinkAccessCode, "", "", "", "", "", CommonUtil._strClassLinkResponseData, "", "", "", "", "");
                CommonUtil._strClassLinkResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strSalesForceSSOResponseData))
            {
                // This login reuses CleverAccessCode as both credentials and puts its reply in the
                // fourth argument.
                ServiceManager.Instance.GetToken(CleverAccessCode, CleverAccessCode, "", CommonUtil._strSalesForceSSOResponseData, "", "", "", "", "", "", "", "", "");
                CommonUtil._strSalesForceSSOResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strTCMCleverResponseData))
            {
                ServiceManager.Instance.GetToken(CleverAccessCode, CleverAccessCode, "", "", CommonUtil._strTCMCleverResponseData, "", "", "", "", "", "", "", "");
                CommonUtil._strTCMCleverResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strGarletixResponseData))
            {
                ServiceManager.Instance.GetToken(GarletixAccessCode, GarletixAccessCode, "", "", "", CommonUtil._strGarletixResponseData, "", "", "", "", "", "", "");
                CommonUtil._strGarletixResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strGoogleResponseData))
            {
                ServiceManager.Instance.GetToken(GoogleClassroomAccessCode, GoogleClassroomAccessCode, "", "", "", "", CommonUtil._strGoogleResponseData, "", "", "", "", "", "");
                CommonUtil._strGoogleResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strSAMLResponseData))
            {
                ServiceManager.Instance.GetToken(SAMLUserName, SAMLAccessCode, "", "", "", "", "", "", "", CommonUtil._strSAMLResponseData, "", "", "");
                CommonUtil._strSAMLResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strLTIResponseData))
            {
                ServiceManager.Instance.GetToken(LTIUserName, LTIAccessCode, "", "", "", "", "", "", "", "", CommonUtil._strLTIResponseData, "", "");
                CommonUtil._strLTIResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strTallySSOResponseData))
            {
                ServiceManager.Instance.GetToken(TallyAccessCode, TallyAccessCode, "", "", "", "", "", "", CommonUtil._strTallySSOResponseData, "", "", "", "");
                CommonUtil._strTallySSOResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strGG4LResponseData))
            {
                // The GG4L reply is sent as the user name, the password and the twelfth argument.
                ServiceManager.Instance.GetToken(CommonUtil._strGG4LResponseData, CommonUtil._strGG4LResponseData, "", "", "", "", "", "", "", "", "", CommonUtil._strGG4LResponseData, "");
                CommonUtil._strGG4LResponseData = "";
            }
            else if (!string.IsNullOrEmpty(CommonUtil._strPluralResponseData))
            {
                // The Plural reply likewise fills both credentials and the last argument.
                ServiceManager.Instance.GetToken(CommonUtil._strPluralResponseData, CommonUtil._strPluralResponseData, "", "", "", "", "", "", "", "", "", "", CommonUtil._strPluralResponseData);
                CommonUtil._strPluralResponseData = "";
            }
        }
    }
}
