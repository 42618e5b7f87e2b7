/*
 * Singleton task that starts an annotation sync with the server. Execute does nothing when the
 * network is down. Otherwise it asks AnnotationsManager to sync on the UI thread, and
 * OnExecutionComplete then sends the end-of-run signal.
 */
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
            if (Network.IsAvailable)
            {
                // Dispatcher.Invoke is synchronous, so the worker thread waits until
                // AutoSynchronizeAnnotationDataWithServer returns on the UI thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    AnnotationsManager.Instance.AutoSynchronizeAnnotationDataWithServer();
                }));
            }            
        }

        /// <summary>
        /// The run has ended: the handler gets a string, as AnalyticsSynchronizer's does, and
        /// AnnotationsManager.OnCallBack starts its timer again on it.
        /// </summary>
        protected override void OnExecutionComplete()
        {
            if (_onCompleteHandler != null)
                _onCompleteHandler.DynamicInvoke("SyncComplete");
        }
    }
}
