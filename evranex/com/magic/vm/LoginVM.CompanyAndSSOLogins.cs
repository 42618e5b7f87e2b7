/*
 * Handles the company-lookup response and starts the browser-based sign-in flows for the login
 * view model. A company response with code 200 fills the tenant, app ID and domain settings in
 * Config, writes the raw response to the tenant info file, re-enables login and requests the
 * tenant domain configuration, while code 3505 shows an error instead. The Clever and Salesforce
 * entry points share one pattern: when offline they re-enable login and show a message, otherwise
 * they set a processing flag, hide the screen, navigate the internal browser and invoke
 * OnCleverLogInButtonClick. A separate helper queues login and logout analytics statements on the
 * UI thread.
 */
using MvvmFoundation.Wpf;
using System;
using System.Linq;
using System.Text;
using evranex.com.magic.config;
using evranex.com.magic.events;
using System.Windows;
using evranex.com.magic.vm.Analytics;
using RusticiSoftware.TinCanAPILibrary.Model;
using evranex.com.utils;
using Newtonsoft.Json;
using FocusVMLib;

using evranex.com.magic.vm.externalComponents;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void OnCompanyDetailsReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic objResponse = e.Response;
            // The whole response is serialized before the code check, so this string is replaced
            // even when the lookup fails.
            CommonUtil._strDeviceConfigInfo = JsonConvert.SerializeObject(objResponse);
            if(objResponse.code.Value == 200)
            {
                Config.Tenant = (string)objResponse.tenatName.Value;
                Config.AppID = (string)objResponse.appId.Value;
                var prefix = (bool)objResponse.httpsEnabled.Value ? "https://" : "http://";
                Config.DomainURL = (string)string.Concat(prefix, objResponse.tenantPrimaryDomain.Value, "/");
                // CompanyName here is this view model's own property, the value the lookup was
                // made for.
                Config.CompanyName = CompanyName;
                ComponentVisibilityManager.Instance.CompanyScreenVisibility = false;
                
                CompanyRedirection?.Invoke(null, EventArgs.Empty);
                RaiseMoveFocus("UserName");
                // File.Create overwrites any existing tenant info file.
                using (System.IO.FileStream fs = System.IO.File.Create(Config.TenantInfo))
                {
                    // UTF8Encoding(true) is set to emit a byte order mark, but GetBytes does not
                    // add the preamble, so only the JSON bytes are written.
                    byte[] info = new UTF8Encoding(true).GetBytes(CommonUtil._strDeviceConfigInfo);

                    fs.Write(info, 0, info.Length);
                }

                this.AllowLogin = true;
                // The tenant's configuration (server address, reader update) is fetched as at a start with TenantInfo.json.
                _objServiceManager.GetTenantDomainConfigInfo("");
                
            }


            // Codes other than 200 and 3505 match neither branch and change nothing beyond the
            // serialized string.
            if(objResponse.code.Value == 3505)
            {
                LogInErrorMsg = ProcessTenantDomainConfigError(objResponse);
                this.UserErrorCompany = true;
                InvalidCompanyName?.Invoke(null, EventArgs.Empty);
            }
        }
       

        void OnTCMCleverLogIn()
        {
            // When offline, login is re-enabled, the field errors are cleared and only the general
            // login error is shown.
            if(!Network.IsAvailable)
            {
                this.AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                return;
            }
            // Unlike OnCleverWebLogIn, this entry point also clears ProcessingNormalLogIn.
            ProcessingNormalLogIn =false;
            ProcessingCleverLogIn =true;
            ScreenVisibility = Visibility.Hidden;
            InternalBrowserManager.Instance.NavigateToURL(Config.TCMCleverURL);
            DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
            
        }
        public void OnCleverWebLogIn(string strURL)
        {
            if (!Network.IsAvailable)
            {
                this.AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                return;
            }
            // The caller supplies the full URL, and ProcessingNormalLogIn is left as it is.
            ProcessingCleverLogIn = true;
            ScreenVisibility = Visibility.Hidden;
            InternalBrowserManager.Instance.NavigateToURL(strURL);
            DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);
        }

        void OnSalesForceSSOLogin()
        {
            if (!Network.IsAvailable)
            {
                this.AllowLogin = true;
                RaiseMoveFocus("UserName");
                UserErrorVisibililty = false;
                PasswordErrorVisibililty = false;
                LogInErrorVisibililty = true;
                LogInErrorMsg = CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG");
                return;
            }
            ProcessingNormalLogIn = false;
            ProcessingSalesForceSSOLogIn = true;
            ScreenVisibility = Visibility.Hidden;
            // The placeholders in the configured URL template are replaced with the redirect URI,
            // response type and client ID settings.
            InternalBrowserManager.Instance.NavigateToURL(
                Config.SalesForceSSOURL
                .Replace("[REDIRECT_URI]", Config.SalesForceSSORedirectURL)
                .Replace("[RESPONSE_TYPE]", Config.SalesForceSSOResponseType)
                .Replace("[CLIENT_ID]", Config.SalesForceSSOClientID));
            // The Salesforce flow raises the same Clever click handler as the Clever flows.
            DespatchCleverLogInButtonClickEvent(OnCleverLogInButtonClick);

        }

        void DespatchCleverLogInButtonClickEvent(EventHandler objEventHandler)
        {
            // With no handler supplied, nothing is raised.
            if (objEventHandler!=null)
            {
                objEventHandler(this, new EventArgs());
            }
        }
        void LogLoginLogoutEvent(StatementVerb objVerb,string strLogInOut)
        {
            try
            {
                StatementGenerator objGenerator = new StatementGenerator(LoginVM.Instance.UserName, Config.TeacherProductActivationURL, Config.Tenant);
                string strTransaction = objGenerator.CreateLogInOutStatement("application", Config.ApplicationName, objVerb, strLogInOut);
                // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so the
                // analytics manager is only called from that thread.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate()
                {
                    AnalyticsManager.Instance.AddTransactionData(strTransaction, "application");
                });
            }
            catch (Exception objEX)
            {
                // Any failure, including building the statement, is only logged, and the caller
                // carries on.
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> LogLoginLogoutEvent() ::: " + objEX.Message, string.Empty, Config.WriteLog);
            }
        }



    }
}
