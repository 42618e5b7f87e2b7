using System;

namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// The MRead reader component. All open, save and hide logic comes from BaseReaderManager; this
    /// class adds only events to lock and unlock the reader screen.
    /// </summary>
    public class MReadManager : BaseReaderManager
    {
        #region Data

        private static MReadManager _objInstance = null;

        #endregion

        public event EventHandler DisplayBorderToLockSapphireScreen;
        public event EventHandler HideBorderToLockSapphireScreen;

        #region CTOR

        private MReadManager()
            : base(magic.enums.Component.MREAD_READER)
        {
            //don't allow external call. if the global instance is already created, throw exception
            if (_objInstance != null)
            {
                throw new InvalidOperationException("MReadManager can be instantiated only once");
            }
        }

        #endregion

        #region Properties

        public static MReadManager Instance
        {
            get
            {
                //create an instance only if required.
                if (_objInstance == null)
                {
                    _objInstance = new MReadManager();
                }
                return _objInstance;
            }
        }

        #endregion

        #region Public Methods

        public void BlockReaderUI()
        {
            // This only raises the event; MReadBrowserControl stops taking input. Visible is not
            // touched.
            if (DisplayBorderToLockSapphireScreen != null)
                {
                    DisplayBorderToLockSapphireScreen(this, new System.EventArgs());                    
                }
        }

        public void UnblockReaderUI()
        {
            // This is the counterpart to BlockReaderUI (MReadBrowserControl takes input again).
            if (HideBorderToLockSapphireScreen != null)
                {
                    HideBorderToLockSapphireScreen(this, new System.EventArgs());                    
                }
        }

        #endregion        
    }
}
