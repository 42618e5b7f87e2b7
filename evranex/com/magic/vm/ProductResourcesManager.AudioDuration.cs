/*
 * Both methods get an audio file's length in seconds by loading it into Windows Media Player and
 * parsing its minutes:seconds duration string. FindAudioDuration takes the path from a JSON
 * request. In its finally block it raises InvokeReaderMethodWithProductResourceData, if any
 * handler is attached, with a JSON reply: code 200 and the duration, or 404 after any exception.
 * The reply carries the request's responseFunction. FindAudioRecordingDuration takes a path
 * directly and returns -1 on failure instead.
 */
using System;
using evranex.com.magic.events;
using evranex.com.magic.model;
using WMPLib;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        #region Function to find Audio Duration
        public void FindAudioDuration(String strData)
        {
            int duration = 0;
            bool isSuccess = true;
            dynamic resObj = null;
            string file = string.Empty;
            try
            {
                resObj = Newtonsoft.Json.JsonConvert.DeserializeObject(strData);
                file = resObj.file.Value.Replace("file:///", "");
                WindowsMediaPlayer wmp = new WindowsMediaPlayer();
                string[] arrStr = wmp.newMedia(file).durationString.ToString().Split(new char[]{':'});
                // For example, "03:25" splits into "03" and "25", giving 3 * 60 + 25 = 205
                // seconds.
                duration = Convert.ToInt32(arrStr[0]) * 60;
                duration += Convert.ToInt32(arrStr[1]);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            finally
            {
                // Copying the event to a local before the null check keeps a handler that
                // unsubscribes in between from causing a null call.
                EventHandler<ReaderResponseEventArgs> evt = InvokeReaderMethodWithProductResourceData;
                if (evt != null)
                {
                    ReaderResponseEventArgs resMsg = new ReaderResponseEventArgs();
                    if (isSuccess)
                    {
                        // The duration goes out as a quoted JSON string, not a number.
                        resMsg.Data = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\",\"duration\":\""
                        + duration.ToString() + "\"}}";
                    }
                    else
                    {
                        resMsg.Data = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                    }
                    resMsg.ResponseFunction = resObj.responseFunction;
                    evt(this, resMsg);
                }
            }
        }
        #endregion

        public int FindAudioRecordingDuration(string filePath)
        {
            // Callers get -1 whenever loading or parsing fails.
            int duration = -1;
            try
            {
                WindowsMediaPlayer wmp = new WindowsMediaPlayer();
                string[] arrStr = wmp.newMedia(filePath).durationString.ToString().Split(new char[] { ':' });
                duration = Convert.ToInt32(arrStr[0]) * 60;
                duration += Convert.ToInt32(arrStr[1]);
            }
            catch (Exception) { duration = -1; }

            return duration;
        }
    }
}
