using evranex.com.magic.vo;
using System;

namespace evranex.com.magic.events
{
    public class ProductInfoReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Product Count
        /// </summary>
        public int ProductsCount
        {
            // Defaults to zero; nothing here prevents negative values.
            set;
            get;
        }
    }//end of class
}//end of namespace
