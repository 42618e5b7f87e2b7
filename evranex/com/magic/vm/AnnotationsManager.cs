/*
 * Keeps per-product annotation records in a local database and keeps them in step with a server.
 * Incoming annotation JSON strings go through ConvertToProductData into ProductData records, which
 * are saved, updated or looked up through DatabaseManager; results of saves and fetches go back to
 * listeners through the SendData event. Dirty rows are joined into one JSON array and sent through
 * ServiceManager, whose two response events are subscribed once in the private constructor.
 * SyncProductDataWithServer must run before its response arrives, because the response handler
 * reads the product id and MBID it stores. A two-minute DispatcherTimer drives repeated background
 * synchronization.
 */
using evranex.com.magic.events;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.config;
using System;
using System.Collections.Generic;
using System.Web;
using evranex.com.utils;
using System.Data;
using System.Text;
using System.Windows.Threading;
using Newtonsoft.Json;
using evranex.com.magic.backgroundTasks;

namespace evranex.com.magic.vm
{
    /// <summary>
    ///  This class handles all the communication coming from Annotation.js
    /// </summary>
    public class AnnotationsManager
    {
        #region Data Member(s)

        private readonly ServiceManager _objServiceManager = ServiceManager.Instance;
        private static AnnotationsManager _objInstance;
        private readonly DatabaseManager _objDatabaseManager = DatabaseManager.Instance;
        /// <summary>
        /// Product id of the most recent SyncProductDataWithServer call; the sync response handler
        /// deletes and reinserts rows for this id, so it must be set before that response is
        /// handled.
        /// </summary>
        private string _strProductToSync;
        /// <summary>
        /// When non-empty, ConvertToProductData overwrites content_id with this value for every
        /// conversion, including local saves, updates and fetches, not only server sync rows.
        /// </summary>
        private string MBID;
        #endregion

        #region Public Event(s)
        /// <summary>
        /// Raised synchronously by SendAnnoReponse; Data holds either a transaction id or a JSON
        /// result string, and ResponseFunction names the caller's callback.
        /// </summary>
        public event EventHandler<AnnotationResponseEventArgs> SendData;
        #endregion

        #region Private Constructor(s)
        /// <summary>
        /// private constructor, because of singleton design pattern
        /// </summary>

        private AnnotationsManager()
        {
            //load the webservice
            _objServiceManager = ServiceManager.Instance;

            //Subscribe the event
            _objServiceManager.UpdateProductDataResponseRecieved += OnUpdateProductDataResponseReceived;
            // Both handlers are attached once, since the constructor runs only when the lazy
            // Instance getter first creates the object.
            _objServiceManager.SyncProductDataWithServerResponseRecieved += OnSyncProductDataWithServerResponseReceived;
        }
        #endregion

        #region Public Property(ies)

