using System;

using RusticiSoftware.TinCanAPILibrary.Model;

using evranex.com.magic.enums;
using evranex.com.magic.events;

namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// This class is responsible for creating analytics enabled session in internal browser.
    /// </summary>
    public class AnalyticsEnabledInternalBrowserManager : ExternalComponent
    {
        #region Data

        private static AnalyticsEnabledInternalBrowserManager _objInstance = null;
        private DateTime _objStartDateTime;
        private StatementVerb _objVerb;
        #endregion

        #region CTOR

        /// <summary>
        /// This registers as Component.WEB, the same type InternalBrowserManager
        /// announces. The NavigateToURL call in Open therefore does not end this session; only
        /// showing a component of another type does.
        /// </summary>
        private AnalyticsEnabledInternalBrowserManager() : base(Component.WEB)
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("AnalyticsEnabledInternalBrowserManager can be instantiated only once");
            }
        }

        #endregion

        #region Properties

        public static AnalyticsEnabledInternalBrowserManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new AnalyticsEnabledInternalBrowserManager();
                }
                return _objInstance;
            }
        }

        #endregion

        #region Other Methods

        public void Open(string strURL, string strProductID, string strProductTitle, ProductType objProductype, StatementVerb objVerb)
        {
            // ID, Title and PType must be set before SetAttempted, because the statement is built
            // from their current values.
            ID = strProductID;
            Title = strProductTitle;
            PType = objProductype;
            _objVerb = objVerb;

            // Stamped before navigation starts, so the time counted begins when the attempt is
            // recorded.
            _objStartDateTime = DateTime.Now;

            SetAttempted(FunctionOrderMapping.Product.ToLower());

            InternalBrowserManager.Instance.NavigateToURL(strURL);

            // This flag is what OnShowComponentEvent checks to know a session is open and time
            // still has to be reported.
            Visible = true;
        }

        #endregion

        #region Base Class Overrides

        internal override void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
            if (e.Type != Type && Visible)
            {
                // Time is floored to whole seconds and sent with the verb given to Open. For
                // example, 95.8 s is reported as "95".
                TimeSpan objTimespan = DateTime.Now.Subtract(_objStartDateTime);
                SetTimeSpent(Math.Floor(objTimespan.TotalSeconds).ToString(), _objVerb, FunctionOrderMapping.Product.ToLower());
                Visible = false;
            }
        }

        #endregion

    }
}
