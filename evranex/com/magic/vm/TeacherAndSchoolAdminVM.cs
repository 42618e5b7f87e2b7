/*
 * Drives startup and sync for teacher and school admin users on top of BaseUserVM. Init runs from
 * the constructor and again from Sync, registering events. A fresh login fetches reader config,
 * notifications, assessment counts and LRS details, while a persistent login reuses cached data.
 * When key sync completes, OnKeySyncProcessComplete either asks the server for products through
 * GetTeacherProducts or loads the cached state through ProcessPersistentData, depending on
 * Config.LibraryOptimizationEnable, the network and the kind of login. The sync completion
 * handlers then load filters, resources and Nuclei info, notify SyncVM and save persistent login
 * data. The explore path first moves CommonUtil._objExploreProductsList into
 * ExploreProductsViewModel.
 */
using System;
using System.Collections.Generic;
using evranex.com.magic.vo;
using System.Data;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using Newtonsoft.Json;
using System.Linq;

namespace evranex.com.magic.vm
{
    public class TeacherAndSchoolAdminVM : BaseUserVM
    {
        #region Private Fields        
        /// <summary>
        /// Lets PrepareView do its work once, until DisposeResources clears the flag.
        /// </summary>
        private bool _bViewPrepared;
        #endregion Private Fields

        #region Constructors
        public TeacherAndSchoolAdminVM()
        {
            Init();

            // The handler does nothing but detach itself on the first event.
            Analytics.AnalyticsManager.Instance.AnalyticsDataSynched += Instance_AnalyticsDataSynched;

            // When GetTeacherProducts takes the auto-assign path, product activation continues in
            // this handler.
            ServiceManager.Instance.OnAutoAssignSaveProductResponseReceived += OnAutoAssignSaveProductResponseReceived;
        }
        #endregion Constructors