        public static AnnotationsManager Instance
        {
            // Created on first access; later accesses return the same object, so the service event
            // subscriptions are never duplicated.
            get { return _objInstance ?? (_objInstance = new AnnotationsManager()); }
        }
        #endregion
        #region WebServices Response Handler(s)
        /// <summary>
        /// event handler for the update product data response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdateProductDataResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // The finally block runs the completion callback even when parsing or the database
            // update throws, so a caller waiting on it is not left hanging.
            try
            {
                // Expected to be an array of per-item results, each with code, dirty and
                // transactionId.
                dynamic objFecthedJson = e.Response;
                List<string> strTransactionIds = new List<string>();

                //If something unexpected comes
                if (objFecthedJson != null && objFecthedJson.Count != null)
                {
                    for (int cnt = 0; cnt < objFecthedJson.Count; cnt++)
                    {
                        dynamic objResponse = objFecthedJson[cnt];

                        // Only items the server accepted with code 200 and whose dirty flag is
                        // true are collected; for example,
                        // [{code:200,dirty:true,transactionId:"t1"},{code:500,...}] yields just
                        // "t1".
                        if (objResponse.code == 200 && objResponse.dirty.Value)
                        {                            
                            strTransactionIds.Add(objResponse.transactionId.ToString());
                        }
                    }

                    // Skips the database call when nothing qualified, including an empty response
                    // array.
                    if (strTransactionIds.Count > 0)
                    {
                        _objDatabaseManager.UpdateDirtyData(strTransactionIds);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnUpdateProductDataResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                //Completion handler callback is called
                if (e.OnCompleteHandler != null)
                    e.OnCompleteHandler.DynamicInvoke();
            }
        }

        /// <summary>
        /// event handler for the sync product data response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSyncProductDataWithServerResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // The completion callback in finally runs whether or not the response could be
            // processed.
            try
            {
                dynamic objFecthedJson = e.Response;
                // The payload is nested: annotations.code is the status and annotations.object
                // holds the annotation data.
                objFecthedJson = objFecthedJson["annotations"];

                if (objFecthedJson.code == 200)
                {
                    objFecthedJson = objFecthedJson["object"];

                    //Deleting all the old data 
                    _objDatabaseManager.DeleteAllSyncedDataForProduct(_strProductToSync, LoginVM.Instance.UserName);

                    //A single annotation is wrapped into an array
                    if (objFecthedJson.Count == null)
                    {
                        // A lone object has no Count, so it is serialized, wrapped in brackets and
                        // reparsed; {"transactionId":"t1"} becomes [{"transactionId":"t1"}] and
                        // the loop below handles both shapes alike.
                        objFecthedJson = JsonConvert.DeserializeObject("[" + JsonConvert.SerializeObject(objFecthedJson) + "]");
                    }

                    for (int cnt = 0; cnt < objFecthedJson.Count; cnt++)
                    {
                        string strTempData = JsonConvert.SerializeObject(objFecthedJson[cnt]);

                        // Each item is reserialized to a string because ConvertToProductData takes
                        // JSON text; MBID set by SyncProductDataWithServer may replace content_id
                        // here.
                        ProductData objProductData = ConvertToProductData(strTempData);
                        // Rows from the server are stored with IsDirty "true", whereas local saves
                        // and updates store "false".
                        objProductData.IsDirty = true.ToString().ToLower();

                        // Items without a transaction id are dropped rather than inserted.
                        if (!string.IsNullOrEmpty(objProductData.TransactionID))
                        {
                            _objDatabaseManager.InsertDataInProductsInfoTable(objProductData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnSyncProductDataWithServerResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                if (e.OnCompleteHandler != null)
                    e.OnCompleteHandler.DynamicInvoke();
            }
        }
        #endregion
        #region Method(s)

        /// <summary>
        /// Parses one annotation JSON string and maps its fields onto ProductData; the whole JSON,
        /// minus responseFunction, is kept as Data. Example:
        /// {"transactionId":"t1","content_id":"p9","responseFunction":"cb"} with empty MBID gives
        /// TransactionID "t1", ProductID "p9", ResponseFunction "cb" and Data
        /// {"transactionId":"t1","content_id":"p9"}.
        /// </summary>
        private ProductData ConvertToProductData(string strData)
        {
            dynamic objJSON = JsonConvert.DeserializeObject(strData);

            // Set before the ProductData is built, so both ProductID and the stored Data carry the
            // MBID value.
            if(!string.IsNullOrEmpty(MBID))
                objJSON.content_id = MBID;

                    // LoginID comes from the current login, not from the JSON.
                    ProductData objProductData = new ProductData
            {
                TransactionID = objJSON.transactionId,
                LoginID = LoginVM.Instance.UserName,
                ProductID = objJSON.content_id,
                PageNum = objJSON.object_id,
                DataType = objJSON.type_id,
                CreatedData = objJSON.creationDate,
                LastModifiedDate = objJSON.modifyDate,
                Action = objJSON.action,
                IsDirty = objJSON.isDirty,
                ResponseFunction = objJSON.responseFunction
            };

            // Setting the property to null makes it serialize as the fixed fragment
            // ,"responseFunction":null, which the Replace below strips from the stored Data.
            objJSON.responseFunction = null;

            //The response function is not stored with the data
            objProductData.Data = JsonConvert.SerializeObject(objJSON).Replace(",\"responseFunction\":null", string.Empty);

            return objProductData;
        }

        /// <summary>
        /// to handle delegates
        /// </summary>
        /// <param name="strTransactionID"></param>
        /// <param name="strResponseFunction"></param>
        private void SendAnnoReponse(string strTransactionID, string strResponseFunction, JSPropertyType Type)
         {
            // Copying the event to a local keeps the null check and the invocation on the same
            // delegate list.
            var handler = SendData;

            if (handler != null)
            {
                AnnotationResponseEventArgs objAnotationResp = new AnnotationResponseEventArgs
                {
                    Data = strTransactionID,
                    ResponseFunction = strResponseFunction,
                     DataType = Type
                };
                handler(this, objAnotationResp);
            }
        }

        /// <summary>
        /// Eventhandler for the task repeater to synchronize annotations with defined time interval
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Synchronize(object sender, EventArgs e)
        {
            //Stoppping this repeater
            if (_objTaskRepeater != null)
                _objTaskRepeater.Stop();

            //check internet is available or not
            if (Network.IsAvailable)
            {
                // Marks a sync as running, which StartAutoSyncAnnotations checks before calling
                // Synchronize directly.
                _bSynchronizeInProgress = true;

                // The timer stays stopped while the synchronizer runs; OnCallBack restarts it.
                AnnotationsSynchronizer.Instance.StartTask(null, OnCallBack);
            }
            else
            {
                // Without a network the timer is restarted so the next tick tries again.
                if (_objTaskRepeater != null)
                    //Starting this repeater
                    _objTaskRepeater.Start();
            }
        }

        /// <summary>
        /// Two-minute repeater created by StartAutoSyncAnnotations; its Tick calls Synchronize.
        /// </summary>
        private DispatcherTimer _objTaskRepeater;
        /// <summary>
        /// Becomes true on the first StartAutoSyncAnnotations call and is never reset in this
        /// class.
        /// </summary>
        private bool _bProcessStarted = false;
        private bool _bSynchronizeInProgress;

        /// <summary>
        /// Restarts the repeater only when the synchronizer reports back with a string; any other
        /// value leaves the timer stopped.
        /// </summary>
        void OnCallBack(object obj)
        {
            if (obj is string)
            {
                _objTaskRepeater.Start();             
            }
        }
        
        /// <summary>
        /// Sends this user's dirty rows for one product to the server when offline reading is
        /// enabled. When it is disabled or there are no dirty rows, the completion handler runs at
        /// once instead of after a server response. If FetchDirtyData returns null or an exception
        /// is caught, the handler is not invoked here.
        /// </summary>
        public void UpdateProductDataOnServer(string strProductID, Delegate OnCompleteHandler)
        {
            try
            {
                if (Config.MReadOfflineEnabled)
                {
                    var objData = _objDatabaseManager.FetchDirtyData(LoginVM.Instance.UserName, strProductID);

                    if (objData != null)
                    {
                        var objRows = objData.Tables["ProductInformation"].Rows;
                        int iCount = objRows.Count;

                        if (iCount > 0)
                        {
                            StringBuilder sb = GetProductData(iCount, objRows);

                            // OnCompleteHandler travels with the request and is invoked by
                            // OnUpdateProductDataResponseReceived once the response is handled.
                            _objServiceManager.UpdateProductDataOnServer(sb.ToString(), LoginVM.Instance.Token, Config.Tenant, OnCompleteHandler);
                        }
                        else
                        {
                            InvokeDelegate(OnCompleteHandler);
                        }             
                    }
                }
                else
                {
                    InvokeDelegate(OnCompleteHandler);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductDataOnServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void InvokeDelegate(Delegate OnCompleteHandler)
        {
            if (OnCompleteHandler != null)
                OnCompleteHandler.DynamicInvoke();
        }

        /// <summary>
        /// Joins the Product_Data strings of the first iCount rows into one JSON array text; three
        /// rows a, b, c give "[a,b,c]", and iCount 0 gives "[]". Each cell is inserted as is, so it
        /// must already be valid JSON.
        /// </summary>
        private StringBuilder GetProductData(int iCount, DataRowCollection objRows)
        {
            StringBuilder sbProductData = new StringBuilder();

            sbProductData.Append("[");

            for (int cnt = 0; cnt < iCount; cnt++)
            {
                sbProductData.Append(objRows[cnt]["Product_Data"].ToString());

                // A comma goes after every element except the last.
                if (cnt < (iCount - 1))
                {
                    sbProductData.Append(",");
                }
            }

            sbProductData.Append("]");
            return sbProductData;
        }

        /// <summary>
        /// To Synchronize Product data with the server
        /// </summary>
        public void SyncProductDataWithServer(string strID, string mbID, string libraryType, Delegate OnCompleteHandler)
        {
            try
            {
                // Stored before the request so the response handler knows which product's rows to
                // replace.
                _strProductToSync = strID;

                // For "kea_library" the request uses mbID and MBID and _strProductToSync are set
                // to it; the later delete therefore uses mbID, and the inserted rows get mbID as
                // content_id.
                if (libraryType == "kea_library")
                {
                    MBID = strID = _strProductToSync = mbID;
                }
                else
                {
                    MBID = string.Empty;
                }

                // strID here is mbID for kea_library, otherwise the id that was passed in.
                _objServiceManager.SyncProductDataWithServer(LoginVM.Instance.UserName, strID, LoginVM.Instance.Token, OnCompleteHandler);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SyncProductDataWithServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Save annotation data in local database
        /// </summary>
        /// <param name="strData"></param>
        public void SaveDataInProductsInfoTable(string strData)
        {
            try
            {
                var objProductData = ConvertToProductData(strData);
                // Locally saved rows are stored with IsDirty "false", unlike rows pulled from the
                // server.
                objProductData.IsDirty = false.ToString().ToLower();
                DatabaseManager.Instance.InsertDataInProductsInfoTable(objProductData);

                //Send back the response to Annotator.js
                SendAnnoReponse(objProductData.TransactionID, objProductData.ResponseFunction, JSPropertyType.STRING);
            }
                
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SaveDataInProductsInfoTable() ::: " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Update annotation data in local database
        /// </summary>
        /// <param name="strData"></param>
        public void UpdateDataInProductsInfoTable(string strData)
        {
            try
            {
                // Conversion applies the same MBID override and responseFunction stripping as a
                // save.
                var objProductData = ConvertToProductData(strData);
                objProductData.IsDirty = false.ToString().ToLower();
                DatabaseManager.Instance.UpdateDataInProductsInfoTable(objProductData);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateDataInProductsInfoTable() ::: " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Fetch annotation data from local database table
        /// </summary>
        /// <param name="strData"></param>
        public void FetchDataFromProductsInfoTable(string strData)
        {
            try
            {
                // The converted record acts as the query; its DataType also picks the bookmark
                // rewrite below, and its ResponseFunction receives the result.
                var objProductData = ConvertToProductData(strData);

                DataSet dsProductData = DatabaseManager.Instance.FetchDataFromProductsInfoTable(objProductData);

                var objRows = dsProductData.Tables["ProductInformation"].Rows;
                int iCount = objRows.Count;

                StringBuilder result = new StringBuilder();

                // Brackets are added only for two or more rows: one row is returned as a bare JSON
                // object and zero rows as an empty string.
                if (iCount > 1)
                {
                    result.Append("[");
                }

                for (int resultIndex = 0; resultIndex < iCount; resultIndex++)
                {
                    //To Convert into string type
                    string strTempData = objRows[resultIndex]["Product_Data"].ToString();

                    //This is bookmark reqeust of type 1
                    if (objProductData.DataType == "1")
                    {
                        //To Derseriialize the json object
                        dynamic objJSON = JsonConvert.DeserializeObject(strTempData);

                        int iTitleNum;
                        if (Int32.TryParse(objJSON.path.ToString(), out iTitleNum))
                        {
                            objJSON.path = "bookmarkStrip_" + iTitleNum;
                            objJSON.title = "Page " + iTitleNum;
                            strTempData = JsonConvert.SerializeObject(objJSON);
                        }
                    }
                    result.Append(strTempData);
                    // Separators go between elements only, matching the bracket rule above.
                    if (resultIndex < iCount - 1)
                    {
                        result.Append(",");
                        continue;
                    }
                }

                if (iCount > 1)
                {
                    result.Append("]");
                }
                //Send back the response to Annotator.js
                SendAnnoReponse(result.ToString(), objProductData.ResponseFunction, JSPropertyType.ARRAY);

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDataFromProductsInfoTable() ::: " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        //Fetch autobookmark data with its pageTitle if available.
        public string FetchAutoBookMarkInfo(string strData)
        {
            // Stays empty when no row matches or an exception is caught.
            string strFirstResults = string.Empty;

            try
            {
                var objProductData = ConvertToProductData(strData);

                DataSet dsProductData = DatabaseManager.Instance.FetchDataFromProductsInfoTable(objProductData);

                var objRows = dsProductData.Tables["ProductInformation"].Rows;
                int iCount = objRows.Count;

                for (int resultIndex = 0; resultIndex < iCount; resultIndex++)
                {
                    //To Convert into string type
                    string strTempData = objRows[resultIndex]["Product_Data"].ToString();

                    //This is autobookmark reqeust of type 8
                    if (objProductData.DataType == "8")
                    {
                        //To Derseriialize the json object
                        dynamic objJSON = JsonConvert.DeserializeObject(strTempData);

                        // A row qualifies when type_id is 8, type is "autobookmark" and pageTitle
                        // is non-empty; each match overwrites strFirstResults, so the last
                        // matching row is returned.
                        if (HasProperty(objJSON, "type_id") && HasProperty(objJSON, "type") && HasProperty(objJSON, "pageTitle")
                            && objJSON.type_id == 8 && objJSON.type == "autobookmark" && objJSON.pageTitle != "")
                        {
                            // Builds {"transactionId":"…","pageTitle":"…"} by concatenation,
                            // inserting both values as they are.
                            strFirstResults = "{\"transactionId\":\"" + objJSON.transactionId + "\"" + ",\"pageTitle\":\"" + objJSON.pageTitle + "\"}";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchAutoBookMarkInfo() ::: " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            return strFirstResults;
        }
        /// <summary>
        /// Returns false only when indexing by name throws KeyNotFoundException; any other
        /// exception from the lookup propagates to the caller.
        /// </summary>
        public static bool HasProperty(object obj, string name)
        {
            try
            { var value = ((dynamic)obj)[name]; return true; }
            catch (KeyNotFoundException)
            { return false; }
        }

        /// <summary>
        /// Pushes dirty annotation rows from every product on the server with no completion
        /// handler, then resets the repeater.
        /// </summary>
        public void AutoSynchronizeAnnotationDataWithServer()
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // Unlike UpdateProductDataOnServer, this takes no user or product and does not
                    // check Config.MReadOfflineEnabled.
                    var objData = DatabaseManager.Instance.FetchDirtyDataOfAnnotation();

                    if (objData != null)
                    {
                        var objRows = objData.Tables["ProductInformation"].Rows;
                        int iCount = objRows.Count;

                        if (iCount > 0)
                        {
                            StringBuilder sb = GetProductData(iCount, objRows);
                            // Marking rows after the push still happens in
                            // OnUpdateProductDataResponseReceived; a null handler means nothing
                            // runs after that.
                            _objServiceManager.UpdateProductDataOnServer(sb.ToString(), LoginVM.Instance.Token, Config.Tenant, null);
                        }
                    }
                }

                if (_objTaskRepeater != null)
                {
                    // Stopping and starting the DispatcherTimer restarts its interval, so the next
                    // tick is a full two minutes away.
                    _objTaskRepeater.Stop();
                    _objTaskRepeater.Start();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AutoSunchronizeAnnotationDataWithServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Starts or restarts the background sync cycle. On first use it creates the two-minute
        /// repeater and runs a sync at once; later calls with no sync flagged as running just run
        /// Synchronize again.
        /// </summary>
        public void StartAutoSyncAnnotations()
        {
            // The timer is stopped first so a tick cannot fire Synchronize while this call starts
            // one.
            if (_objTaskRepeater != null)
                _objTaskRepeater.Stop();

            if (_bProcessStarted && !_bSynchronizeInProgress)
            {
                Synchronize(null, null);
            }
            else
            {
                // Reached on the first call, or when a sync is still flagged in progress; in that
                // case a new timer replaces the one held in the field.
                _bProcessStarted = true;//To prevent the method called multiple times unless and until it is completely done
                _objTaskRepeater = new DispatcherTimer { Interval = new TimeSpan(0, 2, 0) };
                _objTaskRepeater.Tick += Synchronize;

                // The first sync runs immediately rather than waiting for the first two-minute
                // tick.
                Synchronize(null, null);
            }
        }
        #endregion
    }
}
