using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Count defaults to zero when the raiser does not set it.
    /// </summary>
    public class PurchasedProductsEventArgs : EventArgs
    {
        /// <summary>
        /// Product Count
        /// </summary>
        public int Count { get; set; }
    }//end of class

}//end of namespace
