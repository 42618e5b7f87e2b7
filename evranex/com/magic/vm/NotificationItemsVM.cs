/*
 * Handles REST responses for notification requests and formats notification dates for display. A
 * read-status response triggers a session expiry when its code is 403. A notifications list
 * response is normalised through a JSON round trip, passed to ProcessNotificationsResponse, and,
 * depending on the sync state and response code, cached in CommonUtil and persisted with the login
 * data.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public partial class NotificationItemsVM : ObservableObject
    {
        private void OnNotificationReadStatusUpdatedResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // The handler detaches itself first, so it reacts only to the first response raised
            // after it is subscribed.
            _objServiceManager.NotificationReadStatusUpdatedResponseReceived -= OnNotificationReadStatusUpdatedResponseReceived;
            dynamic objResponse = e.Response;
            try
            {
                int iCode;
                // If the code cannot be parsed, TryParse leaves iCode at 0, so the session is not
                // expired.
                int.TryParse(objResponse.code.ToString(), out iCode); // handle token expired
                
                if (iCode == 403)
                {
                    LoginVM.Instance.ExpireSession();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnNotificationReadStatusUpdatedResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnNotificationsResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            string str = e.Response.ToString();
            var settings = new Newtonsoft.Json.JsonSerializerSettings()
            {
                DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
            };
            // Parsing with UTC handling and then re-serialising with the same settings means the
            // cached text below carries dates in that normalised form rather than the raw response
            // text.
            dynamic objResponse = JsonConvert.DeserializeObject<dynamic>(str, settings);
            str = JsonConvert.SerializeObject(objResponse, settings);
            // This call sits outside the try block, so its exceptions and parse errors are not
            // logged here and reach the caller.
            ProcessNotificationsResponse(objResponse);
            
            try
            {
                // The code is read from the raw response. With sync off it always caches; with
                // sync on it caches only on code 200 or 2019.
                if (SyncVM.Instance.SyncFlag == false || (SyncVM.Instance.SyncFlag == true && (((dynamic)e.Response).code.Value == 200 || ((dynamic)e.Response).code.Value == 2019)))
                {
                    CommonUtil._strNotificationsResponse = Convert.ToString(str);
                    LoginVM.Instance.SavePersistenLogInData();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnNotificationsResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private string DisplayDate(DateTime Created)
        {
            var strDateTime = new System.Text.StringBuilder();
            try
            {
                // Comparing invariant "MM/dd/yyyy" strings matches calendar days only and ignores
                // the time of day.
                string currentDayString = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                    previousDateString = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0))
                        .ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                if (Created.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) == currentDayString)
                {
                    return CommonUtil.GetActualText("NOTIFICATION_DATE_LABEL_TODAY_TEXT");
                }
                else if (Created.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) == previousDateString)
                {
                    return CommonUtil.GetActualText("NOTIFICATION_DATE_LABEL_YESTERDAY_TEXT");
                }
                else
                {
                    strDateTime.Append(Created.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DisplayDate() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            // If an exception occurred before the append, this returns an empty string.
            return strDateTime.ToString();
        }
    }
}
