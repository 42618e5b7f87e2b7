/*
 * Reads a file's bytes into memory, and deletes a product resource described by a JSON request,
 * then reports the outcome. Deletion runs on the UI dispatcher: it first stops and releases any
 * active media player, then hands the parsed request to a helper chosen by resourceType 1 or 2.
 * The outcome goes to InvokeReaderMethodWithProductResourceData, if anything is subscribed, with
 * the request's responseFunction.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;


namespace evranex.com.magic.vm
{
    public partial class ExploreProductResourcesManager
    {
        private byte[] GetBlobData(string filePath)
        {
            FileStream fs = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // Reads the whole file, using the stream's length as the byte count.
            byte[] buff = br.ReadBytes((int)fs.Length);
            fs.Close();
            br.Close();
            return buff;
        }

        public void DeleteResourceFile(string strData)
        {
            bool bDeleteSuccess = false;
            dynamic data = null;
            // Invoke is synchronous, so this method returns only after the result event has been
            // raised.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    if (objMediaPlayer != null)
                    {
                        _iPlayAudioResourceType = 0;
                        objMediaPlayer.Stop();
                        // Unhooking the end handler before closing stops a released player from
                        // raising further background_MediaEnded calls.
                        objMediaPlayer.MediaEnded -= background_MediaEnded;
                        objMediaPlayer.Close();
                        objMediaPlayer = null;
                    }
                    data = JsonConvert.DeserializeObject(strData);
                    // A resourceType other than 1 or 2 leaves bDeleteSuccess false, so the
                    // listener gets the 404 failure reply.
                    if (data.resourceType.Value.Equals(1))
                    {
                        bDeleteSuccess = PerformActionForResourceTypeOne(data);
                    }
                    else if (data.resourceType.Value.Equals(2))
                    {
                        bDeleteSuccess = PerformActionForResourceTypeTwo(data);
                    }
                }
                catch (Exception e)
                {
                    bDeleteSuccess = false;
                    HandleException.ExceptionLogging(Config.LogFile, "ExploreProductResourcesManager : DeleteResourceFile() " + e.Message, e.StackTrace, Config.WriteLog);
                }
                finally
                {
                    if (InvokeReaderMethodWithProductResourceData != null)
                    {
                        ReaderResponseEventArgs e = new ReaderResponseEventArgs();
                        e.Data = bDeleteSuccess ? "{\"object\":{\"code\":200,\"diagMessage\":\"Success\"}}" : "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}";
                        // data is still null when deserialization threw, so the reply then carries
                        // no response function.
                        e.ResponseFunction = data != null ? data.responseFunction : null;
                        InvokeReaderMethodWithProductResourceData(this, e);
                    }
                }
            }));
        }

    }
}
