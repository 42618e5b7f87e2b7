/*
 * Handles the login screen's recovery after a timed focus request and after tenant configuration
 * errors. SetFocus is a DispatcherTimer Tick handler that detaches itself, so each timer fires it
 * once, then moves focus by screen visibility. ConfigurationError re-opens login, clears the typed
 * credentials, moves focus the same way and can show a message from
 * ProcessTenantDomainConfigError. ProcessTenantModuleConfigError maps module codes and shows the
 * text itself. Both mappers read the error code from a dynamic object bound at run time.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using Microsoft.CSharp.RuntimeBinder;
using FocusVMLib;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private void SetFocus(object sender, EventArgs e)
        {
            try
            {
                // The cast expects the sender to be a DispatcherTimer; any other sender throws
                // here and ends in the catch below.
                DispatcherTimer dtimer = (DispatcherTimer)sender;
                // Stopping and unhooking Tick makes this a one-shot handler; without both steps
                // the timer would keep moving focus on every interval.
                dtimer.Stop();
                dtimer.Tick -= SetFocus;

                // The Garletix sign-in field wins over the company field, and UserName is the
                // fallback. ConfigurationError uses the same order, so keep the two in step.
                if (ComponentVisibilityManager.Instance.CampionLogInVisibility == true)
                {
                    RaiseMoveFocus("GarletixUserName");
                }
                else if (ComponentVisibilityManager.Instance.CompanyScreenVisibility == true)
                {
                    RaiseMoveFocus("CompanyName");
                }
                else
                {
                    RaiseMoveFocus("UserName");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown, so a focus error never stops the login
                // screen.
                utils.HandleException.ExceptionLogging(Config.LogFile, "LoginVM :: SetFocus() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ConfigurationError(dynamic objDynamic, bool bDisplayMessage)
        {
            // Turning login back on lets the user retry after the failed configuration step.
            AllowLogin = true;
            UserName = string.Empty;
            Password = string.Empty;

            if (ComponentVisibilityManager.Instance.CampionLogInVisibility == true)
            {
                RaiseMoveFocus("GarletixUserName");
            }
            else if (ComponentVisibilityManager.Instance.CompanyScreenVisibility == true)
            {
                RaiseMoveFocus("CompanyName");
            }
            else
            {
                RaiseMoveFocus("UserName");
            }

            // When false, the screen is only reset and no error text is shown.
            if (bDisplayMessage)
            {
                LogInErrorVisibililty = true;
                LogInErrorMsg = ProcessTenantDomainConfigError(objDynamic);
            }
        }

        /// <summary>
        /// Maps a tenant configuration error code to a message
        /// </summary>
        private string ProcessTenantDomainConfigError(dynamic objDynamic)
        {
            // A null object or one whose text is empty becomes "500", which has no case and falls
            // to the default message; otherwise the code is read from code.Value, e.g. 3505 gives
            // "COD3505: The Company Name you entered is incorrect."
            string tenantCode = (objDynamic == null || string.IsNullOrEmpty(objDynamic.ToString())) ? "500" : objDynamic.code.Value.ToString();

            string strErrorMessage = string.Empty;
            switch (tenantCode)
            {
                case "3502":
                    strErrorMessage = "COD3502: Company Name and Device Type required.";
                    break;
                case "3503":
                    strErrorMessage = "COD3503: The Application ID could not be verified. Please try again.";
                    break;
                case "3505":
                    strErrorMessage = "COD3505: The Company Name you entered is incorrect. Please try again.";
                    break;
                case "3506":
                    strErrorMessage = "COD3506: The Device Type you entered is incorrect. Please try again.";
                    break;
                case "3507":
                    strErrorMessage = "COD3507: The Application ID could not be found. Please try again.";
                    break;
                default:
                    strErrorMessage = "There was some problem retrieving your information. Please relaunch the App again.";
                    break;
            }
            return strErrorMessage;
        }

        /// <summary>
        /// Uses its own table, so 3503 reads "Invalid app Id" here but names the Application ID in
        /// the domain mapping; any other code gets the relaunch message.
        /// </summary>
        private void ProcessTenantModuleConfigError(dynamic objDynamic)
        {
            string tenantCode = (objDynamic == null || string.IsNullOrEmpty(objDynamic.ToString())) ? "500" : objDynamic.code.Value.ToString();
            string strErrorMessage = string.Empty;
            switch (tenantCode)
            {
                case "3501":
                    strErrorMessage = "COD3501: App Id required.";
                    break;
                case "3503":
                    strErrorMessage = "COD3503: Invalid app Id";
                    break;
                default:
                    strErrorMessage = "There was some problem retrieving your information. Please relaunch the App again.";
                    break;
            }
            // Unlike the domain mapping, the text is shown directly instead of being returned to
            // the caller.
            CommonUtil.ShowMessage(strErrorMessage);
        }

    }
}
