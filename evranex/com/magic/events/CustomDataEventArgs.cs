using System;

namespace evranex.com.magic.events
{
    /// <summary>
    /// Carries a command name with its data, both as plain strings.
    /// </summary>
    public class CustomDataEventArgs : EventArgs
    {
        //Data of the web app
        public string Data { get; set; }
        //Reader function to be executed
        public string Command { get; set; }
    }//end of class
}//end of namespace
