using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public class SecurityVM
    {
        #region Fields
        private static SecurityVM _objInstance;
        private SecurityManager _objContentSecurer;
        private bool _bKeySynched;
        private bool _bKeySynching;
        #endregion //Fields
        #region Events
        public event EventHandler KeySyncProcessComplete;
        #endregion //Events
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:evranex.com.magic.vm.SecurityVM"/> class.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">
        /// Thrown when attempt has been made to instantiate multiple instances.
        /// </exception>
        private SecurityVM()
        {
            // The private constructor plus this check allow only the instance created by the
            // Instance getter.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("SecurityVM can be instantiated only once. Please use Instance getter for reference.");
            }

            Init();
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets the Singleton instance of this class.
        /// </summary>
        /// <value>
        /// Returns the Singleton instance of this class.
        /// </value>
        public static SecurityVM Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new SecurityVM();
                }

                return _objInstance;
            }
        }

        public SecurityManager ContentSecurer
        {
            get
            {
                return _objContentSecurer;
            }
        }
        #endregion //Properties

        #region Public Methods
        /// <summary>
        /// Gets the master key.
        /// </summary>
        public void GetMasterKey()
        {
            if (!Config.ReadOnlyMode && !CommonUtil._bPersistentLogIn && !Config.ReadOnlyModeDebug)
            {
                // Only one server request runs at a time; calls made while it is in flight do
                // nothing, and calls after it finished just raise the completion event again.
                // Calls before the tenant configuration has given the server's address (the
                // start's) do nothing either: the key is asked for at sign-in.
                if (!_bKeySynched && !_bKeySynching && !string.IsNullOrEmpty(Config.ServerURL))
                {
                    // Get the master key from server
                    _bKeySynched = false;
                    _bKeySynching = true;
                    ServiceManager.Instance.GetMasterKey();
                }
                else if (_bKeySynched)
                {
                    RaiseKeySyncProcessCompleteEvent();
                }
            }
            else
            {
                // Read-only, persistent login and debug read-only modes never contact the server
                // and use only the stored key.
                GetAndSetStoredKey();
                RaiseKeySyncProcessCompleteEvent();
            }
        }

        /// <summary>
        /// This method creates the decrypted file in a temp directory and returns the path of  the decrypted file to play
        /// </summary>
        /// <param name="strInputPath"></param>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public string CreateDecryptedFile(string strInputPath, string strKey, bool bRedownloaded = false)
        {
            string strTempPath = CommonUtil.GetTempFilePath(strInputPath);

            strTempPath = CreateTempFileName(strTempPath, bRedownloaded);

            try
            {
                // An existing decrypted copy is reused as is; a redownload gets a new name so the
                // fresh file is decrypted again.
                if (!File.Exists(strTempPath))
                {
                    _objContentSecurer.DeccryptFile(strInputPath, strTempPath, strKey);
                }

            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SecurityVM.cs :: CreateDecryptedFile() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }

            // The path is returned even when decryption failed, so the file may not exist.
            return strTempPath;
        }

        private string CreateTempFileName(string strFile, bool bRedownloaded)
        {
            string strNewName = default(string);
            int iIncrementTempFile = 0;
            string strDir = string.Empty, strFileName = string.Empty;
            string strExtension = Path.GetExtension(strFile);
            string strWithoutExtension = string.Empty;
            try
            {
                strFileName = Path.GetFileName(strFile);
                strDir = strFile.Replace(strFileName, "");
                strWithoutExtension = Path.GetFileNameWithoutExtension(strFile);
                DirectoryInfo info = new DirectoryInfo(strDir);

                // The counter keeps the number of the last matching file found. For "clip.mp4"
                // with "clip_TempFile_2.mp4" present, a normal call returns "clip_TempFile_2.mp4"
                // and a redownload returns "clip_TempFile_3.mp4"; with no match the suffix is 0.
                foreach (FileInfo file in info.GetFiles())
                {
                    if (file.FullName.Contains(strWithoutExtension + "_TempFile_"))
                    {
                        iIncrementTempFile = Convert.ToInt32(file.FullName.Replace(strDir, "").Replace(Path.GetFileNameWithoutExtension(strFile) + "_TempFile_", "").Replace(strExtension, ""));
                    }
                }
            }
            catch (Exception objException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SecurityVM.cs :: CreateTempFileName() " + objException.Message, objException.StackTrace, Config.WriteLog);
            }
            finally
            {
                // The name is still built when the scan or a number parse throws, using the
                // counter reached so far.
                if (bRedownloaded)
                {
                    strNewName = strDir + strWithoutExtension + "_TempFile_" + (++iIncrementTempFile).ToString() + strExtension;
                }
                else
                {
                    strNewName = strDir + strWithoutExtension + "_TempFile_" + iIncrementTempFile.ToString() + strExtension;
                }
            }

            return strNewName;
        }
        #endregion //Public Methods
        #region Private Methods
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Init()
        {
            // The same SecurityManager is handed to ServiceManager and DatabaseManager, so a key
            // set here applies to both.
            _objContentSecurer = new SecurityManager(Config.ApplicationSecurityType);

            ServiceManager.Instance.SetContentSecurer(_objContentSecurer);

            DatabaseManager.Instance.SetContentSecurer(_objContentSecurer);

            ServiceManager.Instance.OnMasterKeyReceived += new EventHandler<RestServiceResponseEventArgs>(OnMasterKeyReceived);
        }

        /// <summary>
        /// Handles the OnGetMasterKeyEvent event of the ServiceManager class.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="evranex.com.magic.events.RestServiceResponseEventArgs"/> instance containing the event data.</param>
        private void OnMasterKeyReceived(object sender, RestServiceResponseEventArgs e)
        {
            // Invoke waits for the key handling to finish on the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                bool bServerKeyReceivedFailure = false;
                string strStoredMasterKey = null;
                string strClientPublickey = null;
                int status = 0;
                try
                {
                    dynamic keyjObject = e.Response;
                    if (keyjObject != null)
                    {
                        // If the code cannot be parsed, status stays 0 and neither branch sets a
                        // key.
                        int.TryParse(keyjObject.code.ToString(), out status);

                        if (status == 200)
                        {
                            strClientPublickey = keyjObject.publicKey.ToString();
                        }
                        else if (status.Equals(7004))
                        {
                            // Code 7004 gives an empty key rather than null, so it still reaches
                            // the comparison with the current master key below.
                            strClientPublickey = "";
                        }
                    }
                    else
                    {
                        bServerKeyReceivedFailure = true;
                    }
                }
                catch (Exception objException)
                {
                    bServerKeyReceivedFailure = true;
                    HandleException.ExceptionLogging(Config.LogFile, "OnMasterKeyReceived:: " + objException.Message, objException.StackTrace, Config.WriteLog);
                }

                // A backup left by an earlier reset that did not finish is put back before the
                // stored key is read, so the key and the product records read next match each
                // other.
                RestoreOriginalAndRemoveBackupDatabase();

                try
                {
                    // This must run before ResetData, because GetProductsMetadata decrypts with
                    // whatever key this sets.
                    strStoredMasterKey = GetAndSetStoredKey();

                    string encodedServerMasterkey = _objContentSecurer.EncryptKey(strClientPublickey);

                    // A null key means the response was missing, unparsable or had a code other
                    // than 200 or 7004; then no reset runs and the stored key set above stays in
                    // use.
                    if (strClientPublickey != null && !_objContentSecurer.IsKeySameAsMasterKey(strClientPublickey) && !bServerKeyReceivedFailure)
                    {
                        //// A Reset is required as a new Key is synced from server, we need to decrypt the data with
                        //// old key and encrypt it with a new Key, also update the DB with encrypted data..

                        SetMasterKey(strStoredMasterKey, encodedServerMasterkey);
                    }
                }
                catch (Exception objException)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "SecurityVM OnMasterKeyReceived():: " + objException.Message, objException.StackTrace, Config.WriteLog);
                }

                RaiseKeySyncProcessCompleteEvent();
            }));
        }       

        /// <summary>
        /// Sets the master key.
        /// </summary>
        /// <param name="strStoredMasterKey">The string stored master key.</param>
        /// <param name="strEncodedMasterKeyFromServer">The string encoded master key from server.</param>
        private void SetMasterKey(string strStoredMasterKey, string strEncodedMasterKeyFromServer)
        {
            bool bDBKeyIsSyncedBefore = false;

            // A stored key means a Crypto row already exists, so ResetData updates that row
            // instead of inserting a new one.
            if (strStoredMasterKey != null)
            {
                bDBKeyIsSyncedBefore = true;
            }

            if (!ResetData(strEncodedMasterKeyFromServer, bDBKeyIsSyncedBefore))
            {
                //Data Clear up failed, reset the current key..
                // Set to old key itself
                _objContentSecurer.SetMasterKey(strStoredMasterKey, true);
            }
        }

        /// <summary>
        /// Gets and sets stored key.
        /// </summary>
        /// <returns>returns stored key.</returns>
        private string GetAndSetStoredKey()
        {
            string strMasterKey = null;

            // Read the key
            DataRowCollection objRows = DatabaseManager.Instance.GetMasterKey().Tables["Crypto"].Rows;
            // With no Crypto row the key stays null and null is passed to SetMasterKey.
            if (objRows.Count > 0)
            {
                strMasterKey = objRows[0]["key"].ToString();
            }

            // Set the Master key, try with the master key and check whether unlocking is successful or not.
            _objContentSecurer.SetMasterKey(strMasterKey, true);            

            return strMasterKey;
        }

        /// <summary>
        /// When an error occurred while updating the secure meta data, we restore from back up..
        /// </summary>
        private void RestoreOriginalAndRemoveBackupDatabase()
        {
            try
            {
                if (File.Exists(Config.DatabasePath + "bckup"))
                {
                    // Connections are closed first so the database file can be deleted and
                    // replaced; the short pause comes before touching the file they held.
                    DatabaseManager.Instance.CloseAllConnections();

                    System.Threading.Thread.Sleep(50);

                    File.Delete(Config.DatabasePath);

                    File.Copy(Config.DatabasePath + "bckup", Config.DatabasePath);

                    File.Delete(Config.DatabasePath + "bckup");

                    DatabaseManager.Instance.OpenConnection();
                }
            }
            catch
            {
                // A failed restore still reopens the connection so the database is not left
                // closed.
                DatabaseManager.Instance.OpenConnection();
            }
        }

        /// <summary>
        /// If new key is available from server..to avoid corrupting of existing data with a new key, we will be clearing
        /// data, and resyncing from server..
        /// </summary>
        /// <param name="strEncodedMasterKeyFromServer"></param>
        /// <returns></returns>
        private bool ResetData(string strEncodedMasterKeyFromServer, bool bUpdateKey)
        {
            bool bIsDone = false;

            try
            {
                //1. Store Meta Data in object
                var products = GetProductsMetadata();

                //2. Set the new Master key
                _objContentSecurer.SetMasterKey(strEncodedMasterKeyFromServer, true);

                //3. Encrypt DB
                System.IO.File.Copy(Config.DatabasePath, Config.DatabasePath + "bckup");

                foreach (var product in products)
                {
                    DatabaseManager.Instance.UpdateSecureProductMetaData(product);
                }

                if (!bUpdateKey)
                {
                    DatabaseManager.Instance.SaveMasterKey(strEncodedMasterKeyFromServer);
                }
                else
                {
                    DatabaseManager.Instance.UpdateMasterKey(strEncodedMasterKeyFromServer);
                }

                // The backup is removed only after every product and the key itself were written;
                // any exception before this restores the database from it instead.
                File.Delete(Config.DatabasePath + "bckup");
                bIsDone = true;
            }
            catch (Exception objException)
            {
                //Restore from the backup
                RestoreOriginalAndRemoveBackupDatabase();

                HandleException.ExceptionLogging(Config.LogFile, "SecurityVM ResetData():: " + objException.Message, objException.StackTrace, Config.WriteLog);
            }

            return bIsDone;
        }

        /// <summary>
        /// Gets the products metadata.
        /// </summary>
        /// <returns></returns>
        private System.Collections.Generic.List<Product> GetProductsMetadata()
        {
            System.Collections.Generic.List<Product> products = new System.Collections.Generic.List<Product>();
            DataSet productsData = DatabaseManager.Instance.FetchAllProducts();
            foreach (DataRow dataRow in productsData.Tables["Products"].Rows)
            {
                if (dataRow["PRODUCTID"] == null)
                {
                    continue;
                }
                Product objPeekboard = new Product { 
                    ID = dataRow["PRODUCTID"].ToString(), 
                    Name = DecodeData(dataRow["Title"].ToString()).Replace("''", "'") 
                };

                objPeekboard.Author = DecodeData(dataRow["Author"].ToString()).Replace("''", "'");
                objPeekboard.ListImagePath = DecodeData(dataRow["ListThumbnailPath"].ToString());
                objPeekboard.GridImagePath = DecodeData(dataRow["GridThumbnailPath"].ToString());
                objPeekboard.ThumbnailHeight = Convert.ToInt32(DecodeData(dataRow["ThumbnailHeight"].ToString()));
                objPeekboard.ThumbnailWidth = Convert.ToInt32(DecodeData(dataRow["ThumbnailWidth"].ToString()));
                objPeekboard.Description = DecodeData(dataRow["MetaData"].ToString()).Replace("''", "'");
                objPeekboard.ISBN10 = DecodeData(dataRow["ISBN10"].ToString());
                objPeekboard.ISBN13 = DecodeData(dataRow["ISBN13"].ToString());
                objPeekboard.ReadingLevel = DecodeData(dataRow["ReadingLevel"].ToString()).Replace("''", "'");
                objPeekboard.UDID = DecodeData(dataRow["UDID"].ToString());
                objPeekboard.ProductServerPath = DecodeData(dataRow["ProductServerPath"].ToString());
                objPeekboard.RenderMetadata = DecodeData(dataRow["RenderMetadata"].ToString());
                objPeekboard.DownloadedSize = Convert.ToDouble(DecodeData(dataRow["downloaded"].ToString()));
                objPeekboard.Type = (ProductType)Convert.ToInt32(DecodeData(dataRow["ProductType"].ToString()));
                // If these two columns cannot be read, both fall back to "0".
                try
                {
                    objPeekboard.LaunchToolId = DecodeData(dataRow["LaunchToolId"].ToString());
                    objPeekboard.LaunchToolType = DecodeData(dataRow["LaunchToolType"].ToString());
                }
                catch
                {
                    objPeekboard.LaunchToolId = "0";
                    objPeekboard.LaunchToolType = "0";
                }
                // Shown only for learning content whose launch tool type is not "sso tile",
                // compared without case.
                objPeekboard.PssUpdatePswdVisibility = objPeekboard.Type.Equals(ProductType.SSO_APP) && (!objPeekboard.LaunchToolType.ToLower().Equals("sso tile"));
                objPeekboard.ModifiedDate = DecodeData(dataRow["modified_date"].ToString());
                objPeekboard.Key = DecodeData(dataRow["ProductAuth"].ToString());
                objPeekboard.SysDate = DecodeData(dataRow["SysDate"].ToString());
                objPeekboard.SubStartDate = DecodeData(dataRow["SubStartDate"].ToString());
                objPeekboard.SubExpiryDate = DecodeData(dataRow["SubExpiryDate"].ToString());
                objPeekboard.ProductPath = DecodeData(dataRow["ProductPath"].ToString());
                // Both update flags stay false while content update notification is turned off in
                // Config.
                objPeekboard.OptionalUpdate = DecodeData(dataRow["OptionalUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                objPeekboard.ForceUpdate = DecodeData(dataRow["ForceUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                objPeekboard.KeyWords = DecodeData(dataRow["KeyWords"].ToString());
                // A value matching none of these leaves ResourceType at its default.
                if (DecodeData(dataRow["ResourceType"].ToString()).Equals(ResourceType.TEACHER_RESOURCE.ToString()))
                {
                    objPeekboard.ResourceType = ResourceType.TEACHER_RESOURCE;
                }
                else if (DecodeData(dataRow["ResourceType"].ToString()).Equals(ResourceType.CLASS_RESOURCE.ToString()))
                {
                    objPeekboard.ResourceType = ResourceType.CLASS_RESOURCE;
                }
                else if (DecodeData(dataRow["ResourceType"].ToString()).Equals(ResourceType.MY_RESOURCE.ToString()))
                {
                    objPeekboard.ResourceType = ResourceType.MY_RESOURCE;
                }

                products.Add(objPeekboard);
            }

            return products;
        }
        
        /// <summary>
        /// Decodes the data.
        /// </summary>
        /// <param name="strData">The string data.</param>
        /// <returns>an object of decoded data.</returns>
        private string DecodeData(string strData)
        {
            return _objContentSecurer.DecryptString(strData);
        }

        /// <summary>
        /// Raises the key sync process complete event.
        /// </summary>
        private void RaiseKeySyncProcessCompleteEvent()
        {
            // The flags change before handlers run, so a later GetMasterKey call does not request
            // the key again.
            _bKeySynching = false;
            _bKeySynched = true;

            if (KeySyncProcessComplete != null)
            {
                KeySyncProcessComplete(this, new EventArgs());
            }
        }
        #endregion //Private Methods
    }
}
