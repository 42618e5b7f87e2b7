/*
 * Rewrites notification text for display and decides whether each notification row shows an
 * action. A message's embedded date, wrapped in marker tags, is cut out by GetStringInBetween,
 * parsed and reformatted by ConvertDateTimeToSystemTimeZone, and put back with the markers
 * removed. Category keys become display titles, taken from resource strings or from
 * CommonUtil.GetActualText. DicideActionVisibility clears ActionVisibility, then turns it on only
 * for known category and type pairs, partly through one helper per category.
 */
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Linq;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using System.Globalization;
using System.Windows;

namespace evranex.com.magic.vm
{
    public partial class NotificationItemsVM : ObservableObject
    {
        #region Private Method
        /// <summary>
        /// Only the first marker pair is read, but every marker and every copy of the date text is
        /// replaced. If the date cannot be parsed, the conversion returns an empty string, so the
        /// date text is deleted. If the markers are adjacent, the extracted text is empty and
        /// Replace throws on it, which falls through to the catch.
        /// </summary>
        private string GeUpdatedtNotificationMessageOrDescription(string message)
        {
            try
            {
                if (message.Contains("<DATE_START>") && message.Contains("<DATE_END>"))
                {
                    string inputDate = GetStringInBetween(message, "<DATE_START>", "<DATE_END>");
                    string formatteddate = ConvertDateTimeToSystemTimeZone(inputDate);
                    message = message.Replace("<DATE_START>", "").Replace("<DATE_END>", "").Replace(inputDate, formatteddate);
                }
            }
            catch (Exception ex)
            {
                // On any failure, the message keeps its raw date text and loses only the marker
                // tags.
                message = message.Replace("<DATE_START>", "").Replace("<DATE_END>", "");
                HandleException.ExceptionLogging(Config.LogFile, "GeUpdatedtNotificationMessageOrDescription() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return message;
        }

        private string ConvertDateTimeToSystemTimeZone(string inputDate)
        {
            // Define an array of supported date formats
            string[] supportedFormats = new string[]
            {
                "yyyy-MM-ddTHH:mm:ss",       // ISO format
                "yyyy-MM-ddTHH:mm:ssZ",
                "yyyy-MM-ddTHH:mm:ss.fffZ",
                "yyyy-MM-ddTHH:mm:ss.fff",
                "yyyy-MM-ddTHH:mm:sszzz",    // ISO format with time zone
                "MM/dd/yyyy HH:mm:ss",        // American format
                "MM/dd/yyyy hh:mm tt",
                "MM/dd/yyyy",
                "M/d/yyyy",
                "M/d/yy",
                "dd/MM/yyyy HH:mm:ss",        // European format
                "dd/MM/yyyy hh:mm tt",
                "dd/MM/yyyy",
                "d/M/yyyy",
                "d/M/yy",
                "dd-MM-yyyy HH:mm:ss",        // Another European format
                "dd-MM-yyyy hh:mm tt",
                "dd-MM-yyyy",
                "d-M-yyyy",
                "d-M-yy",
                "yyyy-MM-dd",                // ISO short date format
                "dd MMM yyyy",               // UK format
                "dd MMM yyyy HH:mm:ss",
                "dd MMM yyyy hh:mm tt",
                "dd MMMM yyyy",
                "dd MMMM yyyy HH:mm:ss",
                "dd MMMM yyyy hh:mm tt",
                "ddd, dd MMM yyyy HH:mm:ss 'GMT'", // RFC 1123 format
                "ddd, dd MMM yyyy HH:mm:ss",
                "yyyyMMdd",                   // Compact ISO date
                "yyyyMMddHHmmss",             // Compact ISO date and time
                "MMddyyyy",                   // US compact date
                "ddMMyyyy",                   // European compact date
                "HH:mm:ss",                   // Time only (24-hour)
                "hh:mm tt",                   // Time only (12-hour with AM/PM)
                "yyyy/MM/dd HH:mm:ss",        // ISO format with slashes
                "yyyy/MM/dd",
                "dd.MM.yyyy",
                "dd.MM.yyyy HH:mm:ss",
                "yyyy.MM.dd",
                "yyyy.MM.dd HH:mm:ss"
            };

            // Formats are tried with the invariant culture, and the first match wins. A value
            // whose day and month are both 12 or less therefore matches MM/dd/yyyy before
            // dd/MM/yyyy and is read month first. Time-only inputs take the current date.
            // Date-only inputs get midnight, shown as 12:00 AM.
            if (DateTime.TryParseExact(inputDate, supportedFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime parsedDate))
            {
                // The invariant culture gives English day and month names and AM/PM markers
                // whatever the system language is.
                return parsedDate.ToString("ddd, dd MMM yyyy, hh:mm tt", CultureInfo.InvariantCulture);
            }
            else if (DateTime.TryParse(inputDate, out parsedDate))
            {
                // The fallback uses the current culture's own parsing rules, so values no listed
                // format accepts may still convert.
                return parsedDate.ToString("ddd, dd MMM yyyy, hh:mm tt", CultureInfo.InvariantCulture);
            }
            // An empty result makes the caller remove the date text from the message.
            return "";
        }

        /// <summary>
        /// Returns the text between the first occurrence of each marker. If the end marker comes
        /// before the start marker, the length is negative and Substring throws, so an empty string
        /// is logged and returned. A missing start marker would shift pos1 to firstString.Length -
        /// 1; callers check for both markers first.
        /// </summary>
        private string GetStringInBetween(string str, string firstString, string lastString)
        {
            string lastindex = string.Empty;
            try
            {
                int pos1 = str.IndexOf(firstString) + firstString.Length;
                int pos2 = str.IndexOf(lastString);
                lastindex = str.Substring(pos1, pos2 - pos1);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetStringInBetween() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return lastindex;
        }

        private string GetNotificationTitle(string title)
        {
            // Matching ignores case, and a title matching no key is returned unchanged.
            // assignment, assignmentv2 and homework share one text from CommonUtil.GetActualText.
            // The other keys read Properties.Resources directly.
            if (title.ToLower().Equals("assessment")) title = Properties.Resources.NOTIFICATION_KEY_ASSESSMENT;
            else if (title.ToLower().Equals("assignment") || title.ToLower().Equals("assignmentv2") || title.ToLower().Equals("homework")) title = CommonUtil.GetActualText("NOTIFICATION_KEY_ASSIGNMENT_HOMEWORK");
            else if (title.ToLower().Equals("content")) title = Properties.Resources.NOTIFICATION_KEY_CONTENT;
            else if (title.ToLower().Equals("bulkproduct")) title = Properties.Resources.NOTIFICATION_KEY_BULKPRODUCT;
            else if (title.ToLower().Equals("product")) title = Properties.Resources.NOTIFICATION_KEY_PRODUCT;
            else if (title.ToLower().Equals("collaboration")) title = Properties.Resources.NOTIFICATION_KEY_COLLABORATION;
            else if (title.ToLower().Equals("blog")) title = Properties.Resources.NOTIFICATION_KEY_BLOG;
            else if (title.ToLower().Equals("individual")) title = Properties.Resources.NOTIFICATION_KEY_INDIVIDUAL;
            else if (title.ToLower().Equals("calendar")) title = Properties.Resources.NOTIFICATION_KEY_CALENDAR;
            return title;
        }

        private void DicideActionVisibility(NotificationItemVM item)
        {
            // The reset means every path that does not set true leaves the action hidden,
            // including unknown categories and types. NotificationCategory and NotificationType
            // must be non-null, since ToLower is called on them.
            item.ActionVisibility = false;
            switch (item.NotificationCategory.ToLower())
            {
                // Category and type are both lowered, so matching ignores case. For example,
                // Assessment with Assign-Assessment shows the action.
                case "assessment":
                    HandleAssessmentCase(item);
                    break;
                case "assignment":
                case "assignmentv2":
                    HandleAssignmentCase(item);
                    break;
                case "question":
                    HandleQuestionCase(item);
                    break;
                case "product":
                    HandleProductCase(item);
                    break;
                // Unlike the assignment category, assign-assignment does not show an action here;
                // only edit and create do.
                case "assignmentquestion":
                    switch (item.NotificationType.ToLower())
                    {
                        case "edit-assignment":
                        case "create-assignment":
                            item.ActionVisibility = true;
                            break;
                        default:
                            break;
                    }
                    break;
                // classes, group and post never set true, so their items always end with the
                // action hidden.
                case "classes":
                    if (item.NotificationType.ToLower() == "general")
                    {
                        item.ActionVisibility = false;
                    }
                    break;
                case "group":
                    if (item.NotificationType.ToLower() == "general")
                    {
                        item.ActionVisibility = false;
                    }
                    break;
                case "post":
                    switch (item.NotificationType.ToLower())
                    {
                        case "post-reject":
                        case "post-delete":
                            item.ActionVisibility = false;
                            break;
                        default:
                            break;
                    }
                    break;
                // Only these collaboration types change MessageVisibility, showing the message
                // when it has text. Other types leave whatever MessageVisibility the item already
                // had.
                case "collaboration":
                    switch (item.NotificationType.ToLower())
                    {
                        case "added_comment":
                        case "updated_comment":
                        case "deleted_comment":
                        case "created_collaboration":
                        case "updated_collaboration":
                        case "share_collaboration":
                        case "shared_collaboration":
                        case "added_image":
                        case "added_audio":
                        case "added_video":
                        case "added_youtube":
                            item.ActionVisibility = true;
                            item.MessageVisibility = !string.IsNullOrEmpty(item.Message);
                            break;
                        // A deleted collaboration has nothing to open, so its action stays hidden.
                        case "deleted_collaboration":
                            item.ActionVisibility = false;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    item.ActionVisibility = false;
                    break;
            }
        }

        /// <summary>
        /// Only product-assign and productexpiration show an action. Any other product type keeps
        /// the hidden state set by DicideActionVisibility.
        /// </summary>
        private void HandleProductCase(NotificationItemVM item)
        {
            switch (item.NotificationType.ToLower())
            {
                case "product-assign":
                case "productexpiration":
                    item.ActionVisibility = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Evaluate and feedback prompts on questions both show the action. Other question types
        /// stay hidden.
        /// </summary>
        private void HandleQuestionCase(NotificationItemVM item)
        {
            switch (item.NotificationType.ToLower())
            {
                case "evaluate-prompt":
                    item.ActionVisibility = true;
                    break;
                case "feedback-prompt":
                    item.ActionVisibility = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Create, edit, assign, evaluate and feedback on assignments all show the action. Any
        /// other assignment type stays hidden.
        /// </summary>
        private void HandleAssignmentCase(NotificationItemVM item)
        {
            switch (item.NotificationType.ToLower())
            {
                case "edit-assignment":
                case "create-assignment":
                case "assign-assignment":
                    item.ActionVisibility = true;
                    break;
                case "evaluate-assignment":
                    item.ActionVisibility = true;
                    break;
                case "feedback-assignment":
                    item.ActionVisibility = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Assign, evaluate and feedback on assessments show the action. Other assessment types
        /// keep the reset value of false.
        /// </summary>
        private void HandleAssessmentCase(NotificationItemVM item)
        {
            switch (item.NotificationType.ToLower())
            {
                case "feedback-assessment":
                    item.ActionVisibility = true;
                    break;
                case "assign-assessment":
                    item.ActionVisibility = true;
                    break;
                case "evaluate-assessment":
                    item.ActionVisibility = true;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
