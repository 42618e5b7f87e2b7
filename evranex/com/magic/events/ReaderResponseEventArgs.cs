using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Same shape as AnnotationResponseEventArgs, but without a DataType field.
    /// </summary>
    public class ReaderResponseEventArgs : EventArgs
    {
        //Response data
        public string Data { get; set; }
        //Reader function to be executed
        public string ResponseFunction { get; set; }
    }//end of class

}//end of namespace
