/*
 * Sends stored learning-activity records to the analytics service and watches the login session.
 * Execute loads the stored rows into _objTransactions. SendTransactionData then posts the head
 * record and passes the parsed reply to OnResponseReceived, which pops that head and deletes the
 * database row only for an accepted reply. The same _onCompleteHandler gets each confirmed
 * TinCanTransaction and, at the end of a run, the string "SyncComplete", so it must tell the two
 * apart by type. The constructor subscribes to heartbeat replies, and a reply that reports a dead
 * session logs the user out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.utils;
using evranex.com.magic.vo;
using System.Text;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;

namespace evranex.com.magic.backgroundTasks
{
    /// <summary>
    /// Sends stored learning-activity records one per request. The next record goes after each
    /// reply, so the queue drains one record per round trip. A record leaves the database only
    /// when the server confirms it.
    /// </summary>
    class AnalyticsSynchronizer : BackgroundTask<object>
    {
        /// <summary>
        /// Work queue for one run; the record being sent is always at index 0. Each Execute
        /// rebuilds it from the database, so a record dropped from it without confirmation comes
        /// back on the next run.
        /// </summary>
        private List<TinCanTransaction> _objTransactions;
        private static AnalyticsSynchronizer _objInstance;

        private AnalyticsSynchronizer()
        {
            _objTransactions = new List<TinCanTransaction>();
            // The subscription is made in the private constructor, so it happens once for each
            // instance that Instance creates.
            ServiceManager.Instance.OnHeartbeatResponseReceived += OnHeartbeatResponseReceived;
        }

        public static BackgroundTask<object> Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new AnalyticsSynchronizer();
                }
                return _objInstance;
            }
        }

        protected override void Execute(BackgroundWorker worker, DoWorkEventArgs e)
        {
            DataSet dsT = DatabaseManager.Instance.FetchAllAnalyticsData();
            AddTinCanDataToTransactionsList(dsT);
            // Sending loops until the list is empty or a send stops. The heartbeat check runs only
            // after that.
            SendTransactionData();
            if (Config.HeartbeatCallBackAvailable)
            {
                ServiceManager.Instance.CheckHeartbeat(LoginVM.Instance.Token);
            }
        }

        /// <summary>
        /// This replaces the queue instead of adding to it, so records left from a previous run are
        /// not queued again on top of the fresh fetch. With no tables the old list is kept; when
        /// tables exist, one named ProductTinCanInformation must be among them.
        /// </summary>
        protected void AddTinCanDataToTransactionsList(DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0)
            {
                DataRowCollection rows = ds.Tables["ProductTinCanInformation"].Rows;
                _objTransactions = new List<TinCanTransaction>();

                foreach (DataRow r in rows)
                {
                    if (r["Transaction_id"] != null)
                    {
                        TinCanTransaction objTransaction = new TinCanTransaction();
                        objTransaction.ID = r["Transaction_id"].ToString();
                        objTransaction.Data = r["TinCanObject"].ToString();
                        objTransaction.AdditionalInfo = r["additionalInfo"].ToString();
                        _objTransactions.Add(objTransaction);
                    }
                }
            }
        }

        private void SendTransactionData()
        {
            try
            {
                // Read-only mode leaves every record in the database and returns without the
                // "SyncComplete" signal.
                if (Config.ReadOnlyMode)
                {
                    return;
                }
                while (_objTransactions.Count > 0)
                {
                    // Always the head of the list. OnResponseReceived removes it before the next
                    // pass; a record with no data, or with data that is not JSON, is skipped here,
                    // so it cannot hold back the records after it.
                    TinCanTransaction objTransaction = _objTransactions[0];
                    if (objTransaction.Data != "null" && !string.IsNullOrEmpty(objTransaction.Data))
                    {
                        dynamic stuff;
                        try
                        {
                            // Parsing twice accepts a record stored as a JSON string that holds
                            // the statement: the first pass yields that string, whose ToString is
                            // the inner text, and the second pass parses it into the object to
                            // send. A record stored as a plain JSON object comes through the first
                            // pass as itself and is simply parsed again.
                            stuff = JsonConvert.DeserializeObject(JsonConvert.DeserializeObject(objTransaction.Data).ToString());
                        }
                        catch (JsonException)
                        {
                            _objTransactions.Remove(objTransaction);
                            continue;
                        }
                        // The request body is the re-serialized object, not the stored text.
                        byte[] data = Encoding.UTF8.GetBytes(stuff.ToString());
                        // An invalid URL ends the run with the list untouched and no
                        // "SyncComplete" signal, and the records stay in the database.
                        if (CommonUtil.IsValidURI(Config.AnalyticsURL.Replace("[TOKEN]", LoginVM.Instance.Token)))
                        {

                            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(Config.AnalyticsURL.Replace("[TOKEN]", LoginVM.Instance.Token));
                            // The timeout is 15 seconds. A timeout comes back as a WebException
                            // with no response, which HandleWebException treats as the end of the
                            // run.
                            web.Timeout = 15000;
                            web.Method = "POST";
                            web.ContentType = "application/json";
                            Stream sr = web.GetRequestStream();
                            sr.Write(data, 0, data.Length);
                            sr.Close();

                            StreamReader reader = new StreamReader(web.GetResponse().GetResponseStream());
                            string text = reader.ReadToEnd();
                            dynamic dynObj = JsonConvert.DeserializeObject(text);

                            // This must run before the next loop pass, because this call removes
                            // the head record; the loop only advances through it.
                            OnResponseReceived(dynObj);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        _objTransactions.Remove(objTransaction);
                    }
                }
                OnTaskComplete();
            }
            catch (WebException webex)
            {
                // Only WebException is caught. A reply that is not JSON propagates out of Execute.
                HandleWebException(webex);
            }
        }

        private void HandleWebException(WebException ex)
        {
            // A null response means no HTTP status was received, as with a timeout or a failed
            // connection.
            HttpWebResponse errorResponse = ex.Response as HttpWebResponse;

            if (errorResponse != null)
            {
                if (errorResponse.StatusCode == HttpStatusCode.MethodNotAllowed && Config.AnalyticsURL.StartsWith("http://"))
                {
                    // The head record was not removed, so the same record is resent against the
                    // updated domain. Once on https a further 405 ends the run.
                    Config.UpdateServicesPrimaryDomain();
                    SendTransactionData();
                }
                else
                {
                    // Any other status ends the run, and the unsent records stay in the database.
                    OnTaskComplete();
                }
            }
            else
            {
                OnTaskComplete();
            }
        }

        /// <summary>
        /// The head is popped before the reply is read, so a reply that lacks object, code or
        /// diagMessage still advances the queue. The exception is logged, and the record is tried
        /// again from the database on the next run. For example, code 200 with "Statement Saved"
        /// lowercases to contain "save" and deletes the row. Code 1305 with "Duplicate entry" also
        /// deletes it. Code 200 with any other message drops the record from the list but keeps the
        /// row.
        /// </summary>
        private void OnResponseReceived(dynamic dynObj)
        {
            try
            {
                TinCanTransaction objTransaction = _objTransactions[0];
                _objTransactions.Remove(objTransaction);
                dynObj = dynObj["object"];

                int iCode = dynObj.code;
                if (iCode == 200 || iCode == 1305)
                {
                    string strDiagMessage = dynObj.diagMessage.ToString().ToLower();
                    if (strDiagMessage.IndexOf("save") > -1 || strDiagMessage.IndexOf("duplicate") > -1)
                    {
                        DatabaseManager.Instance.DeleteTinCanTransaction(objTransaction.ID);
                        _onCompleteHandler?.DynamicInvoke(objTransaction);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AnalyticsSynchronizer ==> OnResponseReceived() " + ex.Message.ToString(), string.Empty, Config.WriteLog);
            }
        }
      
        private void OnTaskComplete()
        {
            if (_onCompleteHandler != null)
                _onCompleteHandler.DynamicInvoke("SyncComplete");
        }

        private void OnHeartbeatResponseReceived(object sender, events.RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic dynObj = e.Response;
                if (dynObj != null)
                {
                    // If sessionAlive is false, heartbeat checks are turned off first so Execute
                    // stops issuing them. The user is then told, and the logout runs through the
                    // UI dispatcher.
                    bool sessionAlive = dynObj.checkHeartbeat?.sessionAlive;
                    if (!sessionAlive)
                    {
                        Config.HeartbeatCallBackAvailable = false;
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ID_ERROR_CODE_MOBY_READ_MSG"));
                        Application.Current.Dispatcher.Invoke(() => { MainViewModel.Instance.LoginManager.Logout(false); });
                    }
                }
            }
            catch (Exception up)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AnalyticsSynchronizer.cs :: OnHeartbeatResponseReceived() " + up.Message.ToString(), up.StackTrace, Config.WriteLog);
            }
        }
    }
}
