using evranex.com.magic.vo;
using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// This arguments is used to notify or hold the productInfo.This is mainly used in the event raised when any new product is added to the libray.
    /// </summary>
    public class ProductAddedEventArgs : EventArgs
    {
        /// <summary>
        /// ProductInfo
        /// </summary>
        public Product Data { get; set; }
    }//end of class
}//end of namespace
