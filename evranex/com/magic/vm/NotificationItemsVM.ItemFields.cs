/*
 * Fills the display fields of one NotificationItemVM from a dynamic notification entry and from
 * the item's own Created and Title values. The entry's "entityDetail" supplies section and entity
 * fields, Created is turned into 12-hour time and date strings, and the title decides whether the
 * message shows. Created and Title must already be set on the item before the time, date and
 * visibility setters run.
 */
using System;
using System.Linq;

using Newtonsoft.Json;
using MvvmFoundation.Wpf;
using System.Web;
using System.Net.Cache;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Notifications collections
    /// </summary>
    public partial class NotificationItemsVM : ObservableObject
    {
        #region Methods

        /// <summary>
        /// With no "entityDetail" the section and entity fields are blanked and both sections are
        /// hidden; otherwise each field is copied from the detail object.
        /// </summary>
        private void UpdateEntriesFromEntityDetail(dynamic dynNotificationItem, NotificationItemVM objNotifiationItem)
        {
            dynamic entityDetail = dynNotificationItem["entityDetail"];

            if (entityDetail == null)
            {
                objNotifiationItem.NotificationSectionID = "";
                objNotifiationItem.NotificationSectionTitle = "";
                objNotifiationItem.NotificationSectionTitleVisibility = !String.IsNullOrEmpty(objNotifiationItem.NotificationSectionTitle);
                objNotifiationItem.NotificationSectionDescription = "";

                objNotifiationItem.EntityAuthor = "";
                objNotifiationItem.EntityID = "";
                objNotifiationItem.EntityTitle = "";
                objNotifiationItem.EntityDescription = "";
                objNotifiationItem.EntitySectionVisibility = !String.IsNullOrEmpty(objNotifiationItem.EntityID);
                return;
            }

            objNotifiationItem.NotificationSectionID = entityDetail.id;

            objNotifiationItem.NotificationSectionTitle = entityDetail.title;
            // The visibility is derived from the title assigned just above, so it must come after
            // that assignment.
            objNotifiationItem.NotificationSectionTitleVisibility = !String.IsNullOrEmpty(objNotifiationItem.NotificationSectionTitle);

            objNotifiationItem.NotificationSectionDescription = entityDetail.description;

            objNotifiationItem.EntityAuthor = entityDetail.entityAuthor;
            objNotifiationItem.EntityID = entityDetail.entityId;
            objNotifiationItem.EntityTitle = entityDetail.entityTitle;
            objNotifiationItem.EntityDescription = entityDetail.entityDescription;

            // Tests the serialized text of the detail for "object_id" instead of looking the key
            // up, and falls back to an empty ObjectID when it is absent.
            if (entityDetail.ToString().Contains("object_id"))
            {
                objNotifiationItem.ObjectID = entityDetail.object_id;
            }
            else
            {
                objNotifiationItem.ObjectID = string.Empty;
            }

            // The entity section shows only when an entity ID was supplied.
            objNotifiationItem.EntitySectionVisibility = !String.IsNullOrEmpty(objNotifiationItem.EntityID);
        }


        private void SetNotifiationItemTime(NotificationItemVM objNotifiationItem)
        {
            try
            {
                // Converts the 24-hour value to 12-hour form: 13 gives "1", 0 gives "12", and 12
                // stays "12" (marked PM below). For example, 13:05 becomes "01:05 PM".
                string hour = objNotifiationItem.Created.Hour > 12 ? (objNotifiationItem.Created.Hour - 12).ToString() : (objNotifiationItem.Created.Hour == 0 ? "12" : objNotifiationItem.Created.Hour.ToString());
                hour = (hour.ToString().Length == 1 ? "0" + hour : hour);
                string min = objNotifiationItem.Created.Minute.ToString();
                min = (min.ToString().Length == 1 ? "0" + min : min);
                string zone = objNotifiationItem.Created.Hour >= 12 ? "PM" : "AM";
                objNotifiationItem.Time = hour + ":" + min + " " + zone;
            }
            catch
            {
                // Any failure while formatting leaves the time blank.
                objNotifiationItem.Time = "";
            }

        }

        private void SetNotifiationItemDate(NotificationItemVM objNotifiationItem)
        {
            try
            {
                // If DisplayDate throws, the date is left blank.
                objNotifiationItem.Date = DisplayDate(objNotifiationItem.Created);
            }
            catch
            {
                objNotifiationItem.Date = "";
            }
        }

        private void SetNotifiationItemMessageVisibility(NotificationItemVM objNotifiationItem)
        {
            // The message shows only for titles equal to "collaboration" in any letter case.
            if (objNotifiationItem.Title.ToLower().Equals("collaboration"))
            {
                objNotifiationItem.MessageVisibility = true;
            }
            else
            {
                objNotifiationItem.MessageVisibility = false;
            }
        }
        #endregion
    }
}
