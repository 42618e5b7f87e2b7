using System;
using System.Collections.Generic;
using System.Windows.Input;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// One notification as the notifications list shows it; NotificationItemsVM fills it from the
    /// server's reply. Clicked marks this one read, MarkAllClicked every one in the list.
    /// </summary>
    public class NotificationItemVM : ObservableObject
    {
        /// <summary>
        /// Raised with a null sender when notifications are marked read, so the popup can dim its
        /// "mark all as read" label.
        /// </summary>
        public static event EventHandler DisableMarkAllAsRead;

        public string ID { get; set; }
        public string Type { get; set; }
        public string NotificationType { get; set; }
        public string NotificationCategory { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Created { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public bool Read { get; set; }
        public string ThumbnailPath { get; set; }
        public string ObjectID { get; set; }
        public bool DateVisibility { get; set; }
        public bool ActionVisibility { get; set; }
        public bool MessageVisibility { get; set; }

        public string NotificationSectionID { get; set; }
        public string NotificationSectionTitle { get; set; }
        public bool NotificationSectionTitleVisibility { get; set; }
        public string NotificationSectionDescription { get; set; }

        public string EntityID { get; set; }
        public string EntityTitle { get; set; }
        public string EntityAuthor { get; set; }
        public string EntityDescription { get; set; }
        public bool EntitySectionVisibility { get; set; }

        public ICommand Clicked
        {
            get { return new DelegateCommand(OnClicked, () => true); }
        }

        public ICommand MarkAllClicked
        {
            get { return new DelegateCommand(OnMarkAllClicked, () => true); }
        }

        /// <summary>
        /// Marks every notification read, in the list and in the cached notifications reply, and
        /// saves that reply with the persistent login data, so the read state outlasts a restart
        /// made before the server hears of it.
        /// </summary>
        public void UpdatePersistentDataInOfflineMode()
        {
            try
            {
                MarkListRead();
                if (string.IsNullOrEmpty(CommonUtil._strNotificationsResponse))
                {
                    return;
                }

                // Dates stay text, so the cached reply keeps the form the server sent.
                JObject objResponse = JsonConvert.DeserializeObject<JObject>(CommonUtil._strNotificationsResponse,
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                JToken objNotifications = objResponse?["notifications"];
                if (objNotifications == null)
                {
                    return;
                }

                // "notifications" is an array, or one object when there is a single notification.
                IEnumerable<JToken> lstNotifications = objNotifications is JArray ? objNotifications.Children() : new[] { objNotifications };
                foreach (JToken objNotification in lstNotifications)
                {
                    objNotification["isread"] = true;
                }
                CommonUtil._strNotificationsResponse = objResponse.ToString(Formatting.None);
                LoginVM.Instance.SavePersistenLogInData();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "NotificationItemVM :: UpdatePersistentDataInOfflineMode() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnClicked()
        {
            Read = true;
            if (NotificationItemsVM.Instance.UnreadNotifications > 0)
            {
                NotificationItemsVM.Instance.UnreadNotifications--;
            }
            NotificationItemsVM.Instance.SendReadStatus(ID);
            DisableMarkAllAsRead?.Invoke(null, EventArgs.Empty);
        }

        private void OnMarkAllClicked()
        {
            MarkListRead();
            NotificationItemsVM.Instance.SendReadStatus(null);
            DisableMarkAllAsRead?.Invoke(null, EventArgs.Empty);
        }

        private static void MarkListRead()
        {
            foreach (NotificationItemVM objItem in NotificationItemsVM.Instance.Notifications)
            {
                objItem.Read = true;
            }
        }
    }
}
