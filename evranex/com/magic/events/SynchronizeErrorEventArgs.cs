using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Event to notify that Synchronize error.
    /// </summary>
    public class SynchronizeErrorEventArgs : EventArgs
    {
        //Error message
        public string Message { get; set; }

        //True if require pop up 
        public bool DisplayPopup { get; set; }
    }//end of class
}//end of namespace
