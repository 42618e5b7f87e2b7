using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using evranex.com.magic.vm;
using evranex.com.utils;

namespace evranex.com.magic.backgroundTasks
{
    internal class AnnotationsSynchronizer : BackgroundTask<object>
    {
        private static AnnotationsSynchronizer _objInstance;

        private AnnotationsSynchronizer()
        {
        }

        public static BackgroundTask<object> Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AnnotationsSynchronizer();
                }
                return _objInstance;
            }
        }

        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // When offline, the run does nothing. Annotations wait for the next scheduled run.
            if (Network.IsAvailable)
            {
                // Invoke blocks the worker until the sync finishes on the UI thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    AnnotationsManager.Instance.AutoSynchronizeAnnotationDataWithServer();
                }));
            }            
        }
    }
}
