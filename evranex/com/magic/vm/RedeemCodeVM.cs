/*
 * Holds the state for redeeming an access code and joining a class in one shared view model, and
 * turns the server's replies into a message and a colour for the view. CheckForRedeemCode stores
 * the code and asks ServiceManager for the redeem info. The reply comes back through
 * OnRedeemCodeResponseReceived, which the constructor subscribes along with the join-class
 * handler. On success, both handlers raise the static CloseOpenedPopUps event and can start a
 * sync, and the join path also raises OpenJoinClassSuccessfulPopup with the server's message.
 * AccessCode, UserName and EmailToUser are serialized under their JSON names, while the
 * display-only members are ignored.
 */
using System;
using MvvmFoundation.Wpf;
using evranex.com.magic.model;
using evranex.com.magic.events;
using evranex.com.magic.config;
using evranex.com.utils;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public  class RedeemCodeVM : ObservableObject
    {
        private static RedeemCodeVM _instance;

        [JsonProperty("accesscode")]
        public string AccessCode { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }
        
        [JsonProperty("emailToUser")]
        public Boolean EmailToUser { get; set; } 

        private string message = String.Empty;
        [JsonIgnore]
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        private string messageForeground = String.Empty;
        [JsonIgnore]
        public string MessageForeground
        {
            get { return messageForeground; }
            set
            {
                messageForeground = value;
                RaisePropertyChanged("MessageForeground");
            }
        }

        [JsonIgnore]
        public string ErrorCode { get; set; }
        [JsonIgnore]
        public bool OnRedeemClicked { get; set; }

        public static event EventHandler CloseOpenedPopUps;
        public static event EventHandler OpenJoinClassSuccessfulPopup;
        
        /// <summary>
        /// Private so that objects come only through Instance. The null check is true on the first
        /// construction, because Instance assigns _instance only after this constructor returns, so
        /// the ServiceManager subscriptions are made then.
        /// </summary>
        private RedeemCodeVM()
        {
            if (_instance == null)
            {
                ServiceManager.Instance.OnRedeemCodeResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnRedeemCodeResponseReceived);
                ServiceManager.Instance.OnJoinClassResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnJoinClassResponseReceived);
            }
        }

        /// <summary>
        /// The result is not returned here; it arrives later in OnRedeemCodeResponseReceived.
        /// </summary>
        public void CheckForRedeemCode(string accessCode, string token)
        {
            AccessCode = accessCode;
            ServiceManager.Instance.GetRedeemCodeInfoFromServer(accessCode,token);
        }
        /// <summary>
        /// Creates the object on first read; every later read returns the same object, with the
        /// same event subscriptions.
        /// </summary>
        public static RedeemCodeVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RedeemCodeVM();
                }
                return _instance;
            }

        }

        private void OnRedeemCodeResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic response = e.Response;
                if (response != null)
                {
                    // A response code of 200 is treated as success: the green message is shown,
                    // then the popups close.
                    if (response.licensingSrvRes.responseCode == 200)
                    {
                        Message = response.licensingSrvRes.message.ToString();
                        MessageForeground = "#00963C";
                        // Invoking an empty action at ContextIdle lets the dispatcher first handle
                        // its higher-priority queued work, such as rendering the new message. The
                        // two-second sleep then keeps that message visible before the popups are
                        // closed.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
                        System.Threading.Thread.Sleep(2000);
                        CloseOpenedPopups();
                        // The sync runs only when PerformActionForProfileView returns true, and
                        // OnRedeemClicked marks that the sync was started by a redeem.
                        if (CommonUtil.PerformActionForProfileView())
                        {
                            OnRedeemClicked = true;
                            MainViewModel.Instance.SyncViewModel.Sync();
                        }
                    }
                    else if (response.licensingSrvRes.responseCode == 702)
                    {
                        // Code 702 shows no message. It keeps the code in ErrorCode and requests a
                        // fresh token with the credentials held by LoginVM.
                        ErrorCode = response.licensingSrvRes.responseCode;
                        ServiceManager.Instance.GetToken(LoginVM.Instance.UserName, LoginVM.Instance.Password, "", "", "", "", "", "", "", "", "", "", "");
                    }
                    else
                    {
                        Message = response.licensingSrvRes.message.ToString();
                        MessageForeground = "Red";
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, including a member missing from the dynamic response, is logged and
                // not rethrown, so Message keeps its earlier value.
                HandleException.ExceptionLogging(Config.LogFile, "RedeemCodeVM ==> OnRedeemCodeResponseReceived() "+ex.Message, ex.StackTrace, Config.WriteLog);
            }

        }
        private void OnJoinClassResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic response = e.Response;
                if (response != null)
                {
                    // Red is set before the branches so that every failure message below shows in
                    // red; the 200 branch sets no message.
                    MessageForeground = "Red";
                    if (response.licensingSrvRes.responseCode == 200)
                    {
                        // The server's text is passed on to the success popup through
                        // CustomDataEventArgs.Data.
                        string joinClassRes = response.licensingSrvRes.message.ToString();
                        CloseOpenedPopups();
                        MainViewModel.Instance.SyncViewModel.Sync();
                        CustomDataEventArgs customDataEventArgs = new CustomDataEventArgs();
                        customDataEventArgs.Data = joinClassRes;
                        OpenJoinClassSuccessfulPopup?.Invoke(null, customDataEventArgs);
                    }
                    else if (response.licensingSrvRes.responseCode == 3011)
                    {
                        // Each known failure code maps to its own localized text key, and any
                        // other code falls back to the generic failure text.
                        Message = CommonUtil.GetActualText("ALERT_JOIN_CLASS_3011");
                    }
                    else if (response.licensingSrvRes.responseCode == 1515)
                    {
                        // The server's message replaces the %s placeholder in the localized text.
                        Message = CommonUtil.GetActualText("ALERT_JOIN_CLASS_1515").Replace("%s", response.licensingSrvRes.message.ToString());
                    }
                    else if (response.licensingSrvRes.responseCode == 3006)
                    {
                        Message = CommonUtil.GetActualText("ALERT_JOIN_CLASS_3006");
                    }
                    else if (response.licensingSrvRes.responseCode == 7750)
                    {
                        Message = CommonUtil.GetActualText("ALERT_JOIN_CLASS_7750");
                    }
                    else
                    {
                        Message = CommonUtil.GetActualText("ALERT_JOIN_CLASS_FAILURE");
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "RedeemCodeVM ==> OnJoinClassResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The sender is null because the event is static and is not tied to an instance.
        /// </summary>
        private void CloseOpenedPopups()
        {
            CloseOpenedPopUps?.Invoke(null, EventArgs.Empty);
        }

    }
}
