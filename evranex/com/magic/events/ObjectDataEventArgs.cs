using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Data is typed object, so handlers must cast to the expected type.
    /// </summary>
    public class ObjectDataEventArgs : EventArgs
    {
        //Data of the web app
        public object Data { get; set; }
    }//end of class
}//end of namespace
