using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.utils;

using Microsoft.Win32;

namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// Video is shown inside the app. Open announces Component.VIDEO and sets Visible, so the hide
    /// handler later reports time spent.
    /// </summary>
    public class VideoManager : ExternalComponent
    {
        #region Data

        private static VideoManager _objInstance = null;
        private DateTime _objStartDateTime;
        private string _strSource;
        #endregion

        #region CTOR

        private VideoManager() : base(Component.VIDEO)
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("VideoManager can be instantiated only once");
            }
            // PType is fixed once because Open never sets it.
            PType = ProductType.VIDEO;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the global single VideoManager instance.
        /// </summary>
        public static VideoManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new VideoManager();
                }
                return _objInstance;
            }
        }

        public string Source { get { return _strSource; } private set { _strSource = value; RaisePropertyChanged("Source"); } }

        #endregion

        #region Other Methods

        /// <summary>
        /// Opens the product with the given ID.
        /// </summary>
        public bool Open(String strProductID, string strProductTitle, string strVideoFileToLaunch)
        {
            ID = strProductID;
            Title = strProductTitle;

            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText(MagicStrings.PLEASE_WAIT_MSG);
            PopupViewModel.Instance.DisplayMessagePopup = true;

            PopupViewModel.Instance.ShowAnimation = true;


            Thread thread = new Thread(delegate()
            {
                // Unlike PDF and audio, nothing slow runs here and there is no pause.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    // Source changes on the UI thread, before Visible, so the player bound to it
                    // has the video when it shows and plays (a change from another thread reaches
                    // the binding only later, at DataBind priority).
                    Source = strVideoFileToLaunch;
                    _objStartDateTime = DateTime.Now;

                    SetAttempted(FunctionOrderMapping.Product.ToLower());

                    // ShowComponent runs before Visible is set, so other components hide and
                    // report their time first.
                    ComponentViewManager.ShowComponent(this.Type);
                    Visible = true;
                    PopupViewModel.Instance.DisplayMessagePopup = false;
                }));

            });
            thread.Start();
            // This always returns true, before the UI work has run.
            return true;
        }

        #endregion

        #region Base Class Overrides

        internal override void OnShowComponentEvent(object sender, ShowComponentEventArgs e)
        {
            if (e.Type != Type && Visible)
            {
                TimeSpan objTimespan = DateTime.Now.Subtract(_objStartDateTime);
                // Time is floored to whole seconds and reported with the verb Read.
                SetTimeSpent(Math.Floor(objTimespan.TotalSeconds).ToString(), Analytics.Verbs.Read, FunctionOrderMapping.Product.ToLower());
                this.Visible = false;
            }
        }

        #endregion

        private bool IsVLCPlayerInstalled()
        {
            // This checks for the VideoLAN.VLCPlugin key under HKEY_CLASSES_ROOT; its presence is
            // taken as installed.
            const string strKeyName = "VideoLAN.VLCPlugin";

            RegistryKey objRegKey = Registry.ClassesRoot.OpenSubKey(strKeyName);
            if (objRegKey != null)
            {
                objRegKey.Close();
                return true;

            }
            return false;
        }
    }
}
