/*
 * Reads the playing length of an audio file named in a JSON request and sends it back as a JSON
 * status string through the InvokeReaderMethodWithProductResourceData event, tagged with the
 * request's responseFunction value.
 */
using System;
using System.Windows;
using evranex.com.magic.model;
using Newtonsoft.Json;
using evranex.com.magic.events;

namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager 
    {
        public void FindAudioDuration(String strData)
        {    
                int durationInSeconds = 0;
            bool readerResponseSuccess = true;
            dynamic jsonData = null;
            String filePath = String.Empty;
            try
            {
                jsonData = JsonConvert.DeserializeObject(strData);

                // Removing the file URL prefix leaves a plain path that newMedia can open.
                filePath = jsonData.file.Value.Replace("file:///", "");
                WMPLib.IWMPMedia mediaInfo;
                WMPLib.WindowsMediaPlayer wmPlayer;
                wmPlayer = new WMPLib.WindowsMediaPlayer();
                mediaInfo = wmPlayer.newMedia(filePath);
                // durationString is read as minutes and seconds, so "03:25" gives 3 * 60 + 25 =
                // 205 seconds.
                string[] timeSpan = mediaInfo.durationString.ToString().Split(':');
                durationInSeconds = Convert.ToInt32(timeSpan[0]) * 60;                
                durationInSeconds = durationInSeconds + Convert.ToInt32(timeSpan[1]);
            }
            catch (Exception)
            {
                // Any failure in parsing, opening or reading the duration becomes a 404 reply
                // instead of an exception.
                readerResponseSuccess = false;
            }
            finally
            {
                // Copying the handler to a local before the null check keeps an unsubscribe on
                // another thread from clearing it between check and call.
                EventHandler<ReaderResponseEventArgs> eventHandler = InvokeReaderMethodWithProductResourceData;
                if (eventHandler != null)
                {
                    ReaderResponseEventArgs eventArgs = null;
                    if (readerResponseSuccess)
                    {
                        eventArgs = new ReaderResponseEventArgs() { Data = "{\"object\":{\"code\":200,\"diagMessage\":\"Success\",\"duration\":\"" + durationInSeconds + "\"}}" };
                    }
                    else
                    {
                        eventArgs = new ReaderResponseEventArgs() { Data = "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}" };
                    }
                    eventArgs.ResponseFunction = jsonData.responseFunction;
                    eventHandler(this, eventArgs); //HANDLER FORWARDING TO READER
                }
            }
        }
    }
}
