/*
 * Builds and holds the filter groups shown in the library and explore views, and applies, clears
 * and uploads the user's selections. Filter definitions arrive through ServiceManager events.
 * OnFilterInfoReceived stores the raw response, rebuilds Filters through PopulateFilterInfo and,
 * in the explore view, schedules the filter view to load on a timer. The server response is also
 * written to disk so PopulatePersistentFilterInfo can rebuild the same groups from the file, and a
 * locally built download-status group can follow the server groups. Saved selections live in
 * CommonUtil.UserSelectedFilters, which is filled from the server response and then applied to
 * matching filter buttons.
 */
using Ionic.Zip;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text;
using HtmlAgilityPack;
using evranex.com.magic;
using evranex.com.magic.events;
using evranex.com.magic.vm;


namespace evranex.com.magic.vm
{
    /// <summary>
    /// Single shared view model reached through Instance, because the private constructor throws
    /// once an instance exists.
    /// </summary>
    public class FiltersViewModel : ObservableObject
    {
        #region properties
        private ICommand _cmdClearAll = null;
        private bool _bClearAllVisibility;
        private bool _bNoFilterVisibility;
        private bool _bFilterViewVisibility;
        private bool _bFilterCloseBtnVisibility;
        /// <summary>
        /// Gates LoadFilterView, is reset by DisposeResources, and must be true before
        /// ClearAllVisibility can turn on.
        /// </summary>
        private bool _bFilterViewLoaded = false;
        /// <summary>
        /// Backing field for the lazily created shared instance; the constructor checks it to
        /// refuse a second creation.
        /// </summary>
        private static FiltersViewModel _objFilters = null;
        private string _strSelectedFitersCountMessage;
        /// <summary>
        /// Filter groups in display order. Groups are inserted on the UI dispatcher at the running
        /// iIndex position, so server groups come first and the download-status group follows them.
        /// </summary>
        public ObservableCollection<FilterViewModel> Filters { get; set; } = new ObservableCollection<FilterViewModel>();
        #endregion

        #region Events
        /// <summary>
        /// Raised on the UI dispatcher by UpdateFilterView once the load timer fires.
        /// </summary>
        public event EventHandler PopulateFilterView;
        public event EventHandler DisposeFilterView;
        /// <summary>
        /// Raised after every user-filter response, whether or not any selections were parsed from
        /// it.
        /// </summary>
        public event EventHandler OnUserFilterReceived;
        /// <summary>
        /// Raised at the end of FilterByDownload, only while the explore view is visible.
        /// </summary>
        public event EventHandler OnGetFiltersFromServer;
        #endregion

        #region Constructor
        /// <summary>
        /// Subscribes once to the four ServiceManager responses that feed this view model; a second
        /// construction throws InvalidOperationException.
        /// </summary>
        private FiltersViewModel()
        {
            if (_objFilters == null)
            {
                ServiceManager.Instance.OnFilterInfoFetched += new EventHandler<RestServiceResponseEventArgs>(OnFilterInfoReceived);
                ServiceManager.Instance.OnUserFilterInfoFetched += new EventHandler<RestServiceResponseEventArgs>(OnUserFilterInfoReceived);
                ServiceManager.Instance.OnDRMGetPersistentFilterInfoReceived += new EventHandler<RestServiceResponseEventArgs>(OnDRMGetPersistentFilterInfoReceived);
                ServiceManager.Instance.OnDRMSavePersistentFilterInfoReceived += new EventHandler<RestServiceResponseEventArgs>(OnDRMSavePersistentFilterInfoReceived);
            }
            else
                throw new InvalidOperationException("Filters Can not be instantiated more than once.");
        }
        /// <summary>
        /// Creates the instance on first read and returns the same one afterwards.
        /// </summary>
        public static FiltersViewModel Instance
        {
            get
            {
                if (_objFilters == null)
                {
                    _objFilters = new FiltersViewModel();
                }
                return _objFilters;
            }
        }
        #endregion

        #region Properties
        public bool NoFilterVisibility
        {
            get
            {
                return _bNoFilterVisibility;
            }
            set
            {
                _bNoFilterVisibility = value;
                base.RaisePropertyChanged("NoFilterVisibility");
            }
        }

        public int SelectedFilters { get; set; }

