using System;
using System.Collections.Generic;

namespace evranex.com.magic.vm.externalComponents
{
    /// <summary>
    /// This is event argument of ProblematicProcessesDetected event.
    /// 
    /// This event arg is used to chare the application name to anyone who is listening this event.
    /// </summary>
    public class ProblematicProcessesEventArgs : EventArgs
    {
        /// <summary>
        /// Problematic process list.
        /// </summary>
        public List<string> ProblematicProcessNames { get; set; }
    }
}
