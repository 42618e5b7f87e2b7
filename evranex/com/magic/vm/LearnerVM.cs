/*
 * Drives a learner user's session on top of BaseUserVM and branches on
 * CommonUtil._bPersistentLogIn. A fresh login fetches reader config, notifications, assessment
 * counts and LRS details in Init. A persistent login instead replays cached JSON responses once
 * key sync completes. After key sync, learner products are either requested from the service
 * (GetProducts) or rebuilt from stored data (ProcessPersistentData). The products response handler
 * subscribes through a guard flag and removes itself on each response, and sync completion then
 * loads filters, class resources and nuclei info.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.utils;
using evranex.com.magic.vm.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using evranex.com.magic.model;
using System.Data;
using evranex.com.magic.vo;
using Newtonsoft.Json;
namespace evranex.com.magic.vm
{
    public class LearnerVM : BaseUserVM
    {
        #region Private Variables

        /// <summary>
        /// Makes PrepareView run its body only once until DisposeResources clears the flag.
        /// </summary>
        private bool _bViewPrepared = false;

        /// <summary>
        /// True while OnLearnerProductsResponseReceived is attached to
        /// _objServiceManager.LearnerProductsResponseReceived. SetEvents and Sync set it and the
        /// handler clears it, so those paths never attach the handler twice.
        /// </summary>
        private bool _bLearnerProductsEventAdded = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LearnerVM()
        {
            // Init runs SetEvents, and field initializers have already set both flags to false by
            // then.
            Init();
            // Instance_AnalyticsDataSynched detaches itself, so this subscription fires at most
            // once.
            AnalyticsManager.Instance.AnalyticsDataSynched += new System.EventHandler(Instance_AnalyticsDataSynched);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// initializes view model and sets events
        /// </summary>
        private void Init()
        {
            // Events are wired before any of the fetches below are issued.
            SetEvents();
            NotificationsManager = NotificationItemsVM.Instance;
            // Only a fresh login fetches these from their sources. A persistent login replays the
            // cached notification and count responses later in ProcessPersistentData or
            // ProcessLibraryOptimizationFlow.
            if (!CommonUtil._bPersistentLogIn)
            {
                ReaderConfig.Instance.FetchReaderConfigJSON();
                NotificationsManager.GetNotifications();
                AssessmentManager.Instance.GetCount();
                ReaderConfig.Instance.DecideNucleiVisibility();
                ReaderConfig.Instance.FetchLRSDetails();
                ReaderConfig.Instance.FetchCourseLRSDetails();
            }
            else
            {
                // Subscribes only when the explore view is visible and the current tab,
                // lowercased, equals "explore".
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility && (Config.ExploreCurrentTab.ToLower() == "explore"))
                {
                    ServiceManager.Instance.OnExploreProductsInfoReceived += new EventHandler(OnExploreProductsInfoReceived);
                }
            }
        }

        /// <summary>
        /// Acts only when the tab is still "explore" and CommonUtil._strExploreProducts has no
        /// elements. Otherwise it stays subscribed for the next notification. When it acts, it
        /// detaches itself, clears and hides both popups, and rebuilds the filter view with the
        /// user's filters.
        /// </summary>
        private void OnExploreProductsInfoReceived(object sender, EventArgs e)
        {
            if ((Config.ExploreCurrentTab.ToLower() == "explore") && !CommonUtil._strExploreProducts.Any())
            {
                // Removing a freshly created delegate works because delegate equality compares the
                // target object and method, not the instance.
                ServiceManager.Instance.OnExploreProductsInfoReceived -= new EventHandler(OnExploreProductsInfoReceived);
                MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;

                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.ShowAnimation = false;

                FiltersViewModel.Instance.LoadFilterView();
                FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            }
        }

        /// <summary>
        /// Detaches first and clears the flag so a later Sync or SetEvents can attach it again. If
        /// activation throws, the popup is hidden and the products-added event still fires, then a
        /// localized error is shown and logged.
        /// </summary>
        private void OnLearnerProductsResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            _objServiceManager.LearnerProductsResponseReceived -= new EventHandler<RestServiceResponseEventArgs>(OnLearnerProductsResponseReceived);
            _bLearnerProductsEventAdded = false;
            try
            {
                // With dynamic, members are bound at runtime, so a response of an unexpected shape
                // throws here or inside activation and reaches the catch below.
                dynamic dynObj = e.Response;
                OnLearnerProductsResponseSuccess(dynObj);
            }
            catch (Exception ex)
            {
                OnLearnerProductsResponseError();
                CommonUtil.ShowMessage(CommonUtil.GetActualText("UNEXPECTED_ERROR_OTHERS"));
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "LearnerVM ==> OnLearnerProductsResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnLearnerProductsResponseSuccess(dynamic dynObj)
        {
            // Hands the raw response to the service manager together with the current user name
            // and token from LoginVM.
            _objServiceManager.ActivateLearnerProducts(dynObj, LoginVM.Instance.UserName, LoginVM.Instance.Token);
        }

        private void OnLearnerProductsResponseError()
        {
            PopupViewModel.Instance.HidePopUpMessage();
            DispatchProductsAddedEvent();
        }

        /// <summary>
        /// Method to unsubscribe event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_AnalyticsDataSynched(object sender, EventArgs e)
        {
            AnalyticsManager.Instance.AnalyticsDataSynched -= new EventHandler(Instance_AnalyticsDataSynched);
        }

        /// <summary>
        /// A JSON token whose Type is "Integer" is returned as its text, so 5 gives "5". Otherwise
        /// the items are joined with bare commas, so [12, 7, 30] gives "12,7,30" and an empty array
        /// gives an empty string.
        /// </summary>
        private string GetProductsList(dynamic dynObj)
        {
            if (dynObj.Type.ToString() == "Integer")
            {
                return dynObj.ToString();
            }
            StringBuilder strProductsList = new StringBuilder();
            foreach (var item in dynObj)
            {
                // The separator is chosen by whether the builder is still empty, not by item
                // position.
                if (strProductsList.ToString() == string.Empty)
                {
                    strProductsList.Append(item);
                }
                else
                {
                    strProductsList.Append(",");
                    strProductsList.Append(item);
                }
            }
            return strProductsList.ToString();
        }

        /// <summary>
        /// Looks up product info for a comma-separated ID list and processes the returned DataSet.
        /// Query or processing failures are only logged.
        /// </summary>
        private void LoadLearnerProducts(string strProductsList)
        {
            try
            {
                DataSet dataSet = DatabaseManager.Instance.GetProductInfo(strProductsList);
                ProcessProductsInfoFromDatabase(dataSet);
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "LoadLearnerProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            // Sits outside the try, so listeners get the products-added event and the popup is
            // hidden even when loading failed.
            DispatchProductsAddedEvent();
            PopupViewModel.Instance.HidePopUpMessage();
        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Sync
        /// </summary>
        public override void Sync()
        {
            // The base sync runs first, and Init then repeats event wiring and, for a fresh login,
            // the config and notification fetches.
            base.Sync();
            Init();
            if (!_bLearnerProductsEventAdded)
            {
                {
                    // Unlike SetEvents, this ignores the persistent-login flag, so persistent
                    // sessions get the products handler attached here.
                    _objServiceManager.LearnerProductsResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnLearnerProductsResponseReceived);
                    _bLearnerProductsEventAdded = true;
                }
            }
            // The master key is requested on every Sync, not only on first view preparation.
            SecurityVM.Instance.GetMasterKey();
        }

        public override void PrepareView()
        {
            if (!_bViewPrepared)
            {
                _bViewPrepared = true;
                // The base preparation and master-key request run only on the first call after
                // construction or disposal.
                base.PrepareView();
                SecurityVM.Instance.GetMasterKey();
            }
        }

        public override void DisposeResources()
        {
            // Clearing the flag lets the next PrepareView run in full again.
            _bViewPrepared = false;
            NotificationItemsVM.Instance.Reset();
            base.DisposeResources();
        }

        public override void LibraryLoaded()
        {
            base.LibraryLoaded();
            // A persistent login has nothing to wait for, so the sync-complete path is entered
            // directly with null sender and args.
            if (CommonUtil._bPersistentLogIn)
            {
                OnSynchronizeComplete(null, null);
            }
        }

        #endregion

        #region Protected Methods

        protected override void SetEvents()
        {
            // Only fresh logins attach the products handler here, and persistent logins get it
            // through Sync. Base events are wired afterwards in both cases.
            if (!CommonUtil._bPersistentLogIn)
            {
                if (!_bLearnerProductsEventAdded)
                {
                    _objServiceManager.LearnerProductsResponseReceived += new EventHandler<RestServiceResponseEventArgs>(OnLearnerProductsResponseReceived);
                    _bLearnerProductsEventAdded = true;
                }
            }
            base.SetEvents();
        }

        /// <summary>
        /// OnSynchronize Complete 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnSynchronizeComplete(object sender, EventArgs e)
        {
            // With library optimization on and the shared SynchronizeComplete already true, only
            // base handling and a products view refresh from collections run. Every other case
            // takes the full PerformActionOnSyncComplete path.
            if (Config.LibraryOptimizationEnable)
            {
                if (BaseUserVM.SynchronizeComplete)
                {
                    base.OnSynchronizeComplete(sender, e);
                    ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                }
                else
                {
                    PerformActionOnSyncComplete();
                }
            }
            else
            {
                PerformActionOnSyncComplete();
            }
        }

        /// <summary>
        /// Perform Action On Sync Complete
        /// </summary>
        private void PerformActionOnSyncComplete()
        {
            // Base handling runs first so the filter and resource steps below see its results.
            base.OnSynchronizeComplete(null, null);
            FiltersViewModel.Instance.LoadFilterView();
            FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            SetResourceOnSyncComplete();

            // Nuclei bundle info is fetched only when the config grants bundle access.
            if (Config.NucleiBundleAccess)
            {
                NucleiBundleVM.Instance.GetNucleiInfoFromServer();
            }
            SyncVM.Instance.OnSyncComplete(true);
            // Reader themes are downloaded only while the explore view is hidden.
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                ProductsViewModel.Instance.DownloadReaderThemes();
            }
            // Persistent login data is saved last, after all sync-complete steps.
            LoginVM.Instance.SavePersistenLogInData();
        }

        /// <summary>
        /// Explore products are added before base handling, then the same filter, resource and
        /// nuclei steps as a normal sync run. Theme download and login-data saving are not part of
        /// this path.
        /// </summary>
        protected override void OnExploreSynchronizeComplete(object sender, EventArgs e)
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                AddExploreProductsToProductViewModel();
            }
            base.OnExploreSynchronizeComplete(sender, e);
            FiltersViewModel.Instance.LoadFilterView();
            FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            SetResourceOnSyncComplete();
            if (Config.NucleiBundleAccess)
            {
                NucleiBundleVM.Instance.GetNucleiInfoFromServer();
            }
            SyncVM.Instance.OnExploreSyncComplete(true);
        }

        private void AddExploreProductsToProductViewModel()
        {
            if (CommonUtil._objExploreProductsList != null)
            {
                AddProductsInfoFromExploreProducts(CommonUtil._objExploreProductsList);
                // Clearing the shared list keeps a later explore sync from adding the same
                // products again.
                CommonUtil._objExploreProductsList.Clear();
            }
        }

        /// <summary>
        /// IDs are joined with comma and space, so IDs 4 and 9 give "4, 9". One DataSet is queried
        /// for all of them and shared by every non-null product added. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        protected void AddProductsInfoFromExploreProducts(List<Product> _objExploreProducts)
        {
            try
            {
                if (_objExploreProducts != null && _objExploreProducts.Count > 0)
                {
                    string productIDs = string.Join(", ", _objExploreProducts.Select(p => p.ID).ToArray());
                    if (!string.IsNullOrEmpty(productIDs))
                    {
                        DataSet dataSet = ProductsViewModel.Instance.GetExploreLibraryUserProducts(productIDs);
                        foreach (Product product in _objExploreProducts)
                        {
                            if (product != null)
                            {
                                ExploreProductsViewModel.Instance.AddExploreProduct(product, dataSet);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LearnerVM :: AddProductsInfoFromExploreProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Marks class resources as set once a sync finishes.
        /// </summary>
        private static void SetResourceOnSyncComplete()
        {
            ResourceVM.Instance.SetResource(ResourceType.CLASS_RESOURCE, true);
        }

        /// <summary>
        /// Key Process Completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnKeySyncProcessComplete(object sender, EventArgs e)
        {
            // Base key-sync handling runs first. Library optimization takes priority, then a
            // persistent login outside a sync replays stored data, and every other case fetches
            // products from the server.
            try
            {
                base.OnKeySyncProcessComplete(sender, e);
                if (Config.LibraryOptimizationEnable)
                {
                    ProcessLibraryOptimizationFlow();
                }
                else if (CommonUtil._bPersistentLogIn && !SyncVM.Instance.SyncFlag)
                {
                    ProcessPersistentData();
                }
                else
                {
                    GetProducts();
                }
            }
            catch (Exception ex)
            {
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "LearnerVM :: OnKeySyncProcessComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Process Scenario when Library Optimization feature is enabled
        /// </summary>
        private void ProcessLibraryOptimizationFlow()
        {
            // Online, products are always requested. Offline, only stored data is replayed.
            if (Network.IsAvailable) //if we have web connection fetch products
            {
                GetProducts();
                // For a persistent login outside a sync, a populating message with animation is
                // shown while cached responses are replayed.
                if (CommonUtil._bPersistentLogIn && !SyncVM.Instance.SyncFlag)
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;

                    // An empty cached notifications response is replaced by the JSON {"code": 0}
                    // before deserializing. The assessment responses have no such fallback.
                    string strNotifications = string.IsNullOrEmpty(CommonUtil._strNotificationsResponse) ? "{\"code\": 0}" : CommonUtil._strNotificationsResponse;
                    NotificationsManager.ProcessNotificationsResponse(JsonConvert.DeserializeObject(strNotifications));
                    AssessmentManager.Instance.ProcessGetAssessmentAssignmentCountResponse(JsonConvert.DeserializeObject(CommonUtil._strAssessmentAssignmentCountResponse));
                    AssessmentManager.Instance.ProcessAssignmentV2CountResponse(JsonConvert.DeserializeObject(CommonUtil._strAssignmentV2CountResponse));
                    AssessmentManager.Instance.ProcessAssessmentV2CountResponse(JsonConvert.DeserializeObject(CommonUtil._strAssessmentV2CountResponse));
                }
            }
            else
            {
                ProcessPersistentData();
            }
        }

        private void GetProducts()
        {
            // The reader list is loaded on demand when empty.
            if (ReaderUpdater.Instance.LstAllReaders.Count == 0)
            {
                ReaderUpdater.Instance.Readers();
            }
            // List.Find returns null when no reader is named "sapphire". The next line would then
            // throw, and OnKeySyncProcessComplete's catch logs it.
            Reader objReader = ReaderUpdater.Instance.LstAllReaders.Find((delegate (Reader objTemp)
            {
                return objTemp.Name == "sapphire";
            }));

            // The request sends the version of the "sapphire" reader, and its response arrives
            // through OnLearnerProductsResponseReceived.
            _objServiceManager.GetLearnerProducts(LoginVM.Instance.UserName, LoginVM.Instance.Token, objReader.Version.ToString());
        }

        /// <summary>
        /// Gets Product List From License DB and Loads Thumbnails Image and Fires Product Added Event
        /// </summary>
        private void ProcessPersistentData()
        {
            // Thumbnails are loaded and the products-added event is dispatched before
            // notifications and counts are replayed from cached strings.
            LoadDownloadedThumbnails();
            DispatchProductsAddedEvent();

            NotificationsManager.ProcessNotificationsResponse(JsonConvert.DeserializeObject(string.IsNullOrEmpty(CommonUtil._strNotificationsResponse) ? "{\"code\": 0}" : CommonUtil._strNotificationsResponse));
            AssessmentManager.Instance.ProcessGetAssessmentAssignmentCountResponse(JsonConvert.DeserializeObject(CommonUtil._strAssessmentAssignmentCountResponse));
            AssessmentManager.Instance.ProcessAssignmentV2CountResponse(JsonConvert.DeserializeObject(CommonUtil._strAssignmentV2CountResponse));
            AssessmentManager.Instance.ProcessAssessmentV2CountResponse(JsonConvert.DeserializeObject(CommonUtil._strAssessmentV2CountResponse));
        }

        #endregion
    }
}