        /// <summary>
        /// Setting this re-evaluates ClearAllVisibility, because that check counts selected buttons
        /// only while the view is loaded.
        /// </summary>
        public bool FilterViewLoaded
        {
            get
            {
                return _bFilterViewLoaded;
            }
            set
            {
                _bFilterViewLoaded = value;

                OnCheckClearAllVisibility(null, null);
            }
        }

        public bool FilterViewVisibility
        {
            get
            {
                return _bFilterViewVisibility;
            }
            set
            {
                _bFilterViewVisibility = value;
                base.RaisePropertyChanged("FilterViewVisibility");
            }
        }

        public bool FilterCloseBtnVisibility
        {
            get
            {
                return _bFilterCloseBtnVisibility;
            }
            set
            {
                _bFilterCloseBtnVisibility = value;
                base.RaisePropertyChanged("FilterCloseBtnVisibility");
            }
        }

        public ICommand ClearAll
        {
            get
            {
                if (_cmdClearAll == null)
                {
                    // The can-execute delegate returns true, so Clear All is always enabled; its
                    // visibility is controlled separately through ClearAllVisibility.
                    _cmdClearAll = new DelegateCommand(OnClearAll, () => { return true; });
                }
                return _cmdClearAll;
            }
        }
        public bool ClearAllVisibility
        {
            get
            {
                return _bClearAllVisibility;
            }
            set
            {
                _bClearAllVisibility = value;
                base.RaisePropertyChanged("ClearAllVisibility");
            }
        }

        public string SelectedFitersCountMessage
        {
            get
            {
                return _strSelectedFitersCountMessage;
            }
            set
            {
                _strSelectedFitersCountMessage = value;
                base.RaisePropertyChanged("SelectedFitersCountMessage");
            }
        }
        public bool FilterManipulation { get; set; }

        #endregion

        #region Functions
        /// <summary>
        /// Clears the selection on each group, then reloads products for whichever view is active
        /// so the list matches the emptied selection.
        /// </summary>
        private void OnClearAll()
        {
            foreach (FilterViewModel objFilterViewModel in Filters)
            {
                objFilterViewModel.SelectDeselectFilterVisibility();
            }
            // With library optimization on, saved selections are dropped and the count message and
            // Clear All button are hidden before products are reloaded.
            if (Config.LibraryOptimizationEnable)
            {
                CommonUtil.UserSelectedFilters = null;

                SelectedFitersCountMessage = string.Empty;
                ClearAllVisibility = false;

                // Products are fetched again from the server only when the network is up, the sort
                // is not FRESH and the resource is not MY_RESOURCE; otherwise the offline product
                // set is reloaded and the view is refreshed.
                if (Network.IsAvailable && SortingVM.Instance.SelectedSortType != SortType.FRESH && ResourceVM.Instance.SelectedResource != ResourceType.MY_RESOURCE && !DownloadFilterEnable())
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;

                    CommonUtil.Offset = 2;
                    // Existing products are cleared before the fresh first-page request, so only
                    // server results remain afterwards.
                    ProductsViewModel.Instance.ClearAllProducts();
                    ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token, 1, ResourceVM.Instance.SelectedResource, SortingVM.Instance.SelectedSortType);
                }
                else
                {
                    // Offline path: reload locally stored products and redraw the view starting
                    // from the filter step.
                    MainViewModel.Instance.BaseUserManager.GetOfflineProducts();
                    ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                }
            }

