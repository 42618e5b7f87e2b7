/*
 * Builds the sort options shown to the user and applies the chosen one to product lists.
 * CreateSortingList turns each SortType into a SortItemVM when the visibility settings allow it.
 * Items that pass the explore filter go into the explore list as the same objects held in the main
 * list. SetSorting and SetSortingForExplore mark one item selected and store its type in
 * SelectedSortType, which SortList then reads to order ProductViewModel lists. Choosing an item
 * through SortItemVM.ItemSelect goes through SetSorting with a view update, and every selection
 * starts a short timer that hides the popup message; RepopulateSortList rebuilds both lists and
 * raises RepopulateSortView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmFoundation.Wpf;
using System.Collections.ObjectModel;
using evranex.com.magic.vo;
using evranex.com.magic.commands;
using System.Windows.Input;
using evranex.com.utils;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Reached only through Instance; a second construction throws, so all sort state lives in one
    /// object.
    /// </summary>
    public class SortingVM : ObservableObject
    {
        #region Static
        /// <summary>
        /// Set on the first read of Instance; the constructor checks it to refuse a second object.
        /// </summary>
        private static SortingVM _objInstance;

        /// <summary>
        /// Static, and raised with a null sender, so handlers cannot tell the source from the
        /// arguments. After it fires, Items and ExploreItems return new list objects, so bound
        /// views should read them again.
        /// </summary>
        public static event EventHandler RepopulateSortView;     
        

        /// <summary>
        /// An instance property despite its region. It starts at Config.DefaultSortType even if no
        /// item of that type was created, so SortList may order by a type that has no visible
        /// option.
        /// </summary>
        public SortType SelectedSortType { get; set; } = Config.DefaultSortType;        
        #endregion Static

        #region Private Fields
        private List<SortItemVM> _objItems;
        private List<SortItemVM> _objExploreItems;
        /// <summary>
        /// Set to true only by SetSorting when asked to update the view, and cleared only by the
        /// ObservableCollection overload of SortList when asked to reset it.
        /// </summary>
        private bool _bSortOrderChanged;
        #endregion Private Fields

        #region Constructors
        /// <summary>
        /// Builds the lists here, so the visibility flags are read at the first access to Instance
        /// and not again until RepopulateSortList.
        /// </summary>
        private SortingVM()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("SortingVM can be only accessed using Instance static member");
            }
            CreateSortingList();
        }
        #endregion Constructors

        #region Properties
        public static SortingVM Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new SortingVM();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; RepopulateSortList swaps in a new list, so cached
        /// references go stale.
        /// </summary>
        public List<SortItemVM> Items
        {
            get
            {
                return _objItems;
            }
        }

        public List<SortItemVM> ExploreItems
        {
            get
            {
                return _objExploreItems;
            }
        }

        public bool OrderChanged
        {
            get
            {
                return _bSortOrderChanged;
            }
        }
        #endregion Properties

        #region Methods
        private void CreateSortingList()
        {
            _objItems = new List<SortItemVM>();
            _objExploreItems = new List<SortItemVM>();
         
            // Enum.GetValues yields the values in order of their numeric values, so the options
            // appear in that order.
            foreach (SortType objType in Enum.GetValues(typeof(SortType)))
            {
                bool bCreate = false;
                string strName = string.Empty;

                switch (objType)
                {
                    // The product order option is created only while the explore view is hidden,
                    // so it never reaches the explore list.
                    case SortType.PRODUCT_ORDER:
                        if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
                        {
                            bCreate = ComponentVisibilityManager.Instance.ProductOrderSortVisibility;
                            strName = CommonUtil.GetActualText("OPTION_THEME_LABEL");
                        }
                        break;

                    case SortType.TITLE:
                        bCreate = ComponentVisibilityManager.Instance.TitleSortVisible;
                        strName = CommonUtil.GetActualText("OPTION_TITLE_LABEL");
                        break;
                    case SortType.RECENT:
                        bCreate = ComponentVisibilityManager.Instance.RecentSortVisible;
                        strName = CommonUtil.GetActualText("OPTION_RECENT_LABEL");
                        break;
                    case SortType.AUTHOR:
                        // Author sorting needs both AuthorSortVisbility and AuthorSortVisible to
                        // be true.
                        if (ComponentVisibilityManager.Instance.AuthorSortVisbility)
                        {
                            bCreate = ComponentVisibilityManager.Instance.AuthorSortVisible;
                            strName = CommonUtil.GetActualText("OPTION_AUTHOR_LABEL");
                        }
                        break;
                    // No item is ever created for LEXILE, although SortList still orders by
                    // reading level when SelectedSortType is LEXILE.
                    case SortType.LEXILE:
                        break;
                }
                
                if (bCreate)
                {
                    // Every new item starts unselected; a later SetSorting call is what marks one
                    // as selected.
                    SortItemVM objItem = new SortItemVM(new SortItemVO { Name = strName, Selected = false, Type = objType });
                    _objItems.Add(objItem);
                    AddToExploreList(objItem, strName);
                }
            }

            // When no option passed its visibility check, the whole sorting control is hidden.
            if (_objItems.Count <= 0)
            {
                ComponentVisibilityManager.Instance.SortingVisibility = false;
            }
        }

        private void AddToExploreList(SortItemVM objItem, string strName)
        {
            // Recent is left out by comparing the localized label, not the type. While the explore
            // view is hidden the explore list stays empty.
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility && strName != CommonUtil.GetActualText("OPTION_RECENT_LABEL"))
            {
                _objExploreItems.Add(objItem);
            }
        }

        private void InvokeRepopulateViewEvent()
        {
            if (RepopulateSortView != null)
            {
                RepopulateSortView(null, EventArgs.Empty);
            }
        }      

        /// <summary>
        /// One-shot tick handler: it stops the timer and detaches itself, so each timer hides the
        /// popup once.
        /// </summary>
        private void SortingCompleted(object sender, EventArgs e)
        {
            DispatcherTimer objTimer = (DispatcherTimer)sender;
            objTimer.Stop();
            objTimer.Tick -= SortingCompleted;

            PopupViewModel.Instance.HidePopUpMessage();
        }
        #endregion Methods

        #region Public Methods
        /// <summary>
        /// Selects the item of the given type in the main list and, when bUpdateView is true, asks
        /// ProductsViewModel to refresh from the sorting stage.
        /// </summary>
        public void SetSorting(SortType sortType, bool bUpdateView)
        {
            // Clearing every flag first leaves at most one item selected, since each type has at
            // most one item.
            foreach (SortItemVM objItem in _objItems)
            {
                objItem.Selected = false;
            }

            SortItemVM objSortItem = _objItems.Find(delegate(SortItemVM objItem)
            {
                return objItem.Type == sortType;
            });

            // If the type has no item, for example LEXILE, nothing is selected, SelectedSortType
            // keeps its old value and the view is not updated, but the timer below still starts.
            if (objSortItem != null)
            {
                objSortItem.Selected = true;
                SelectedSortType = sortType;

                if (bUpdateView)
                {
                    // Set before UpdateView runs, so code reached from the update already sees
                    // OrderChanged as true.
                    _bSortOrderChanged = true;
                    ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.SORTING);
                }
            }

            #region Timer Code
            // The timer ticks on the dispatcher after about 10 ms, so the popup is hidden only
            // once the current dispatcher work, including a synchronous UpdateView, has finished.
            DispatcherTimer objTimer = new DispatcherTimer();
            objTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            objTimer.Tick += SortingCompleted;
            objTimer.Start();
            #endregion Timer Code
            
        }

        /// <summary>
        /// Explore counterpart of SetSorting. It neither sets OrderChanged nor refreshes
        /// ProductsViewModel, and the bUpdateView argument is not read. Because explore items are
        /// shared with Items, their new Selected values also show in the main list.
        /// </summary>
        public void SetSortingForExplore(SortType sortType, bool bUpdateView)
        {
            foreach (SortItemVM objItem in _objExploreItems)
            {
                objItem.Selected = false;
            }

            SortItemVM objSortItem = _objExploreItems.Find(delegate (SortItemVM objItem)
            {
                return objItem.Type == sortType;
            });

            if (objSortItem != null)
            {
                objSortItem.Selected = true;
                SelectedSortType = sortType;      
            }

            #region Timer Code
            DispatcherTimer objTimer = new DispatcherTimer();
            objTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            objTimer.Tick += SortingCompleted;
            objTimer.Start();
            #endregion Timer Code

        }

        /// <summary>
        /// Returns a new ordered list for the current SelectedSortType. A type with no case here
        /// returns the input list as it is.
        /// </summary>
        public List<ProductViewModel> SortList(List<ProductViewModel> objList)
        {
            switch (SelectedSortType)
            {
                case SortType.PRODUCT_ORDER:
                    objList = objList.OrderBy(obj => obj.ProductOrderAsInteger).ToList();
                    break;
                case SortType.TITLE:
                    objList = objList.OrderBy(obj => obj.Name).ToList();
                    break;
                case SortType.AUTHOR:
                    objList = objList.OrderBy(obj => obj.Author).ToList();
                    break;
                case SortType.RECENT:
                    // OrderByDescending is stable, so ties on ModifiedDate keep the order of the
                    // previous pass. Example: A dated day 2, C and B dated day 5; by name gives A,
                    // B, C, then by date gives B, C, A, with B before C because of the name pass.
                    if (Config.LibraryOptimizationEnable)
                    {
                        objList = objList.OrderBy(obj => obj.Name).ToList();
                    }

                    objList = objList.OrderByDescending(obj => obj.ModifiedDate).ToList();
                    break;
                case SortType.LEXILE:
                    objList = objList.OrderBy(obj => obj.ReadingLevelAsInteger).ToList();
                    break;
            }

            return objList;
        }

        /// <summary>
        /// Reorders the collection in place with Move, so bound views get move notifications
        /// instead of a reset. Example: [C, A, B] sorted by name; step 0 moves A from 1 to 0 giving
        /// [A, C, B], step 1 moves B from 2 to 1 giving [A, B, C], and step 2 finds C already at 2.
        /// </summary>
        public void SortList(ref ObservableCollection<ProductViewModel> objList, bool bResetSortingOrderChanged)
        {
            if (bResetSortingOrderChanged)
            {
                _bSortOrderChanged = false;
            }
            List<ProductViewModel> lstItems = SortList(objList.ToList());
            for (int nCounter = 0; nCounter < lstItems.Count; nCounter++)
            {
                ProductViewModel objItem = lstItems[nCounter];
                // Positions before nCounter already hold their final items, so the old index found
                // here is at or after nCounter.
                int nOldIndex = objList.IndexOf(objItem);

                if (nOldIndex != nCounter)
                {
                    objList.Move(nOldIndex, nCounter);
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from the current visibility settings. The new items all start
        /// unselected while SelectedSortType keeps its value, and the event fires only after the
        /// new lists exist.
        /// </summary>
        public void RepopulateSortList()
        {
            _objItems.Clear();
            _objItems = null;

            _objExploreItems.Clear();
            _objExploreItems = null;

            CreateSortingList();

            InvokeRepopulateViewEvent();
        }
        #endregion Public Methods
    }

    /// <summary>
    /// Bindable wrapper over a SortItemVO; every setter writes straight through to that object.
    /// </summary>
    public class SortItemVM : ObservableObject
    {
        #region Private Fields
        private readonly SortItemVO _objSortItem;
        private ICommand _objItemSelect;
        #endregion Private Fields

        #region Constructors
        public SortItemVM(SortItemVO objSortItem)
        {
            _objSortItem = objSortItem;
        }
        #endregion Constructors

        #region Properties
        public string Name
        {
            get
            {
                return _objSortItem.Name;
            }
            set
            {
                _objSortItem.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool Selected
        {
            get
            {
                return _objSortItem.Selected;
            }
            set
            {
                _objSortItem.Selected = value;
                RaisePropertyChanged("Selected");
            }
        }

        public SortType Type
        {
            get
            {
                return _objSortItem.Type;
            }
            set
            {
                // Unlike Name and Selected, changing Type raises no change notification.
                _objSortItem.Type = value;
            }
        }

        public ICommand ItemSelect
        {
            get
            {
                if (_objItemSelect == null)
                {
                    // Created on first use and then reused; the command can always execute.
                    _objItemSelect = new DelegateCommand(OnItemSelected, () => true);
                }
                return _objItemSelect;
            }
        }
        #endregion Properties

        #region Private Methods
        private void OnItemSelected()
        {
            // Always takes the main list path with a view update, including for items that also
            // appear in the explore list.
            SortingVM.Instance.SetSorting(Type, true);                       
        }
        #endregion Private Methods
    }
}
