/*
 * Shows the Explore tab's product catalogue: once it has loaded, it checks the network and the DRM
 * flag, requests the first page of products through ExploreProductsViewModel, and binds the
 * product grid to that view model's Products. Other pages are requested as the user scrolls. The
 * offset is the number of comma-separated ids in CommonUtil._strExploreProducts, and a notice is
 * shown when that string is empty. UpdateShelfHeight recomputes how many thumbnails fit in each
 * row, widens the shared static cell width and caps the WrapPanel height. Opening and closing the
 * filter panel is animated, and flags that a timer clears keep the two from overlapping. Many
 * static events are subscribed in ExploreInitialize and LoadExploreData and removed again in
 * ClearViewData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using evranex.com.magic.config;
using evranex.com.utils;
using evranex.com.magic.vm;
using evranex.com.magic.vo;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.model;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for ExploreSection.xaml
    /// </summary>
    public partial class ExploreSection : UserControl
    {
        /// <summary>
        /// Set when an open or close animation starts. Both are cleared together in
        /// DispatcherTimer_Tick, 100 ms after the animation completes. While either is set,
        /// CloseFilterView does nothing.
        /// </summary>
        private bool _isFilterOpening;
        private bool _isFilterClosing;

        /// <summary>
        /// The DataContext's ExploreProductsVM, captured in LoadExploreData. ProductsScrollLoad
        /// uses it to set the visible window. ClearViewData sets it to null.
        /// </summary>
        private ExploreProductsViewModel _objProductsVM;
        /// <summary>
        /// The WrapPanel that most recently raised Loaded. While it is null, UpdateShelfHeight does
        /// no layout work.
        /// </summary>
        private WrapPanel _objPanel;
        /// <summary>
        /// Thumbnails that have loaded. AnimateThumbnailShufling animates their widths. A thumbnail
        /// is removed on unload only if its data context is no longer in Products. The list is null
        /// after ClearViewData, so the code that uses it checks for null first.
        /// </summary>
        private List<ProductViewGridExplore> _objList;
        /// <summary>
        /// Thumbnails per row from the last UpdateShelfHeight. It is stored before the clamp to 1,
        /// so it can be 0, which makes ProductsScrollLoad compute an index and count of 0.
        /// </summary>
        private int _iNoOfThumbnailsInEachRow;
        /// <summary>
        /// dHorizontalOffSet is the filter strip's committed scroll offset between touch drags, and
        /// dWidth is the offset during the current drag.
        /// </summary>
        private Double dVerticalOffSet, dHorizontalOffSet, dHeight, dWidth;
        /// <summary>
        /// Number of product ids loaded so far. It is used as the offset of the next page and reset
        /// to 0 by CleanExploreProducts.
        /// </summary>
        int ExploreProductsPaginationOffset;

        #region Events

        /// <summary>
        /// Static events raised with a null sender. Because they are static, every subscriber
        /// receives them, whichever ExploreSection instance raises them.
        /// </summary>
        public static event EventHandler CloseProductMenuPopUp;
        public static event EventHandler CloseUserLogOutPopUp;
        public static event EventHandler CloseNotificationPopUp;
        public static event EventHandler SetBookInfoBindings;
        public static event EventHandler Shelfload;
        public static event EventHandler HideFolder;
        public static event EventHandler MoveToFilter;

        #endregion

        #region Constructor

        /// <summary>
        /// Only the "explore" tab (compared case-insensitively) builds the UI. On any other tab
        /// InitializeComponent is not run and no handlers are attached.
        /// </summary>
        public ExploreSection()
        {
            if (Config.ExploreCurrentTab.ToLower() == "explore")
            {
                ExploreInitialize();
            }
        }

        private void ExploreInitialize()
        {
            InitializeComponent();
            _objList = new List<ProductViewGridExplore>();
            // Registers Alt+O, Alt+E and Alt+F. The *_AccessKeyPressed handlers decide whether
            // each press reaches its target or is swallowed.
            AccessKeyManager.Register("O", HeaderFilterCmbxSort);
            AccessKeyManager.Register("E", txtHeaderFilterSearch);
            AccessKeyManager.Register("F", FilterToggleButton);
            // The static events subscribed here hold a reference to this control until
            // ClearViewData removes the handlers.
            this.IsVisibleChanged += LibraryControl_IsVisibleChanged;
            NotificationIcon.CloseOpenedPopUps += OnCloseOpenedPopUps;
            TeacherAndSAHeaderPanel.CloseOpenedPopUps += OnCloseOpenedPopUps;
            TeacherAndSAUserInfo.CloseOpenedPopUps += OnCloseOpenedPopUps;
            UcPrivacyPolicy.HidePrivacyPolicy += UcPrivacyPolicy_HidePrivacyPolicy;
            LearnerHeaderPanel.CloseOpenedPopUps += OnCloseOpenedPopUps;
            Filters.CloseOpenedPopUps += OnCloseOpenedPopUps;
            ExploreProduct.DisplayFolder += Product_DisplayFolder;
            ExploreProduct.DisplayFolderNA += Product_DisplayFolderNA;
            ExploreProductsViewModel.FilterProductsInfo += FilterProductsInfo;
            SyncVM.ExploreSyncProductsInfo += SyncVM_ExploreSyncProductsInfo;
            FiltersViewModel.Instance.OnGetFiltersFromServer += OnGetFiltersFromServer;

            #region UI Translation

            // Each visible label is filled from CommonUtil.GetActualText using its text key.
            BtnBack.ToolTip = CommonUtil.GetActualText("BACK_TO_LIBRARY_TOOLTIP");
            libraryFilterByTxtBlock.Text = CommonUtil.GetActualText("FILTER_SORT_BY_HEADER_TEXT");
            exploreFilterByTxtBlock.Text = CommonUtil.GetActualText("FILTER_SORT_BY_HEADER_TEXT");
            BtnFilterButton.Content = CommonUtil.GetActualText("LIBRARY_CLEAR_ALL_FILTER_LABEL");
            TxtChHeader.Text = CommonUtil.GetActualText("TAB_BAR_MY_LIBRARY_LABEL");
            AllBooksToggleBtn.Content = CommonUtil.GetActualText("OPTION_ALL_BOOKS_LABEL");
            MyFavoritesToggleBtn.Content = CommonUtil.GetActualText("TAB_BAR_MY_FAVORITES_LABEL");
            libraryLabel.Text = CommonUtil.GetActualText("TAB_BAR_MY_LIBRARY_LABEL");
            PlaceHolderHelper.SetPlaceHolderText(txtSearch, CommonUtil.GetActualText("LIBRARY_SEARCH_BY_PLACEHOLDER_TEXT"));
            PlaceHolderHelper.SetPlaceHolderText(txtHeaderFilterSearch, CommonUtil.GetActualText("LIBRARY_SEARCH_BY_PLACEHOLDER_TEXT"));
            // The chained assignment gives the ToolTip and the Content the same translated text.
            FilterToggleButton.ToolTip = FilterToggleButton.Content = CommonUtil.GetActualText("OPTION_FILTER_LABEL");
            HeaderFilterCmbxSort.Text = CommonUtil.GetActualText("OPTION_TITLE_LABEL");
            HeaderFilterSearchGrid.ToolTip = CommonUtil.GetActualText("SEARCH_ICON_TOOLTIP");
            SearchGrid.ToolTip = CommonUtil.GetActualText("SEARCH_ICON_TOOLTIP");

            #endregion
        }

        #endregion

        #region Events Handler
        /// <summary>
        /// Shows the search grid again only when the explore view is not visible; ShowSearch
        /// applies the same rule.
        /// </summary>
        private void Product_DisplayFolderNA(object sender, EventArgs e)
        {
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                SearchGrid.Visibility = Visibility.Visible;
            }
        }

        private void Product_DisplayFolder(object sender, EventArgs e)
        {
            SearchGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Focus returns to the Back button only while that button is shown and the book info view
        /// is not.
        /// </summary>
        private void UcPrivacyPolicy_HidePrivacyPolicy(object sender, EventArgs e)
        {
            if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility
                && !ComponentVisibilityManager.Instance.BookInfoVisibility)
                Keyboard.Focus(BtnBack);
        }

        /// <summary>
        /// Checks run in a fixed order: with no network the offline notice wins, then the DRM
        /// notice, and only after both does the data load. On these early returns the Loaded
        /// handler stays attached, so the next Loaded event tries again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore")
                {
                    if (!Network.IsAvailable)
                    {
                        ShowInternetNotAvailable();
                        return;
                    }
                    if (Config.DRMEnable)
                    {
                        ShowContentNotAvailable();
                        return;
                    }
                    LoadExploreData();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection :: UserControl_Loaded() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }


        /// <summary>
        /// Wires the view to its view models, binds the filter and search controls, and then
        /// requests the first page through ExploreAllBooks. Every exception propagates to the catch
        /// in UserControl_Loaded.
        /// </summary>
        private void LoadExploreData()
        {
            // The sync-complete handler is added only if a sync is running when the view loads.
            // That handler removes itself when it fires.
            if (SyncVM.Instance.SyncFlag)
            {
                ServiceManager.Instance.OnExploreSynchronizeComplete += OnExploreSynchronizeComplete;
            }
            // ShelfView raising OnLibraryCalled tears this view down through ClearViewData. The
            // handler removes itself when it fires.
            ShelfView.OnLibraryCalled += ShelfView_OnLibraryCalled;

            _objList.Clear();
            GridScrollViewer.ScrollToTop();
            ProductsViewModel.Instance.AssignedFilterApplied = false;
            ProductsViewModel.Instance.FavoriteFilterApplied = false;
            ProductsViewModel.Instance.ExploreLibraryFilterApplied = false;
            // Detaches the Loaded handler so a later Loaded event, for example after the control
            // is re-parented, does not load the data again.
            this.Loaded -= UserControl_Loaded;
            // The DataContext must be a MainViewModel; any other type throws here, and
            // UserControl_Loaded logs the exception.
            _objProductsVM = ((MainViewModel)this.DataContext).ExploreProductsVM;
            // Single-shot timer: 100 ms later TimerPrepareGridView_Tick stops it and binds the
            // grid's ItemsSource to Products.
            DispatcherTimer objDispatcherTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
            objDispatcherTimer.Tick += TimerPrepareGridView_Tick;
            objDispatcherTimer.Start();
            // These three button handlers are attached here in code. ClearViewData removes them.
            FilterToggleButton.Click += FilterToggleButton_Click;
            FilterToggleButton.MouseEnter += FilterToggleButton_MouseEnter;
            FilterToggleButton.MouseLeave += FilterToggleButton_MouseLeave;
            // ParentScrollContainer is static, so all ProductViewGridExplore instances share this
            // scroll viewer.
            ProductViewGridExplore.ParentScrollContainer = GridScrollViewer;
            ExploreProductsViewModel.Instance.UpdateLibraryHeight += Instance_TitleAuthorVisibilityChanged;

            ScrollableFilterItemBindingToView();

            // Maps true to Visible and false to Collapsed for the bindings below.
            BoolToVisibilityConverter converter = new BoolToVisibilityConverter
            {
                Value_True = Visibility.Visible,
                Value_False = Visibility.Collapsed
            };
            BtnCloseFilterView.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("FilterCloseBtnVisibility", converter, FiltersViewModel.Instance, PropertyType.OBJECT));
            BrdrFilterButton.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("FilterCloseBtnVisibility", converter, FiltersViewModel.Instance, PropertyType.OBJECT));
            GridScrollableFilterClearAll.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ClearAllVisibility", converter, FiltersViewModel.Instance, PropertyType.OBJECT));
            FilterScrollViewer.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ClearAllVisibility", converter, FiltersViewModel.Instance, PropertyType.OBJECT));
            StudentResourcesTabView.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("StudentResourceTabVisibility", converter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            // Bound without a converter, so the content is the message string itself.
            SelectedFilterCount.SetBinding(ContentControl.ContentProperty, CommonUtil.GetBinding("SelectedFitersCountMessage", FiltersViewModel.Instance, PropertyType.OBJECT));
            BtnFilterButton.DataContext = (MainViewModel.Instance.FiltersVM);
            SortingVM.RepopulateSortView += new EventHandler(SortingVM_RepopulateSortView);
            // The options are there from sign-in on; a sync only rebuilds them. As in the library's
            // explore view, the header's sort is the only one (the library's sort is hidden).
            SetBindingToSortView(HeaderFilterCmbxSort);
            GrdSort.Visibility = Visibility.Collapsed;
            // Both search-cancel buttons follow the same SearchCancelVisibility flag.
            BtnSeartchCancel.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("SearchCancelVisibility", converter, ExploreProductsViewModel.Instance, PropertyType.OBJECT));
            HeaderFilterBtnSearchCancel.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("SearchCancelVisibility", converter, ExploreProductsViewModel.Instance, PropertyType.OBJECT));
            ShelfView.ShowSearch += ShowSearch;
            ShelfView.HideSearch += HideSearch;
            ExploreProductsViewModel.Instance.ProductOptionalUpdate += Instance_ProductOptionalUpdate;
            ExploreProductsViewModel.Instance.ProductForceUpdate += Instance_ProductForceUpdate;
            // Raised before the first page is requested; the sender is null.
            Shelfload?.Invoke(null, EventArgs.Empty);
            // Aliased edges keep the thin sort separator line from being anti-aliased into a blur.
            SortLine.SnapsToDevicePixels = true;
            SortLine.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);

            // PersistSearch runs before ExploreAllBooks. Showing the header box does not copy
            // CommonUtil.SearchText into it, yet the first-page request still filters by
            // SearchText.
            PersistSearch();
            ExploreAllBooks();
        }

        /// <summary>
        /// The header search box stays open when CommonUtil.SearchText is non-empty. When it is
        /// empty, the box is hidden and its text is cleared.
        /// </summary>
        private void PersistSearch()
        {
            if (!String.IsNullOrEmpty(CommonUtil.SearchText))
            {
                ShowHideHeaderFilterSearch(true);
            }
            else
            {
                ShowHideHeaderFilterSearch(false);
            }
        }

        private void ShowInternetNotAvailable()
        {
            // Clearing the bindings also clears the product grid's ItemsSource binding, so the
            // grid shows nothing until ContentAvailable binds it again.
            BindingOperations.ClearAllBindings(NoContentStack);
            BindingOperations.ClearAllBindings(LblNoContent);
            BindingOperations.ClearAllBindings(LblTryAgain);
            BindingOperations.ClearAllBindings(GridScrollViewer);
            BindingOperations.ClearAllBindings(FilterToggleButton);
            // The bindings on these elements are removed, so the texts and visibilities set below
            // stay until something binds them again.
            BindingOperations.ClearAllBindings(GridViewItemsControl);

            NoContentStack.Visibility = Visibility.Visible;
            LblNoContent.Visibility = Visibility.Visible;
            LblTryAgain.Visibility = Visibility.Visible;

            LblNoContent.Text = "Unable to access the contents.";
            LblTryAgain.Text = "Please check your internet connection and try again.";

            // The Clear All row and the filter close controls are hidden too, so the offline
            // notice leaves no filter actions available.
            GridScrollableFilterClearAll.Visibility = Visibility.Collapsed;

            BtnCloseFilterView.Visibility = Visibility.Collapsed;
            BrdrFilterButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike the offline notice, this keeps the product grid's binding and hides the "try
        /// again" line.
        /// </summary>
        private void ShowContentNotAvailable()
        {
            BindingOperations.ClearAllBindings(NoContentStack);
            BindingOperations.ClearAllBindings(LblNoContent);
            BindingOperations.ClearAllBindings(LblTryAgain);

            NoContentStack.Visibility = Visibility.Visible;
            LblNoContent.Visibility = Visibility.Visible;
            LblTryAgain.Visibility = Visibility.Collapsed;

            LblNoContent.Text = CommonUtil.GetActualText("CONTENT_NOT_AVAILABLE_TEXT");

            BtnCloseFilterView.Visibility = Visibility.Collapsed;
            BrdrFilterButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same notice as ShowContentNotAvailable, but it leaves the filter close controls as they
        /// are, so active filters can still be changed or cleared.
        /// </summary>
        private void ShowFilterContentNotAvailable()
        {
            BindingOperations.ClearAllBindings(NoContentStack);
            BindingOperations.ClearAllBindings(LblNoContent);
            BindingOperations.ClearAllBindings(LblTryAgain);

            NoContentStack.Visibility = Visibility.Visible;
            LblNoContent.Visibility = Visibility.Visible;
            LblTryAgain.Visibility = Visibility.Collapsed;

            LblNoContent.Text = CommonUtil.GetActualText("CONTENT_NOT_AVAILABLE_TEXT");
        }

        /// <summary>
        /// Chooses the notice from the loaded ids and the filter count. With no ids and 0 filters
        /// it shows the plain notice; with no ids and, say, 2 filters it shows the filter variant;
        /// any ids lead to ContentAvailable. A negative SelectedFilters changes nothing.
        /// </summary>
        private void CheckContentAvailability()
        {
            if (String.IsNullOrEmpty(CommonUtil._strExploreProducts))
            {
                if (FiltersViewModel.Instance.SelectedFilters == 0)
                {
                    ShowContentNotAvailable();
                }
                else if (FiltersViewModel.Instance.SelectedFilters > 0)
                {
                    ShowFilterContentNotAvailable();
                }
            }
            else
            {
                ContentAvailable();
            }
        }

        /// <summary>
        /// Hides the notice, binds the grid again if needed, and then reflows the thumbnails for
        /// the current width.
        /// </summary>
        private void ContentAvailable()
        {
            BindingOperations.ClearAllBindings(NoContentStack);
            BindingOperations.ClearAllBindings(LblNoContent);
            BindingOperations.ClearAllBindings(LblTryAgain);

            NoContentStack.Visibility = Visibility.Collapsed;
            LblNoContent.Visibility = Visibility.Collapsed;
            LblTryAgain.Visibility = Visibility.Collapsed;

            // The offline notice clears the grid's binding; it is bound again once products come back.
            if (!BindingOperations.IsDataBound(GridViewItemsControl, ItemsControl.ItemsSourceProperty))
            {
                SetBindingToView(GridViewItemsControl);
            }
            UpdateShelfHeight();
        }
        
        /// <summary>
        /// The sender must be a ProductViewModel; any other sender throws an InvalidCastException
        /// on the cast.
        /// </summary>
        private void Instance_ProductOptionalUpdate(object sender, EventArgs e)
        {
            OptionalUpdate((ProductViewModel)sender);
        }

        private void Instance_ProductForceUpdate(object sender, EventArgs e)
        {
            ForceUpdate((ProductViewModel)sender);
        }

        /// <summary>
        /// Asks whether to update the product. Yes runs UpgradeProduct if the network is up and
        /// otherwise shows the offline alert. No runs SelectProduct on the product as it is.
        /// </summary>
        private void OptionalUpdate(ProductViewModel product)
        {
            #region Updating

            Action _yesAction = new Action(() =>
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    product = null;
                    return;
                }
                product.UpgradeProduct.Execute(null);
            });

            Action _noAction = new Action(() =>
            {
                product.SelectProduct.Execute(null);
            });

            // Sets the button captions before the dialog is shown.
            CommonUtil.SetYesNoButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"), CommonUtil.GetActualText("ALERT_NOT_NOW_BUTTON_TEXT"));
            // Register comes after the captions are set and Unregister right after ShowMessage
            // returns, so the pair brackets only this one dialog.
            System.Windows.Forms.MessageBoxManager.Register();
            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.YesNo, _yesAction, _noAction);
            System.Windows.Forms.MessageBoxManager.Unregister();

            #endregion
        }

        /// <summary>
        /// OK/Cancel prompt that uses the same message key as the optional update. OK runs
        /// SelectProduct when the network is up. Cancel has no action.
        /// </summary>
        private void ForceUpdate(ProductViewModel product)
        {
            #region Updating

            Action _yesAction = new Action(() =>
            {
                if (!Network.IsAvailable)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    product = null;
                    return;
                }
                product.SelectProduct.Execute(null);
            });

            CommonUtil.SetOkButtonText(CommonUtil.GetActualText("UPDATE_CONTENT_TEXT"));
            System.Windows.Forms.MessageBoxManager.Register();
            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_OPTIONAL_CONTENT_UPDATE_MSG"), MessageBoxButton.OKCancel, _yesAction, null);
            System.Windows.Forms.MessageBoxManager.Unregister();

            #endregion
        }

        private void ShowSearch(object sender, EventArgs e)
        {
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                SearchGrid.Visibility = Visibility.Visible;
            }
        }

        private void HideSearch(object sender, EventArgs e)
        {
            SearchGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Binds the given combo box's ItemsSource to ExploreItems on the shared SortManager.
        /// </summary>
        private void SetBindingToSortView(ItemsControl objElement)
        {
            SortingVM objSortingVM = MainViewModel.Instance.SortManager;
            Binding bindingPath = CommonUtil.GetBinding("ExploreItems", objSortingVM, PropertyType.OBJECT);
            objElement.SetBinding(ItemsControl.ItemsSourceProperty, bindingPath);
        }

        /// <summary>
        /// When the sort view model rebuilds its items, rebinding the header combo makes it pick up
        /// the new list.
        /// </summary>
        private void SortingVM_RepopulateSortView(object sender, EventArgs e)
        {
            SetBindingToSortView(HeaderFilterCmbxSort);
        }

        /// <summary>
        /// Selects the first item marked Selected. If no item is marked, the loop ends with the
        /// index equal to Items.Count.
        /// </summary>
        private void SortingVM_SetSelectedSortText(object sender, EventArgs e)
        {
            int iSelectedSortIndex = 0;
            for (iSelectedSortIndex = 0; iSelectedSortIndex < SortingVM.Instance.Items.Count; iSelectedSortIndex++)
            {
                if (SortingVM.Instance.Items[iSelectedSortIndex].Selected == true)
                    break;
            }
            HeaderFilterCmbxSort.SelectedIndex = iSelectedSortIndex;
        }

        /// <summary>
        /// Stops the timer and detaches the tick handler on the first tick, so the grid binding
        /// happens only once.
        /// </summary>
        private void TimerPrepareGridView_Tick(object sender, EventArgs e)
        {
            DispatcherTimer objDispatcherTimer = (DispatcherTimer)sender;
            objDispatcherTimer.Stop();
            objDispatcherTimer.Tick -= TimerPrepareGridView_Tick;
            SetBindingToView(GridViewItemsControl);
        }

        /// <summary>
        /// Builds a flat list of every filter's buttons, in filter order, and binds the scrollable
        /// chip strip to it. This version does not skip filters whose FilterButtons is null.
        /// </summary>
        private void SetScrollableFilterItemBindingToView(object sender, EventArgs e)
        {
            if (Config.ExploreCurrentTab.ToLower() == "explore" && MainViewModel.Instance.FiltersVM != null && MainViewModel.Instance.FiltersVM.Filters.Count > 0)
            {
                FilterButtonsCollection fbCol = new FilterButtonsCollection();
                fbCol.AllFilterButtons = new List<FilterButtonViewModel>();
                foreach (FilterViewModel filter in MainViewModel.Instance.FiltersVM.Filters)
                {
                    foreach (var button in filter.FilterButtons)
                    {
                        fbCol.AllFilterButtons.Add(button);
                    }
                }

                Binding bindingPath = CommonUtil.GetBinding("AllFilterButtons", fbCol, PropertyType.OBJECT);
                ScrollableFilterItemsControl.SetBinding(ItemsControl.ItemsSourceProperty, bindingPath);
            }
        }

        /// <summary>
        /// Rebinds the chip strip only when there is at least one button. Otherwise the previous
        /// binding stays.
        /// </summary>
        private void ScrollableFilterItemBindingToView()
        {
            try
            {
                if (Config.ExploreCurrentTab.ToLower() == "explore" && MainViewModel.Instance.FiltersVM != null &&
                    MainViewModel.Instance.FiltersVM.Filters != null && MainViewModel.Instance.FiltersVM.Filters.Count > 0)
                {
                    FilterButtonsCollection fbCol = GetFilterButtonCollection();
                    if (fbCol.AllFilterButtons.Count > 0)
                    {
                        // Dispatcher.Invoke runs the binding on the control's UI thread and blocks
                        // until it is done, so this method can be reached from event handlers
                        // raised on other threads.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Binding bindingPath = CommonUtil.GetBinding("AllFilterButtons", fbCol, PropertyType.OBJECT);
                            ScrollableFilterItemsControl.SetBinding(ItemsControl.ItemsSourceProperty, bindingPath);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection::ScrollableFilterItemBindingToView() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Flattens the buttons of every filter into one list and skips filters whose button list
        /// is null or empty. Filters with 3, 0 and 2 buttons give a list of 5.
        /// </summary>
        private FilterButtonsCollection GetFilterButtonCollection()
        {
            FilterButtonsCollection fbCol = new FilterButtonsCollection();
            fbCol.AllFilterButtons = new List<FilterButtonViewModel>();
            foreach (FilterViewModel filter in MainViewModel.Instance.FiltersVM.Filters)
            {
                if (filter.FilterButtons != null && filter.FilterButtons.Count > 0)
                {
                    foreach (var button in filter.FilterButtons)
                    {
                        fbCol.AllFilterButtons.Add(button);
                    }
                }
            }
            return fbCol;
        }

        /// <summary>
        /// Binds to MainViewModel.Instance.ExploreProductsVM directly, not to the _objProductsVM
        /// field.
        /// </summary>
        private void SetBindingToView(ItemsControl objElement)
        {
            ExploreProductsViewModel objExploreProductsViewModel = MainViewModel.Instance.ExploreProductsVM;
            Binding bindingPath = CommonUtil.GetBinding("Products", objExploreProductsViewModel, PropertyType.OBJECT);
            objElement.SetBinding(ItemsControl.ItemsSourceProperty, bindingPath);
        }

        /// <summary>
        /// Scrolls the chip strip by the drag distance from the last committed offset. From offset
        /// 120, a drag of +50 pixels to the right gives 70, so the content follows the finger.
        /// </summary>
        private void FilterScrollViewer_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            dWidth = dHorizontalOffSet - e.CumulativeManipulation.Translation.X;
            FilterScrollViewer.ScrollToHorizontalOffset(dWidth);
            FiltersViewModel.Instance.FilterManipulation = true;
        }

        /// <summary>
        /// Commits the drag's offset, clamped to the range from 0 to ExtentWidth minus
        /// ViewportWidth. With extent 900 and viewport 600, a drag ending at 350 is stored as 300.
        /// </summary>
        private void FilterScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            dHorizontalOffSet = dWidth;
            if (dHorizontalOffSet < 0)
            {
                dHorizontalOffSet = 0;
            }
            else if (dHorizontalOffSet > (FilterScrollViewer.ExtentWidth - FilterScrollViewer.ViewportWidth))
            {
                dHorizontalOffSet = FilterScrollViewer.ExtentWidth - FilterScrollViewer.ViewportWidth;
            }
            FiltersViewModel.Instance.FilterManipulation = false;
        }

        /// <summary>
        /// FilterViewVisibility decides the direction. It becomes false only when the close
        /// animation finishes, so a click during closing goes to CloseFilterView, whose flags
        /// ignore it.
        /// </summary>
        public void FilterToggleButton_Click(object sender, EventArgs e)
        {
            if (FiltersViewModel.Instance.FilterViewVisibility == false)
            {
                OpenFilterView();
            }
            else
            {
                CloseFilterView();
            }
        }

        /// <summary>
        /// Widens both the filter panel and the button grid from 0 to 280 over 100 ms.
        /// FilterViewOpened runs when the animation completes. Close requests are ignored until the
        /// follow-up timer clears _isFilterOpening.
        /// </summary>
        private void OpenFilterView()
        {
            _isFilterOpening = true;
            FiltersViewModel.Instance.FilterCloseBtnVisibility = true;
            FiltersViewModel.Instance.FilterViewVisibility = true;

            DoubleAnimation openFilterPopupAnimation = new DoubleAnimation(0, 280, TimeSpan.FromMilliseconds(100));
            openFilterPopupAnimation.Completed += FilterViewOpened;
            Filters.BeginAnimation(Control.WidthProperty, openFilterPopupAnimation);
            GrdFilterButton.BeginAnimation(WidthProperty, openFilterPopupAnimation);

            BtnCloseFilterView.Focusable = true;
        }

        /// <summary>
        /// Ignored while another open or close is still in progress. The panel shrinks to 0 and the
        /// button grid to 110. Only the button grid's animation reports completion, and
        /// FilterViewClosed then clears FilterViewVisibility.
        /// </summary>
        private void CloseFilterView()
        {
            if (_isFilterClosing || _isFilterOpening)
                return;
            _isFilterClosing = true;

            // Only a target value is given, so the width animates from its current value.
            DoubleAnimation openFilterPopupAnimation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(100));
            Filters.BeginAnimation(Control.WidthProperty, openFilterPopupAnimation);
            FiltersViewModel.Instance.FilterCloseBtnVisibility = false;

            openFilterPopupAnimation = new DoubleAnimation(110, TimeSpan.FromMilliseconds(100));
            openFilterPopupAnimation.Completed += FilterViewClosed;
            GrdFilterButton.BeginAnimation(WidthProperty, openFilterPopupAnimation);
            // Focus moves to the toggle because the close button stops being focusable just below.
            Keyboard.Focus(FilterToggleButton);

            BtnCloseFilterView.Focusable = false;
        }

        /// <summary>
        /// Restores an open filter view by animating only the button grid. It does not set
        /// FilterCloseBtnVisibility and does not animate the Filters panel.
        /// </summary>
        public void OpenPersistentFilterView()
        {
            _isFilterOpening = true;
            FiltersViewModel.Instance.FilterViewVisibility = true;
            DoubleAnimation openFilterPopupAnimation = new DoubleAnimation(0, 280, TimeSpan.FromMilliseconds(100));
            openFilterPopupAnimation.Completed += FilterViewOpened;
            GrdFilterButton.BeginAnimation(WidthProperty, openFilterPopupAnimation);
        }

        /// <summary>
        /// Waits a further 100 ms before clearing the flags and reflowing the thumbnails.
        /// </summary>
        private void FilterViewOpened(object sender, EventArgs e)
        {
            DispatcherTimer objDispatcherTimer = new DispatcherTimer();
            objDispatcherTimer.Tick += DispatcherTimer_Tick;
            objDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            objDispatcherTimer.Start();
        }

        /// <summary>
        /// The view is marked closed only after the close animation ends, then the same 100 ms
        /// follow-up as for opening runs.
        /// </summary>
        private void FilterViewClosed(object sender, EventArgs e)
        {
            FiltersViewModel.Instance.FilterViewVisibility = false;
            DispatcherTimer objDispatcherTimer = new DispatcherTimer();
            objDispatcherTimer.Tick += DispatcherTimer_Tick;
            objDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            objDispatcherTimer.Start();
        }

        /// <summary>
        /// Shared by the open and close paths. It clears both guard flags and reflows the grid for
        /// the width the filter panel now leaves.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer objDispatcherTimer = (DispatcherTimer)sender;
            objDispatcherTimer.Stop();
            objDispatcherTimer.Tick -= DispatcherTimer_Tick;
            _isFilterOpening = false;
            _isFilterClosing = false;
            UpdateShelfHeight();
        }

        private void BtnCloseFilterView_Click(object sender, RoutedEventArgs e)
        {
            CloseFilterView();
        }

        private void FilterPopUp_Closed(object sender, EventArgs e)
        {
            FilterToggleButton.IsChecked = false;
        }

        /// <summary>
        /// Hovering checks the toggle button and leaving unchecks it, so IsChecked tracks the
        /// pointer rather than the panel state.
        /// </summary>
        private void FilterToggleButton_MouseEnter(object senter, MouseEventArgs e)
        {
            FilterToggleButton.IsChecked = true;
        }

        private void FilterToggleButton_MouseLeave(object senter, MouseEventArgs e)
        {
            FilterToggleButton.IsChecked = false;
        }

        private void WrapPanel_Loaded(object sender, RoutedEventArgs e)
        {
            _objPanel = (WrapPanel)sender;
        }

        private void Instance_TitleAuthorVisibilityChanged(object sender, EventArgs e)
        {
            UpdateShelfHeight();
        }

        private void BaseUserManager_ProductsAdded(object sender, EventArgs e)
        {
            UpdateShelfHeight();
        }

        /// <summary>
        /// Fits thumbnails to the panel width. For example, a 1000-pixel panel leaves 970 pixels,
        /// and 970 / 200 gives 4 per row. The remaining 170 pixels spread to 42.5 extra per cell,
        /// so cells are 242.5 wide. With 10 products there are 3 rows, and the panel's MaxHeight
        /// becomes 3 × (cell height + 15).
        /// </summary>
        private void UpdateShelfHeight()
        {
            // Raised on every call, even before the WrapPanel has loaded.
            SetBookInfoBindings?.Invoke(null, EventArgs.Empty);
            if (_objPanel == null)
                return;

            // Resets the static width to 200 first, so the free space added below does not pile up
            // across calls.
            SetProductViewGridExploreMin_Width();
            // 30 pixels of the panel width are kept out of the row calculation.
            double dWidthAvailable = _objPanel.ActualWidth - 30;

            int iNoOfThumbnailsInEachRow = Convert.ToInt32(Math.Floor(dWidthAvailable / ProductViewGridExplore.MIN_WIDTH));

            _iNoOfThumbnailsInEachRow = iNoOfThumbnailsInEachRow;
            double dWidthOccupied = iNoOfThumbnailsInEachRow * ProductViewGridExplore.MIN_WIDTH;
            // With no cell that fits, the cells keep their 200 width.
            double dNewFreeSpace = iNoOfThumbnailsInEachRow > 0 ? (dWidthAvailable - dWidthOccupied) / iNoOfThumbnailsInEachRow : 0;

            ProductViewGridExplore.MIN_WIDTH += dNewFreeSpace;  // Distribute free space among all cells
            // The widened cells still fill the available width, so the count stays the same.
            iNoOfThumbnailsInEachRow = Convert.ToInt32(Math.Round(dWidthAvailable / ProductViewGridExplore.MIN_WIDTH));

            _iNoOfThumbnailsInEachRow = iNoOfThumbnailsInEachRow;
            // The clamp applies only to the row count below. The field keeps the unclamped value.
            if (iNoOfThumbnailsInEachRow.Equals(0))
                iNoOfThumbnailsInEachRow = 1;

            // The row count rounds up, so a partly filled last row still gets its full height.
            int iRowCountApprox = Convert.ToInt32(Math.Ceiling((double)MainViewModel.Instance.ExploreProductsVM.Products.Count / iNoOfThumbnailsInEachRow));

            // Each row's height includes the title/author strip when it is shown, plus a 15-pixel
            // gap added below.
            double dExtraHeight = ProductViewGridExplore.HEIGHT;
            if (ExploreProductsViewModel.Instance.TitleAuthorVisibility)
            {
                dExtraHeight = ProductViewGridExplore.HEIGHT + ProductViewGridExplore.TITLE_AUTHOR_HEIGHT;
            }

            _objPanel.MaxHeight = iRowCountApprox * (dExtraHeight + 15);

            AnimateThumbnailShufling();
        }

        private static void SetProductViewGridExploreMin_Width()
        {
            ProductViewGridExplore.MIN_WIDTH = 200;
        }

        /// <summary>
        /// Animates to show book thumb shuffling
        /// </summary>
        private void AnimateThumbnailShufling()
        {
            if (_objList != null)
            {
                foreach (ProductViewGridExplore objGridProduct in _objList)
                {
                    DoubleAnimation widthAnimation = new DoubleAnimation(ProductViewGridExplore.MIN_WIDTH, TimeSpan.FromMilliseconds(200));
                    objGridProduct.BeginAnimation(Control.WidthProperty, widthAnimation);
                }
            }
        }

        /// <summary>
        /// Reflows only after the WrapPanel is known.
        /// </summary>
        private void OnSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            if (_objPanel != null)
                UpdateShelfHeight();
        }

        /// <summary>
        /// Detaches itself, so a thumbnail that loads again is not added to _objList a second time.
        /// </summary>
        private void ProductViewGridExplore_Loaded(object sender, RoutedEventArgs e)
        {
            ProductViewGridExplore objView = (ProductViewGridExplore)sender;
            objView.Loaded -= ProductViewGridExplore_Loaded;
            if (_objList != null)
            {
                _objList.Add(objView);
            }
        }

        /// <summary>
        /// Pages in more products when the grid is scrolled exactly to the bottom and fewer ids are
        /// loaded than ExploreProductsTotalCount. For example, with 40 ids of 95, the next page is
        /// requested from offset 40. DisplayMessagePopup is set before the request, so further
        /// scroll events are ignored until the popup is cleared.
        /// </summary>
        private void GridScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    ShowInternetNotAvailable();
                    return;
                }

                // Once the offline, DRM and no-products cases are ruled out, every scroll change
                // also reflows the thumbnails.
                if (String.IsNullOrEmpty(CommonUtil._strExploreProducts) || Config.DRMEnable)
                    return;

                UpdateShelfHeight();
                // ScrollChanged bubbles, so OriginalSource is the viewer that actually scrolled.
                ScrollViewer objScrollViewer = e.OriginalSource as ScrollViewer;
                var currentVerticalOffset = objScrollViewer.VerticalOffset;
                var viewportHeigt = objScrollViewer.ViewportHeight;
                var extentHeigt = objScrollViewer.ExtentHeight;

                if ((currentVerticalOffset + viewportHeigt == extentHeigt)
                    && CommonUtil._strExploreProducts.Split(',').Count() < CommonUtil.ExploreProductsTotalCount
                    && e.Handled == false && MainViewModel.Instance.PopupManager.DisplayMessagePopup == false)
                {
                    // Invoke runs the popup update and the page request on the UI thread and waits
                    // for them to finish.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                        MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
                        PopupViewModel.Instance.ShowAnimation = true;

                        ProductsScrollLoad(objScrollViewer);
                    }));
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection :: GridScrollViewer_ScrollChanged() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Marks the bring-into-view request handled so it stops here, and sets both scroll flags.
        /// </summary>
        private void GridScrollViewer_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            CommonUtil.IsContentScrollLoad = true;
            GridScrollViewer.EnableScrolling = true;
            e.Handled = true;
        }

        /// <summary>
        /// Requests the next page from the count of loaded ids, then sets the visible window. For
        /// example, with rows 300 high, an offset of 3000, 4 per row and a 900 viewport: index =
        /// (10 − 6) × 4 − 4 = 12 and count = (3 + 6) × 4 + 12 = 48, so ScrollProducts(12, 48) is
        /// called.
        /// </summary>
        private void ProductsScrollLoad(ScrollViewer scrollViewer)
        {
            // The filter argument is null when no user filter is selected, rather than an empty
            // array.
            UserFilter[] selectedUserFilter = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ? CommonUtil.UserSelectedFilters.ToArray() : null;
            // For example, "12,15,20" gives an offset of 3. A null or empty string gives 0.
            ExploreProductsPaginationOffset = String.IsNullOrEmpty(CommonUtil._strExploreProducts) ? 0 : CommonUtil._strExploreProducts.Split(',').Count();
            // Paging reads the search text straight from the header box, and keeps the sort the
            // first page was asked with.
            ExploreProductsViewModel.Instance.GetExploreProducts(ExploreProductsPaginationOffset,
                CommonUtil.ExploreProductsPaginationCount,
                txtHeaderFilterSearch.Text,
                Config.ExploreCurrentTab.ToLower(),
                Config.SubTab, selectedUserFilter, CommonUtil.SortBy, null, false);

            double dExtraHeight = ProductViewGridExplore.HEIGHT;
            if (ExploreProductsViewModel.Instance.TitleAuthorVisibility)
            {
                dExtraHeight = ProductViewGridExplore.HEIGHT + ProductViewGridExplore.TITLE_AUTHOR_HEIGHT;
            }

            int iRowHeight = Convert.ToInt32(dExtraHeight);
            int index = (((int)Math.Floor((decimal)Convert.ToInt32(scrollViewer.VerticalOffset) / iRowHeight)) - 6) * _iNoOfThumbnailsInEachRow - _iNoOfThumbnailsInEachRow;

            // Near the top the index would be negative, so it is clamped to 0.
            index = index < 0 ? 0 : index;

            //Load the products based upon the scroll position of the scroll viewer
            int count = ((int)(Math.Ceiling((decimal)Convert.ToInt32(scrollViewer.ViewportHeight) / iRowHeight)) + 6) * _iNoOfThumbnailsInEachRow + index;
            _objProductsVM.ScrollProducts(index, count);
            // Re-evaluates the no-content notice from the ids that are loaded at this point.
            CheckContentAvailability();
        }

        /// <summary>
        /// Detaches a thumbnail and drops it from _objList only when its data context is no longer
        /// in Products. Thumbnails still in Products stay tracked. The cast to
        /// ExploreProductViewModel throws for any other data context, and the exception is logged.
        /// </summary>
        private void OnProductViewGridExploreUnload(object sender, RoutedEventArgs e)
        {
            try
            {
                ProductViewGridExplore objView = (ProductViewGridExplore)sender;
                if (ExploreProductsViewModel.Instance.Products.IndexOf((ExploreProductViewModel)objView.DataContext) == -1)
                {
                    objView.Loaded -= ProductViewGridExplore_Loaded;
                    objView.Unloaded -= OnProductViewGridExploreUnload;
                    if (_objList != null)
                    {
                        _objList.Remove(objView);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection :: OnProductViewGridExploreUnload() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ClearViewData();
        }

        /// <summary>
        /// Detaches itself first, so a repeated OnLibraryCalled does not run the teardown twice.
        /// </summary>
        private void ShelfView_OnLibraryCalled(object sender, EventArgs e)
        {
            ShelfView.OnLibraryCalled -= ShelfView_OnLibraryCalled;
            ClearViewData();
        }

        /// <summary>
        /// Tears the view down. It clears the products, removes every handler added in code, clears
        /// the grid-related bindings and nulls the cached fields. Removing a handler that was never
        /// added has no effect, so this can run even if LoadExploreData did not. Afterwards
        /// UpdateShelfHeight only raises SetBookInfoBindings, and Loaded no longer reloads the
        /// data.
        /// </summary>
        private void ClearViewData()
        {
            try
            {
                ExploreProductsViewModel.Instance.ClearAllProducts();
                Filters.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                TeacherAndSAUserInfo.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                ExploreProductsViewModel.Instance.UpdateLibraryHeight -= Instance_TitleAuthorVisibilityChanged;
                BaseUserVM.SetSelectedSortText -= SortingVM_SetSelectedSortText;
                ShelfView.ShowSearch -= ShowSearch;
                ShelfView.HideSearch -= HideSearch;
                this.Loaded -= UserControl_Loaded;
                this.SizeChanged -= OnSizeChanged;
                this.Unloaded -= UserControl_Unloaded;
                ExploreProductsViewModel.Instance.ProductOptionalUpdate -= Instance_ProductOptionalUpdate;
                ExploreProductsViewModel.Instance.ProductForceUpdate -= Instance_ProductForceUpdate;
                FilterToggleButton.Click -= FilterToggleButton_Click;
                FilterToggleButton.MouseEnter -= FilterToggleButton_MouseEnter;
                FilterToggleButton.MouseLeave -= FilterToggleButton_MouseLeave;
                ExploreProduct.DisplayFolder -= Product_DisplayFolder;
                ExploreProduct.DisplayFolderNA -= Product_DisplayFolderNA;
                NotificationIcon.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                TeacherAndSAHeaderPanel.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                LearnerHeaderPanel.CloseOpenedPopUps -= OnCloseOpenedPopUps;
                UcPrivacyPolicy.HidePrivacyPolicy -= UcPrivacyPolicy_HidePrivacyPolicy;
                ExploreProductsViewModel.FilterProductsInfo -= FilterProductsInfo;
                SyncVM.ExploreSyncProductsInfo -= SyncVM_ExploreSyncProductsInfo;
                FiltersViewModel.Instance.OnGetFiltersFromServer -= OnGetFiltersFromServer;
                SortingVM.RepopulateSortView -= SortingVM_RepopulateSortView;
                ShelfView.OnLibraryCalled -= ShelfView_OnLibraryCalled;
                GridScrollViewer.ScrollChanged -= GridScrollViewer_ScrollChanged;
                // BaseUserManager can be null, so its event is touched only when it exists.
                if (MainViewModel.Instance.BaseUserManager != null)
                {
                    MainViewModel.Instance.BaseUserManager.ProductsAdded -= BaseUserManager_ProductsAdded;
                }
                ServiceManager.Instance.OnExploreProductsInfoReceived -= OnExploreProductsInfoRecieved;

                BindingOperations.ClearAllBindings(LblNoContent);
                BindingOperations.ClearAllBindings(GridScrollViewer);
                BindingOperations.ClearAllBindings(FilterToggleButton);
                BindingOperations.ClearAllBindings(GridViewItemsControl);

                this.DataContext = null;
                _objProductsVM = null;
                _objPanel = null;
                _objList = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection::ClearViewData() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Detaches the panel's own handlers, so a reloaded panel does not report again. _objPanel
        /// keeps pointing at it until ClearViewData.
        /// </summary>
        private void WrapPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            WrapPanel objWrapPanel = (WrapPanel)sender;

            objWrapPanel.Loaded -= WrapPanel_Loaded;
            objWrapPanel.Unloaded -= WrapPanel_Unloaded;
        }
        #endregion

        #region Managing Open PopUp

        /// <summary>
        /// Asks the product menu, user logout and notification popups to close, in that order,
        /// through the static events.
        /// </summary>
        private void CloseOpenedPopUps()
        {
            CloseProductMenuPopUp?.Invoke(null, EventArgs.Empty);
            CloseUserLogOutPopUp?.Invoke(null, EventArgs.Empty);
            CloseNotificationPopUp?.Invoke(null, EventArgs.Empty);
        }

        private void OnCloseOpenedPopUps(object sender, EventArgs e)
        {
            CloseOpenedPopUps();
        }

        /// <summary>
        /// Deferring to ContextIdle lets pending layout and rendering finish, so the Back button
        /// gets focus once it is actually visible.
        /// </summary>
        private void LibraryControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                    new Action(() =>
                    {
                        if (ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
                            Keyboard.Focus(BtnBack);
                    }));
            }
        }

        #endregion

        #region ScrollViewer Manipulation

        /// <summary>
        /// Translations are measured relative to this control, and any open popup closes as soon as
        /// a touch starts.
        /// </summary>
        private void GridScrollViewer_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            CloseOpenedPopUps();
        }

        /// <summary>
        /// A drag counts as scrolling only once it moves 10 pixels or more on either axis. X = −4
        /// and Y = 12 give movements of 4 and 12, so ProductsManipulation becomes true; 4 and 6
        /// leave it false.
        /// </summary>
        private void GridScrollViewer_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            double dHorizontalMovement = e.CumulativeManipulation.Translation.X < 0 ? e.CumulativeManipulation.Translation.X * -1 : e.CumulativeManipulation.Translation.X;
            double dVerticalMovement = e.CumulativeManipulation.Translation.Y < 0 ? e.CumulativeManipulation.Translation.Y * -1 : e.CumulativeManipulation.Translation.Y;

            if (dHorizontalMovement < 10 && dVerticalMovement < 10)
            {
                ExploreProductsViewModel.Instance.ProductsManipulation = false;
                return;
            }
            ExploreProductsViewModel.Instance.ProductsManipulation = true;
        }

        /// <summary>
        /// Clamps the stored vertical offset to the range from 0 to ExtentHeight minus
        /// ViewportHeight. A zero-interval timer then clears ProductsManipulation.
        /// </summary>
        private void GridScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            dVerticalOffSet = dHeight;
            if (dVerticalOffSet < 0)
            {
                dVerticalOffSet = 0;
            }
            else if (dVerticalOffSet > (GridScrollViewer.ExtentHeight - GridScrollViewer.ViewportHeight))
            {
                dVerticalOffSet = GridScrollViewer.ExtentHeight - GridScrollViewer.ViewportHeight;
            }

            // The flag is cleared on a later dispatcher pass, not inside this handler, so it is
            // still true for the rest of the current pass.
            DispatcherTimer objDispatcherTimer = new DispatcherTimer();
            objDispatcherTimer.Tick += OnManipulationCompleted;
            objDispatcherTimer.Interval = new TimeSpan(0, 0, 0);
            objDispatcherTimer.Start();
        }

        /// <summary>
        /// Single-shot: it stops and detaches itself before clearing ProductsManipulation.
        /// </summary>
        private void OnManipulationCompleted(object sender, EventArgs e)
        {
            DispatcherTimer objDispatcherTimer = sender as DispatcherTimer;
            objDispatcherTimer.Stop();
            objDispatcherTimer.Tick -= OnManipulationCompleted;
            ExploreProductsViewModel.Instance.ProductsManipulation = false;
        }

        private void FilterScrollViewer_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            CloseOpenedPopUps();
        }
        #endregion

        /// <summary>
        /// Shows a wait message chosen by whether the explore view is visible, then defers the sort
        /// 10 ms to SortNow so the popup state is applied first.
        /// </summary>
        private void CmbxSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                }
                else
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                }
                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.ShowAnimation = true;

                DispatcherTimer objDispatcherTimer = new DispatcherTimer();
                objDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                objDispatcherTimer.Tick += SortNow;
                objDispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection :: CmbxSort_SelectionChanged() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// With a selection, ItemSelect runs the sort and the popup is left for that path to
        /// dismiss. With no selection, the popup is cleared here.
        /// </summary>
        private void SortNow(object sender, EventArgs e)
        {
            DispatcherTimer objDispatcherTimer = (DispatcherTimer)sender;
            objDispatcherTimer.Stop();
            objDispatcherTimer.Tick -= SortNow;
            SortItemVM objSortItemVM = (SortItemVM)CmbxSort.SelectedItem;
            if (objSortItemVM != null)
            {
                objSortItemVM.ItemSelect.Execute(null);
            }
            else
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
            }
        }

        /// <summary>
        /// Adds the products-received handler, then defers the sort by 10 ms. GetExploreProducts,
        /// reached through HeaderFilterSortNow, adds the same handler again, and each run of the
        /// handler removes one copy.
        /// </summary>
        private void HeaderFilterCmbxSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                }
                else
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                }
                ServiceManager.Instance.OnExploreProductsInfoReceived += OnExploreProductsInfoRecieved;

                DispatcherTimer objDispatcherTimer = new DispatcherTimer();
                objDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                objDispatcherTimer.Tick += HeaderFilterSortNow;
                objDispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSection :: HeaderFilterCmbxSort_SelectionChanged() " + ex.Message + "", ex.StackTrace, Config.WriteLog);
            }
        }

        private void HeaderFilterSortNow(object sender, EventArgs e)
        {
            DispatcherTimer objDispatcherTimer = (DispatcherTimer)sender;
            objDispatcherTimer.Stop();
            objDispatcherTimer.Tick -= HeaderFilterSortNow;
            SortItemVM objSortItemVM = (SortItemVM)HeaderFilterCmbxSort.SelectedItem;

            if (objSortItemVM != null)
            {
                // An empty SelectedValue falls back to the DateAsc sort name. SortBy must be set
                // before GetExploreProducts, which sends it with the first-page request.
                CommonUtil.SortBy = String.IsNullOrEmpty(Convert.ToString(HeaderFilterCmbxSort.SelectedValue)) ? Convert.ToString(SortType.DateAsc) : Convert.ToString(HeaderFilterCmbxSort.SelectedValue);
                GetExploreProducts();
                SortingVM.Instance.SetSortingForExplore(objSortItemVM.Type, false);
                Keyboard.Focus(HeaderFilterCmbxSort);
            }
            else
            {
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
            }
        }

        #region Explore Header 

        #region Event Handler

        /// <summary>
        /// Enter in the library search box runs the view model's search and refreshes the
        /// collections view.
        /// </summary>
        private void TxtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txtSearch.IsReadOnly = false;
                ExploreProductsViewModel.Instance.SearchClick.Execute(null);
                ExploreProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }
        }

        /// <summary>
        /// Touch in the library search box behaves like touch in the header box: popups close and
        /// the on-screen keyboard opens.
        /// </summary>
        private void TxtSearch_TouchUp(object sender, TouchEventArgs e)
        {
            TxtHeaderFilterSearch_TouchUp(null, null);
        }

        /// <summary>
        /// Enter stores the header box text as CommonUtil.SearchText (null becomes empty) and
        /// reloads from the first page. Paging later reads the box text directly.
        /// </summary>
        private void TxtHeaderFilterSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = true;
                PopupViewModel.Instance.ShowAnimation = true;

                txtHeaderFilterSearch.IsReadOnly = false;
                CommonUtil.SearchText = String.IsNullOrEmpty(txtHeaderFilterSearch.Text) ? string.Empty : txtHeaderFilterSearch.Text;
                GetExploreProducts();
                ExploreProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }
        }

        private void TxtHeaderFilterSearch_TouchUp(object sender, TouchEventArgs e)
        {
            CloseOpenedPopUps();
            CommonUtil.DisplayKeyBoard();
        }

        /// <summary>
        /// Colour resources are looked up by key and converted from their string form. FindResource
        /// throws if a key is missing.
        /// </summary>
        private void TxtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            BrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineSelectedColor")));
            ImgSearchBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_selected.png", UriKind.Absolute));
        }

        private void TxtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            BrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineColor")));
            ImgSearchBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_normal.png", UriKind.Absolute));
        }

        private void TxtHeaderFilterSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            HeaderFilterSearchBrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineSelectedColor")));
            HeaderFilterImgSearchBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_selected.png", UriKind.Absolute));
        }

        private void TxtHeaderFilterSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            HeaderFilterSearchBrdrUnderline.BorderBrush = (Brush)bc.ConvertFromString(Convert.ToString(Application.Current.FindResource("SeachUnderLineColor")));
            HeaderFilterImgSearchBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/resources/images/search_icon_normal.png", UriKind.Absolute));
        }

        private void BtnSearchCancel_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Focus();
            ExploreProductsViewModel.Instance.SearchCancel.Execute(null);
        }

        /// <summary>
        /// Clears the text and SearchText before reloading, so the first page comes back
        /// unfiltered. The box then closes and focus moves to the search icon.
        /// </summary>
        private void HeaderFilterBtnSearchCancel_Click(object sender, RoutedEventArgs e)
        {
            txtHeaderFilterSearch.Text = string.Empty;
            CommonUtil.SearchText = String.Empty;
            GetExploreProducts();
            ShowHideHeaderFilterSearch(false);
            HeaderFilterImgSearchBtn.Focus();
        }

        private void ImgSearchBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseOpenedPopUps();
            txtSearch.Focus();
        }

        /// <summary>
        /// Enter or Space on the search icon opens the header search box and focuses it, as a click
        /// does.
        /// </summary>
        private void HeaderFilterImgSearchBtn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseOpenedPopUps();
                ShowHideHeaderFilterSearch(true);
                txtHeaderFilterSearch.Focus();
            }
        }

        private void HeaderFilterImgSearchBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CloseOpenedPopUps();
            ShowHideHeaderFilterSearch(true);
            txtHeaderFilterSearch.Focus();
        }

        private void Border_TouchUp(object sender, TouchEventArgs e)
        {
            CloseOpenedPopUps();
        }

        /// <summary>
        /// Enter or Space opens the drop-down. With Shift and Tab both held, focus goes to the
        /// library search box.
        /// </summary>
        private void CmbxSort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CmbxSort.IsDropDownOpen = true;
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (Keyboard.IsKeyDown(Key.Tab))
                {
                    Keyboard.Focus(txtSearch);
                }
            }
        }

        /// <summary>
        /// Enter or Space opens the drop-down. With Shift held, the combo leaves the tab order and
        /// focus goes to the header search box; with Tab alone, focus stays on the combo.
        /// </summary>
        private void HeaderFilterCmbxSort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                HeaderFilterCmbxSort.IsDropDownOpen = true;
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                HeaderFilterCmbxSort.IsTabStop = false;
                Keyboard.Focus(txtHeaderFilterSearch);
            }
            else if (Keyboard.IsKeyDown(Key.Tab))
            {
                HeaderFilterCmbxSort.IsTabStop = false;
                HeaderFilterCmbxSort.Focus();
            }
        }

        /// <summary>
        /// Rebinds Clear All visibility using a converter with its default mapping, not the one set
        /// up in LoadExploreData.
        /// </summary>
        private void BtnFilterButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                BoolToVisibilityConverter converter = new BoolToVisibilityConverter();
                GridScrollableFilterClearAll.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ClearAllVisibility", converter, FiltersViewModel.Instance, PropertyType.OBJECT));
            }
        }

        private void BtnSeartchCancel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                txtSearch.Focus();
                ExploreProductsViewModel.Instance.SearchCancel.Execute(null);
            }
        }

        private void HeaderFilterBtnSearchCancel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                txtHeaderFilterSearch.Focus();
                ExploreProductsViewModel.Instance.SearchCancel.Execute(null);
            }
        }

        #endregion

        #region Shortcut Key
        /// <summary>
        /// Alt+O focuses the sort combo only when Alt is held, no popup is open, and no book info,
        /// back button, LAN, language or privacy overlay is showing. Accessibility must also be on
        /// and no message popup displayed. In every other case the press gets a null target and is
        /// marked handled, so nothing receives it.
        /// </summary>
        private void CmbxSort_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "O")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility
                        && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility
                        && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility
                        && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility
                        && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        CloseOpenedPopUps();
                        Keyboard.Focus(CmbxSort);
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same gate as CmbxSort_AccessKeyPressed, but it focuses the header sort combo.
        /// </summary>
        private void HeaderFilterCmbxSort_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "O")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility
                        && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility
                        && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility
                        && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility
                        && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        CloseOpenedPopUps();
                        Keyboard.Focus(HeaderFilterCmbxSort);
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same gate as the sort keys. When it passes, Alt+E is routed to the library search box by
        /// setting it as the target.
        /// </summary>
        private void TxtSearch_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "E")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility
                        && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility
                        && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility
                        && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility
                        && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        e.Target = txtSearch;
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same gate, routing Alt+E to the header search box.
        /// </summary>
        private void TxtHeaderFilterSearch_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "E")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility
                        && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility
                        && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility
                        && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility
                        && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        e.Target = txtHeaderFilterSearch;
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Alt+F additionally requires that no sync is running. The press is marked handled whether
        /// or not it is routed to the toggle button.
        /// </summary>
        private void FilterToggleButton_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (e.Key == "F")
            {
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) && PopupViewModel.Instance.IsPopupClosed())
                {
                    if (!ComponentVisibilityManager.Instance.BookInfoVisibility
                        && !ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility
                        && !LanConfigurationInfoViewModel.Instance.Visibility
                        && !MultiLanguageViewModel.Instance.Visibility
                        && !ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility
                        && ComponentVisibilityManager.Instance.Accessibility
                        && !SyncVM.Instance.SyncFlag
                        && !PopupViewModel.Instance.DisplayMessagePopup)
                    {
                        e.Target = FilterToggleButton;
                        e.Handled = true;
                    }
                    else
                    {
                        e.Target = null;
                        e.Handled = true;
                    }
                }
                else
                {
                    e.Target = null;
                    e.Handled = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// While the filter view is visible, moving focus off the close button raises MoveToFilter.
        /// </summary>
        private void BtnCloseFilterView_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ComponentVisibilityManager.Instance.FilterVisibility)
            {
                MoveToFilter?.Invoke(null, EventArgs.Empty);
            }
        }

        private void BtnCloseFilterView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseFilterView();
            }
        }

        #endregion

        #region Back To Library

        private void BtnBack_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                GoBack();
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// Loads the library products and leaves the resources view. ExploreViewVisibility is read
        /// before it is set to true below, so the search grid reappears only when the explore view
        /// was hidden.
        /// </summary>
        private void GoBack()
        {
            ExploreProductsViewModel.Instance.GetProductsOnBackToLibrary();
            Keyboard.Focus(FilterToggleButton);
            ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;
            HideFolder?.Invoke(null, EventArgs.Empty);
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                SearchGrid.Visibility = Visibility.Visible;
            }
            ComponentVisibilityManager.Instance.ExploreViewVisibility = true;
        }
        #endregion

        #region GetExploreProducts

        private void AllBooksToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            ExploreAllBooks();
        }

        /// <summary>
        /// Switches to the "all" sub-tab and requests the first page. It then clears the assigned,
        /// favourite and explore-library filter flags and refreshes the collections view.
        /// </summary>
        public void ExploreAllBooks()
        {
            Config.ExploreCurrentTab = "explore";
            Config.SubTab = "all";

            ButtonSelection(true, false);
            GetExploreProducts();
            ProductsViewModel.Instance.AssignedFilterApplied = false;
            ProductsViewModel.Instance.FavoriteFilterApplied = false;
            ProductsViewModel.Instance.ExploreLibraryFilterApplied = false;
            ExploreProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
        }

        private void MyFavoritesToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            MyFavourites();
        }

        /// <summary>
        /// Switches to the "favourite" sub-tab and requests the first page. It then sets
        /// FavoriteFilterApplied and runs the favourites command.
        /// </summary>
        private void MyFavourites()
        {
            Config.ExploreCurrentTab = "explore";
            Config.SubTab = "favourite";

            ButtonSelection(false, true);
            GetExploreProducts();
            ProductsViewModel.Instance.AssignedFilterApplied = false;
            ProductsViewModel.Instance.FavoriteFilterApplied = true;
            ProductsViewModel.Instance.ExploreLibraryFilterApplied = false;
            ProductsViewModel.Instance.FavoriteClick.Execute(null);
        }

        private void ButtonSelection(bool allBooks, bool myFavorites)
        {
            AllBooksToggleBtn.IsChecked = allBooks;
            MyFavoritesToggleBtn.IsChecked = myFavorites;
        }

        /// <summary>
        /// Swaps the library header for the search box and back again. Hiding clears the box text
        /// but not CommonUtil.SearchText.
        /// </summary>
        private void ShowHideHeaderFilterSearch(bool visibility)
        {
            if (visibility)
            {
                HeaderFilterSearchBrdrUnderline.Visibility = Visibility.Visible;
                HeaderFilterBtnSearchCancel.Visibility = Visibility.Visible;
                txtHeaderFilterSearch.Visibility = Visibility.Visible;
                HeaderFilterSearchIcon.Visibility = Visibility.Visible;

                LibraryHeaderGrid.Visibility = Visibility.Collapsed;
                HeaderFilterImgSearchBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                HeaderFilterSearchBrdrUnderline.Visibility = Visibility.Collapsed;
                HeaderFilterBtnSearchCancel.Visibility = Visibility.Collapsed;
                txtHeaderFilterSearch.Visibility = Visibility.Collapsed;
                HeaderFilterSearchIcon.Visibility = Visibility.Collapsed;

                LibraryHeaderGrid.Visibility = Visibility.Visible;
                HeaderFilterImgSearchBtn.Visibility = Visibility.Visible;

                txtHeaderFilterSearch.Text = string.Empty;
            }
        }

        private void CleanExploreProducts()
        {
            ExploreProductsViewModel.Instance.ClearAllProducts();
            ExploreProductsPaginationOffset = 0;
        }

        /// <summary>
        /// Reloads from offset 0 after the offline and DRM checks. While it waits, the notice area
        /// shows whatever text LblNoContent last held. The received handler clears the popup and
        /// re-checks availability.
        /// </summary>
        private void GetExploreProducts()
        {
            if (!Network.IsAvailable)
            {
                ShowInternetNotAvailable();
                return;
            }

            if (Config.DRMEnable)
            {
                ShowContentNotAvailable();
                return;
            }

            NoContentStack.Visibility = Visibility.Visible;
            LblNoContent.Visibility = Visibility.Visible;
            LblTryAgain.Visibility = Visibility.Collapsed;

            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;

            CleanExploreProducts();
            int offset = 0;
            int count = CommonUtil.ExploreProductsPaginationCount;
            // A null filter array is sent when no user filter is selected.
            UserFilter[] selectedUserFilter = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ? CommonUtil.UserSelectedFilters.ToArray() : null;
            ExploreProductsViewModel.Instance.GetExploreProducts(offset, count, CommonUtil.SearchText, Config.ExploreCurrentTab, Config.SubTab.ToLower(), selectedUserFilter, CommonUtil.SortBy, null, false);

            // Added after the request is made. The handler removes itself when it runs.
            ServiceManager.Instance.OnExploreProductsInfoReceived += OnExploreProductsInfoRecieved;

        }

        /// <summary>
        /// Hides the scroll loader and the message popup.
        /// </summary>
        private void OnExploreProductsReceived(object sender, EventArgs e)
        {
            ScrollGLoaderGrid.Visibility = Visibility.Collapsed;
            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.ShowAnimation = false;
        }
        /// <summary>
        /// Single-shot: it detaches itself, clears the popup on both popup managers, then
        /// re-evaluates the notice from the ids now loaded.
        /// </summary>
        private void OnExploreProductsInfoRecieved(object sender, EventArgs e)
        {
            ServiceManager.Instance.OnExploreProductsInfoReceived -= OnExploreProductsInfoRecieved;
            MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
            MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.ShowAnimation = false;
            CheckContentAvailability();
        }

        /// <summary>
        /// After a sync, the filter chips are rebound before the notice is re-evaluated.
        /// </summary>
        private void SyncVM_ExploreSyncProductsInfo(object sender, EventArgs e)
        {
            ScrollableFilterItemBindingToView();
            CheckContentAvailability();
        }

        private void FilterProductsInfo(object sender, EventArgs e)
        {
            CheckContentAvailability();
        }

        /// <summary>
        /// Hides the loaders, records the loaded id count as the next offset, and shows the
        /// no-content notice when that count is 0.
        /// </summary>
        private void OnScrollExploreProductsInfoRecieved(object sender, EventArgs e)
        {
            try
            {
                MessagePopUp.Visibility = Visibility.Collapsed;
                ScrollGLoaderGrid.Visibility = Visibility.Collapsed;
                MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
                PopupViewModel.Instance.ShowAnimation = false;
                PopupViewModel.Instance.DisplayMessagePopup = false;
                ExploreProductsPaginationOffset = CommonUtil._strExploreProducts.Split(',').Count();

                if (ExploreProductsPaginationOffset == 0)
                {
                    ShowContentNotAvailable();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnScrollExploreProductsInfoRecieved() ", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Whenever the message popup's visibility changes while it is displayed, keyboard focus
        /// moves to its text.
        /// </summary>
        private void MessagePopUp_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PopupViewModel.Instance.DisplayMessagePopup)
            {
                Keyboard.Focus(TxtMessage);
            }
        }

        /// <summary>
        /// Sets IsContentScrollLoad as soon as the left mouse button goes down over the grid.
        /// </summary>
        private void GridScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CommonUtil.IsContentScrollLoad = true;
        }

        #endregion

        #region Sync Complete Handling
        /// <summary>
        /// Single-shot: it detaches itself, clears both popup states and re-evaluates the notice
        /// once the sync started before loading is done.
        /// </summary>
        private void OnExploreSynchronizeComplete(object sender, EventArgs e)
        {
            ServiceManager.Instance.OnExploreSynchronizeComplete -= OnExploreSynchronizeComplete;
            MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
            MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.ShowAnimation = false;
            CheckContentAvailability();
        }

        /// <summary>
        /// New filters from the server rebuild the chip strip's binding.
        /// </summary>
        private void OnGetFiltersFromServer(object sender, EventArgs e)
        {
            ScrollableFilterItemBindingToView();
        }

        #endregion
    }
}
