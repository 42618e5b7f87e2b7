/*
 * Synchronizes products for a single shared service object: it checks incoming product IDs against
 * the local database, downloads grid thumbnail PNG files asynchronously, and writes product and
 * filter rows once a thumbnail arrives. Control starts in GetThumbnailIdsToDownload and goes
 * either to a library-optimization path or to the normal path. From there it runs through
 * StartDownload, DownloadGridThumbnailImage and DownloadThumbnail to StartAsynchronousDownload,
 * whose completion callback either stores the product or raises UpdateImageSource. The methods
 * share _objList, the packet counters, the active downloader list and _strDownloadedProducts.
 * Errors are logged instead of rethrown, and service errors reach listeners through
 * OnSynchronizeError on the UI dispatcher.
 */
using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.vo;
using model.com.magic.model;
using System;
using System.Collections.Generic;
using System.Data;
using File = System.IO.File;
using System.Windows.Threading;
using evranex.com.utils;
using evranex.com.magic.constants;
using System.Text;
using Application = System.Windows.Application;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// Subscribers get results through these events. An event with no subscribers is null,
        /// which is why the raising sites below test for null or use ?.Invoke before calling.
        /// </summary>
        public event EventHandler<ProductAddedEventArgs> ProductAdded;
        public event EventHandler<ProductInfoReceivedEventArgs> ProductsInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnGetTokenResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> NotificationReadStatusUpdatedResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> LearnerProductsResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs>
            NotificationsResponseReceived;

        public event EventHandler<RestServiceResponseEventArgs> UpdateProductDataResponseRecieved;
        public event EventHandler<RestServiceResponseEventArgs> SyncProductDataWithServerResponseRecieved;
        public event EventHandler<RestServiceResponseEventArgs> FetchProfileImageResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnMasterKeyReceived;
        /// <summary>
        /// Raised only through SendServiceError, always on the UI dispatcher, with a message built
        /// from the error code and the current _objUserType.
        /// </summary>
        public event EventHandler<SynchronizeErrorEventArgs> OnSynchronizeError;
        public event EventHandler<RestServiceResponseEventArgs> GetGarletixCheckResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> GetCompanyResponseReceived;


        /// <summary>
        /// Raised by SendSynchronizeCompleteEvent, and only once _lstThumbailUpdate is empty.
        /// </summary>
        public event EventHandler OnSynchronizeComplete;

        public bool Syncing { get; set; }

        /// <summary>
        /// Comma-separated product IDs left by FilterOutDownloadedProducts: the IDs found in the
        /// database whose thumbnail file also exists, for example "7" or "7,12".
        /// </summary>
        private String _strDownloadedProducts;

        public event EventHandler OnExploreSynchronizeComplete;

        /// <summary>
        /// Read by DownloadProductsInPackets as the zero-based index of the next product in
        /// _objList to download.
        /// </summary>
        private int _iTotalDownloadedThumbnails = 0;
        /// <summary>
        /// Set to _iTotalDownloadedThumbnails + 1, a one-based position that is compared against
        /// _objList.Count to decide between downloading and finishing.
        /// </summary>
        private int _iTotalThumbnailsToDownload = 0;
        public event EventHandler DeleteExpiredProducts;
        public event EventHandler SavePersistentLogInData;
        public event EventHandler<LogOutEventArgs> LogOut;

        /// <summary>
        /// Holds the one instance handed out by Instance; the private constructor refuses to build
        /// a second one.
        /// </summary>
        private static ServiceManager _objInstance;
        /// <summary>
        /// Products keyed by product ID. DownloadThumbnail looks up the image URL here, and
        /// DownloadCompleted looks up the product to store.
        /// </summary>
        private readonly List<KeyValuePair<string, Product>> _objList = new List<KeyValuePair<string, Product>>();

        private readonly List<KeyValuePair<string, Product>> _objExploreProductsList =
            new List<KeyValuePair<string, Product>>();

        /// <summary>
        /// While this list has entries, SendSynchronizeCompleteEvent holds back
        /// OnSynchronizeComplete.
        /// </summary>
        private readonly List<KeyValuePair<string, Product>> _lstThumbailUpdate = new List<KeyValuePair<string, Product>>();
        private readonly List<KeyValuePair<string, Product>> currentProductList = new List<KeyValuePair<string, Product>>();
        public List<string> OfflineContentList { get; set; } = new List<string>();
        public SortType SortingType { get; set; } = Config.DefaultSortType;
        /// <summary>
        /// Keeps each downloader started by StartAsynchronousDownload from the moment it starts
        /// until DownloadCompleted removes it.
        /// </summary>
        private readonly List<DownloadFileAsyncExtended> _objWebClients = new List<DownloadFileAsyncExtended>();

        private string StrExploreUndownloadedProducts { get; set; }
        private string StrExploreDownloadedProducts { get; set; }

        private string _strSysDate = string.Empty;
        private readonly List<string> _strExploreLibraryProductIds = new List<string>();
        private string _strUserName = string.Empty;

        private SecurityManager _objContentSecurer;
        private UserType _objUserType;
        private Dictionary<string, MyResource> myResourcesDict;
        private DateTime serverDate;

        public event EventHandler HideLogInScreenEvent;
        public event EventHandler<RestServiceResponseEventArgs> GetAssessmentAssignmentCountResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> GetAssignmentV2CountResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> GetAssessmentV2CountResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> ForgetPasswordResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnProductResourcesInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnProductResourcesSubmitToTeacherInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnProducteResoureceDelete;
        public event EventHandler<RestServiceResponseEventArgs> OnFilterInfoFetched;
        public event EventHandler<RestServiceResponseEventArgs> OnUserFilterInfoFetched;
        public event EventHandler<RestServiceResponseEventArgs> OnValidateTokenResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnExternalLinkResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAnalyticsBookReadStatusReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnExploreAnalyticsBookReadStatusReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAnalyticsDetailsReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnExploreAnalyticsDetailsReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnTenantDomainConfigInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnTenantModuleConfigInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> AddFavoriteResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> RemoveFavoriteResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnRedeemCodeResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnJoinClassResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnMobyReadResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnHeartbeatResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnGetJWTTokenResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnValidateJWTTokenResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAssignmentV2FeedbackResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAssignmentV1FeedbackResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAssessmentV2FeedbackResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnSaveAssessmentOrderForUserResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> GetUserPrivacyResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> SaveUserPrivacyResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAutoAssignDataInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnAutoAssignSaveProductResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnProfileDataResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnProfileUpdateResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnProfileChangePasswordResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnPDFTronAnnotationsResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnPDFTronSyncAnnotationsResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnPDFTronFeaturesResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnPDFTronUserConfigResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnPDFTronSaveUserConfigResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnLozalizationResponseReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnDRMGetPersistentFilterInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnDRMSavePersistentFilterInfoReceived;
        public event EventHandler<RestServiceResponseEventArgs> OnPDFTronProductWebDetailsResponseReceived;

        public event EventHandler AddNotificationsToDB;

        public event EventHandler CheckForContentThemeDownload;

        public event EventHandler OnExploreProductsInfoReceived;
        public event EventHandler OnExploreLibraryProductsInfoReceived;

        public static event EventHandler OnWhiteListURLsReceived;
        public event EventHandler UpdateImageSource;
        public static event EventHandler HidePopUp;

        /// <summary>
        /// Throws InvalidOperationException if an instance already exists, so Instance is the only
        /// route to an object.
        /// </summary>
        private ServiceManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ServiceManager can only be instantiated once");
            }
        }

        /// <summary>
        /// Creates the instance on first access and returns that same object on every later access.
        /// </summary>
        public static ServiceManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new ServiceManager();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// DispatcherTimer tick handler that acts once. It stops the timer and unsubscribes itself
        /// before raising CheckForContentThemeDownload, so later ticks do not raise the event
        /// again. The sender must be a DispatcherTimer, or the cast throws.
        /// </summary>
        private void CheckNow(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= CheckNow;
            CheckForContentThemeDownload?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Filter out the already downloaded products from argument
        /// </summary>
        private void FilterOutDownloadedProducts(string strIDs)
        {
            // Compares every requested ID with every stored productId row (a nested loop). A found
            // ID whose thumbnail file is missing has its database row deleted. A found ID whose
            // file exists is added to _strDownloadedProducts, and an ID that is not found is
            // ignored. Example: strIDs "3,7,9", with rows for 3 and 7 and only 7.png on disk,
            // deletes row 3 and leaves "7". Matching is exact string equality, so " 7" does not
            // match "7". A null strIDs throws on Split.
            StringBuilder strIDsToRemove = new StringBuilder();
            DataSet objDataSet = DatabaseManager.Instance.FetchAllProducts();
            int[] intArray = new int[objDataSet.Tables["products"].Rows.Count];
            int iRow;
            int iTitleRow;
            string[] arrIDs = strIDs.Split(',');
            DataRowCollection objRows = objDataSet.Tables["products"].Rows;
            for (iRow = 0; iRow < arrIDs.Length; iRow++)
            {
                bool bFound = false;
                for (iTitleRow = 0; iTitleRow < objRows.Count; iTitleRow++)
                {
                    string strProductId = objRows[iTitleRow]["productId"].ToString();
                    if (strProductId.Equals(arrIDs[iRow]))
                    {
                        intArray[iTitleRow] = Convert.ToInt32(strProductId);
                        bFound = true;
                        break;
                    }
                }

                // Removing the row lets the row-count check in DownloadGridThumbnailImage treat
                // the product as not stored, so its thumbnail is downloaded again.
                if (!File.Exists(Config.GridThumbnailPath + arrIDs[iRow] + CommonUtil.ConcatenateString(".", "png")) 
                    && bFound)
                {
                    DeleteProduct(int.Parse(arrIDs[iRow]));
                }
                else 
                {
                    // The first match is written without a comma and later matches get a leading
                    // comma, so the result never ends with a separator.
                    if (bFound && string.IsNullOrEmpty(strIDsToRemove.ToString()))
                    {
                        strIDsToRemove.Append(arrIDs[iRow]);
                    }
                    else if (bFound && !string.IsNullOrEmpty(strIDsToRemove.ToString()))
                    {
                        strIDsToRemove.Append("," + arrIDs[iRow]);
                    }
                }
            }

            _strDownloadedProducts = strIDsToRemove.ToString();
        }

        /// <summary>
        /// Database failures are logged and swallowed, so one failed delete does not stop the ID
        /// loop in FilterOutDownloadedProducts.
        /// </summary>
        private void DeleteProduct(int id)
        {
            try
            {
                DatabaseManager.Instance.DeleteProduct(id);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProduct() " + e.Message, e.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// Shorthand that shows a popup and passes no string error code.
        /// </summary>
        private void SendServiceError(int iServiceErrorCode) 
        {
            SendServiceError(iServiceErrorCode, true);
        }

        private void SendServiceError(int iServiceErrorCode, bool bDisplayPopup)
        {
            SendServiceError(iServiceErrorCode, string.Empty, bDisplayPopup);
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so handlers run on the UI thread while the calling
        /// thread waits. Any exception, including one thrown by a handler or by the dispatcher
        /// call, is discarded, so reporting an error never throws back to the caller.
        /// </summary>
        private void SendServiceError(int iServiceErrorCode, string strErrorCode, bool bDisplayPopup)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // The delegate is copied to a local before the null test, so an unsubscribe
                    // between the test and the call cannot leave a null to invoke.
                    EventHandler<SynchronizeErrorEventArgs> handler = OnSynchronizeError;
                    if (handler != null)
                    {
                        SynchronizeErrorEventArgs objEventArgs = new SynchronizeErrorEventArgs()
                        {
                            Message = Errors.GetMessage(iServiceErrorCode, strErrorCode, _objUserType),
                            DisplayPopup = bDisplayPopup
                        };
                        handler(this, objEventArgs);
                    }
                }));
            }
            catch 
            {
                
            }
        }

        /// <summary>
        /// Hides the login screen first, then picks a flow from Config.LibraryOptimizationEnable.
        /// The optimization flow does not use strIDs or strUserName; it passes the token, 1, the
        /// class-resource type and the current SortingType. Exceptions from either flow are logged
        /// here.
        /// </summary>
        private void GetThumbnailIdsToDownload(string strIDs, string strUserName, string token)
        {
            try
            {
                HideLogInScreen();
                if (Config.LibraryOptimizationEnable)
                {
                    ProcessLibraryOptimizationFlow(token, 1, ResourceType.CLASS_RESOURCE, SortingType, null);
                }
                else
                {
                    ProcessNormalFlow(strIDs, strUserName, token);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetThumbnailIdsToDownload() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// Process Normal flow for synchronization
        /// </summary>
        public void ProcessNormalFlow(string strIDs, string strUserName, string token)
        {
            //Filter out the already downloaded products from the argument
            FilterOutDownloadedProducts(strIDs);
            // ProcessProductIDs receives the original ID list; the filtered IDs are available only
            // through _strDownloadedProducts.
            ProcessProductIDs(strIDs, strUserName, token, 0);
        }

        /// <summary>
        /// When _objList is larger than Config.ImageDownloadPacketSize, downloads run one at a time
        /// through DownloadProductsInPackets; otherwise every download starts at once. With a
        /// packet size of 20, a list of 25 goes one by one, while a list of exactly 20 starts 20
        /// parallel downloads.
        /// </summary>
        private void StartDownload()
        {
            if (_objList.Count > Config.ImageDownloadPacketSize)
            {
                DownloadProductsInPackets();
            }
            else
            {
                for (int iIndex = 0; iIndex < _objList.Count; iIndex++)
                {
                    DownloadGridThumbnailImage(_objList[iIndex].Key);
                }
            }
        }

        private void SendSynchronizeCompleteEvent()
        {
            // do not send the synchronization complete event till
            // there is no more thumbnail update left in the list.
            if (_lstThumbailUpdate.Count > 0)
                return;

            if (OnSynchronizeComplete != null)
            {
                OnSynchronizeComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Each call starts at most one download. Example: with 3 thumbnails downloaded and 10
        /// products, the target becomes 4 and _objList[3] is downloaded. When the counter passes
        /// the list length, the lists are cleared and completion is signalled. A later call moves
        /// to the next product only if _iTotalDownloadedThumbnails has been advanced in between.
        /// </summary>
        private void DownloadProductsInPackets()
        {
            try
            {
                _iTotalThumbnailsToDownload = _iTotalDownloadedThumbnails + 1;

                if (_iTotalThumbnailsToDownload <= _objList.Count)
                {
                    DownloadGridThumbnailImage(_objList[_iTotalThumbnailsToDownload - 1].Key);
                }
                else
                {
                    ClearLists();
                    OnThumbnailsDownloadComplete();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: DownloadProductsInPackets() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// Download the grid thumbnail image if it doesn't exist
        /// </summary>
        public void DownloadGridThumbnailImage(string strProductID)
        {
            try
            {
                if (Config.LibraryOptimizationEnable && !Config.GetAllContentClicked)
                {
                    if (!File.Exists(Config.GridThumbnailPath + strProductID + CommonUtil.ConcatenateString(".", "png"))
                        && Network.IsAvailable)
                    {
                        DownloadThumbnail(strProductID);
                    }
                    else
                    {
                        if (UpdateImageSource != null)
                        {
                            // The sender passed here is the product ID string, not this object.
                            UpdateImageSource(strProductID, EventArgs.Empty);
                        }
                    }
                }
                else if (DatabaseManager.Instance.FetchProductInfo(strProductID).Tables["Products"].Rows.Count <= 0)
                {
                    DownloadThumbnail(strProductID);
                }
                else
                {
                    // Invoked on the UI dispatcher because this method can be reached from a
                    // non-UI thread.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(OnProductThumbnailsDownload));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadThumbnailImage() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// Needs the product in _objList, because that is the only place the image URL is read
        /// from.
        /// </summary>
        private void DownloadThumbnail(string strProductID)
        {
            //Setup URL and local file path
            string strFilePath = Config.GridThumbnailPath + strProductID + CommonUtil.ConcatenateString(".", "png");
            string strGridThumbnailURL = string.Empty;

            //Create a directory if it doesn't exist
            if (CommonUtil.CreateDirectory(Config.GridThumbnailPath.Replace("\\ThumbNails\\","\\ThumbNails")))
            {
                //Retrieve the Grid Image URL - Start
                KeyValuePair<string, Product> objProductKeyValue = _objList.Find(objKV => objKV.Key == strProductID);
                if (objProductKeyValue.Value != null)
                {
                    strGridThumbnailURL = objProductKeyValue.Value.GridImagePath;
                }
                //Retrieve the Grid Image URL - End

                //If there is a grid image URL found, then proceed to download the same.
                if (!string.IsNullOrEmpty(strGridThumbnailURL))
                {
                    //If the grid thumbnail exists, delete it first.
                    if (File.Exists(strFilePath))
                    {
                        try
                        {
                            File.Delete(strFilePath);
                        }
                        catch (Exception ex)
                        {
                            HandleException.ExceptionLogging(Config.LogFile, "DownloadThumbnail() " + ex.Message, ex.StackTrace,
                                Config.WriteLog);
                        }
                    }
                    //Start downloading the thumbnails
                    StartAsynchronousDownload(strGridThumbnailURL, strFilePath, strProductID);
                }
                else
                {
                    // A product without an image URL is handed to the completion step as if its
                    // download had finished.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(OnProductThumbnailsDownload));
                }
            }
        }

        /// <summary>
        /// Takes the product directly from the caller instead of looking it up in _objList.
        /// DownloadCompleted still looks the ID up in _objList, so a product that exists only here
        /// is not written to the database by that handler.
        /// </summary>
        public void DownloadExploreGridThumbnailImage(string strProductID, Product product)
        {
            try
            {
                //Download the thumbnail if the product is not stored yet
                if (DatabaseManager.Instance.FetchProductInfo(strProductID).Tables["Products"].Rows.Count <= 0)
                {
                    //Setup URL and local file path
                    string strFilePath = Config.GridThumbnailPath + strProductID + CommonUtil.ConcatenateString(".", "png");
                    string strGridThumbnailURL = string.Empty;

                    //Create a directory if it doesn't exist
                    if (CommonUtil.CreateDirectory(Config.GridThumbnailPath.Replace("\\ThumbNails\\", "\\ThumbNails")))
                    {
                        //Retrieve the Grid Image URL - Start
                        strGridThumbnailURL = product.GridImagePath;
                        //Retrieve the Grid Image URL - End

                        //If there is a grid image URL found, then proceed to download the same.
                        if (!string.IsNullOrEmpty(strGridThumbnailURL))
                        {
                            //If the grid thumbnail exists, delete it first.
                            if (File.Exists(strFilePath))
                            {
                                // Unlike DownloadThumbnail, a failed delete here goes to the outer
                                // catch, and no download starts.
                                File.Delete(strFilePath);
                            }
                            //Start downloading the grid image thumbnail
                            StartAsynchronousDownload(strGridThumbnailURL, strFilePath, strProductID);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(OnProductThumbnailsDownload));
                        }

                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(OnProductThumbnailsDownload));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadThumbnailImage() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// Download Image for the bookshelf (i.e. start asynchronous download)
        /// </summary>
        private void StartAsynchronousDownload(string strURL, string strLocation, string strProductID, bool bUpdate = false)
        {
            DownloadFileAsyncExtended objDownloadManager = new DownloadFileAsyncExtended();
            objDownloadManager.DownloadProgressChanged += DownloadProgressChanged;

            if (bUpdate)
            {
                objDownloadManager.DownloadCompleted += UpdateCompleted;
            }
            else
            {
                objDownloadManager.DownloadCompleted += DownloadCompleted;
            }

            DownloadParams objParams = new DownloadParams { Uri = new Uri(strURL), Path = strLocation, ExtraInfo = strProductID };
            _objWebClients.Add(objDownloadManager);
            objDownloadManager.DowloadFileAsync(strURL, strLocation, objParams, false, true);
        }

        /// <summary>
        /// Copies the byte counts into the DownloadParams passed as the user token, so the same
        /// object carries the latest progress to whoever holds it.
        /// </summary>
        private void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                DownloadParams objParam = (DownloadParams)e.UserToken;
                objParam.TotalByte = e.TotalBytesToReceive;
                objParam.ReceivedByte = e.BytesReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// The cast of UserToken happens before the try block, so a token that is not a
        /// DownloadParams throws out of the handler without being logged.
        /// </summary>
        private void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            KeyValuePair<string, Product> objKeadValuePair = new KeyValuePair<string, Product>();
            DownloadParams objParam = (DownloadParams)e.UserToken;
            try
            {
                // Detaching both handlers and dropping the downloader from _objWebClients ends
                // this object's use of that downloader.
                DownloadFileAsyncExtended objDownloadManager = (DownloadFileAsyncExtended)sender;
                objDownloadManager.DownloadProgressChanged -= DownloadProgressChanged;
                objDownloadManager.DownloadCompleted -= DownloadCompleted;

                if (_objWebClients.IndexOf(objDownloadManager) > -1)
                {
                    _objWebClients.Remove(objDownloadManager);
                }

                // Linear search by product ID. If nothing matches, Value stays null, which sends
                // optimization mode to the else branch, where only OnProductThumbnailsDownload
                // runs.
                foreach (KeyValuePair<string, Product> objKV in _objList)
                {
                    if (objKV.Key == objParam.ExtraInfo)
                    {
                        objKeadValuePair = objKV;
                        break;
                    }
                }

                if (Config.LibraryOptimizationEnable && objKeadValuePair.Value != null
                    && !Config.GetAllContentClicked)
                {
                    if (UpdateImageSource != null)
                    {
                        // Here the sender is the product's ID property, while
                        // DownloadGridThumbnailImage passes its string argument.
                        UpdateImageSource(objKeadValuePair.Value.ID, EventArgs.Empty);
                    }
                }
                else
                {
                    if (objKeadValuePair.Value != null)
                    {
                       AddProductAndFilterInfoToDB(objKeadValuePair.Value);
                    }
                    OnProductThumbnailsDownload();
                }
            }
            catch (Exception ex)
            {
                // Outside optimization mode the completion step still runs for this product after
                // a failure, and the failure is logged.
                if(!Config.LibraryOptimizationEnable)
                {
                    OnProductThumbnailsDownload();
                }
                HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + ex.Message, ex.StackTrace,
                    Config.WriteLog);
            }
        }

        /// <summary>
        /// The modified date is set on the calling thread. The filter rows, the product row and
        /// OnProductDataRetrieved then run in that order on the UI thread, and the caller waits
        /// until they finish.
        /// </summary>
        private void AddProductAndFilterInfoToDB(Product objProduct)
        {
            UpdateModifiedDate(objProduct);
            //Please do not remove; it is required to process the product information as soon as it is downloaded.
            //Invoked using dispatcher only because the returning method is from non-UI thread

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AddFilterInfoToDB(objProduct);
                DatabaseManager.Instance.Add(objProduct);
                OnProductDataRetrieved(objProduct);
            }));
        }

        /// <summary>
        /// Only the non-optimization flow stamps the current time; in optimization mode the product
        /// keeps the date it arrived with.
        /// </summary>
        private void UpdateModifiedDate(Product objProduct)
        {
            if (!Config.LibraryOptimizationEnable)
            {
                objProduct.ModifiedDate = CommonUtil.GetCurrentDateTime();
            }
        }

        /// <summary>
        /// Builds a multi-row VALUES list and inserts it in one call. Filters with an empty range
        /// are skipped. Example: product "42" with Grade "1-3" and Level "" gives "('42', 'Grade',
        /// '1-3')" once the trailing comma is dropped. A null filter list or all-empty ranges
        /// inserts nothing.
        /// </summary>
        private void AddFilterInfoToDB(Product objProduct)
        {
            StringBuilder strbValuesBuilder = new StringBuilder();
            if (objProduct.ListProductFilters != null)
            {
                foreach (ProductFilters objFilter in objProduct.ListProductFilters)
                {
                    if (!string.IsNullOrEmpty(objFilter.Range))
                    {
                        strbValuesBuilder.Append("('" + EscapeSqlText(objProduct.ID) +
                                   "', '" + EscapeSqlText(objFilter.Name) +
                                   "', '" + EscapeSqlText(objFilter.Range) + "'),");
                    }
                }
            }
            string strValues = strbValuesBuilder.ToString();

            if (!string.IsNullOrEmpty(strValues))
            {
                DatabaseManager.Instance.InsertProductFilterInfo(strValues.Substring(0, strValues.Length - 1));
            }
        }

        /// <summary>
        /// Update the product information and the filter information.
        /// </summary>
        private void UpdateProductAndFilterInfo(KeyValuePair<string, Product> objKP)
        {
            StringBuilder strbValues = new StringBuilder();
            foreach (ProductFilters objProductFilters in objKP.Value.ListProductFilters)
            {
                DataSet objDataSetFilter = DatabaseManager.Instance.FetchProductFilterInfo(objKP.Value.ID,
                    objProductFilters.Name);
                if (objDataSetFilter != null)
                {
                    if (objDataSetFilter.Tables["ProductFilters"].Rows.Count > 0)
                    {
                        VerifyAndUpdate(objProductFilters, objDataSetFilter, objKP);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(objProductFilters.Range))
                        {
                            strbValues.Append("('" + EscapeSqlText(objKP.Value.ID) +
                                      "', '" + EscapeSqlText(objProductFilters.Name) +
                                      "', '" + EscapeSqlText(objProductFilters.Range) + "'),");
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(objProductFilters.Range))
                    {
                        strbValues.Append("('" + EscapeSqlText(objKP.Value.ID) +
                                  "', '" + EscapeSqlText(objProductFilters.Name) +
                                  "', '" + EscapeSqlText(objProductFilters.Range) + "'),");
                    }
                }
            }
            // The batch insert comes before UpdateProductInfo, so new filter rows exist by the
            // time the product row changes.
            InsertFilterInfo(strbValues.ToString());
            DatabaseManager.Instance.UpdateProductInfo(objKP.Value, objKP.Value.OptionalUpdate, objKP.Value.ForceUpdate);
            AddUpdatedProduct(objKP.Key, objKP.Value.ReaderThemeVersion, objKP.Value.ThumbnailVersion.ToString());
        }

        /// <summary>
        /// Verify the product filter even for existing product. If the filter range is different. if so, then update the filter range.
        /// </summary>
        private void VerifyAndUpdate(ProductFilters objProductFilters, DataSet objDataSetFilter,
            KeyValuePair<string, Product> objKP)
        {
            // Only the first stored row is compared. A DBNull value in the database never equals the
            // range, so it is always updated.
            if (!object.Equals(objProductFilters.Range, objDataSetFilter.Tables["ProductFilters"].Rows[0]["FilterRange"]))
            {
                DatabaseManager.Instance.UpdateProductFilterInfo(objKP.Value.ID, objProductFilters);
            }
        }

        /// <summary>
        /// Drops the single trailing comma left by the builders. For example, "('1', 'A',
        /// 'x'),('1', 'B', 'y')," becomes "('1', 'A', 'x'),('1', 'B', 'y')". An empty string skips
        /// the insert.
        /// </summary>
        private void InsertFilterInfo(string strValues)
        {
            if (!string.IsNullOrEmpty(strValues))
            {
                DatabaseManager.Instance.InsertProductFilterInfo(strValues.Substring(0, strValues.Length - 1));
            }
        }

        /// <summary>
        /// Escape a value so that it can be placed inside a quoted SQL text literal.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return value?.ToString().Replace("'", "''");
        }
    }
}
