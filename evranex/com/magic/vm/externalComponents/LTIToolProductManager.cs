/*
 * Opens an LTI tool product outside the app. It fills the product ID and the login token into the
 * configured LTI URL template and launches the result through the shell. When offline, it only
 * shows the no-internet message. It does not derive from ExternalComponent, so it has no
 * visibility state and reports no analytics.
 */
using System;
using System.Diagnostics;

using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.vm.externalComponents
{
    public class LTIToolProductManager
    {
        #region Data

        private static LTIToolProductManager _objInstance = null;

        #endregion

        #region CTOR

        private LTIToolProductManager()
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("LTIToolProductManager can be instantiated only once");
            }
        }

        #endregion

        #region Properties

        public static LTIToolProductManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new LTIToolProductManager();
                }
                return _objInstance;
            }
        }

        #endregion

        #region Other Methods

        public void Open(string productID)
        {
            // The network is checked first; when offline, nothing is launched.
            if (!Network.IsAvailable)
            {
                DisplayError(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }

            // Replace substitutes every occurrence of each placeholder; new Uri throws if the
            // filled-in string is not a valid absolute URI, so a bad template or token fails here
            // before the shell runs.
            CommonUtil.StartWithShell(new Uri(config.Config.LTIToolURL.Replace("[PRODUCT_ID]", productID).Replace("[TOKEN]", LoginVM.Instance.Token)).ToString());
        }

        #endregion

        #region Private Methods

        private void DisplayError(string strMsg)
        {
            CommonUtil.ShowMessage(strMsg);
        }

        #endregion
    }
}