        #region Private Methods
        private void Init()
        {
            SetEvents();
            NotificationsManager = NotificationItemsVM.Instance;

            // A fresh login loads reader config, notifications and assessment data from their
            // sources. A persistent login skips these and relies on cached data.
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
                // The tab name is compared in lower case, so "Explore" and "EXPLORE" also match.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    ServiceManager.Instance.OnExploreProductsInfoReceived += OnExploreProductsInfoReceived;
                }
            }
        }

        private void OnExploreProductsInfoReceived(object sender, EventArgs e)
        {
            // Acts only when the explore tab is current and no explore products are cached. It
            // then detaches itself, so the popup cleanup and filter load run once; otherwise it
            // stays subscribed and checks again on the next event.
            if (Config.ExploreCurrentTab.ToLower() == "explore" && !CommonUtil._strExploreProducts.Any())
            {
                ServiceManager.Instance.OnExploreProductsInfoReceived -= OnExploreProductsInfoReceived;
                MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.ShowAnimation = false;
                FiltersViewModel.Instance.LoadFilterView();
                FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            }
        }

        private void OnAutoAssignSaveProductResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // Needs a reader named "sapphire" in LstAllReaders, because its version is sent with
            // the activation request.
            Reader objReader = ReaderUpdater.Instance.LstAllReaders.Find(delegate (Reader objTemp) { return objTemp.Name == "sapphire"; });
            ServiceManager.Instance.ActivateTeacherProducts(LoginVM.Instance.UserName, LoginVM.Instance.Token, objReader.Version.ToString());
        }

        #endregion Private Methods

        #region Base Class Overridden Methods
        public override void Sync()
        {
            // The base sync runs first, then Init registers events and repeats the login fetches
            // against the new state.
            base.Sync();

            Init();
            SecurityVM.Instance.GetMasterKey();
        }

        public override void PrepareView()
        {
            if (!_bViewPrepared)
            {
                _bViewPrepared = true;

                base.PrepareView();
                SecurityVM.Instance.GetMasterKey();
            }
        }

        public override void LibraryLoaded()
        {
            base.LibraryLoaded();

            // With a persistent login there is no server sync to wait for, so sync completion is
            // run directly with null arguments.
            if (CommonUtil._bPersistentLogIn)
            {
                OnSynchronizeComplete(null, null);
            }
        }

        public override void DisposeResources()
        {
            // Cleared so the next PrepareView, after the view is rebuilt, runs again.
            _bViewPrepared = false;

            NotificationItemsVM.Instance.Reset();

            base.DisposeResources();
        }

        protected override void OnKeySyncProcessComplete(object sender, EventArgs e)
        {
            try
            {
                base.OnKeySyncProcessComplete(sender, e);

                // With optimization on, going online requests products from the server and, for a
                // persistent login, also shows the populating popup from cached notifications;
                // going offline uses only cached data. With optimization off, ProcessNormalFlow
                // chooses by login kind alone.
                if (Config.LibraryOptimizationEnable)
                {
                    if (Network.IsAvailable)
                    {
                        GetTeacherProducts();

                        if (CommonUtil._bPersistentLogIn)
                        {
                            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                            PopupViewModel.Instance.DisplayMessagePopup = true;
                            PopupViewModel.Instance.ShowAnimation = true;

                            // An empty cached notifications response is replaced by {"code": 0},
                            // so the notifications manager always gets a parsed object.
                            NotificationsManager.ProcessNotificationsResponse(
                                JsonConvert.DeserializeObject(string.IsNullOrEmpty(CommonUtil._strNotificationsResponse) ?
                                "{\"code\": 0}" : CommonUtil._strNotificationsResponse));

                            FiltersViewModel.Instance.LoadFilterView();
                        }

                    }
                    else
                    {
                        ProcessPersistentData();
                    }

                }
                else
                {
                    ProcessNormalFlow();
                }
            }

            catch (Exception ex)
            {
                // Errors are logged and not rethrown; steps that already ran stay in effect.
                HandleException.ExceptionLogging(Config.LogFile, "TeacherAndSchoolAdminVM :: OnKeySyncProcessComplete() " +
                    ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ProcessNormalFlow()
        {
            if (CommonUtil._bPersistentLogIn)
            {
                ProcessPersistentData();
                return;
            }

            GetTeacherProducts();
        }

        private void GetTeacherProducts()
        {
            // Loads the readers when none are known yet, since the sapphire reader is looked up
            // below.
            if (ReaderUpdater.Instance.LstAllReaders.Count == 0)
            {
                ReaderUpdater.Instance.Readers();
            }

            // The auto-assign path applies only to the exact user type "TEACHER" and only when
            // SyncVM's SyncFlag is false. It returns early, and activation follows in
            // OnAutoAssignSaveProductResponseReceived.
            if (Config.AutoAssignWithMeta && LoginVM.Instance.UserTypeInJSON.Equals("TEACHER") && !SyncVM.Instance.SyncFlag)
            {
                _objServiceManager.GetAutoAssignData(LoginVM.Instance.Token);
                return;
            }


            Reader objReader = ReaderUpdater.Instance.LstAllReaders.Find(delegate (Reader objTemp) { return objTemp.Name == "sapphire"; });
            _objServiceManager.ActivateTeacherProducts(LoginVM.Instance.UserName, LoginVM.Instance.Token, objReader.Version.ToString());
        }


        /// <summary>
        /// Rebuilds the library from cached data in this order: notifications, downloaded
        /// thumbnails, the products-added event, then the filter view.
        /// </summary>
        private void ProcessPersistentData()
        {
            NotificationsManager.ProcessNotificationsResponse(
                           JsonConvert.DeserializeObject(string.IsNullOrEmpty(CommonUtil._strNotificationsResponse) ?
                           "{\"code\": 0}" : CommonUtil._strNotificationsResponse));

            LoadDownloadedThumbnails();

            DispatchProductsAddedEvent();

            FiltersViewModel.Instance.LoadFilterView();
        }

        protected override void OnSynchronizeComplete(object sender, EventArgs e)
        {
            if (Config.LibraryOptimizationEnable)
            {
                // When SynchronizeComplete is already true, only the base handler and a view
                // refresh from the COLELCTIONS stage run; otherwise the full completion steps run.
                if (SynchronizeComplete)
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

        private void PerformActionOnSyncComplete()
        {
            // Called with null arguments because this path can be reached without an event.
            base.OnSynchronizeComplete(null, null);


            FiltersViewModel.Instance.LoadFilterView();
            FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            SetResourceOnSyncComplete();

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

            // Persistent login data is saved last, after the filters, resources and sync state are
            // set.
            LoginVM.Instance.SavePersistenLogInData();
        }

        protected override void OnExploreSynchronizeComplete(object sender, EventArgs e)
        {
            // Explore products are added to the view model before the base handler and the filter
            // load run.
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
                // The shared list is cleared after its products are added, so a later explore sync
                // does not add them again.
                CommonUtil._objExploreProductsList.Clear();
            }
        }

        protected void AddProductsInfoFromExploreProducts(List<Product> _objExploreProducts)
        {
            try
            {
                if (_objExploreProducts != null && _objExploreProducts.Count > 0)
                {
                    // IDs are joined with a comma and a space, for example "12, 15, 20", so one
                    // query covers every product.
                    string strExploreProductIds = string.Join(", ", _objExploreProducts.Select(p => p.ID).ToArray<string>());

                    if (!string.IsNullOrEmpty(strExploreProductIds))
                    {
                        // One DataSet for all IDs is handed to each AddExploreProduct call.
                        DataSet objLibraryUserProducts = ProductsViewModel.Instance.GetExploreLibraryUserProducts(strExploreProductIds);

                        foreach (Product objProduct in _objExploreProducts)
                        {
                            if (objProduct != null)
                            {
                                ExploreProductsViewModel.Instance.AddExploreProduct(objProduct, objLibraryUserProducts);
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LearnerVM :: AddProductsInfoFromExploreProducts() " +
                   ex.Message, ex.StackTrace, Config.WriteLog);
            }

        }

        /// <summary>
        /// During a sync, the first visible resource type is chosen in the order class, teacher,
        /// my; if none is visible, nothing is set. Outside a sync, the current SelectedResource is
        /// applied again.
        /// </summary>
        private static void SetResourceOnSyncComplete()
        {
            if (SyncVM.Instance.SyncFlag)
            {
                if (ComponentVisibilityManager.Instance.ClassResourceVisibility)
                {
                    ResourceVM.Instance.SetResource(ResourceType.CLASS_RESOURCE, true);
                }
                else if (ComponentVisibilityManager.Instance.TeacherResourceVisibility)
                {
                    ResourceVM.Instance.SetResource(ResourceType.TEACHER_RESOURCE, true);
                }
                else if (ComponentVisibilityManager.Instance.MyResourceVisibility)
                {
                    ResourceVM.Instance.SetResource(ResourceType.MY_RESOURCE, true);
                }
            }
            else
            {
                ResourceVM.Instance.SetResource(ResourceVM.Instance.SelectedResource, true);
            }
        }
        #endregion Base Class Overridden Methods

        private void Instance_AnalyticsDataSynched(object sender, EventArgs e)
        {
            Analytics.AnalyticsManager.Instance.AnalyticsDataSynched -= Instance_AnalyticsDataSynched;
        }

    }
}
