/*
 * Uploads one local file to a URL with a WebClient, and reports the result through UploadComplete
 * or UploadError. Upload clears ServerFilePath, attaches the completion handler and an optional
 * Content-Type header, and starts an asynchronous upload. An error while starting is logged and
 * raised as UploadError. The completion handler parses the server's UTF-8 JSON reply and stores
 * any fileURL in ServerFilePath. Data and Key are stored but not read here.
 */
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using evranex.com.magic.config;
using System.Collections;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public class FileUploader
    {
        public string URL { get; private set; }
        public string FilePath { get; private set; }
        public string ServerFilePath { get; private set; }
        public string ContentType { get; private set; }
        public Hashtable Data { get; private set; }
        public string Key { get; private set; }
        /// <summary>
        /// Holds the client from the latest Upload call, which Cancel and the completion handler
        /// both use.
        /// </summary>
        private WebClient _objClient;

        public event EventHandler UploadComplete;
        public event EventHandler UploadError;

        public FileUploader(string strURL, string strFilePath, string strContentType, Hashtable objData, String strKey = "")
        {
            this.URL = strURL;
            this.Key = strKey;
            this.Data = objData;
            this.FilePath = strFilePath;
            this.ContentType = strContentType;
        }

        public void Upload()
        {
            // Cleared first so that a reply which succeeds only by code 200 leaves this null, not
            // set to an earlier upload's value.
            this.ServerFilePath = null;

            try
            {
                using (WebClient objClient = this._objClient = new WebClient())
                {
                    this._objClient.UploadFileCompleted += this.OnUploadFileCompleted;
                    if (this.ContentType != null)
                    {
                        this._objClient.Headers.Add("Content-Type", this.ContentType);
                    }
                    this._objClient.UploadFileAsync(new Uri(this.URL), this.FilePath);
                }
            }
            catch (Exception objEx)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FileUploader Upload() :: " + objEx.Message, objEx.StackTrace, Config.WriteLog);
                this.ThrowUploadErrorEvent();
            }
        }

        public void Cancel()
        {
            this._objClient.CancelAsync();
        }

        private void OnUploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            this._objClient.UploadFileCompleted -= this.OnUploadFileCompleted;
            // A cancelled upload raises neither event.
            if (!e.Cancelled)
            {
                try
                {
                    string strResponse = Encoding.UTF8.GetString(e.Result);

                    // Renames every "object" key, so {"object":{"fileURL":"a.png"}} becomes
                    // {"JSONobject":{"fileURL":"a.png"}}. The check below then unwraps it, and
                    // fileURL reads "a.png".
                    strResponse = strResponse.Contains("{\"object\"") ? strResponse.Replace("{\"object\"", "{\"JSONobject\"") : strResponse;

                    dynamic objResult = JsonConvert.DeserializeObject(strResponse);
                    if (strResponse.Contains("{\"JSONobject\""))
                    {
                        objResult = objResult.JSONobject;
                    }
                    // fileURL is checked first. A reply with fileURL completes whatever its code
                    // is, code 200 without fileURL completes with ServerFilePath null, and
                    // anything else raises UploadError.
                    if (objResult.fileURL != null)
                    {
                        this.ServerFilePath = objResult.fileURL;
                        if (this.UploadComplete != null)
                        {
                            this.UploadComplete(this, new EventArgs());
                        }
                    }
                    else if (objResult.code == 200)
                    {
                        if (this.UploadComplete != null)
                        {
                            this.UploadComplete(this, new EventArgs());
                        }
                    }
                    else if (e.Error != null || (objResult.code != 200))
                    {
                        this.ThrowUploadErrorEvent();
                    }
                }
                catch (Exception objEx)
                {
                    // Failures while reading the reply, such as an unparsable body, are logged and
                    // raised as UploadError.
                    HandleException.ExceptionLogging(Config.LogFile, "FileUploader OnUploadFileCompleted() :: " + objEx.Message, objEx.StackTrace, Config.WriteLog);
                    this.ThrowUploadErrorEvent();
                }
            }
        }

        private void ThrowUploadErrorEvent()
        {
            if (this.UploadError != null)
            {
                this.UploadError(this, new EventArgs());
            }
        }
    }
}
