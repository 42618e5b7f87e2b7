/*
 * Runs a full library resynchronization and decides when one should start on its own. Sync resets
 * filters, popups and visibilities, sets SyncFlag, cancels downloads, resets products, then
 * requests the master key and tenant config. Completion arrives through the explore event handlers
 * subscribed in Sync. These call OnSyncComplete or OnExploreSyncComplete, which clear SyncFlag,
 * restore tabs and may start the app and reader upgrade check. For automatic sync, CheckLastSync
 * arms a 500 ms DispatcherTimer whose tick waits until no sync runs and the reader update is done,
 * then CheckForAutoSync compares a stored UTC timestamp file with now. SyncFlag is shared state,
 * mirrored into ServiceManager.Syncing.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Single shared view model reached through Instance. Its instance events are raised with this
    /// as sender, its static events with a null sender.
    /// </summary>
    public class SyncVM : ObservableObject
    {

        #region Events

        /// <summary>
        /// Raised by Sync after the sort and resource types are captured, so listeners can reset
        /// their filter counts.
        /// </summary>
        public event EventHandler ResetFilterViewCount;
        /// <summary>
        /// Raised by CloseOpenedPopups at the start of a new sync.
        /// </summary>
        public event EventHandler CloseOpenedPopUps;
        /// <summary>
        /// Raised by OnSyncComplete only on the branch that hides the waiting popup.
        /// </summary>
        public static event EventHandler RevertSyncFocus;
        public static event EventHandler FocusControlevent;
        /// <summary>
        /// Raised after explore product info arrives, before OnExploreSyncComplete runs.
        /// </summary>
        public static event EventHandler ExploreSyncProductsInfo;
        /// <summary>
        /// Raised after explore library product info arrives, before OnSyncComplete runs.
        /// </summary>
        public static event EventHandler ExploreLibrarySyncProductsInfo;
        /// <summary>
        /// Raised from GetUserPrivacyOrOpenAssessment before the assessment opens, unless the sync
        /// came from a redeem click.
        /// </summary>
        public static event EventHandler CloseJoinClassPopup;
        #endregion

        #region Private Variables

        /// <summary>
        /// Cleared the first time OnSyncComplete starts the upgrade check, so that check runs at
        /// most once for the lifetime of the instance.
        /// </summary>
        private bool canCheckUpgrade = true;
        private static SyncVM _objInstance;
        private bool _bSync = false;
        /// <summary>
        /// Created lazily by CheckLastSync and reused afterwards; its tick handler also stops and
        /// restarts it.
        /// </summary>
        private DispatcherTimer _objLastSyncTimer;
        #endregion

        #region Public Variables

        public static SyncVM Instance
        {
            get
            {
                // Created on first access; every later access returns the same object.
                if (_objInstance == null)
                {
                    _objInstance = new SyncVM();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Gets or sets the flag indicating whether sync is under progress.
        /// </summary>
        public bool SyncFlag
        {
            get
            {
                return _bSync;
            }
            set
            {
                _bSync = value;
                // Mirrored into ServiceManager before the change notification, so the service
                // layer sees the same sync state as bindings do.
                ServiceManager.Instance.Syncing = _bSync;
                RaisePropertyChanged("SyncFlag");
            }
        }

        /// <summary>
        /// Gets the type of the selected sort type on synchronizing.
        /// </summary>
        public SortType SelectedSortTypeOnSync { get; private set; }

        /// <summary>
        /// Gets the type of the selected resource type on synchronizing.
        /// </summary>
        public ResourceType SelectedResourceTypeOnSync { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to save the LastSyncTime. 
        /// </summary>
        public bool SaveSyncFile { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Synchronizes the user library with the server.
        /// </summary>
        public void Sync()
        {
            try
            {
                // Filter saving and the clearing below run on every call, even while a sync is
                // already in progress; only the block under the SyncFlag check is guarded.
                if (Config.FilterPersistenceEnable)
                {
                    ServiceManager.Instance.SaveDRMPersistentFilterInfo(LoginVM.Instance.Token);
                }
                ClearUserSelectedFilters();
                // While SyncFlag is true, a repeated call skips everything below, so a running
                // sync is not restarted.
                if (!SyncFlag)
                {
                    CloseOpenedPopups();
                    if (Config.LibraryOptimizationEnable)
                    {
                        ComponentVisibilityManager.Instance.OfflineContentGridVisibility = false;
                        ComponentVisibilityManager.Instance.GetAllContentGridVisibility = false;
                    }
                    //Only when Explore view is visible
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        ProductsViewModel.Instance.UpdateOfflineUpdatedExploreProduct();
                        FiltersViewModel.Instance.UpdateFiltersToServerFromLibraryView();
                        // The comparison is case-insensitive through ToLower. Only the library tab
                        // shows the content-populating message; other tabs show a plain wait
                        // message.
                        if (Config.ExploreCurrentTab.ToLower() == "library")
                        {
                            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                        }
                        else
                        {
                            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                        }

                        ServiceManager.Instance.OnExploreLibraryProductsInfoReceived += OnExploreLibraryProductsInfoReceived;
                        ServiceManager.Instance.OnExploreProductsInfoReceived += OnExploreProductsInfoReceived;
                    }
                    else
                    {
                        PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    }
                    MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
                    MainViewModel.Instance.PopupManager.ShowAnimation = true;
                    ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                    ComponentVisibilityManager.Instance.RedeemTabVisibility = false;
                    ComponentVisibilityManager.Instance.JoinClassVisibility = false;
                    FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
                    FiltersViewModel.Instance.FilterViewVisibility = false;
                    ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
                    SetBookInfoAndResourceBackButtonVisibility();
                    // SaveSyncFile lets OnExploreSyncComplete write the sync time. Setting
                    // SyncFlag also makes the timer tick and later Sync calls back off until
                    // completion clears it.
                    SaveSyncFile = true;
                    SyncFlag = true;
                    BaseUserVM.SynchronizeComplete = false;
                    // Preset to RECENT; SetSortType then replaces it with the user's selected
                    // sort, if any.
                    SelectedSortTypeOnSync = SortType.RECENT;
                    FiltersViewModel.Instance.SelectedFitersCountMessage = string.Empty;
                    SetSortType();
                    SetResourceType();
                    if (ResetFilterViewCount != null)
                    {
                        ResetFilterViewCount(this, new EventArgs());
                    }
                    if (FocusControlevent != null)
                        FocusControlevent(null, new EventArgs());
                    ClearFilters();
                    // Downloads are cancelled before the product reset, so no transfer is still
                    // active when the product state is cleared.
                    if (ProductsViewModel.Instance.IsAnyDownloadInProgress)
                    {
                        ProductsViewModel.Instance.CancelAllDownloads(false);
                    }
                    ProductsViewModel.Instance.Reset();
                    SecurityVM.Instance.GetMasterKey();
                    SetThirdPartyLoginVisibilities();
                    ServiceManager.Instance.GetTenantDomainConfigInfo("");
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so callers such as CheckForForceSync
                // still see a normal return.
                HandleException.ExceptionLogging(Config.LogFile, "SyncViewModel ==> Sync() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Clears the user selected filters.
        /// </summary>
        private void ClearUserSelectedFilters()
        {
            if (CommonUtil.UserSelectedFilters != null)
            {
                CommonUtil.UserSelectedFilters.Clear();
            }
        }

        /// <summary>
        /// Sets the book info and resource back button visibility after sync.
        /// </summary>
        private void SetBookInfoAndResourceBackButtonVisibility()
        {
            if (ComponentVisibilityManager.Instance.BookInfoVisibility)
            {
                ComponentVisibilityManager.Instance.BookInfoVisibility = false;
            }
            if (ComponentVisibilityManager.Instance.ExploreBookInfoVisibility)
            {
                ComponentVisibilityManager.Instance.ExploreBookInfoVisibility = false;
            }
            if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;
            }
        }

        /// <summary>
        /// Sets the type of the resource get when synchronizing.
        /// </summary>
        private void SetResourceType()
        {
            // Find returns the first item whose Selected is true. If none is selected,
            // SelectedResourceTypeOnSync keeps its previous value, unlike the sort type, which
            // falls back to RECENT.
            ResourceItemVM objSelectedResourceItem = ResourceVM.Instance.Items.Find(delegate (ResourceItemVM objResourceItem) { return objResourceItem.Selected == true; });
            if (objSelectedResourceItem != null)
            {
                SelectedResourceTypeOnSync = objSelectedResourceItem.Type;
            }
        }

        /// <summary>
        /// Sets the type of the sort get on sync.
        /// </summary>
        private void SetSortType()
        {
            // Picks the first selected sort item; with no selection the sort falls back to RECENT.
            SortItemVM objSelectedSortItem = SortingVM.Instance.Items.Find(delegate (SortItemVM objSortItem) { return objSortItem.Selected == true; });
            if (objSelectedSortItem != null)
            {
                SelectedSortTypeOnSync = objSelectedSortItem.Type;
            }
            else
            {
                SelectedSortTypeOnSync = SortType.RECENT;
            }
        }

        /// <summary>
        /// Sets the visibilities of third party login.
        /// </summary>
        private void SetThirdPartyLoginVisibilities()
        {
            // The response strings are checked in a fixed priority order, and only the first
            // non-empty one sets its processing flag before returning. Clever data also counts as
            // empty when it equals the literal JSON with a null CleverResponse. The TCM Clever
            // data sets the same ProcessingCleverLogIn flag as Clever.
            if (!(string.IsNullOrEmpty(CommonUtil._strCleverResponseData) || CommonUtil._strCleverResponseData.Equals("{\"CleverResponse\": null}")))
            {
                LoginVM.Instance.ProcessingCleverLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strClassLinkResponseData))
            {
                LoginVM.Instance.ProcessingClassLinkLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strTCMCleverResponseData))
            {
                LoginVM.Instance.ProcessingCleverLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strSalesForceSSOResponseData))
            {
                LoginVM.Instance.ProcessingSalesForceSSOLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strGoogleResponseData))
            {
                LoginVM.Instance.ProcessingGoogleLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strSAMLResponseData))
            {
                LoginVM.Instance.ProcessingSAMLLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strGarletixResponseData))
            {
                LoginVM.Instance.processingGarletixSSO = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strTallySSOResponseData))
            {
                LoginVM.Instance.ProcessingTallySSOLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strLTIResponseData))
            {
                LoginVM.Instance.ProcessingLTILogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strGG4LResponseData))
            {
                LoginVM.Instance.ProcessingGG4LLogIn = true;
                return;
            }
            if (!string.IsNullOrEmpty(CommonUtil._strPluralResponseData))
            {
                LoginVM.Instance.ProcessingPluralLogIn = true;
            }
        }

        /// <summary>
        /// Called when [explore library products information received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExploreLibraryProductsInfoReceived(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run once per subscription made in Sync.
            ServiceManager.Instance.OnExploreLibraryProductsInfoReceived -= OnExploreLibraryProductsInfoReceived;
            // Filters are rebuilt from the user's saved selection only when no library product
            // string is held.
            if (string.IsNullOrEmpty(CommonUtil._strProducts))
            {
                FiltersViewModel.Instance.LoadFilterView();
                FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            }

            if (ExploreLibrarySyncProductsInfo != null)
                ExploreLibrarySyncProductsInfo(null, EventArgs.Empty);
            // The library path finishes with full completion and passes true, so assessment
            // opening can also happen after a reader update.
            OnSyncComplete(true);
        }

        /// <summary>
        /// Called when [explore products information received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExploreProductsInfoReceived(object sender, EventArgs e)
        {
            // Unsubscribes itself first, like the library handler, so it runs once per Sync
            // subscription.
            ServiceManager.Instance.OnExploreProductsInfoReceived -= OnExploreProductsInfoReceived;
            if (string.IsNullOrEmpty(CommonUtil._strExploreProducts))
            {
                FiltersViewModel.Instance.LoadFilterView();
                FiltersViewModel.Instance.PopulateUserFilterToSelectedFilter();
            }
            if (ExploreSyncProductsInfo != null)
                ExploreSyncProductsInfo(null, EventArgs.Empty);
            // The explore path passes false, so OnExploreSyncComplete never writes the sync time
            // from here.
            OnExploreSyncComplete(false);
        }

        /// <summary>
        /// show hide StudentResource Tab
        /// </summary>
        private static void ShowHideStudentResourcesTab()
        {
            // Only the LEARNER and IND_LEARNER roles can see the tab, and only when both class and
            // my-resource views are visible. In the Explore view it is further limited to the
            // library tab. Showing the tab always selects class resources rather than shared ones.
            string strRoleTypeCheck = LoginVM.Instance.UserTypeInJSON;

            if (strRoleTypeCheck == "LEARNER" || strRoleTypeCheck == "IND_LEARNER")
            {
                if (ComponentVisibilityManager.Instance.ClassResourceVisibility && ComponentVisibilityManager.Instance.MyResourceVisibility)
                {
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                    {
                        if (Config.ExploreCurrentTab.ToLower() == "library")
                        {
                            ComponentVisibilityManager.Instance.StudentResourceTabVisibility = true;
                            StudentResourceTabVM.Instance.SharedReourceSelected = false;
                            StudentResourceTabVM.Instance.ClassReourceSelected = true;
                        }
                        else
                        {
                            ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                        }
                    }
                    else
                    {
                        ComponentVisibilityManager.Instance.StudentResourceTabVisibility = true;
                        StudentResourceTabVM.Instance.SharedReourceSelected = false;
                        StudentResourceTabVM.Instance.ClassReourceSelected = true;
                    }
                }
                else
                {
                    ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                }
            }
            else
            {
                ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
            }
        }

        /// <summary>
        /// Called when [sync complete].
        /// </summary>
        /// <param name="bSaveSyncTime">if set to <c>true</c> save the sync time.</param>
        public void OnSyncComplete(bool bSaveSyncTime)
        {
            // Must run before SetSyncFlagToFalse, because GetUserPrivacyOrOpenAssessment branches
            // on SyncFlag still being true.
            GetUserPrivacyOrOpenAssessment(bSaveSyncTime);
            SetSyncFlagToFalse();
            ReaderConfig.Instance.DecideNucleiVisibility();
            ReaderConfig.Instance.FetchLRSDetails();
            ReaderConfig.Instance.FetchCourseLRSDetails();
            ShowHideStudentResourcesTab();
            ComponentVisibilityManager.Instance.RedeemTabVisibility = Config.ShowRedeemBox;
            ComponentVisibilityManager.Instance.JoinClassVisibility = Config.ShowJoinClass;
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                ProductsViewModel.Instance.UpdateLibraryProductsForFavourite();
            }
            // The popup is hidden when library optimization is off or when get-all-content was
            // clicked; in the latter case that flag is consumed here. With optimization on and no
            // such click, the popup stays up, and the first such completion with both upgrade
            // processes unfinished starts the upgrade check instead.
            if (!Config.LibraryOptimizationEnable || Config.GetAllContentClicked)
            {
                PopupViewModel.Instance.HidePopUpMessage();
                if (RevertSyncFocus != null)
                    RevertSyncFocus(null, EventArgs.Empty);
                if (Config.GetAllContentClicked)
                    Config.GetAllContentClicked = false;
            }
            else if (Config.LibraryOptimizationEnable && canCheckUpgrade)
            {
                if (!AppUpgrade.Instance.AppUpgradeProcessCompleted && !ReaderUpdater.Instance.ReaderUpdateProcessCompleted)
                {
                    canCheckUpgrade = false;
                    CheckForAppAndReaderUpgrade();
                }
            }
        }

        /// <summary>
        /// This method is to Get the user privacy policy details
        /// </summary>
        /// <param name="bSaveSyncTime">if set to <c>true</c> the sync time is being saved.</param>
        private void GetUserPrivacyOrOpenAssessment(bool bSaveSyncTime)
        {
            // During a sync the GDPR privacy fetch runs on a background task without being
            // awaited. A pending redeem click is consumed instead of opening the assessment.
            // Outside a sync the assessment opens only when the reader update has finished and the
            // caller asked to save the sync time; the non-short-circuit & evaluates both operands
            // but gives the same result as &&.
            if (SyncFlag)
            {
                Task.Factory.StartNew(() =>
                {
                    if (Config.GdprEnabled)
                    {
                        ServiceManager.Instance.GetUserPrivacy(LoginVM.Instance.Token);
                    }
                });
                if (RedeemCodeVM.Instance.OnRedeemClicked)
                {
                    RedeemCodeVM.Instance.OnRedeemClicked = false;
                }
                else
                {
                    if (CloseJoinClassPopup != null)
                    {
                        CloseJoinClassPopup(null, EventArgs.Empty);
                    }
                    LoginVM.Instance.OpenAssessment();
                }
            }
            else if (ReaderUpdater.Instance.ReaderUpdateProcessCompleted & bSaveSyncTime)
            {
                LoginVM.Instance.OpenAssessment();
            }
        }

        /// <summary>
        /// Checks for App and Reader upgrade.
        /// </summary>
        private void CheckForAppAndReaderUpgrade()
        {
            // Without a network both processes are marked completed, which releases the timer tick
            // that waits on ReaderUpdateProcessCompleted. With a network but no app upgrade, the
            // app process is marked done and the reader download starts.
            if (Network.IsAvailable)
            {
                if (Config.AppUpgradeAvailable)
                    AppUpgrade.Instance.CheckForAppUpgrade();
                else
                {
                    AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
                    ReaderUpdater.Instance.DownloadLatestReader();
                }
            }
            else
            {
                AppUpgrade.Instance.AppUpgradeProcessCompleted = true;
                ReaderUpdater.Instance.ReaderUpdateProcessCompleted = true;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Called when [explore sync complete].
        /// </summary>
        /// <param name="bSaveSyncTime">if set to <c>true</c> [b save sync time].</param>
        public void OnExploreSyncComplete(bool bSaveSyncTime)
        {
            // The sync time is written only when the caller passes true and Sync has set
            // SaveSyncFile.
            SetSyncFlagToFalse();
            if (bSaveSyncTime && SaveSyncFile)
            {
                SaveSyncTime();
            }
            ReaderConfig.Instance.DecideNucleiVisibility();
            ReaderConfig.Instance.FetchLRSDetails();
            ShowHideStudentResourcesTab();
        }

        /// <summary>
        /// Checks the last sync.
        /// </summary>
        public void CheckLastSync()
        {
            // The first call creates a 500 ms timer and starts it. Later calls stop and restart
            // it, so the tick fires 500 ms after the most recent call.
            if (_objLastSyncTimer == null)
            {
                _objLastSyncTimer = new DispatcherTimer();
                _objLastSyncTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                _objLastSyncTimer.Tick +=
                    new EventHandler(ObjDispatcherTimer_Tick);
                _objLastSyncTimer.Start();
            }
            else
            {
                _objLastSyncTimer.Stop();
                _objLastSyncTimer.Start();
            }
        }

        /// <summary>
        /// Deletes the last sync time file.
        /// </summary>
        public void DeleteLastSyncTimeFile()
        {
            if (File.Exists(Config.SyncTimeFilePath))
            {
                File.Delete(Config.SyncTimeFilePath);
            }
        }

        /// <summary>
        /// Hides the login screen, then calls Sync when the device config is missing or has code 0,
        /// and separately when the tenant config is. Sync can therefore be called twice; if the
        /// first sync is still running, the second call only repeats the filter saving and
        /// clearing. Returns true when any Sync was triggered and false after an exception.
        /// </summary>
        public bool CheckForForceSync()
        {
            bool result = false;
            try
            {
                LoginVM.Instance.ScreenVisibility = Visibility.Hidden;
                if (string.IsNullOrEmpty(CommonUtil._strDeviceConfigInfo))
                {
                    Instance.Sync();
                    result = true;
                }
                else
                {
                    // A null result from deserialization and a code of 0 are both treated like
                    // missing config.
                    dynamic deviceConfig = JsonConvert.DeserializeObject(CommonUtil._strDeviceConfigInfo);
                    if (deviceConfig == null || deviceConfig.code == 0)
                    {
                        Instance.Sync();
                        result = true;
                    }
                }
                if (string.IsNullOrEmpty(CommonUtil._strTenantConfigInfo))
                {
                    Instance.Sync();
                    result = true;
                }
                else
                {
                    dynamic tenantDomainConfig = JsonConvert.DeserializeObject(CommonUtil._strTenantConfigInfo);
                    if (tenantDomainConfig == null || tenantDomainConfig.code == 0)
                    {
                        Instance.Sync();
                        result = true;
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SyncVM ==> CheckForForceSync() ::: " + ex.Message, string.Empty, Config.WriteLog);
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Sets the flag to false indicating sync is completed.
        /// </summary>
        private void SetSyncFlagToFalse()
        {
            SyncFlag = false;
        }

        /// <summary>
        /// Closes the opened popups.
        /// </summary>
        private void CloseOpenedPopups()
        {
            if (CloseOpenedPopUps != null)
            {
                CloseOpenedPopUps(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Saves the sync time.
        /// </summary>
        private void SaveSyncTime()
        {
            // Makes sure the user directory exists first. A file at the path without the user
            // segment is moved into it. That segment is the user name with dots turned into
            // underscores plus a backslash, so user a.b gives "a_b\". The current UTC time is then
            // written in the "yyyy/MM/dd HH:mm:ss" format after the old file is deleted. GetBytes
            // does not emit a byte-order mark, so the file holds only the text.
            StringBuilder strBuilder = new StringBuilder();
            try
            {
                if (!Directory.Exists(Config.UserResourcePath))
                {
                    Directory.CreateDirectory(Config.UserResourcePath);
                }
                if (File.Exists(Config.SyncTimeFilePath.Replace(Environment.UserName.Replace(".", "_") + "\\", "")))
                {
                    File.Move(Config.SyncTimeFilePath.Replace(Environment.UserName.Replace(".", "_") + "\\", ""), Config.SyncTimeFilePath);
                }

                strBuilder.Append(DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));

                // Removes the existing sync time file.
                DeleteLastSyncTimeFile();

                //Writing the sync time file
                using (FileStream stream = File.Create(Config.SyncTimeFilePath))
                {
                    byte[] content = new UTF8Encoding(true).GetBytes(strBuilder.ToString());
                    stream.Write(content, 0, content.Length);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller continues with whatever file state remains.
                HandleException.ExceptionLogging(Config.LogFile, "SyncViewModel ==> SaveSyncTime() ::: " + ex.Message, string.Empty, Config.WriteLog); ;
            }
        }

        /// <summary>
        /// Handles the Tick event of the ObjDispatcherTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ObjDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first. If a sync is running it stays stopped until
            // CheckLastSync is called again. If the reader update is unfinished it restarts,
            // polling every 500 ms until CheckForAutoSync can run once.
            _objLastSyncTimer.Stop();
            if (!SyncFlag)
            {
                if (ReaderUpdater.Instance.ReaderUpdateProcessCompleted)
                {
                    CheckForAutoSync();
                    _objLastSyncTimer.Stop();
                }
                else
                {
                    _objLastSyncTimer.Start();
                }
            }
        }

        /// <summary>
        /// Checks for auto sync.
        /// </summary>
        public void CheckForAutoSync()
        {
            try
            {
                // Same move from the path without the user segment as in SaveSyncTime, done before
                // the file is read.
                if (File.Exists(Config.SyncTimeFilePath.Replace(Environment.UserName.Replace(".", "_") + "\\", "")))
                {
                    if (!Directory.Exists(Config.UserResourcePath))
                    {
                        Directory.CreateDirectory(Config.UserResourcePath);
                    }
                    File.Move(Config.SyncTimeFilePath.Replace(Environment.UserName.Replace(".", "_") + "\\", ""), Config.SyncTimeFilePath);
                }
                if (File.Exists(Config.SyncTimeFilePath))
                {
                    // An empty file is simply refilled with the current time and no sync is
                    // started.
                    if (string.IsNullOrEmpty(File.ReadAllText(Config.SyncTimeFilePath)))
                    {
                        SaveSyncTime();
                    }
                    else
                    {
                        // The text is split at the space; the first part splits on '/' into year,
                        // month and day, and the second on ':' into hour, minute and second.
                        string[] date = File.ReadAllText(Config.SyncTimeFilePath).Split(' ')[0].Split('/');
                        string[] time = File.ReadAllText(Config.SyncTimeFilePath).Split(' ')[1].Split(':');

                        var lastCheckedDate = new DateTime(Convert.ToInt32(date[0]), Convert.ToInt32(date[1]), Convert.ToInt32(date[2]), Convert.ToInt32(time[0]), Convert.ToInt32(time[1]), Convert.ToInt32(time[2]));
                        lastCheckedDate.ToUniversalTime();

                        // Both sides are UTC, since SaveSyncTime writes UtcNow. The file is
                        // rewritten before the comparison, so the next check measures from now
                        // whether or not a sync starts.
                        var diffDays = DateTime.UtcNow.Subtract(lastCheckedDate);
                        SaveSyncTime();
                        // Syncs only when strictly more than 24 hours have passed; for example, 25
                        // hours starts Sync, while exactly 24 does not.
                        if (diffDays.TotalHours > 24)
                        {
                            Sync();
                        }
                    }

                }
                else
                {
                    SaveSyncTime();
                }
            }
            catch (Exception ex)
            {
                // A malformed file, such as one missing the space or a time part, makes parsing
                // throw; the file is rewritten with the current time so the next check can parse
                // it, and no sync starts.
                SaveSyncTime();
                HandleException.ExceptionLogging(Config.LogFile, "SyncViewModel ==> CheckLastSync() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Clears the filters.
        /// </summary>
        private void ClearFilters()
        {
            // Hides the filter view and its clear-all control before its resources are disposed.
            FiltersViewModel.Instance.FilterViewVisibility = false;
            FiltersViewModel.Instance.ClearAllVisibility = false;
            FiltersViewModel.Instance.DisposeResources();
        }

        #endregion

    }
}
