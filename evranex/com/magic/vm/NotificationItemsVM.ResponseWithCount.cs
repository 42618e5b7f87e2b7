/*
 * Turns a dynamic notifications response into view models, keeping only items whose group text is
 * "external" in any letter case. Each kept item has its fields copied, its title, message and
 * description reworked by helpers, and its UTC creation time shifted to local time. It also gets a
 * thumbnail path, and is then handed to AddNotification in response order. Its date header shows
 * unless the item falls on the same calendar day as the kept item just before it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using evranex.com.magic.config;
using evranex.com.utils;
using MvvmFoundation.Wpf;

namespace evranex.com.magic.vm
{
    public partial class NotificationItemsVM : ObservableObject
    {
        private void HandleNotificationsResponseWhenCountNotNull(dynamic dynObj)
        {
            NotificationItemVM previousEntry = null;
            foreach (dynamic item in dynObj.notifications)
            {

                // Other groups are skipped and never become previousEntry, so they do not affect
                // date grouping. (The group is a JSON value, so it is read as text first.)
                if (item.notificationGroup.ToString().ToLower() == "external")
                {
                    NotificationItemVM notificationsItem = new NotificationItemVM
                    {
                        ID = item.notificationId,
                        Description = item.description,
                        Message = item.message,
                        Type = item.notificationType,
                        Read = (bool)item.isread,
                        CreatedBy = item.creatorUserName,
                        NotificationCategory = item.notificationCategory
                    };
                    // Value takes the raw value out of the dynamic title token before the helper
                    // sees it.
                    notificationsItem.Title = GetNotificationTitle(item.title.Value);

                    // Message and Description are first copied raw above, then each is passed
                    // through the same rewriting helper.
                    notificationsItem.Message = GeUpdatedtNotificationMessageOrDescription(notificationsItem.Message);
                    notificationsItem.Description = GeUpdatedtNotificationMessageOrDescription(notificationsItem.Description);
                    SetNotifiationItemMessageVisibility(notificationsItem);

                    notificationsItem.NotificationType = item.notificationType;

                    DateTime date;
                    // The parse result is ignored, so an unparsable createdOn leaves date at
                    // DateTime.MinValue.
                    DateTime.TryParse(item.createdOn.ToString(), out date);
                    // Clearing the cache makes TimeZoneInfo.Local pick up system time zone changes
                    // made while the program runs.
                    TimeZoneInfo.ClearCachedData();
                    date = TimeZoneInfo.ConvertTimeFromUtc(date, TimeZoneInfo.Local);

                    notificationsItem.Created = date;
                    SetNotifiationItemDate(notificationsItem);
                    SetNotifiationItemTime(notificationsItem);
                    UpdateEntriesFromEntityDetail(item, notificationsItem);
                    // A null or empty EntityID gives an empty path instead of a path with no name.
                    notificationsItem.ThumbnailPath = string.IsNullOrEmpty(notificationsItem.EntityID) ? "" : Config.GridThumbnailPath + notificationsItem.EntityID + CommonUtil.ConcatenateString(".", "png");

                    notificationsItem.DateVisibility = true;

                    // The first kept item always keeps its header.
                    if (previousEntry != null)
                    {
                        // Day, month and year must all match, so the same day number in another
                        // month still shows a header.
                        if (previousEntry.Created.Day.Equals(notificationsItem.Created.Day))
                        {
                            if (previousEntry.Created.Month.Equals(notificationsItem.Created.Month))
                            {
                                if (previousEntry.Created.Year.Equals(notificationsItem.Created.Year))
                                {
                                    notificationsItem.DateVisibility = false;
                                }

                            }
                        }
                    }
                    // Only the immediately preceding kept item is compared, so equal days that are
                    // not adjacent both show headers.
                    previousEntry = notificationsItem;
                    DicideActionVisibility(notificationsItem);
                    AddNotification(notificationsItem);
                }

            }
        }
    }
}
