using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// CloseBrowser defaults to false, so the flag must be set explicitly.
    /// </summary>
    public class MReadBrowserEventArgs : EventArgs
    {
        //Close browser event
        public bool CloseBrowser { set; get; }
    }//end of class
}//end of namespace
