/*
 * Builds one NotificationItemVM from a dynamic response whose notifications member is read as a
 * single notification object, fills its display fields and hands it to AddNotification. Fields are
 * copied from the payload, and the message and description pass through
 * GeUpdatedtNotificationMessageOrDescription. The creation time is converted to local time and
 * formatted as a date and a 12-hour time. The optional entityDetail block either fills or blanks
 * the section, entity and object fields, which also decide their visibility flags.
 */
using evranex.com.magic.config;
using MvvmFoundation.Wpf;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;

namespace evranex.com.magic.vm
{
    public partial class NotificationItemsVM : ObservableObject
    {

        private void HandleNotificationsResponseWhenCountNull(dynamic dynObj)
        {

            NotificationItemVM notification = new NotificationItemVM()
            {

                ID = dynObj.notifications.notificationId,
                Description = dynObj.notifications.description,

                Message = dynObj.notifications.message,

                Type = dynObj.notifications.notificationType,
                Read = (bool)dynObj.notifications.isread,
                CreatedBy = dynObj.notifications.creatorUserName,
                NotificationCategory = dynObj.notifications.notificationCategory,

                Title = GetNotificationTitle(dynObj.notifications.title)

            };
            var updatedNotification = notification;
            updatedNotification.Message = GeUpdatedtNotificationMessageOrDescription(updatedNotification.Message);
            updatedNotification.Description = GeUpdatedtNotificationMessageOrDescription(updatedNotification.Description);

            // The comparison ignores case, so "Collaboration" or "COLLABORATION" shows the
            // message, while any other title hides it.
            if (updatedNotification.Title.ToLower().Equals("collaboration"))
            {
                updatedNotification.MessageVisibility = true;
            }
            else
            {
                updatedNotification.MessageVisibility = false;
            }

            updatedNotification.NotificationType = dynObj.notifications.notificationType;



            DateTime date;

            // The result of TryParse is ignored, so a value that fails to parse leaves date at
            // default(DateTime), which then goes through the same UTC-to-local conversion.
            DateTime.TryParse(dynObj.notifications.createdOn.ToString(), out date);

            // A timestamp parsed without a zone marker is treated as UTC, so ConvertTime shifts it
            // to local time; one parsed with an offset already comes back Local and is left
            // unchanged.
            if (date.Kind == DateTimeKind.Unspecified)
            {
                date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
            }
            date = TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Local);
            updatedNotification.Created = date;
            try
            {
                updatedNotification.Date = DisplayDate(updatedNotification.Created);
            }
            catch
            {
                updatedNotification.Date = "";
            }
            try
            {
                // Converts to a 12-hour clock: hour 14 becomes "2", hour 12 stays "12", and hour 0
                // stays "0", so midnight shows as "00". For example, 14:05 ends up as "02:05 PM".
                string hr = updatedNotification.Created.Hour > 12 ? (updatedNotification.Created.Hour - 12).ToString() : updatedNotification.Created.Hour.ToString();
                hr = hr.ToString().Length == 1 ? "0" + hr : hr;
                string min = updatedNotification.Created.Minute.ToString();
                min = min.ToString().Length == 1 ? "0" + min : min;
                string dayRange = updatedNotification.Created.Hour >= 12 ? "PM" : "AM";

                updatedNotification.Time = hr + ":" + min + " " + dayRange;
            }
            catch
            {
                updatedNotification.Time = "";
            }


            // When this lookup yields null, every section, entity and object field below is set to
            // empty and both visibility flags come out false.
            dynamic jsonString = dynObj["notifications"]["entityDetail"];


            if (jsonString == null)
            {
                updatedNotification.NotificationSectionID = String.Empty;
                updatedNotification.NotificationSectionTitle = String.Empty;
                updatedNotification.NotificationSectionTitleVisibility = !String.IsNullOrEmpty(updatedNotification.NotificationSectionTitle);
                updatedNotification.NotificationSectionDescription = String.Empty;

                updatedNotification.EntityAuthor = string.Empty;
                updatedNotification.EntityID = string.Empty;
                updatedNotification.EntityTitle = string.Empty;
                updatedNotification.EntityDescription = string.Empty;

                updatedNotification.EntitySectionVisibility = !String.IsNullOrEmpty(updatedNotification.EntityID);
            }
            else
            {
                updatedNotification.NotificationSectionID = jsonString.id;
                updatedNotification.NotificationSectionTitle = jsonString.title;
                updatedNotification.NotificationSectionTitleVisibility = !String.IsNullOrEmpty(updatedNotification.NotificationSectionTitle);
                updatedNotification.NotificationSectionDescription = jsonString.description;

                updatedNotification.EntityAuthor = jsonString.entityAuthor;
                updatedNotification.EntityID = jsonString.entityId;
                updatedNotification.EntityTitle = jsonString.entityTitle;
                updatedNotification.EntityDescription = jsonString.entityDescription;

                // This tests the serialized text of entityDetail rather than its keys, so
                // "object_id" appearing anywhere in it, even inside a value, selects this branch.
                if(jsonString.ToString().Contains("object_id"))
                {
                    updatedNotification.ObjectID = jsonString.object_id;
                }
                else
                {
                    updatedNotification.ObjectID = string.Empty;
                }

                // The entity section is shown only when entityId is non-empty, independently of
                // whether the section title is shown.
                updatedNotification.EntitySectionVisibility = !String.IsNullOrEmpty(updatedNotification.EntityID);
            }
            // EntityID feeds the file name, so with no entity detail the path is GridThumbnailPath
            // followed directly by the ConcatenateString result.
            updatedNotification.ThumbnailPath = Config.GridThumbnailPath + updatedNotification.EntityID + utils.CommonUtil.ConcatenateString(".", "png");
            updatedNotification.DateVisibility = true;

            // Every field is set before this call, so AddNotification receives a fully populated
            // item.
            AddNotification(updatedNotification);
        }
    }

}