            // In the explore view, explore products are re-queried only on the explore tab, and
            // the emptied selection is then sent to the server.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    GetExploreProdutsOnFilter();
                }

                UpdateFiltersToServerFromLibraryView();
            }
        }

        /// <summary>
        /// True when any saved selection has the category DownloadStatus, which is the id given to
        /// the locally built download group in FilterByDownload; returns false when no selections
        /// are held.
        /// </summary>
        bool DownloadFilterEnable()
        {
            if (CommonUtil.UserSelectedFilters != null)
                return CommonUtil.UserSelectedFilters.Any(x => x.categoryid == "DownloadStatus");

            return false;
        }

        /// <summary>
        /// Handles each group's CheckClearAllVisibility event and is also called directly with
        /// nulls. Clear All shows only when the view is loaded and at least one button in any group
        /// is selected.
        /// </summary>
        private void OnCheckClearAllVisibility(object sender, EventArgs e)
        {
            if (Filters.FirstOrDefault(filter => filter.FilterButtons.Any(buttons => buttons.Selected) && FilterViewLoaded) != null)
            {
                ClearAllVisibility = true;
            }
            else
            {
                ClearAllVisibility = false;
            }
        }

        /// <summary>
        /// The response is checked as text first, so a null or empty payload skips parsing; its
        /// data member holds the saved selections.
        /// </summary>
        private void OnUserFilterInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic objFilters = e.Response;

            if (!string.IsNullOrEmpty(Convert.ToString(objFilters)))
            {
                GetUserFilterFromServer(objFilters.data);
            }

            OnUserFilterReceived?.Invoke(string.Empty, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the saved selection list with the entries in the response. For example,
        /// {categoryid:"DownloadStatus", range:["Downloaded"]} becomes one UserFilter, while an
        /// entry with an empty id or an empty range is dropped. A null or empty argument leaves the
        /// previous list untouched.
        /// </summary>
        private void GetUserFilterFromServer(dynamic objFilters)
        {
            if (objFilters != null && !string.IsNullOrEmpty(Convert.ToString(objFilters)))
            {
                CommonUtil.UserSelectedFilters = new List<UserFilter>();

                foreach (var objFilter in objFilters)
                {
                    string filterId = objFilter.categoryid;
                    // range must be a Newtonsoft JSON token that converts to a string array.
                    string[] filterValues = objFilter.range.ToObject<string[]>();

                    if (!string.IsNullOrEmpty(filterId) && filterValues != null && filterValues.Length > 0)
                    {
                        CommonUtil.UserSelectedFilters.Add(new UserFilter(filterId, filterValues));
                    }
                }
            }
        }

        /// <summary>
        /// Applies saved selections only in the explore view, only once groups exist, and only when
        /// there is at least one selection; any exception is logged rather than thrown.
        /// </summary>
        public void PopulateUserFilterToSelectedFilter()
        {
            try
            {
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility
                    && Filters != null && Filters.Count > 0)
                {
                    List<UserFilter> UserFilters = CommonUtil.UserSelectedFilters;

                    if (UserFilters != null && UserFilters.Count > 0)
                    {
                        UpdateFilterProperties(UserFilters);
                    }
                }
            }
            catch (Exception objEx)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FiltersViewModel ==> PopulateUserFilterToSelectedFilter() ::: " + objEx.Message, string.Empty, Config.WriteLog);
            }
        }
        /// <summary>
        /// Selects the filter buttons that match the user's saved filters.
        /// </summary>
        /// <param name="UserFilters"></param>
        private void UpdateFilterProperties(List<UserFilter> UserFilters)
        {
            // Counts each range id whose group exists, even when no button matches it. For
            // example, saved A:[x,y] against group A that holds only button x selects x and shows
            // " (2)".
            int iCountFilters = 0;

            foreach (UserFilter objUserFilter in UserFilters)
            {
                if (objUserFilter.range != null && objUserFilter.range.Any())
                {
                    foreach (string rangeId in objUserFilter.range)
                    {
                        if(Filters != null)
                        {
                            FilterViewModel objFilter = Filters.FirstOrDefault(f => f.ID == objUserFilter.categoryid);

                            if (objFilter != null)
                            {
                                iCountFilters = iCountFilters + 1;
                                FilterButtonViewModel objFilterButton = objFilter.FilterButtons.FirstOrDefault(fb => fb.ID == rangeId);

                                if (objFilterButton != null)
                                {
                                    objFilterButton.Selected = true;
                                    // Marks the button selected first, then runs its
                                    // PersistentFilterSelect command with a null parameter.
                                    objFilterButton.PersistentFilterSelect.Execute(null);
                                }
                            }
                        }
                    }
                }
            }

            // The count message is set only when something matched; with zero matches the previous
            // message stays.
            if (iCountFilters > 0)
            {
                SelectedFitersCountMessage = " (" + iCountFilters + ")";
            }
        }

        /// <summary>
        /// Keeps the raw response in CommonUtil.Filters, rebuilds the groups from an empty list,
        /// and passes true so the response is saved to disk during the rebuild.
        /// </summary>
        private void OnFilterInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic objDynamic = e.Response;
            CommonUtil.Filters = objDynamic;

            if (Filters != null && Filters.Any())
                Filters.Clear();

            PopulateFilterInfo(objDynamic, true);

            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                // In the explore view, loading the filter view is deferred to a timer, and waiting
                // popups are closed unless a sync is running.
                LoadFilterView();

                if (!SyncVM.Instance.SyncFlag)
                {
                    MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
                    MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;

                    PopupViewModel.Instance.DisplayMessagePopup = false;
                    PopupViewModel.Instance.ShowAnimation = false;
                }
            }
        }

        /// <summary>
        /// Insertion position shared by PopulateFilterInfo, HandleFilterInfoResponseCase200 and
        /// FilterByDownload; it is reset at the start of each population pass.
        /// </summary>
        int iIndex = 0;
        private void PopulateFilterInfo(dynamic objDynamic, bool bCheckPersistent)
        {
            try
            {
                iIndex = 0;
                // Serialized text of the response, or an empty string for null, used for the
                // substring checks below.
                string strUserAccSevRes = GetValidatedValue(objDynamic);

                // A response with no userAccSrvRes text goes straight to the download-only path,
                // but only outside the explore view. A response whose code is not 200 builds
                // nothing. Errors are logged and not thrown.
                if ((string.IsNullOrEmpty(strUserAccSevRes) || !strUserAccSevRes.Contains("userAccSrvRes"))
                    && !ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    FilterByDownload(bCheckPersistent);
                }
                else if (objDynamic != null && 200 == objDynamic.userAccSrvRes.code)
                {
                    HandleFilterInfoResponseCase200(bCheckPersistent, objDynamic);
                }
            }
            catch (Exception objEx)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FiltersViewModel ==> PopulateFilterInfo() ::: " + objEx.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Builds groups from a code-200 response and makes sure FilterByDownload runs exactly once
        /// at the end of every branch.
        /// </summary>
        private void HandleFilterInfoResponseCase200(bool bCheckPersistent, dynamic objDynamic)
        {
            bool bUseDefaultFilter = true;

            bool bFilterByDownloadDone = false;

            // The response is saved once, and the local flag is then cleared so FilterByDownload
            // builds the download group here instead of reloading the file. That reload calls
            // PopulateFilterInfo again.
            if (bCheckPersistent)
            {
                bCheckPersistent = false;
                SaveFilterInfo(objDynamic.ToString());
            }
            NoFilterVisibility = false;

            // With no contentFilter key, or an empty contentFilter outside the explore view, no
            // server groups are built and only the download path runs.
            if (!Convert.ToString(objDynamic.userAccSrvRes).Contains("contentFilter"))
            {
                if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    bFilterByDownloadDone = true;
                    FilterByDownload(bCheckPersistent);

                }
            }
            else if (objDynamic.userAccSrvRes.contentFilter.Count == 0
                    && !ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                bFilterByDownloadDone = true;
                FilterByDownload(bCheckPersistent);
            }
            else if (objDynamic.userAccSrvRes?.contentFilter != null)
            {
                // Each remaining content-filter entry becomes one FilterViewModel wired to the
                // Clear All visibility check.
                foreach (var objFilterType in objDynamic.userAccSrvRes.contentFilter)
                {
                    // A teacherResources entry whose title contains "resource" in any letter case
                    // is skipped.
                    if (objFilterType.id == "teacherResources" && objFilterType.title.ToString().ToLower().Contains("resource"))
                        continue;

                    bUseDefaultFilter = true;
                    FilterViewModel objFilterVM = new FilterViewModel(objFilterType, bUseDefaultFilter);
                    objFilterVM.CheckClearAllVisibility += OnCheckClearAllVisibility;
                    // Invoke runs synchronously on the UI thread, so each insertion and iIndex
                    // increment finishes before the next entry is handled.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => Filters.Insert(iIndex++, objFilterVM)));
                }
            }
            // Covers the branches above that did not already call FilterByDownload.
            if (!bFilterByDownloadDone)
                FilterByDownload(bCheckPersistent);
        }

        private string GetValidatedValue(dynamic objDynamic)
        {
            string strUserAccSevRes = string.Empty;

            if (objDynamic != null)
                strUserAccSevRes = objDynamic.ToString();

            return strUserAccSevRes;
        }

        /// <summary>
        /// Either reloads everything from the saved file, or appends the download-status group,
        /// then applies saved selections in the explore view.
        /// </summary>
        private void FilterByDownload(bool bCheckPersistent)
        {
            FilterViewModel objFilterVM;
            dynamic objFilterType = null;

            // When true, groups are rebuilt from the file; that pass calls back here with false.
            if (bCheckPersistent)
            {
                PopulatePersistentFilterInfo();
            }
            else
            {
                // The download group uses the same JSON shape as server groups: id DownloadStatus
                // with the options Downloaded and PendingDownload, and localized names. If the
                // group is hidden and no groups exist, the no-filter message is shown instead.
                if (ComponentVisibilityManager.Instance.DownloadFilterVisibility)
                {
                    objFilterType = JsonConvert.DeserializeObject("{\"filterList\":[{\"id\":\"Downloaded\",\"name\":\"" + CommonUtil.GetActualText("LIBRARY_FILTER_DOWNLOADED_TEXT") + "\",\"range\":\"Downloaded\"},{\"id\":\"PendingDownload\",\"name\":\"" + CommonUtil.GetActualText("DOWNLOAD_FILTER_PENDING_DOWNLOAD_TEXT") + "\",\"range\":\"PendingDownload\"}],\"id\":\"DownloadStatus\",\"title\":\"" + CommonUtil.GetActualText("LIBRARY_FILTER_DOWNLOAD_STATUS_TITLE_TEXT") + "\"}");
                    objFilterVM = new FilterViewModel(objFilterType, false);
                    objFilterVM.CheckClearAllVisibility += OnCheckClearAllVisibility;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => Filters.Insert(iIndex++, objFilterVM)));
                }
                else if (Filters.Count == 0)
                    NoFilterVisibility = true;

                // Resets the insertion point for the next population pass.
                iIndex = 0;
            }

            // In the explore view, saved selections are applied to the new buttons before
            // listeners are told the filters are ready.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                PopulateUserFilterToSelectedFilter();

                OnGetFiltersFromServer?.Invoke(string.Empty, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Replaces any earlier file with the response text encoded as UTF-8, creating the user
        /// folder first if needed. Failures are logged and not thrown.
        /// </summary>
        private void SaveFilterInfo(string strFilterInfo)
        {
            try
            {
                if (!Directory.Exists(Config.UserResourcePath))
                {
                    Directory.CreateDirectory(Config.UserResourcePath);
                }

                if (File.Exists(Config.FilterInfo))
                {
                    File.Delete(Config.FilterInfo);
                }

                using (var filtersStream = File.Create(Config.FilterInfo))
                {
                    var filtersInfo = new UTF8Encoding(true).GetBytes(strFilterInfo.ToString());
                    filtersStream.Write(filtersInfo, 0, filtersInfo.Length);
                }
            }
            catch (Exception objEx)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FiltersViewModel ==> SaveFilterInfo() ::: " + objEx.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// One-shot handler: stopping the timer and unhooking it makes it fire once, then
        /// PopulateFilterView is raised and a second timer is started to hide the popup.
        /// </summary>
        private void UpdateFilterView(object sender, EventArgs e)
        {
            DispatcherTimer objTimer = (DispatcherTimer)sender;
           
            objTimer.Stop();
            objTimer.Tick -= this.UpdateFilterView;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(() => { PopulateFilterView?.Invoke(this, new EventArgs()); }));

            HidePopUpMessage();
        }

        /// <summary>
        /// Closes the popup one second after the filter view is populated.
        /// </summary>
        private void HidePopUpMessage()
        {
            DispatcherTimer objTimer = new DispatcherTimer();
            objTimer.Interval = new TimeSpan(0, 0, 1);
            objTimer.Tick += HidePopUpMsg_Tick;
            objTimer.Start();
        }
        /// <summary>
        /// One-shot handler; it stops and unhooks itself before hiding the popup.
        /// </summary>
        private void HidePopUpMsg_Tick(object sender, EventArgs e)
        {
            DispatcherTimer objTimer = (DispatcherTimer)sender;

            objTimer.Stop();
            objTimer.Tick -= this.HidePopUpMsg_Tick;

            PopupViewModel.Instance.HidePopUpMessage();
        }

        /// <summary>
        /// Rebuilds the groups from the response saved by SaveFilterInfo; a missing file is read as
        /// empty text. False is passed so nothing is saved again, then each group gets the saved
        /// selections through SelectUserFilter.
        /// </summary>
        public void PopulatePersistentFilterInfo()
        {
            string strFilterInfo;
            if (File.Exists(Config.FilterInfo))
            {
                strFilterInfo = File.ReadAllText(Config.FilterInfo);
            }
            else
            {
                strFilterInfo = "";
            }
            PopulateFilterInfo(JsonConvert.DeserializeObject(strFilterInfo), false);

            foreach (FilterViewModel objFilterVM in Filters)
            {
                objFilterVM.SelectUserFilter(CommonUtil.UserSelectedFilters,objFilterVM);
            }
        }

        /// <summary>
        /// Filter definitions are requested only when the user is not on a persistent login; the
        /// reply arrives in OnFilterInfoReceived.
        /// </summary>
        public void CheckForFilters()
        {
            if(!CommonUtil._bPersistentLogIn)
                ServiceManager.Instance.GetFilterInfoFromServer(LoginVM.Instance.Token);
        }

        /// <summary>
        /// Requests saved selections; the reply is handled by OnUserFilterInfoReceived.
        /// </summary>
        public void GetUserFilters()
        {
            ServiceManager.Instance.GetUserFilterFromServer(LoginVM.Instance.Token);
        }
        /// <summary>
        /// Does nothing once the view is loaded. Otherwise it waits 500 ms before UpdateFilterView
        /// raises PopulateFilterView. The loaded flag itself is set through FilterViewLoaded.
        /// </summary>
        public void LoadFilterView()
        {
            if (!_bFilterViewLoaded)
            {
                DispatcherTimer objTimer = new DispatcherTimer();
                objTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                objTimer.Tick += UpdateFilterView;
                objTimer.Start();
            }
        }

        /// <summary>
        /// Marks the view unloaded, unhooks and disposes each group, empties the list, and tells
        /// the view on the UI thread to release itself. Errors are logged.
        /// </summary>
        public void DisposeResources()
        {
            try
            {
                _bFilterViewLoaded = false;
                foreach (FilterViewModel objFilterViewModel in Filters)
                {
                    objFilterViewModel.CheckClearAllVisibility -= OnCheckClearAllVisibility;
                    objFilterViewModel.Dispose();
                    ((IDisposable)objFilterViewModel).Dispose();
                }

                Filters.Clear();
                Filters.Clear();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() => { DisposeFilterView?.Invoke(this, new EventArgs()); }));
            }
            catch (Exception objEx)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FiltersViewModel ==> Dispose() ::: " + objEx.Message, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Shows a wait popup, clears the explore products, and requests the first page starting at
        /// 0 with the current search, tab, lower-cased sub-tab and sort.
        /// </summary>
        public void GetExploreProdutsOnFilter()
        {
            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
            
            ExploreProductsViewModel.Instance.ClearAllProducts();

            // An empty selection list is sent as null rather than as an empty array.
            UserFilter[] userSelectedFilters = (CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0) ?
                CommonUtil.UserSelectedFilters.ToArray() : null;

            ExploreProductsViewModel.Instance.GetFilterExploreProducts(0, CommonUtil.ExploreProductsPaginationCount,
                CommonUtil.SearchText, Config.ExploreCurrentTab, Config.SubTab.ToLower(), userSelectedFilters, CommonUtil.SortBy, null, false);
        }

        /// <summary>
        /// Uploads the current selections only while the explore view is on its library tab; an
        /// empty list is sent as null.
        /// </summary>
        public void UpdateFiltersToServerFromLibraryView()
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility
                && Config.ExploreCurrentTab.ToLower() == "library")
            {
                UserFilter[] userSelectedFilters = (CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0) ?
                CommonUtil.UserSelectedFilters.ToArray() : null;

                ServiceManager.Instance.AddUpdateUserProductFilter(LoginVM.Instance.Token, userSelectedFilters);
            }
        }

        private void OnDRMGetPersistentFilterInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic objFilters = e.Response;

            if (objFilters != null)
            {
            }
        }

        private void OnDRMSavePersistentFilterInfoReceived(object sender, RestServiceResponseEventArgs e)
        {
        }

        #endregion
    }
}
