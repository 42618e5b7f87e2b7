/*
 * Holds one filter group (its ID, title and buttons built from a dynamic description) and turns
 * button selections into product visibility or a product query. When a button's selection changes,
 * ApplyFilter takes one of two paths. Without Config.LibraryOptimizationEnable, FilterList walks
 * every group in FiltersViewModel.Instance.Filters and shows or collapses each product in
 * ProductsViewModel. With it, the selections are rebuilt into CommonUtil.UserSelectedFilters and
 * products are requested from the server or the offline store. CommonUtil.UserSelectedFilters is
 * shared state that the explore and server-sync methods read, so it is rebuilt before they run.
 * SelectUserFilter works the other way, marking buttons selected from saved UserFilter entries.
 */
#region "Using"
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using MvvmFoundation.Wpf;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
#endregion

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Each instance is one filter group, but FilterList and GetUserFiltersFromSelectedFilter act
    /// on all groups through FiltersViewModel.Instance.Filters, not only on this one.
    /// </summary>
    public class FilterViewModel : ObservableObject, IDisposable
    {
        #region "Initialization"

        /// <summary>
        /// Reads id, title and filterList from the dynamic object. Any exception, such as a missing
        /// member, is logged and swallowed, so the group keeps whatever was set before the fault.
        /// </summary>
        public FilterViewModel(dynamic objDynamic, bool bFilterGroupSeparatorVisibility)
        {
            try
            {
                ID = objDynamic.id.ToString();
                Title = objDynamic.title.ToString();
                FilterBy = Title;
                // The select and deselect labels are the localized text followed by a space and
                // the group title.
                SelectAllFilterType = CommonUtil.GetActualText("LIBRARY_FILTER_SELECT_ALL_TEXT") + " " + Title;
                DeselectAllFilterType = CommonUtil.GetActualText("LIBRARY_FILTER_DESELECT_ALL_TEXT") + " " + Title;
                DeselectAllFilterVisibility = false;
                FilterGroupSeparatorVisibility = bFilterGroupSeparatorVisibility;

                // iIndex starts at 0, so buttons are appended in source order. Each button is
                // wired so that a selection change re-filters and a persistent change only
                // refreshes the clear-all state.
                foreach (dynamic item in objDynamic.filterList)
                {
                    objFilterButton = new FilterButtonViewModel(item);
                    FilterButtons.Insert(iIndex++, objFilterButton);
                    objFilterButton.FilterSelectionChanged += ApplyFilter;
                    objFilterButton.FilterPersistentSelectionChanged += ApplyPersistentFilter;
                    // _lstAllFilterButton mirrors FilterButtons and is the list that FilterList
                    // and SelectDeselectAllFilterVisibility read.
                    _lstAllFilterButton.Add(objFilterButton);
                }
                // Resets the insert position after the loop.
                iIndex = 0;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FilterViewModel.cs :: FilterViewModel() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion

        #region "Public Properties"
        public string ID { get; private set; }
        public string Title { get; set; }
        public string FilterBy { get; set; }
        public bool FilterGroupSeparatorVisibility { get; set; }
        public string SelectAllFilterType { get; set; }
        public bool UpdateView { get; set; }
        public string DeselectAllFilterType { get; set; }

        /// <summary>
        /// FilterList sets this true when every button in the group is selected, and
        /// SelectDeselectAllFilterVisibility copies the value onto all buttons, so it is both a
        /// status and the value to apply.
        /// </summary>
        public bool DeselectAllFilterVisibility
        {
            get { return _bDeselectAllFilterVisibility; }
            set
            {
                _bDeselectAllFilterVisibility = value;
                RaisePropertyChanged("DeselectAllFilterVisibility");
            }
        }

        public bool ExtendedViewVisibility
        {
            get { return _bExtendedViewVisibility; }
            set
            {
                _bExtendedViewVisibility = value;
                RaisePropertyChanged("ExtendedViewVisibility");
            }

        }

        #endregion

        #region Private Member
        private ICommand _cmdSelectAll;
        private ICommand _cmdDeselectAll;
        /// <summary>
        /// Holds the last button the constructor created; Dispose detaches the handlers on this
        /// button.
        /// </summary>
        private readonly FilterButtonViewModel objFilterButton;
        private bool _bExtendedViewVisibility;
        private bool _bDeselectAllFilterVisibility;
        private readonly int iIndex;
        private readonly List<FilterButtonViewModel> _lstAllFilterButton = new List<FilterButtonViewModel>();
        /// <summary>
        /// Reset by GetUserFiltersFromSelectedFilter and incremented by the two AddToSelected
        /// helpers, once per selected button across all groups.
        /// </summary>
        private int selectedFiltersCount;

        /// <summary>
        /// Raised through FindClearAllVisibility after selections change so a listener can update
        /// clear-all state.
        /// </summary>
        public event EventHandler CheckClearAllVisibility;

        #endregion

        #region "Public Property"
        public ObservableCollection<FilterButtonViewModel> FilterButtons { get; set; } = new ObservableCollection<FilterButtonViewModel>();

        #endregion


        #region "Irepository members"
        /// <summary>
        /// Created on first access and reused afterwards; the command can always execute.
        /// </summary>
        public ICommand SelectAll
        {
            get
            {
                if (_cmdSelectAll == null)
                {
                    _cmdSelectAll = new DelegateCommand(OnSelectAllClick, () => true);
                }
                return _cmdSelectAll;
            }
        }

        public ICommand DeselectAll
        {
            get
            {
                if (_cmdDeselectAll == null)
                {
                    _cmdDeselectAll = new DelegateCommand(OnDeselectAllClick, () => true);
                }
                return _cmdDeselectAll;
            }
        }
        #endregion "End Irepository members"


        #region "Private Methods"

        /// <summary>
        /// Sets the 'Visible' member of ProductViewModel
        /// </summary>
        /// <param name="objProduct">ProductViewModel of which to check filter contents</param>
        /// <param name="objFilterViewModel">FilterViewModel containing the filter info</param>
        /// <param name="lstFilterType">values associated with the selected filter types of a filter group</param>
        /// <param name="iSelectedFilterGroups">integer describing the number of filter groups which are currently applied</param>
        private void FilterContents(ProductViewModel objProduct, FilterViewModel objFilterViewModel, List<string> lstFilterType, int iSelectedFilterGroups)
        {
            bool bProductFilterMatchedFlag = false;

            // A product with no filter data is collapsed whenever any group has selections,
            // because FilterList calls this only for groups whose merged range is nonempty.
            if (objProduct.ListProductFilters.Count == 0)
            {
                objProduct.Visible = Visibility.Collapsed;
                return;
            }

            // iSelectedFilterGroups counts the groups already applied in this FilterList pass. The
            // first applied group (0) recomputes every product, and later groups only narrow
            // products that are still visible. Groups therefore combine as AND, while values
            // inside a group combine as OR.
            if (iSelectedFilterGroups == 0)
            {
                UpdateVisibilitiesWhenNoFilterGroupsSelected(objProduct, bProductFilterMatchedFlag, objFilterViewModel, lstFilterType);
            }
            else
            {
                UpdateVisibilitiesWhenFilterGroupsSelected(objProduct, bProductFilterMatchedFlag, objFilterViewModel, lstFilterType);
            }
        }


        private void UpdateVisibilitiesWhenFilterGroupsSelected(ProductViewModel objProduct, bool bProductFilterMatchedFlag, FilterViewModel objFilterViewModel, List<string> lstFilterType)
        {
            // Returning early for hidden products is what stops a later group from showing a
            // product that an earlier group collapsed.
            if (objProduct.Visible != Visibility.Visible)
                return;
            foreach (ProductFilters pf in objProduct.ListProductFilters)
            {
                // DownloadStatus and teacherResources are decided from product properties rather
                // than from ListProductFilters. They run once per product filter entry and give
                // the same result each time.
                if (objFilterViewModel.ID.Equals("DownloadStatus"))
                {
                    bProductFilterMatchedFlag = true;
                    UpdateVisibilitiesForDownloadStatus(objFilterViewModel, objProduct);
                }
                else if (objFilterViewModel.ID.Equals("teacherResources"))
                {
                    bProductFilterMatchedFlag = true;
                    UpdateVisibilitiesForTeacherResources(objFilterViewModel, objProduct);
                }
                else if (pf.Name.Equals(objFilterViewModel.ID))// if the selected filter category is available in fiter types, then it has to be selected exactly
                {
                    bProductFilterMatchedFlag = true;
                    // For example, selected ranges {"3","4"} and a product ListRange {"4","5"}
                    // share "4", so the product is shown and the loop stops. With {"6"} the
                    // product is collapsed, but a later entry with the same name can still show
                    // it.
                    if (lstFilterType.Intersect(pf.ListRange).Any()) // Intersection of two List if it is nonempty show it
                    {
                        objProduct.Visible = Visibility.Visible;
                        break;
                    }
                    else
                    {
                        objProduct.Visible = Visibility.Collapsed;
                    }
                }
            }
            if (!bProductFilterMatchedFlag)// if filter is not found for prod, collapse it
            {
                objProduct.Visible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The first button means class resources, the last means MY_RESOURCE, and both together
        /// accept either. With neither selected, the product's visibility is left unchanged.
        /// </summary>
        private void UpdateVisibilitiesForTeacherResources(FilterViewModel objFilterViewModel, ProductViewModel objProduct)
        {
            if (objFilterViewModel.FilterButtons.First().Selected && objFilterViewModel.FilterButtons.Last().Selected)
            {
                objProduct.Visible = FilterBothResource(objProduct);
            }
            else if (objFilterViewModel.FilterButtons.First().Selected)
            {
                objProduct.Visible = FilterClassResource(objProduct);
            }
            else if (objFilterViewModel.FilterButtons.Last().Selected)
                objProduct.Visible = FilterSharedResource(objProduct);
        }

        /// <summary>
        /// When both buttons are selected, the last button's result overwrites the first's.
        /// FilterUndownload also receives whether the first button of the last group in
        /// FiltersViewModel.Instance.Filters is selected.
        /// </summary>
        private void UpdateVisibilitiesForDownloadStatus(FilterViewModel objFilterViewModel, ProductViewModel objProduct)
        {
            if (objFilterViewModel.FilterButtons.First().Selected)
                objProduct.Visible = FilterDownload(objProduct);
            if (objFilterViewModel.FilterButtons.Last().Selected)
                objProduct.Visible = FilterUndownload(objProduct, FiltersViewModel.Instance.Filters.Last().FilterButtons.First().Selected);
        }

        /// <summary>
        /// Matches products the same way as the selected-groups version but without the early
        /// return, so the first applied group can show a product that a previous pass hid.
        /// </summary>
        private void UpdateVisibilitiesWhenNoFilterGroupsSelected(ProductViewModel objProduct, bool bProductFilterMatchedFlag, FilterViewModel objFilterViewModel, List<string> lstFilterType)
        {
            foreach (ProductFilters pf in objProduct.ListProductFilters)
            {
                if (objFilterViewModel.ID.Equals("DownloadStatus"))
                {
                    bProductFilterMatchedFlag = true;
                    UpdateVisibilitiesForDownloadStatus(objFilterViewModel, objProduct);
                }
                else if (objFilterViewModel.ID.Equals("teacherResources"))
                {
                    bProductFilterMatchedFlag = true;
                    UpdateVisibilitiesForTeacherResources(objFilterViewModel, objProduct);
                }
                else if (pf.Name.Equals(objFilterViewModel.ID))// if the selected filter category is available in fiter types, then it has to be selected exactly
                {
                    bProductFilterMatchedFlag = true;
                    if (lstFilterType.Intersect(pf.ListRange).Any()) // Intersection of two List if it is nonempty show it
                    {
                        objProduct.Visible = Visibility.Visible;
                        break;
                    }
                    else
                    {
                        objProduct.Visible = Visibility.Collapsed;
                    }
                }
            }
            if (!bProductFilterMatchedFlag)// if filter is not found for prod, collapse it
            {
                objProduct.Visible = Visibility.Collapsed;
            }

        }

        private Visibility FilterDownload(ProductViewModel objProduct)
        {
            Visibility downloadFilter;
            // BOOK, HTML, PDF and WEB_LINK products are collapsed under the download filter; any
            // other type is shown only when IsDownloaded is true.
            if (objProduct.Type == ProductType.BOOK || objProduct.Type == ProductType.HTML || objProduct.Type == ProductType.BOOK || objProduct.Type == ProductType.PDF || objProduct.Type == ProductType.WEB_LINK)
            {
                downloadFilter = Visibility.Collapsed;
            }
            else if (objProduct.IsDownloaded)
            {
                downloadFilter = Visibility.Visible;
            }
            else
            {
                downloadFilter = Visibility.Collapsed;
            }

            return downloadFilter;
        }


        /// <summary>
        /// The same product types are collapsed here. A product that is not downloaded is shown,
        /// and a downloaded one is shown only when bDownloadFilterApplied is true.
        /// </summary>
        private Visibility FilterUndownload(ProductViewModel objProduct, bool bDownloadFilterApplied)
        {
            Visibility undownloadFilter;
            if (objProduct.Type == ProductType.BOOK || objProduct.Type == ProductType.HTML || objProduct.Type == ProductType.BOOK || objProduct.Type == ProductType.PDF || objProduct.Type == ProductType.WEB_LINK)
            {
                undownloadFilter = Visibility.Collapsed;
            }
            else if (!objProduct.IsDownloaded)
            {
                undownloadFilter = Visibility.Visible;
            }
            else if (!bDownloadFilterApplied)
            {
                undownloadFilter = Visibility.Collapsed;
            }
            else
            {
                undownloadFilter = Visibility.Visible;
            }
            return undownloadFilter;
        }

        // Class Resource
        private Visibility FilterClassResource(ProductViewModel objProduct)
        {
            Visibility result;
            if (objProduct.ResourceType == ResourceType.CLASS_RESOURCE)
            {
                result = Visibility.Visible;
            }
            else
            {
                result = Visibility.Collapsed;
            }
            return result;
        }

        // Shared Resource
        private Visibility FilterSharedResource(ProductViewModel objProduct)
        {
            Visibility result;
            if (objProduct.ResourceType == ResourceType.MY_RESOURCE)
            {
                result = Visibility.Visible;
            }
            else
            {
                result = Visibility.Collapsed;
            }
            return result;
        }

        // Both Resource
        private Visibility FilterBothResource(ProductViewModel objProduct)
        {
            // Used when both teacher-resource buttons are selected; any ResourceType other than
            // these two is collapsed.
            Visibility result;
            if (objProduct.ResourceType == ResourceType.CLASS_RESOURCE || objProduct.ResourceType == ResourceType.MY_RESOURCE)
            {
                result = Visibility.Visible;
            }
            else
            {
                result = Visibility.Collapsed;
            }
            return result;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Applies the current DeselectAllFilterVisibility value to every button, since this method
        /// does not set it. The local path re-filters inside SelectDeselectAllFilterVisibility, so
        /// only the optimization path needs the extra call.
        /// </summary>
        public void OnSelectAllClick()
        {
            SelectDeselectAllFilterVisibility();

            if (Config.LibraryOptimizationEnable)
            {
                ApplyFilterWhenLibraryOptimizationIsEnabled();
            }
        }

        public void OnDeselectAllClick()
        {
            if (Config.LibraryOptimizationEnable)
            {
                if (CommonUtil.UserSelectedFilters == null || CommonUtil.UserSelectedFilters.Count == 0)
                {
                    //If there is no UserSelectedFilters, then there is no need to reset all filters
                    return;
                }
            }

            // Clearing the flag before copying it onto the buttons is what deselects every button
            // in the group.
            DeselectAllFilterVisibility = false;
            SelectDeselectAllFilterVisibility();

            if (Config.LibraryOptimizationEnable)
            {
                ApplyFilterWhenLibraryOptimizationIsEnabled();
            }

            // Explore products are refetched here because SelectDeselectAllFilterVisibility never
            // touches them.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower() == "explore")
            {
                GetExploreProdutsOnFilter();
            }
        }
        /// <summary>
        /// Clears every button and, without optimization, re-filters locally. Unlike
        /// OnDeselectAllClick, it sends no server, offline or explore request.
        /// </summary>
        public void SelectDeselectFilterVisibility()
        {
            DeselectAllFilterVisibility = false;
            SelectDeselectAllFilterVisibility();

        }
        /// <summary>
        /// Handler for a button's FilterSelectionChanged. It picks the server or offline path when
        /// optimization is on, and the local FilterList path otherwise.
        /// </summary>
        private void ApplyFilter(object sender, EventArgs e)
        {
            if (Config.LibraryOptimizationEnable)
            {
                ApplyFilterWhenLibraryOptimizationIsEnabled();
            }
            else
            {
                ApplyFilterLogic();
            }
        }

        private void ApplyFilterWhenLibraryOptimizationIsEnabled()
        {
            // User filters are rebuilt first because both DownloadFilterEnable and the server
            // request read CommonUtil.UserSelectedFilters.
            GetUserFiltersFromSelectedFilter();

            FindClearAllVisibility();

            // The server is queried only when the network is available, the sort is not
            // RecentlyAssigned, the resource is not MY_RESOURCE and no download-status filter is
            // stored. Any other case filters the offline products locally.
            if (Network.IsAvailable &&
                SortingVM.Instance.SelectedSortType != SortType.RecentlyAssigned && ResourceVM.Instance.SelectedResource != ResourceType.MY_RESOURCE &&
                !DownloadFilterEnable())
            {

                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.ShowAnimation = true;
                CommonUtil.Offset = 2;
                ProductsViewModel.Instance.ClearAllProducts();
                ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token, 1, ResourceVM.Instance.SelectedResource, SortingVM.Instance.SelectedSortType, null);
            }
            else
            {
                MainViewModel.Instance.BaseUserManager.GetOfflineProducts();
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);

                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    if (Config.ExploreCurrentTab.ToLower() == "explore")
                    {
                        GetExploreProdutsOnFilter();
                    }
                    UpdateFiltersToServerFromLibraryView();
                }
            }
        }

        /// <summary>
        /// Compares the category ID exactly, so only the "DownloadStatus" casing counts; a null
        /// list gives false.
        /// </summary>
        private bool DownloadFilterEnable()
        {
            if (CommonUtil.UserSelectedFilters != null)
            {
                return CommonUtil.UserSelectedFilters.Any(x => x.categoryid == "DownloadStatus");
            }
            return false;
        }

        /// <summary>
        /// Local path: set visibility per group, refresh the view, reapply the secondary filters,
        /// then sync explore results and server filters when the explore view is visible.
        /// </summary>
        private void ApplyFilterLogic()
        {
            FilterList();
            ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
            GetProductsPostMainFilter();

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
        /// A persistent selection change only re-raises the clear-all check and does not re-filter
        /// products.
        /// </summary>
        private void ApplyPersistentFilter(object sender, EventArgs e)
        {
            FindClearAllVisibility();
        }

        /// <summary>
        /// Filter products based on filter criteria
        /// </summary>
        public void ApplyFilterOnUpdateView(object sender, EventArgs e)
        {
            // Re-filters the current products and reapplies the secondary filters, without calling
            // UpdateView or making any server request.
            FilterList();
            GetProductsPostMainFilter();
        }

        public void SelectDeselectAllFilterVisibility()
        {
            // Every button gets the group's DeselectAllFilterVisibility value. Without
            // optimization, products are re-filtered at once; with it, the caller triggers the
            // server or offline path.
            foreach (FilterButtonViewModel fbvm in _lstAllFilterButton)
            {
                fbvm.Selected = DeselectAllFilterVisibility;
            }

            if (!Config.LibraryOptimizationEnable)
            {
                FilterList();
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                GetProductsPostMainFilter();
            }
        }

        public void GetUserFilterButtonSelected(FilterViewModel fvm)
        {
            // Only buttons that are already selected are set. With the flag false this clears the
            // group's selections, and with it true nothing changes.
            List<FilterButtonViewModel> lstFilterButtonViewModel = fvm.FilterButtons.Where(f => f.Selected == true).ToList();

            foreach (FilterButtonViewModel fbvm in lstFilterButtonViewModel)
            {
                fbvm.Selected = DeselectAllFilterVisibility;
            }
        }

        /// <summary>
        /// Builds one UserFilter per group that has selections and stores the list in
        /// CommonUtil.UserSelectedFilters. It also totals selected buttons across all groups for
        /// the count message.
        /// </summary>
        private void GetUserFiltersFromSelectedFilter()
        {
            List<UserFilter> userFilters = new List<UserFilter>();
            ObservableCollection<FilterViewModel> observableCollectionFilterViewModel = FiltersViewModel.Instance.Filters;

            // If there are no groups, the stored filters and the count message are left as they
            // were.
            if (observableCollectionFilterViewModel != null && observableCollectionFilterViewModel.Count > 0)
            {
                selectedFiltersCount = 0;

                foreach (FilterViewModel filter in observableCollectionFilterViewModel)
                {
                    List<string> selectedFilters = new List<string>();
                    // This check ignores case, so the download group goes to the optimization
                    // helper in any casing.
                    if (filter.ID.ToLower() != "downloadstatus")
                    {
                        AddToSelectedFilters(filter, selectedFilters, userFilters);
                    }
                    else
                    {
                        AddToSelectedFiltersForLibraryOptimization(filter, selectedFilters, userFilters);
                    }

                }

                SetUserSelectedFilter(userFilters, selectedFiltersCount);
            }
        }

        private void AddToSelectedFiltersForLibraryOptimization(FilterViewModel filter, List<string> selectedFilters, List<UserFilter> userFilters)
        {

            // With optimization off, the download group adds nothing and is not counted. With it
            // on, each selected button adds the literal "-1", so two selected buttons give range
            // {"-1","-1"} and add 2 to the count.
            if (Config.LibraryOptimizationEnable)
            {
                foreach (FilterButtonViewModel filterbutton in filter.FilterButtons)
                {
                    if (filterbutton.Selected)
                    {
                        selectedFilters.Add("-1");
                        selectedFiltersCount++;
                    }
                }

                if (selectedFilters.Count > 0)
                {
                    userFilters.Add(new UserFilter(filter.ID, selectedFilters.ToArray()));
                }
            }
        }
        private void AddToSelectedFilters(FilterViewModel filter, List<string> selectedFilters, List<UserFilter> userFilters)
        {

            foreach (FilterButtonViewModel filterbutton in filter.FilterButtons)
            {

                if (filterbutton.Selected)
                {
                    if (filter.ID.ToLower() == "readinglevel" || filter.ID.ToLower() == "grade")
                    {

                        // From "2" and To "5" give "2-5";
                        // UpdateFilterButtonsSelectedValueForReadingLevelAndGrade splits this back
                        // into the two parts.
                        string value = string.Join("-", filterbutton.From, filterbutton.To);
                        selectedFilters.Add(value);
                    }
                    else
                    {
                        // Every other category stores the button ID, which
                        // UpdateFilterButtonsSelectedValueForOtherCategories matches against
                        // button IDs.
                        selectedFilters.Add(filterbutton.ID);
                    }
                    selectedFiltersCount++;
                }
            }

            if (selectedFilters.Count > 0)
            {
                userFilters.Add(new UserFilter(filter.ID, selectedFilters.ToArray()));
            }

        }

        private void SetUserSelectedFilter(List<UserFilter> userFilters, int selectedFiltersCount)
        {
            // An empty list is stored as null, which DownloadFilterEnable, OnDeselectAllClick and
            // the explore and server calls check for.
            if (userFilters.Count > 0)
            {
                CommonUtil.UserSelectedFilters = userFilters;
            }
            else
            {
                CommonUtil.UserSelectedFilters = null;
            }
            // A count of 3 shows "(3)"; a count of 0 shows an empty string.
            FiltersViewModel.Instance.SelectedFitersCountMessage = selectedFiltersCount == 0 ? string.Empty : "(" + selectedFiltersCount + ")";
        }
        /// <summary>
        /// Shows a wait popup, clears the explore list and requests products with a first argument
        /// of 0 and a page size of CommonUtil.ExploreProductsPaginationCount. The request uses the
        /// current search text, tab, sub tab and sort, and passes null filters when none are
        /// stored.
        /// </summary>
        public void GetExploreProdutsOnFilter()
        {
            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
            ExploreProductsViewModel.Instance.ClearAllProducts();

            UserFilter[] filters = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ? CommonUtil.UserSelectedFilters.ToArray() : null;

            ExploreProductsViewModel.Instance.GetFilterExploreProducts(0, CommonUtil.ExploreProductsPaginationCount, CommonUtil.SearchText, Config.ExploreCurrentTab, Config.SubTab.ToLower(), filters, CommonUtil.SortBy, null, false);
        }

        private void OnExploreProductsInfoRecieved(object sender, EventArgs e)
        {
            MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
            PopupViewModel.Instance.ShowAnimation = false;
        }

        /// <summary>
        /// After group filtering has set visibility, each active secondary filter is reapplied in
        /// this order: assigned, favorite, explore library, search.
        /// </summary>
        private void GetProductsPostMainFilter()
        {
            if (ProductsViewModel.Instance.AssignedFilterApplied)
            {
                ProductsViewModel.Instance.AssignedProduct();
            }

            if (ProductsViewModel.Instance.FavoriteFilterApplied)
            {
                ProductsViewModel.Instance.FavoriteProduct();
            }

            if (ProductsViewModel.Instance.ExploreLibraryFilterApplied)
            {
                ProductsViewModel.Instance.ExploreLibraryProduct();
            }

            if (ProductsViewModel.Instance.SearchFilterApplied)
            {
                ProductsViewModel.Instance.SearchProduct();
            }
        }

        /// <summary>
        /// Recomputes product visibility from every group's selected buttons, updates each group's
        /// select-all status, then refreshes the clear-all state and the stored user filters.
        /// </summary>
        public void FilterList()
        {
            List<string> lstFilterType;
            int productsCountForSelectedFilters = 0, selectedFilterCountWithoutProducts = 0;
            foreach (FilterViewModel filterVM in FiltersViewModel.Instance.Filters)
            {
                List<FilterButtonViewModel> lstFilterButtonViewModel = filterVM._lstAllFilterButton.FindAll(objItem => objItem.Selected);

                // A group with every button selected, or with no buttons at all (0 equals 0), gets
                // DeselectAllFilterVisibility set true.
                if (lstFilterButtonViewModel.Count == filterVM._lstAllFilterButton.Count)
                {

                    filterVM.DeselectAllFilterVisibility = true;
                }
                else
                {
                    filterVM.DeselectAllFilterVisibility = false;
                }
                lstFilterType = new List<string>();
                foreach (FilterButtonViewModel fbvm in lstFilterButtonViewModel)
                {
                    // Merges the ranges of all selected buttons, so a product matching any of them
                    // passes this group.
                    lstFilterType = lstFilterType.Concat(fbvm.ListFilterRange).ToList();
                }

                if (lstFilterType.Count == 0)
                {
                    selectedFilterCountWithoutProducts++; // If no buttons are selected, we dont filter based on that filter and count
                }
                else
                {
                    foreach (ProductViewModel products in ProductsViewModel.Instance.Products)
                    {
                        FilterContents(products, filterVM, lstFilterType, productsCountForSelectedFilters);
                    }
                    // Incremented after the pass, so the first group with selections sees 0 and
                    // takes the recompute path in FilterContents.
                    productsCountForSelectedFilters++;
                }
            }
            // Stores the number of groups that had at least one selected range.
            FiltersViewModel.Instance.SelectedFilters = productsCountForSelectedFilters;
            // When no group has any selection, every product is shown again, which undoes
            // collapses from earlier passes.
            if (FiltersViewModel.Instance.Filters.Count == selectedFilterCountWithoutProducts)
            {
                foreach (ProductViewModel products in ProductsViewModel.Instance.Products)
                {
                    products.Visible = Visibility.Visible;
                }
            }
            // Runs on the local path too, so the shared user-filter state and the count message
            // match the new selection.
            FindClearAllVisibility();
            GetUserFiltersFromSelectedFilter();
        }

        /// <summary>
        /// This function updates the filters at the server for the userid, only if in Library View in Exlore tab 
        /// based on the user selections.
        /// </summary>
        public static void UpdateFiltersToServerFromLibraryView()
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                if (Config.ExploreCurrentTab.ToLower() == "library")
                {
                    // Sends null rather than an empty array when nothing is selected, and only
                    // while the explore view is on the library tab.
                    UserFilter[] filters = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ? CommonUtil.UserSelectedFilters.ToArray() : null;
                    ServiceManager.Instance.AddUpdateUserProductFilter(LoginVM.Instance.Token, filters);
                }
            }
        }


        /// <summary>
        /// Selects the user filters
        /// </summary>
        /// <param name="UserFilters"></param>
        /// <param name="objFilterViewModel"></param>
        public void SelectUserFilter(List<UserFilter> UserFilters, FilterViewModel objFilterViewModel)
        {
            // Matches each saved filter to this group by category ID, ignoring case, and skips
            // entries whose range is null or empty. Buttons are only ever set to selected, never
            // cleared, so existing selections remain.
            if (UserFilters != null && UserFilters.Count > 0)
            {
                foreach (UserFilter userFilter in UserFilters)
                {
                    if (userFilter.categoryid.ToLower() == objFilterViewModel.ID.ToLower() && userFilter.range != null && userFilter.range.Any())
                    {
                        if (userFilter.categoryid.ToLower() == "readinglevel" || userFilter.categoryid.ToLower() == "grade")
                        {
                            UpdateFilterButtonsSelectedValueForReadingLevelAndGrade(userFilter, objFilterViewModel);
                        }
                        else
                        {
                            UpdateFilterButtonsSelectedValueForOtherCategories(userFilter, objFilterViewModel);
                        }
                    }
                }
            }
        }

        private void UpdateFilterButtonsSelectedValueForOtherCategories(UserFilter userFilter, FilterViewModel objFilterViewModel)
        {
            foreach (string value in userFilter.range)
            {
                
                // A value with no button of that ID is ignored.
                if (objFilterViewModel.FilterButtons.FirstOrDefault(fb => fb.ID == value) != null)
                {
                    objFilterViewModel.FilterButtons.FirstOrDefault(fb => fb.ID == value).Selected = true;
                }
            }
        }

        private void UpdateFilterButtonsSelectedValueForReadingLevelAndGrade(UserFilter userFilter, FilterViewModel objFilterViewModel)
        {
            foreach (string value in userFilter.range)
            {
                // Each value must contain a hyphen. "2-5" gives from "2" and to "5", and a button
                // is selected only if both parts match its From and To.
                String[] fromToValues = value.Split('-');
                

                string fromValue = fromToValues[0];
                string toValue = fromToValues[1];
                if (objFilterViewModel.FilterButtons.FirstOrDefault(fb => fb.From == fromValue && fb.To == toValue) != null)
                {
                    objFilterViewModel.FilterButtons.FirstOrDefault(fb => fb.From == fromValue && fb.To == toValue).Selected = true;
                }
            }
        }
        private void FindClearAllVisibility()
        {
            // The sender passed is string.Empty, so handlers cannot use it to identify this group.
            CheckClearAllVisibility?.Invoke(string.Empty, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches the handlers on the button held in objFilterButton, disposes every button in
        /// FilterButtons and empties both button lists, leaving the group with no buttons.
        /// </summary>
        public void Dispose()
        {
            if (objFilterButton != null)
            {
                objFilterButton.FilterSelectionChanged -= ApplyFilter;
                objFilterButton.FilterPersistentSelectionChanged -= ApplyPersistentFilter;
            }
            foreach (FilterButtonViewModel filterButton in FilterButtons)
                filterButton.Dispose();

            FilterButtons.Clear();
            _lstAllFilterButton.Clear();
            FilterButtons.Clear();
        }
        #endregion
    }


}
