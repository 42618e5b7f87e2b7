/*
 * Provides file helpers and resource deletion for the product resources manager. Copy and delete
 * run only when the source file exists, and whole files are read into byte arrays, with read
 * failures logged. Deletion parses a JSON request on the UI dispatcher, first stops and releases
 * any media player, then hands the request to a handler chosen by resourceType. It reports a
 * success or failure JSON through InvokeReaderMethodWithProductResourceData when that event has
 * subscribers.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    public partial class ProductResourcesManager
    {
        #region FILE_OPERATIONS
        /// <summary>
        /// A missing source is silently skipped; File.Copy without overwrite throws if the
        /// destination already exists.
        /// </summary>
        private void CopyFile(string sourceFileName, string destFileName)
        {
            if (File.Exists(sourceFileName))
                File.Copy(sourceFileName, destFileName);
        }

        private void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }
        #endregion

        public byte[] GetBlobData(string filePath)
        {
            try
            {
                FileStream fileStream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                BinaryReader fileReader = new BinaryReader(fileStream);

                // Reads the whole file in one call, sized from the stream length.
                byte[] bytes = fileReader.ReadBytes((int)fileStream.Length);

                fileStream.Close();
                fileReader.Close();

                return bytes;
            }
            catch (System.Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : GetBlobData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            // Any failure yields an empty array rather than null, so callers cannot tell a failed
            // read from an empty file.
            return new byte[0];
        }

        public void DeleteResourceFile(string strData)
        {
            bool bDeleteSuccess = false;
            dynamic objDynamic = null;
            // The whole deletion runs synchronously on the application's UI dispatcher thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                try
                {
                    if (objMediaPlayer != null)
                    {
                        _iPlayAudioResourceType = 0;
                        objMediaPlayer.Stop();
                        // Unhooking MediaEnded keeps background_MediaEnded from firing for a
                        // player that is being closed.
                        objMediaPlayer.MediaEnded -= new EventHandler(background_MediaEnded);
                        objMediaPlayer.Close();
                        objMediaPlayer = null;
                    }

                    objDynamic = JsonConvert.DeserializeObject(strData);

                    // Only resourceType 1 or 2 reaches a handler; any other value leaves
                    // bDeleteSuccess false, so failure is reported.
                    if (objDynamic.resourceType.Value.Equals(1))
                        bDeleteSuccess = PerformActionForResourceTypeOne(objDynamic);
                    else if (objDynamic.resourceType.Value.Equals(2))
                        bDeleteSuccess = PerformActionForResourceTypeTwo(objDynamic);
                }
                catch (System.Exception e)
                {
                    bDeleteSuccess = false;
                    HandleException.ExceptionLogging(Config.LogFile, "ProductResourcesManager : DeleteResourceFile() " + e.Message, e.StackTrace, Config.WriteLog);
                }
                finally
                {
                    // Copying the event to a local keeps the null check and the call on the same
                    // handler list.
                    var readerResponseEventHandler = InvokeReaderMethodWithProductResourceData;
                    if (readerResponseEventHandler != null)
                    {
                        // Invoke the event handler.
                        ReaderResponseEventArgs readerResponseEventArgs = new ReaderResponseEventArgs() { Data = (bDeleteSuccess ? "{\"object\":{\"code\":200,\"diagMessage\":\"Success\"}}" : "{\"object\":{\"code\":404,\"diagMessage\":\"Failure\"}}"), ResponseFunction = (objDynamic != null ? (System.String)objDynamic.responseFunction : null) };
                        // Sends code 200 on success and 404 otherwise, echoing the request's
                        // responseFunction, or null when parsing failed.
                        readerResponseEventHandler(this, readerResponseEventArgs);
                    }
                }
            });
        }
    }
}
