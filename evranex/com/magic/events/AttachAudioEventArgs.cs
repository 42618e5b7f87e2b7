using System;

namespace evranex.com.magic.events
{
    public class AttachAudioEventArgs : EventArgs
    {
        /// <summary>
        /// A file path as text; no existence check is made here.
        /// </summary>
        public string AudioPath { get; set; }
    }//end of class
}//end of namespace
