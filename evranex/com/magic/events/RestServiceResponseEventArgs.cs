/*
 * Event arguments holding an untyped Response object and a Delegate with no fixed signature.
 */
using System;

namespace evranex.com.magic.events
{
    public class RestServiceResponseEventArgs : EventArgs
    {
        public object Response { get; set; }

        public Delegate OnCompleteHandler { get; set; }
    }
}
