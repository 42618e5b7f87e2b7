/*
 * Handles the tenant domain configuration reply during login. A non-empty response is stored as
 * JSON in a shared field and then processed. If anything throws, the popup is cleared, focus
 * returns to whichever user-name field is visible, the error is logged and a configuration error
 * is reported. Either way, the handler then sets the logging-in text and starts a focus timer.
 */
using FocusVMLib;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Login vm
    /// </summary>
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void OnTenantDomainConfigInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            // Declared outside the try so the catch can pass whatever was received to
            // ConfigurationError.
            dynamic domainConfigInfo = null;
            try
            {
                domainConfigInfo = e.Response;

                // A null reply, or one whose string form is empty, is skipped without any error
                // being shown.
                if ((domainConfigInfo != null) && (!string.IsNullOrEmpty(Convert.ToString(domainConfigInfo))))
                {
                    // The JSON copy is stored before processing, so it stays set even if
                    // processing throws.
                    CommonUtil._strDeviceConfigInfo = JsonConvert.SerializeObject(domainConfigInfo);
                    ProcessTenantDomainConfigInfo(domainConfigInfo);
                }

            }
            catch (Exception excep)
            {
                MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                if (ComponentVisibilityManager.Instance.CampionLogInVisibility)
                    RaiseMoveFocus("GarletixUserName");
                else
                    RaiseMoveFocus("UserName");

                HandleException.ExceptionLogging(Config.LogFile, "LoginVM :: OnTenantModuleConfigInfoReceived() " + excep.Message, excep.StackTrace, Config.WriteLog);
                ConfigurationError(domainConfigInfo, displayDomainConfigError);
            }
            Instance.LogingInText = CommonUtil.GetActualText("LOGGING_IN_TEXT");
            // This runs after both success and failure, and the timer first calls SetFocus two
            // seconds later on the dispatcher thread.
            DispatcherTimer autoFocus = new DispatcherTimer();
            autoFocus.Tick += new EventHandler(SetFocus);
            autoFocus.Interval = new TimeSpan(0, 0, 2);
            autoFocus.Start();
        }

    }
}
