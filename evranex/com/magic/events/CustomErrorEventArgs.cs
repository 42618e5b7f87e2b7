using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Event argument for Error
    /// </summary>
    public class CustomErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Lower-case name as declared; defaults to false when not set.
        /// </summary>
        public bool error { get; set; }
    }//end of class

}//end of namespace
