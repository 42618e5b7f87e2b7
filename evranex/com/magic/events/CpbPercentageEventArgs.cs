using System;

namespace evranex.com.magic.events
{
    public class CpbPercentageEventArgs : EventArgs
    {
        /// <summary>
        /// A double, so fractional values pass through; no range is enforced.
        /// </summary>
        public Double CpbPercentageValue { get; set; }
    }//end of class

}//end of namespace
