using evranex.com.magic.enums;
using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Represents component eventargument for open/close
    /// </summary>
    public class ShowComponentEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public Component Type { get; set; }
    }//end of class
}//end of namespace
