/*
 * The single in-app browser component, announced as Component.WEB. NavigateToURL checks that the
 * URL parses, and it proceeds only when the network is available or the URL is about:blank or a
 * file URL. It then shows the browser and raises NavigateToURLEvent so that a view can load the
 * page. When a component of another type is shown, the browser navigates to about:blank and then
 * hides. AnalyticsEnabledInternalBrowserManager uses NavigateToURL for its pages.
 */
using System;
using System.Windows;

using MvvmFoundation.Wpf;

using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.enums;
using evranex.com.utils;
using System.Security.Cryptography;
using Ionic.Zip;

namespace evranex.com.magic.vm.externalComponents
{
    public class InternalBrowserManager : ExternalComponent
    {
        #region Data

        private static InternalBrowserManager _objInstance = null;

        /// <summary>
        /// Used to clear the page; navigating to it skips the component announcement and the
        /// network check.
        /// </summary>
        public const string ABOUT_BLANK = "about:blank";

        #endregion

        #region Events

        /// <summary>
        /// Carries the URL as Source and the optional post data as Data.
        /// </summary>
        public event EventHandler<NavigationInfoEventArgs> NavigateToURLEvent;

        #endregion

        #region CTOR

        private InternalBrowserManager()
            : base(Component.WEB)
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("InternalBrowserManager can be instantiated only once");
            }
        }

        #endregion

        #region Properties

        public static InternalBrowserManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new InternalBrowserManager();
                }
                return _objInstance;
            }
        }
        #endregion

        #region Other Methods

        public void NavigateToURL(string strURL)
        {
            // Plain navigation: the post data passed on is null.
            NavigateToURL(strURL, null);            
        }

        public void NavigateToURL(string strURL, string strPostData)
        {
            Uri objUri;

            // With RelativeOrAbsolute, most strings parse as at least a relative URI; an
            // unparsable string throws ArgumentException instead of showing a message.
            if (!Uri.TryCreate(strURL, UriKind.RelativeOrAbsolute, out objUri))
            {
                throw new ArgumentException("Invalid URL");
            }
            if (Network.IsAvailable || strURL == ABOUT_BLANK || objUri.Scheme == Uri.UriSchemeFile)
            {
                ComponentVisibilityManager.Instance.BrowserVisibility = true;
                // about:blank does not announce the component, so the clearing done in
                // OnShowComponentEvent does not raise another show event from inside the handler.
                if (strURL != ABOUT_BLANK)
                {
                    magic.events.ComponentViewManager.ShowComponent(this.Type);
                }
                DispatchNavigateToURLEvent(strURL, strPostData);

                Visible = true;
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
            }
        }

        #endregion

        #region Private Methods

        private void DispatchNavigateToURLEvent(string strURL, string strData)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot make it null.
            EventHandler<NavigationInfoEventArgs> navigateToURLEvent = NavigateToURLEvent;
            // The navigating loader is cleared even when nothing is subscribed to the event.
            magic.vm.MainViewModel.Instance.ShowBrowerNavigatingLoader = false;
            if (navigateToURLEvent != null)
            {
                NavigationInfoEventArgs objEventArg = new NavigationInfoEventArgs()
                {
                    Source = strURL,
                    Data = strData
                };
                navigateToURLEvent(this, objEventArg);
            }
        }

        #endregion

        #region Base Class Overrides

        internal override void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {            
                if (e.Type != Type && Visible)
                {
                    // NavigateToURL sets Visible and BrowserVisibility to true, so it must come
                    // before they are cleared. Reversing them would leave the browser shown.
                    NavigateToURL(ABOUT_BLANK);
                    Visible = false;
                    ComponentVisibilityManager.Instance.BrowserVisibility = false;
                }
        }

        #endregion


    }
}
