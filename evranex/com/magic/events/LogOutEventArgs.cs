/*
 * Event arguments carrying one settable Message string, null until the raiser sets it.
 */
using System;

namespace evranex.com.magic.events
{
    public class LogOutEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
