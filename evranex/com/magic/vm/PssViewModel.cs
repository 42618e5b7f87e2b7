/*
 * Runs a popup flow that collects third-party provider credentials for a tool, saves them, and
 * opens an external URL through the shell. A caller starts with Open. It either launches at once
 * or asks the server to validate the tool id. That response either launches or calls
 * GetPssDetails, which fetches provider info and routes by tool type to one of two popups or to a
 * direct launch. Save posts the entered user name and password and reports the reply as a message.
 * All state sits on one lazily created instance. The bound views learn what to show, and where to
 * put focus, from property-change notifications and plain events.
 */
using System;
using System.Windows.Input;
using MvvmFoundation.Wpf;
using System.Windows.Controls;
using System.Text;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.utils;
using evranex.com.magic.model;
using Newtonsoft.Json;
using System.Diagnostics;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Every property except Title raises a change notification under its own name, so bound views
    /// refresh whenever a method of this class assigns it.
    /// </summary>
    public class PssViewModel : ObservableObject
    {
        /// <summary>
        /// Backing fields for the values fetched from the server. Their properties have private
        /// setters, so only this class writes them, apart from the two credentials, which also have
        /// public Update methods.
        /// </summary>
        private string _strID;
        private string _strLaunchToolId;
        private string _strProviderUserName;
        private string _strProviderPassword;
        private string _strTenantID;
        private string _strToolName;
        private string _strToolType;

        /// <summary>
        /// Display text for the popups. It is built from resource strings with ToolName spliced in,
        /// and is assigned only when a popup is about to be shown.
        /// </summary>
        private string _strHeaderText;
        private string _strBodyText1;
        private string _strBodyText2;
        private string _strBodyBulletElement1P1;
        private string _strBodyBulletElement1Link;
        private string _strBodyBulletElement1P2;
        private string _strBodyBulletElement1;
        private string _strBodyBulletElement2;

        /// <summary>
        /// Separate flags for the two popup variants. OnClosePopup and the constructor clear both
        /// together.
        /// </summary>
        private bool _bPssPopupVisibility;
        private bool _bPssxPopupVisibility;

        private ICommand _cmdSave;

        /// <summary>
        /// Raised with empty EventArgs so the view can show a popup or move keyboard focus. A null
        /// event (no subscriber) is skipped before raising.
        /// </summary>
        public event EventHandler DisplayPssPopUpView;
        public event EventHandler DisplayPssxPopUpView;
        public event EventHandler MoveFocusToPssUserName;
        public event EventHandler MoveFocusToPssxUserName;
        public event EventHandler MoveFocusToPssPassword;
        public event EventHandler MoveFocusToPssxPassword;

        /// <summary>
        /// Created on the first read of Instance. Every later read returns this same object, so
        /// state such as ID and ToolType carries over between flows.
        /// </summary>
        private static PssViewModel _objPssTool = null;



        /****************************************** Constructor  ******************************************************/


        private PssViewModel()
        {
            // Both popups start hidden; assigning through the properties also raises their
            // notifications.
            PssPopupVisibility = false;
            PssxPopupVisibility = false;
        }

        /****************************************** Properties and Fields  ******************************************************/


        public static PssViewModel Instance
        {
            get
            {
                // The first access creates the instance; each later call returns the stored one.
                if (_objPssTool == null)
                {
                    _objPssTool = new PssViewModel();
                }
                return _objPssTool;
            }
        }

        /// <summary>
        /// Auto-property: unlike the others it raises no change notification, so a binding to Title
        /// does not refresh when Open or GetPssDetails sets it.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        public string ID
        {
            get
            {
                return _strID;
            }
            private set
            {
                _strID = value;

                RaisePropertyChanged("ID");
            }
        }

        public string LaunchToolId
        {
            get
            {
                return _strLaunchToolId;
            }
            private set
            {
                _strLaunchToolId = value;

                RaisePropertyChanged("LaunchToolId");
            }
        }

        public string ProviderUserName
        {
            get
            {
                return _strProviderUserName;
            }
            private set
            {
                _strProviderUserName = value;

                RaisePropertyChanged("ProviderUserName");
            }
        }

        public string ProviderPassword
        {
            get
            {
                return _strProviderPassword;
            }
            private set
            {
                _strProviderPassword = value;

                RaisePropertyChanged("ProviderPassword");
            }
        }

        public string TenantID
        {
            get
            {
                return _strTenantID;
            }
            private set
            {
                _strTenantID = value;

                RaisePropertyChanged("TenantID");
            }
        }

        public string ToolName
        {
            get
            {
                return _strToolName;
            }
            private set
            {
                _strToolName = value;

                RaisePropertyChanged("ToolName");
            }
        }

        public string ToolType
        {
            get
            {
                return _strToolType;
            }
            private set
            {
                _strToolType = value;

                RaisePropertyChanged("ToolType");
            }
        }

        public string HeaderText
        {
            get
            {
                return _strHeaderText;
            }
            private set
            {
                _strHeaderText = value;

                RaisePropertyChanged("HeaderText");
            }
        }

        public string BodyText1
        {
            get
            {
                return _strBodyText1;
            }
            private set
            {
                _strBodyText1 = value;

                RaisePropertyChanged("BodyText1");
            }
        }

        public string BodyText2
        {
            get
            {
                return _strBodyText2;
            }
            private set
            {
                _strBodyText2 = value;

                RaisePropertyChanged("BodyText2");
            }
        }

        public string BodyBulletElement1P1
        {
            get
            {
                return _strBodyBulletElement1P1;
            }
            private set
            {
                _strBodyBulletElement1P1 = value;

                RaisePropertyChanged("BodyBulletElement1P1");
            }
        }

        public string BodyBulletElement1Link
        {
            get
            {
                return _strBodyBulletElement1Link;
            }
            private set
            {
                _strBodyBulletElement1Link = value;

                RaisePropertyChanged("BodyBulletElement1Link");
            }
        }

        public string BodyBulletElement1P2
        {
            get
            {
                return _strBodyBulletElement1P2;
            }
            private set
            {
                _strBodyBulletElement1P2 = value;

                RaisePropertyChanged("BodyBulletElement1P2");
            }
        }

        public string BodyBulletElement1
        {
            get
            {
                return _strBodyBulletElement1;
            }
            private set
            {
                _strBodyBulletElement1 = value;

                RaisePropertyChanged("BodyBulletElement1");
            }
        }

        public string BodyBulletElement2
        {
            get
            {
                return _strBodyBulletElement2;
            }
            private set
            {
                _strBodyBulletElement2 = value;

                RaisePropertyChanged("BodyBulletElement2");
            }
        }

        /// <summary>
        /// Public setter so the view can also hide the popup; setting it raises the notification
        /// that drives the popup's visibility binding.
        /// </summary>
        public bool PssPopupVisibility
        {
            get
            {
                return _bPssPopupVisibility;
            }
            set
            {
                _bPssPopupVisibility = value;
                RaisePropertyChanged("PssPopupVisibility");
            }
        }

        public bool PssxPopupVisibility
        {
            get
            {
                return _bPssxPopupVisibility;
            }
            set
            {
                _bPssxPopupVisibility = value;
                RaisePropertyChanged("PssxPopupVisibility");
            }
        }

        public ICommand Save
        {
            get
            {
                if (_cmdSave == null)
                {
                    // Built once and cached. The can-execute delegate returns true, so the command
                    // is always enabled and validation happens inside OnSave.
                    _cmdSave = new DelegateCommand(() => OnSave(), () => true);
                }
                return _cmdSave;
            }
        }


        /****************************************** Method  ******************************************************/


        private void MoveFocusToUserName()
        {
            EventHandler handler = null;

            // Matches the type in lower case, so "PSS" and "pss" pick the same event; any type
            // other than the two listed leaves handler null and nothing is raised.
            switch (ToolType.ToLower())
            {
                case "pss":
                    handler = MoveFocusToPssUserName;
                    break;
                case "pssx":
                    handler = MoveFocusToPssxUserName;
                    break;
            }

            // Move focus handler
            if (handler != null)
            {
                // The event is copied to a local before the null check and raised from that copy.
                handler(this, new EventArgs());
            }
        }

        private void MoveFocusToPassword()
        {
            EventHandler handler = null;

            // Same selection as MoveFocusToUserName, but for the password fields.
            switch (ToolType.ToLower())
            {
                case "pss":
                    handler = MoveFocusToPssPassword;
                    break;
                case "pssx":
                    handler = MoveFocusToPssxPassword;
                    break;
            }

            // Move focus handler
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        // Event handler for when receiving validate PSS ToolID server response
        private void OnValidatePssToolIDResponseReceived(dynamic objDynamic)
        {
            // Three outcomes. Code 200 with infoAvailable true clears the wait message and
            // launches. Code 200 with infoAvailable false fetches provider details. Any other
            // code, or a missing or mistyped field that throws, falls through to the error message
            // at the end.
            try
            {
                if (objDynamic.externalToolValueServiceRes.code.Value.Equals(200))
                {
                    if (objDynamic.externalToolValueServiceRes.infoAvailable.Value.Equals(true))
                    {
                        // The wait popup is cleared before Launch so it is not left on screen once
                        // the browser opens.
                        PopupViewModel.Instance.DisplayMessagePopup = false;
                        PopupViewModel.Instance.PopupMessage = "";

                        Launch();
                        return;
                    }
                    else
                    {
                        // The wait popup stays up here because GetPssDetails shows it again and
                        // its own callback takes over from this point.
                        GetPssDetails(ID, LaunchToolId, Title);
                        return;
                    }
                }
            }
            catch (Exception exc)
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = "";

                // After logging, control continues below the catch, so the same cleanup and error
                // message run for exceptions as for non-200 codes.
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: OnValidatePssToolIDResponseReceived() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }

            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.PopupMessage = "";

            // Display error message
            DisplayError(Properties.Resources.PSS_ERROR_MSG);

        }

        /// <summary>
        /// Only code 200 counts as success. A success message and a failure message are both shown
        /// through DisplayError, which only displays text.
        /// </summary>
        private void ProcessSaveRequestResponse(dynamic objDynamic)
        {

            try
            {
                if (objDynamic.externalToolValueServiceRes.code.Value.Equals(200))
                {
                    DisplayError(Properties.Resources.PSS_SAVE_SUCCESS_MSG);
                    return;
                }
            }
            catch (Exception exc)
            {
                // After logging, execution reaches the final DisplayError, so an unreadable
                // response reads as a failed save.
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: ProcessSaveRequestResponse() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }

            // Display error message
            DisplayError(Properties.Resources.PSS_ERROR_MSG);
        }

        /// <summary>
        /// Used for the "pss" tool type. An empty provider user name means the tool needs no
        /// credentials, so the popup is skipped and the tool opens directly.
        /// </summary>
        private void DisplayPssPopup()
        {
            try
            {
                // No user name and password needed
                if (string.IsNullOrEmpty(ProviderUserName))
                {
                    Launch();
                    return;
                }

                // Text is joined with single spaces: if ToolName is "Alpha", HeaderText becomes
                // the first header resource, " Alpha ", then the second header resource.
                HeaderText = Properties.Resources.PSS_POP_UP_HEADER_TEXT1 + " " + ToolName + " " + Properties.Resources.PSS_POP_UP_HEADER_TEXT2;
                BodyText1 = Properties.Resources.PSS_POP_UP_BODY_TEXT1 + " " + ToolName + " " + Properties.Resources.PSS_POP_UP_BODY_TEXT2;

                // Notification component to utilise the effect
                if (DisplayPssPopUpView != null)
                {
                    // The view is notified before the visibility flag flips, so a handler that
                    // prepares the view runs before the popup becomes visible.
                    DisplayPssPopUpView(this, new EventArgs());
                }

                PssPopupVisibility = true;
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: DisplayPssPopup() " + exc.Message, exc.StackTrace, Config.WriteLog);

                // Display error message
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// Used for the "pssx" tool type. Unlike DisplayPssPopup it always shows its popup, even
        /// when the provider user name is empty.
        /// </summary>
        private void DisplayPssxPopup()
        {
            try
            {
                HeaderText = Properties.Resources.PSSX_POP_UP_HEADER_TEXT1 + " " + ToolName + " " + Properties.Resources.PSSX_POP_UP_HEADER_TEXT2;
                BodyText1 = Properties.Resources.PSSX_POP_UP_BODY_TEXT1 + " " + ToolName + " " + Properties.Resources.PSSX_POP_UP_BODY_TEXT2;
                BodyText2 = Properties.Resources.PSSX_POP_UP_BODY_TEXT3 + " " + ToolName + " " + Properties.Resources.PSSX_POP_UP_BODY_TEXT4;
                // ToolName appears twice in this bullet, between the first and second and the
                // second and third resource parts.
                BodyBulletElement1P1 = Properties.Resources.PSSX_FIRST_BULLET_ELEMENT1 + " " + ToolName + " " + Properties.Resources.PSSX_FIRST_BULLET_ELEMENT2 + " " + ToolName + " " + Properties.Resources.PSSX_FIRST_BULLET_ELEMENT3;
                // The link and the text after it are kept in separate properties so the view can
                // render the link apart from the plain text around it.
                BodyBulletElement1Link = Properties.Resources.PSSX_FIRST_BULLET_LINK;
                BodyBulletElement1P2 = Properties.Resources.PSSX_FIRST_BULLET_ELEMENT4;
                BodyBulletElement2 = Properties.Resources.PSSX_SECONT_BULLET_ELEMENT1 + " " + ToolName + " " + Properties.Resources.PSSX_SECONT_BULLET_ELEMENT2;
                

                // Notification component to utilise the effect
                if (DisplayPssxPopUpView != null)
                {
                    DisplayPssxPopUpView(this, new EventArgs());
                }

                PssxPopupVisibility = true;
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: DisplayPssxPopup() " + exc.Message, exc.StackTrace, Config.WriteLog);

                // Display error message
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// The "sso tile" type needs no credentials, so it only launches; the try block turns a
        /// Launch exception, such as a malformed URL, into a logged error and a message.
        /// </summary>
        private void DisplaySSOTilePopup()
        {
            try
            {
                Launch();
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: DisplaySSOTilePopup() " + exc.Message, exc.StackTrace, Config.WriteLog);

                // Display error message
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// Every user-facing message in this class goes through here, success text included.
        /// </summary>
        private void DisplayError(string strMsg)
        {
            CommonUtil.ShowMessage(strMsg);
        }

        /// <summary>
        /// Properties are assigned before the switch because the popup methods read ToolName and
        /// ProviderUserName. Lower-casing makes the match case-insensitive, and any type other than
        /// "pss", "pssx" or "sso tile" shows the generic error.
        /// </summary>
        private void SetParameter(string strProviderUserName, string strProviderPassword, string strTenantID, string strToolName, string strToolType)
        {
            try
            {
                ProviderUserName = strProviderUserName;
                ProviderPassword = strProviderPassword;
                TenantID = strTenantID;
                ToolName = strToolName;
                ToolType = strToolType;

                switch (ToolType.ToLower())
                {
                    case "pss":
                        DisplayPssPopup();
                        break;

                    case "pssx":
                        DisplayPssxPopup();
                        break;

                    case "sso tile":
                        DisplaySSOTilePopup();
                        break;

                    default:
                        DisplayError(Properties.Resources.PSS_ERROR_MSG);
                        break;
                }
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: SetParameter() " + exc.Message, exc.StackTrace, Config.WriteLog);
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// Called from the GetPssDetails callback. It sets DisplayMessagePopup to false yet writes
        /// the wait text, then reads the provider fields from the response and hands them to
        /// SetParameter.
        /// </summary>
        private void ProcessUserProviderInfo(string strID, dynamic objDynamic, string strLaunchToolId)
        {
            try
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");

                ID = strID;
                LaunchToolId = strLaunchToolId;

                // Replaces the argument with its inner object, so every read below is relative to
                // externalToolValueServiceRes.
                objDynamic = objDynamic.externalToolValueServiceRes; 
                // A missing or null user name or password becomes an empty string through the
                // null-conditional reads; that empty user name later makes DisplayPssPopup launch
                // without a popup.
                string strProviderUserName = objDynamic.thirdPartyUserInfoVO.providerUserName?.Value?.ToString();
                strProviderUserName = string.IsNullOrEmpty(strProviderUserName) ? "" : strProviderUserName;
                string strProviderPassword = objDynamic.thirdPartyUserInfoVO.providerUserPassword?.Value?.ToString();
                strProviderPassword = string.IsNullOrEmpty(strProviderPassword) ? "" : strProviderPassword;

                // tenantId, toolName and toolType are read without null-conditionals, so a
                // response missing any of them throws and lands in the catch below.
                if (objDynamic.code.Value.Equals(200))
                {
                    SetParameter(strProviderUserName, strProviderPassword, objDynamic.thirdPartyUserInfoVO.tenantId.Value.ToString(), objDynamic.thirdPartyUserInfoVO.toolName.Value.ToString(), objDynamic.thirdPartyUserInfoVO.toolType.Value.ToString());
                    return;
                }

                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: ProcessUserProviderInfo() " + exc.Message, exc.StackTrace, Config.WriteLog);
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// Has no try block of its own. Exceptions from URL building or the shell start go to
        /// whichever caller's catch is around it.
        /// </summary>
        private void Launch()
        {
            // Check whether the network is available
            if (Network.IsAvailable == false)
            {
                // With no network nothing is started; only the alert text is shown.
                DisplayError(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }

            // Replace substitutes every occurrence: a template "a/[TOKEN]/b/[PRODUCT_ID]" with
            // token "T1" and ID "42" gives "a/T1/b/42".
            string strURL = Config.ExternalURL.Replace("[TOKEN]", LoginVM.Instance.Token).Replace("[PRODUCT_ID]", ID);

            // Round-tripping through Uri makes a malformed URL throw UriFormatException before
            // anything is started.
            CommonUtil.StartWithShell(new Uri(strURL).ToString());
        }

        /// <summary>
        /// Checks the user name, then the password. The first empty one shows its message, moves
        /// focus to that field for the current tool type, and stops before any request is sent.
        /// </summary>
        public void OnSave()
        {
            try
            {
                if (string.IsNullOrEmpty(ProviderUserName))
                {
                    DisplayError(CommonUtil.GetActualText("ERROR_EMPTY_EMAIL"));
                    MoveFocusToUserName();
                    return;
                }

                if (string.IsNullOrEmpty(ProviderPassword))
                {
                    DisplayError(CommonUtil.GetActualText("ERROR_EMPTY_PASSWORD"));
                    MoveFocusToPassword();
                    return;
                }

                // The two credentials go through JsonConvert.ToString, which wraps them in quotes
                // and escapes them. Tool id and token go between literal quotes unescaped. User
                // "ann" and password p"1 give
                // {data:{providerUserPassword:"p\"1",providerUserName:"ann",toolId:"T",token:"K"}}.
                StringBuilder sbProductInfo = new StringBuilder();
                sbProductInfo.Append("{data:{providerUserPassword:");
                sbProductInfo.Append(JsonConvert.ToString(ProviderPassword));
                sbProductInfo.Append(",providerUserName:");
                sbProductInfo.Append(JsonConvert.ToString(ProviderUserName));
                sbProductInfo.Append(",toolId:\"");
                sbProductInfo.Append(LaunchToolId);
                sbProductInfo.Append("\",token:\"");
                sbProductInfo.Append(LoginVM.Instance.Token);
                sbProductInfo.Append("\"}}");

                // The service calls back with the parsed response, which is routed to
                // ProcessSaveRequestResponse.
                Action<dynamic> callback = delegate(dynamic objDynamic)
                {
                    ProcessSaveRequestResponse(objDynamic);
                };

                ServiceManager.Instance.SavePssUserNamePassword(Config.SavePssUrl, sbProductInfo.ToString(), callback);

            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: OnSave() " + exc.Message, exc.StackTrace, Config.WriteLog);
                DisplayError(CommonUtil.GetActualText("PSS_ERROR_MSG"));
            }
        }

        /// <summary>
        /// Views push typed text in here because the setter is private; the change notification
        /// still fires.
        /// </summary>
        public void UpdateUserName(string strUserName)
        {
            ProviderUserName = strUserName;
        }

        /// <summary>
        /// Counterpart of UpdateUserName for the password field.
        /// </summary>
        public void UpdatePassword(string strPassword)
        {
            ProviderPassword = strPassword;
        }

        /// <summary>
        /// Entry point for opening a tool. With an empty launch tool id it launches straight away,
        /// without the wait popup or a server call. Otherwise it shows the wait popup and asks the
        /// server to validate the tool id.
        /// </summary>
        public void Open(string strID, string strLaunchToolId, string title)
        {
            try
            {
                ID = strID;
                LaunchToolId = strLaunchToolId;
                Title = title;
                if (string.IsNullOrEmpty(LaunchToolId))
                {
                    Launch();
                    return;
                }

                Action<dynamic> callback = delegate(dynamic objDynamic)
                {
                    OnValidatePssToolIDResponseReceived(objDynamic);
                };

                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                PopupViewModel.Instance.ShowAnimation = true;

                // Both placeholders are replaced in the configured template before the request;
                // the reply arrives in OnValidatePssToolIDResponseReceived.
                string strURL = Config.PssValidataURL.Replace("[TOOLID]", LaunchToolId).Replace("[TOKEN]", LoginVM.Instance.Token);
                ServiceManager.Instance.ValidatePssToolID(strURL, callback);
            }
            catch (Exception exc)
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = "";

                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: Open() " + exc.Message, exc.StackTrace, Config.WriteLog);
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// Shows the wait popup before anything else, so the empty-tool-id branch has to hide it
        /// again before showing the error.
        /// </summary>
        public void GetPssDetails(string strID, string strToolID, string title)
        {
            try
            {
                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                PopupViewModel.Instance.ShowAnimation = true;

                ID = strID;
                LaunchToolId = strToolID;
                Title = title;

                if (string.IsNullOrEmpty(LaunchToolId))
                {
                    PopupViewModel.Instance.DisplayMessagePopup = false;
                    PopupViewModel.Instance.PopupMessage = "";
                    DisplayError(Properties.Resources.PSS_ERROR_MSG);
                    return;
                }

                // Same placeholder substitution as Open, on the template for fetching provider
                // details.
                string strURL = Config.GetPssURL.Replace("[TOOLID]", LaunchToolId).Replace("[TOKEN]", LoginVM.Instance.Token);

                // The lambda reads ID and LaunchToolId when the reply arrives, not when the
                // request is sent, so a newer Open or GetPssDetails in between changes the values
                // passed on.
                Action<dynamic> callback = delegate(dynamic objDynamic)
                {
                    ProcessUserProviderInfo(ID, objDynamic, LaunchToolId);
                };

                ServiceManager.Instance.GetuserProviderInfo(strURL, callback);
            }
            catch (Exception exc)
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = "";

                HandleException.ExceptionLogging(Config.LogFile, "PssViewModel :: GetPssDetails() " + exc.Message, exc.StackTrace, Config.WriteLog);
                DisplayError(Properties.Resources.PSS_ERROR_MSG);
            }
        }

        /// <summary>
        /// Hides both popup variants at once. The credentials and popup text are kept, so they are
        /// still there the next time a popup is shown.
        /// </summary>
        public void OnClosePopup()
        {
            PssPopupVisibility = false;
            PssxPopupVisibility = false;
        }
    }
}
