/*
 * Launches an in-app reading panel. OpenMobyReadPanel shows a wait popup and requests details from
 * ServiceManager with the login token; the reply arrives later through OnMobyReadResponseReceived.
 * That handler hides the popup, checks the response code and enabled flag, then either opens the
 * launch URL in the internal browser or shows an error message. A lazily created singleton holds
 * the panel-open flag.
 */
using System;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm.externalComponents;
using evranex.com.utils;

namespace evranex.com.magic.vm
{

    public class MobyReadManager
    {
        private static MobyReadManager _instance;

        /// <summary>
        /// Singleton instance member
        /// </summary>
        public static MobyReadManager Instance
        {
            get { return _instance ?? (_instance = new MobyReadManager()); }
        }

        public static event EventHandler OnMobyReadLaunched;
       
        #region PROPERTIES
        public bool IsMobyReadPanelOpen { get; set; }

        #endregion


        #region CONTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="MobyReadManager" /> class.
        /// </summary>
        private MobyReadManager()
        {
            // During construction from the Instance getter, _instance is still null because the
            // assignment happens after the constructor returns, so the response handler is
            // subscribed once when the singleton is first created.
            if (_instance == null)
            {
                ServiceManager.Instance.OnMobyReadResponseReceived += OnMobyReadResponseReceived;
            }
        }

        #endregion

        #region PUBLIC METHODs

        public void OpenMobyReadPanel()
        {
            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
            // Call the service to Get Moby Read details 
            ServiceManager.Instance.GetMobyReadDetails(LoginVM.Instance.Token);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Handle the Moby Read details Response from Rest service
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="e">event Arg</param>
        private void OnMobyReadResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic jsonArrayResponse = e.Response;
                HidePopUpMessage();
                // If mobyRead is absent, the null-conditional yields null, which does not equal
                // 200, so the generic error message is shown.
                if (jsonArrayResponse != null && jsonArrayResponse.mobyRead?.code == 200)
                {
                    // If mobyReadEnabled is missing or not a boolean, this cast throws and the
                    // catch block runs instead of any message.
                    bool isMobyReadEnabled = (bool)jsonArrayResponse.mobyRead.mobyReadEnabled;
                    string mobyReadURL = jsonArrayResponse.mobyRead.mobyReadLaunchURL;
                    if (!String.IsNullOrEmpty(mobyReadURL) && isMobyReadEnabled)
                    {
                        // This is the only place in this class that sets the flag; nothing here
                        // resets it to false.
                        IsMobyReadPanelOpen = true;
                        InternalBrowserManager.Instance.NavigateToURL(mobyReadURL);
                    }
                    else
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ID_MOBYREAD_LAUNCH_FAIL_MSG"));
                    }
                }
                else
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ID_MOBYREAD_ERROR_GENERIC_MSG"));
                }
                // Raised with a null sender after both the success and error-message paths, but
                // not when an exception is caught.
                if (OnMobyReadLaunched != null)
                {
                    OnMobyReadLaunched(null, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                HidePopUpMessage();
                // The exception path only logs the error, so the user sees no message and
                // OnMobyReadLaunched is not raised.
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "MobyReadManager.cs :: OnMobyReadResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Hides the message popup
        /// </summary>
        private void HidePopUpMessage()
        {
            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.PopupMessage = string.Empty;
            PopupViewModel.Instance.ShowAnimation = false;
        }

        #endregion
    }
}
