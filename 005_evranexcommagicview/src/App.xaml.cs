using System;
using System.Windows;

namespace evranex
{
    /// <summary>
    /// The reader's start.
    /// </summary>
    public partial class App : Application
    {
        public static event EventHandler ReleaseEventsOnAppExit;

        protected override void OnExit(ExitEventArgs e)
        {
            if (ReleaseEventsOnAppExit != null)
            {
                ReleaseEventsOnAppExit(this, EventArgs.Empty);
            }
            base.OnExit(e);
        }
    }
}
