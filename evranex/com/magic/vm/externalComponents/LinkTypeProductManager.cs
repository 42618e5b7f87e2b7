/*
 * Opens link-type products through the system shell. Open shows a localized alert and returns when
 * Network reports no connection. Otherwise it parses the path into a Uri and passes its string to
 * CommonUtil.StartWithShell. Instance lazily creates the single object, and the constructor throws
 * if one already exists.
 */
using System;
using System.Diagnostics;
using evranex.com.utils;

namespace evranex.com.magic.vm.externalComponents
{
    public class LinkTypeProductManager
    {
        #region Static

        #region Private
        private static LinkTypeProductManager _objInstance;        
        #endregion

        #endregion

        #region Constructors

        #region Private

        private LinkTypeProductManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("LinkTypeProductManager can be instantiated only once");
            }
        }

        #endregion
        #endregion

        #region Properties

        #region Public

        public static LinkTypeProductManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new LinkTypeProductManager();
                }
                return _objInstance;
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Public
        public void Open(string linkTypeProductPath)
        {
            if (!Network.IsAvailable)
            {
                DisplayError(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }

            // The Uri constructor throws UriFormatException for a relative or malformed path, and
            // nothing here catches it.
            Uri uri = new Uri(linkTypeProductPath);
            CommonUtil.StartWithShell(uri.ToString());
        }

        private void DisplayError(string strMsg)
        {
            CommonUtil.ShowMessage(strMsg);
        }

        #endregion

        #endregion

    }
}
