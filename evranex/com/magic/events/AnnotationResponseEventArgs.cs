using System;

namespace evranex.com.magic.events
{
    public class AnnotationResponseEventArgs : EventArgs
    {
        //Response data
        public string Data { get; set; }

        //Reader function to be executed
        public string ResponseFunction { get; set; }

        /// <summary>
        /// Describes what kind of value Data holds; Data itself is always typed as string.
        /// </summary>
        public enums.JSPropertyType DataType { set; get; }
    }
}
