/*
 * Event arguments carrying five independent string properties for a handler; none is checked, and
 * each stays null until assigned.
 */
using System;

namespace evranex.com.magic.events
{
    public class LaunchPdfTronEventArgs : EventArgs
    {
        public string CloudFrontValue { get; set; }

        public string PrimaryDomainValue { get; set; }

        public string PdftronParams { get; set; }

        public string ProductID { get; set; }

        public string PdftronUrl { get; set; }
    }//end of class

}//end of namespace
