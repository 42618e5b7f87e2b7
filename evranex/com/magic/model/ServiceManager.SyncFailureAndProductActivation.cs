/*
 * Handles the reply to a product activation request and the failure codes the service can send
 * back. GetIds takes a comma-separated ID list from the reply and merges it into the shared
 * CommonUtil._strProducts, raising SavePersistentLogInData. If the first entry of that list is a
 * negative number, it is treated as an error code and passed to OnSynchronizeFailure. Otherwise
 * the list goes on to GetThumbnailIdsToDownload. OnSynchronizeFailure turns each code into a
 * service error or a LogOut event, and the Syncing flag decides which of the two the user sees.
 */
using System;
using evranex.com.magic.constants;
using evranex.com.magic.events;
using System.Linq;
using evranex.com.magic.config;
using evranex.com.utils;
using System.Dynamic;
using System.Diagnostics;
using Newtonsoft.Json;
using System.ComponentModel.Design;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        #region Common helper methods
        private void OnSynchronizeFailure(int iErrorCode)
        {
            // Copying the event to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var handle = LogOut;

            LogOutEventArgs args = new LogOutEventArgs();

            switch (iErrorCode)
            {
                case -784://Gate keeper has encountered a system error
                    #region -784
                    // During a sync the error goes out through SendServiceError and LogOut gets an
                    // empty message; otherwise the text from Errors.GetMessage is handed to the
                    // LogOut handlers instead.
                    if (Syncing)
                    {
                        SendServiceError((int)Errors.ERROR_GK_SYSTEM_ERROR, "COD784: ", true);
                        args.Message = "";
                    }
                    else
                    {
                        args.Message = Errors.GetMessage((int)Errors.ERROR_GK_SYSTEM_ERROR, "COD784: ", _objUserType);
                    }

                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;
                case -783://User not allowed to access this device
                    #region -783
                    SendServiceError((int)Errors.ERROR_DEVICE_NOT_ALLOWED, "COD783: ", true);
                    args.Message = "";
                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;
                case -781: //Trial Expired
                    #region -781
                    SendServiceError((int)Errors.ERROR_TRIAL_EXPIRED, "COD781: ", true);
                    args.Message = "";
                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;

                case -780://User cannot change password
                    #region -780
                    if (Syncing)
                    {
                        SendServiceError((int)Errors.ERROR_CANT_CHANGE_PASSWORD, "COD780: ", true);
                        args.Message = "";
                    }
                    else
                    {
                        args.Message = Errors.GetMessage((int)Errors.ERROR_CANT_CHANGE_PASSWORD, "COD780: ", _objUserType);
                    }
                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;

                case -779://License suspension or Product not available
                    #region -779
                    SendServiceError((int)Errors.ERROR_PRODUCT_NOT_AVAILABLE, "COD779: ", true);
                    args.Message = "";
                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;
                // Unlike the codes above, this case raises no LogOut event; it only hides the
                // login screen and reports the error.
                case -1104://Logged into too many devices
                    #region -1104
                    HideLogInScreen();
                    SendServiceError((int)Errors.ERROR_LOGGED_INTO_TOO_MANY_DEVICES, "COD1104: ", true);
                    #endregion
                    break;
                case -3005://User not active
                    #region -3005
                    if (Syncing)
                    {
                        SendServiceError((int)Errors.ERROR_USER_NOT_ACTIVE, "COD3005: ", true);
                        args.Message = "";
                    }
                    else
                    {
                        args.Message = Errors.GetMessage((int)Errors.ERROR_USER_NOT_ACTIVE, "COD3005: ", _objUserType);
                    }

                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;
                // These two codes are ignored while syncing. Otherwise the error text is built
                // from the code with its sign dropped, so -405 gives "COD405: ".
                case -500:
                case -405:
                    #region -405 | -500
                    if (!Syncing)
                    {
                        HideLogInScreen();
                        SendServiceError((int)Errors.ERROR_PROBLEM_IN_SERVICE_RESPONSE, "COD" + (-iErrorCode) + ": ", true);
                        HandleException.ExceptionLogging(Config.LogFile, "FetchIdsFromServer() Service returned Error Code: " + iErrorCode, string.Empty, Config.WriteLog);
                    }
                    #endregion
                    break;
                case -404:
                    #region -404
                    SendServiceError((int)Errors.ERROR_PRODUCT_ACTIVATION_KEY_NOT_VALID, "COD404: ", true);
                    args.Message = "";
                    if (handle != null)
                        handle(this, args);
                    #endregion
                    break;
                // Any code not listed ends up here, including the 0 passed from the catch block in
                // OnProductActivationResponse.
                default:
                    #region default
                    HandleDefaultCaseSyncFailure();
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// The actual code is not passed in, so every unlisted code is reported as COD105 and
        /// logged as "Error Code: 0", and only when not syncing.
        /// </summary>
        private void HandleDefaultCaseSyncFailure()
        {
            if (!Syncing)
            {
                HideLogInScreen();
                SendServiceError((int)Errors.ERROR_PROBLEM_IN_SERVICE_RESPONSE, "COD105: ", true);
                HandleException.ExceptionLogging(Config.LogFile, "FetchIdsFromServer() Service returned Error Code: 0", string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// The closure captures the user name and token, so the response callback can stay a plain
        /// Action&lt;dynamic&gt; and still pass them on.
        /// </summary>
        private Action<dynamic> OnTeacherProductActivationResponse(string strUserName, string token)
        {
            return dynObj => OnProductActivationResponse(dynObj, strUserName, token);
        }

        private void OnProductActivationResponse(dynamic dynObj, string strUserName, string token)
        {
            try
            {
                // GetIds also updates the stored product list. When the reply itself holds no IDs,
                // it returns the list stored earlier.
                var strIDs = (string)GetIds(dynObj);
                if (!string.IsNullOrEmpty(strIDs))
                {
                    if (Config.LibraryOptimizationEnable)
                    {
                        if (AddNotificationsToDB != null)
                            AddNotificationsToDB(string.Empty, EventArgs.Empty);
                    }

                    // Only the first comma-separated entry is checked. "-781,12,34" parses to -781
                    // and takes the error path, while "12,34" parses to 12 and goes to
                    // downloading. A first entry that is not a number also goes to downloading.
                    var errorCode = strIDs.Split(',').FirstOrDefault();
                    int iErrorCode;
                    if (Int32.TryParse(errorCode, out iErrorCode) && iErrorCode < 0)
                    {
                        HandleProductActivationErrorCase(errorCode, strIDs, strUserName, token, iErrorCode);
                    }
                    else
                    {
                        GetThumbnailIdsToDownload(strIDs, strUserName, token);
                    }
                }
                else
                {
                    // There are no IDs, either new or stored, so the sync is marked complete at
                    // once.
                    HideLogInScreen();
                    SendSynchronizeCompleteEvent();
                }
            }
            catch (Exception ex)
            {
                // After an exception the sync is first reported complete, and then the generic
                // failure path runs with code 0.
                HandleException.ExceptionLogging(Config.LogFile, "OnProductActivationResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
                SendSynchronizeCompleteEvent();
                OnSynchronizeFailure(0);
            }
        }

        private void HandleProductActivationErrorCase(string errorCode, string strIDs, string strUserName, string token, int iErrorCode)
        {
            // The comparison is on the raw first entry, so only the exact strings "-781" (trial
            // expired) and "-783" (device not allowed) qualify.
            if (errorCode == "-781" || errorCode == "-783")
            {
                if (Config.Ignore781and783)
                {
                    // With this setting on, these two codes do not stop the sync. The whole
                    // string, including its leading code entry, is passed on for downloading.
                    GetThumbnailIdsToDownload(strIDs, strUserName, token);
                }
                else
                {
                    // The failure is reported before the sync-complete event, so LogOut or the
                    // service error fires first.
                    OnSynchronizeFailure(iErrorCode);
                    SendSynchronizeCompleteEvent();
                }
            }
            else
            {
                OnSynchronizeFailure(iErrorCode);
                SendSynchronizeCompleteEvent();
            }
        }

        /// <summary>
        /// Converting the dynamic to a string lets a null or empty reply skip parsing and leaves
        /// strIDs empty.
        /// </summary>
        private string GetIds(dynamic dynObj)
        {
            string strIDs = string.Empty;

            if (!string.IsNullOrEmpty(Convert.ToString(dynObj)))
            {
                strIDs = ParseProductActivationResponse(dynObj);
            }

            if (!string.IsNullOrEmpty(strIDs))
            {
                if (string.IsNullOrEmpty(CommonUtil._strProducts))
                {
                    // New IDs are put in front of any stored ones. With stored "3" and parsed
                    // "5,6", the stored list and the return value both become "5,6,3".
                    CommonUtil._strProducts = strIDs;
                }
                else
                {
                    CommonUtil._strProducts = strIDs + "," + CommonUtil._strProducts;
                    strIDs = CommonUtil._strProducts;
                }

                // _strProducts was just set to a non-empty value, so the save event is raised
                // whenever new IDs arrive.
                if (!string.IsNullOrEmpty(CommonUtil._strUserDetails) || !string.IsNullOrEmpty(CommonUtil._strProducts) || !string.IsNullOrEmpty(CommonUtil._strNotificationsResponse))
                {
                    if (SavePersistentLogInData != null)
                        SavePersistentLogInData(this, EventArgs.Empty);
                }
            }
            else
            {
                // If nothing was parsed, the stored list is returned unchanged. It may be null or
                // empty, and the caller handles that case.
                strIDs = CommonUtil._strProducts;
            }
            return strIDs;
        }

        /// <summary>
        /// Adds each myResourcesDict key that is not already in _strProducts to the end of the
        /// list. With "1,2" stored and keys 2 and 7, the result is "1,2,7".
        /// </summary>
        private void AddMyResoucreInProductActivationList()
        {
            if (myResourcesDict != null && myResourcesDict.Count > 0)
            {
                string allIdsToDownload = CommonUtil._strProducts;
                // The split is taken once, before the loop, and only the keys of myResourcesDict
                // are checked against it.
                string[] arrIdsTodownload = allIdsToDownload.Split(',');
                foreach (var item in myResourcesDict)
                {
                    if (!arrIdsTodownload.Contains(item.Key))
                    {
                        // An empty stored list splits to a single empty entry. The first key added
                        // therefore gets no leading comma.
                        if (string.IsNullOrEmpty(allIdsToDownload))
                        {
                            allIdsToDownload = item.Key;
                        }
                        else
                        {
                            allIdsToDownload = allIdsToDownload + "," + item.Key;
                        }
                    }
                }

                // The merged list is written back even if no key was added, and it is persisted
                // only when it is non-empty.
                CommonUtil._strProducts = allIdsToDownload;

                if (!string.IsNullOrEmpty(allIdsToDownload))
                {
                    if (SavePersistentLogInData != null)
                        SavePersistentLogInData(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Forwards to the two-argument overload, passing null as its second argument.
        /// </summary>
        private Action<dynamic> OnResponseReceived(EventHandler<RestServiceResponseEventArgs> handle)
        {
            return OnResponseReceived(handle, null);
        }
        #endregion  
    }
}
