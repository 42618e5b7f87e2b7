/*
 * Singleton task that polls for notifications unless the notification pop-up is open.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using evranex.com.magic.model;
using evranex.com.magic.vm;

namespace evranex.com.magic.backgroundTasks
{
    class NotificationsSynchronizer : BackgroundTask<object>
    {
        private static NotificationsSynchronizer _objInstance;

        private NotificationsSynchronizer()
        {
        }

        public static BackgroundTask<object> Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new NotificationsSynchronizer();
                }
                return _objInstance;
            }
        }

        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // With the pop-up closed, the fetch is requested on the UI thread. With it open, the
            // worker sleeps 600000 ms (ten minutes), which blocks this task for that whole time,
            // and then restarts the repeater on the UI thread.
            if (!NotificationItemsVM.Instance.NotificationPopUpVisibility)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    ServiceManager.Instance.GetNotifications(LoginVM.Instance.UserName, LoginVM.Instance.Token);
                }));
            }
            else
            {
                Thread.Sleep(600000);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    NotificationItemsVM.Instance.StartTaskRepeater();
                }));
            }
        }
    }
}
