/*
 * Event arguments pairing two settable strings, Source and Data; both default to null.
 */
using System;

namespace evranex.com.magic.events
{
    public class NavigationInfoEventArgs : EventArgs
    {
        //Source
        public string Source { get; set; }
        //Data
        public string Data { get; set; }
    }
}
