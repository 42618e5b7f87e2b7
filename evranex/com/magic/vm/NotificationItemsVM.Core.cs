using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// The notifications list: it receives the server's notifications reply, keeps the items and
    /// the unread count the popup shows, sends read marks, and fetches again every ten minutes.
    /// </summary>
    public partial class NotificationItemsVM : ObservableObject
    {
        private static NotificationItemsVM _objInstance;
        private readonly ServiceManager _objServiceManager = ServiceManager.Instance;
        private DispatcherTimer _objTaskRepeater;
        private int _iUnreadNotifications;
        private bool _bNotificationPopUpIsOpen;
        private bool _bNotificationPopUpVisibility;

        private NotificationItemsVM()
        {
            _objServiceManager.NotificationsResponseReceived += OnNotificationsResponseReceived;
        }

        public static NotificationItemsVM Instance
        {
            get { return _objInstance ?? (_objInstance = new NotificationItemsVM()); }
        }

        public ObservableCollection<NotificationItemVM> Notifications { get; } = new ObservableCollection<NotificationItemVM>();

        public int UnreadNotifications
        {
            get { return _iUnreadNotifications; }
            set
            {
                _iUnreadNotifications = value;
                RaisePropertyChanged("UnreadNotifications");
            }
        }

        public bool NotificationPopUpIsOpen
        {
            get { return _bNotificationPopUpIsOpen; }
            set
            {
                _bNotificationPopUpIsOpen = value;
                RaisePropertyChanged("NotificationPopUpIsOpen");
            }
        }

        public bool NotificationPopUpVisibility
        {
            get { return _bNotificationPopUpVisibility; }
            set
            {
                _bNotificationPopUpVisibility = value;
                RaisePropertyChanged("NotificationPopUpVisibility");
            }
        }

        /// <summary>
        /// True while the list is being dragged by touch, so the touch that ends the drag does not
        /// open an item.
        /// </summary>
        public bool NotificationManipulation { get; set; }

        public void GetNotifications()
        {
            _objServiceManager.GetNotifications(LoginVM.Instance.UserName, LoginVM.Instance.Token);
        }

        /// <summary>
        /// A reply that carries notifications replaces the list: an array goes item by item, a
        /// single object (it has no Count) as one item. Any other reply, such as the {"code": 0}
        /// that stands for an empty cache, leaves the list as it is. Either way the repeater starts
        /// again for the next fetch.
        /// </summary>
        public void ProcessNotificationsResponse(dynamic dynObj)
        {
            try
            {
                if (dynObj != null && dynObj.notifications != null)
                {
                    Notifications.Clear();
                    UnreadNotifications = 0;
                    if (dynObj.notifications.Count != null)
                    {
                        HandleNotificationsResponseWhenCountNotNull(dynObj);
                    }
                    else
                    {
                        HandleNotificationsResponseWhenCountNull(dynObj);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProcessNotificationsResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            StartTaskRepeater();
        }

        /// <summary>
        /// Tells the server that notification strID is read, or all of them when strID is null.
        /// Offline nothing is sent.
        /// </summary>
        public void SendReadStatus(string strID)
        {
            if (!Network.IsAvailable)
            {
                return;
            }

            // The reply handler unsubscribes itself, so each request subscribes it again.
            _objServiceManager.NotificationReadStatusUpdatedResponseReceived += OnNotificationReadStatusUpdatedResponseReceived;
            if (strID == null)
            {
                _objServiceManager.UpdateNotificationMarkasAllReadStatus(LoginVM.Instance.UserName, LoginVM.Instance.Token);
            }
            else
            {
                _objServiceManager.UpdateNotificationItemReadStatus(LoginVM.Instance.UserName, LoginVM.Instance.Token, strID, true);
            }
        }

        /// <summary>
        /// (Re)starts the ten-minute countdown to the next fetch.
        /// </summary>
        public void StartTaskRepeater()
        {
            if (_objTaskRepeater == null)
            {
                _objTaskRepeater = new DispatcherTimer { Interval = new TimeSpan(0, 10, 0) };
                _objTaskRepeater.Tick += OnTaskRepeaterTick;
            }
            _objTaskRepeater.Stop();
            _objTaskRepeater.Start();
        }

        /// <summary>
        /// At logout: no more fetches, an empty list, the popup closed.
        /// </summary>
        public void Reset()
        {
            if (_objTaskRepeater != null)
            {
                _objTaskRepeater.Stop();
            }
            Notifications.Clear();
            UnreadNotifications = 0;
            NotificationPopUpIsOpen = false;
            NotificationPopUpVisibility = false;
        }

        private void AddNotification(NotificationItemVM objItem)
        {
            Notifications.Add(objItem);
            if (!objItem.Read)
            {
                UnreadNotifications++;
            }
        }

        /// <summary>
        /// Offline the countdown just runs again. Online it stops until the fetch's reply (or the
        /// synchronizer, while the popup is open) starts it again.
        /// </summary>
        private void OnTaskRepeaterTick(object sender, EventArgs e)
        {
            if (Network.IsAvailable)
            {
                _objTaskRepeater.Stop();
                NotificationsSynchronizer.Instance.StartTask(null, null);
            }
        }
    }
}
