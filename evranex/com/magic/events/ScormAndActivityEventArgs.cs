/*
 * Event arguments carrying four settable strings: two CloudFront values, a primary domain and a
 * launch URL, none validated.
 */
using System;

namespace evranex.com.magic.events
{
    public class ScormAndActivityEventArgs : EventArgs
    {
        public string CloudFrontKey { get; set; }

        public string CloudFrontDomain { get; set; }

        public string PrimaryDomainValue { get; set; }

        public string ScormAndActivityLaunchURL { get; set; }
    }//end of class

}//end of namespace
