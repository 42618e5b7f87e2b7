/*
 * Keeps the list of book collections beside the product view: a fixed All Books entry comes first,
 * then the collections stored in the database, and the user can add, rename, delete and select
 * them. The singleton CollectionsViewModel owns the list and the mode flags. Each
 * CollectionViewModel wraps one CollectionItem and sends clicks back to the singleton through its
 * Select command and OnDelete event. Selecting a collection marks the cached product IDs stale,
 * clears the filters and asks ProductsViewModel to update; FilterList and ExploreFilterList then
 * reload the IDs once and collapse products outside the collection. A move mode switches
 * ProductsViewModel to SELECT so chosen books can be added or moved into a target collection. Save
 * commits either a batch of renames or the single new entry, depending on which mode started the
 * edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using evranex.com.magic.commands;
using System.Data;
using evranex.com.utils;
using evranex.com.magic.vo;
using evranex.com.magic.model;
using System.Collections.ObjectModel;
using MvvmFoundation.Wpf;
using FocusVMLib;
using System.Windows.Threading;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Singleton with a private constructor, reached only through Instance.
    /// </summary>
    public class CollectionsViewModel : ObservableObject
    {
        private DatabaseManager _objDatabaseManager;
        /// <summary>
        /// Created on the first read of Instance, and the constructor reads the database at that
        /// point.
        /// </summary>
        private static CollectionsViewModel _objInstance = null;
        /// <summary>
        /// The entry currently marked Selected. It starts as All Books, and CollectionSelected and
        /// AddMoveProductsToCollection compare it by reference with the first list entry.
        /// </summary>
        CollectionViewModel _objSelectedCollectionItem;
        /// <summary>
        /// Set only by a selection made with bUpdateDisplay true. The next FilterList or
        /// ExploreFilterList call clears it and rebuilds the product ID list once.
        /// </summary>
        bool _bCollectionChanged;
        bool _bAllProductsCollectionSelected;
        /// <summary>
        /// True between Edit and Save, and tells OnSaveClick to commit renames instead of a new
        /// entry.
        /// </summary>
        bool _bInEditItemsMode;
        bool _bInEditCollectionsMode;
        bool _bShowSelectAll;
        bool _bShowSelectNone;
        /// <summary>
        /// Product mode saved when move mode starts, so Done can put it back.
        /// </summary>
        ProductMode _objModeBeforeMove;
        /// <summary>
        /// Name of the fixed first entry, and also reserved: saves reject it regardless of case.
        /// </summary>
        const String ALL_BOOKS = "All Books";

        public static CollectionsViewModel Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new CollectionsViewModel();
                }
                return _objInstance;
            }
        }

        readonly ObservableCollection<CollectionViewModel> _objAllCollectionItems = new ObservableCollection<CollectionViewModel>();
        bool _isNewButtonEnable = true;
        bool _bEditButtonVisible = true;
        /// <summary>
        /// Product ID strings of the selected collection. SetCollectionItems rebuilds it and
        /// AddProductToAllProductsCollection appends to it.
        /// </summary>
        List<String> _objProductsInCurrentCollection = new List<String>();
        bool _bShowEditProductsInCollectionsButton = true;
        bool _bEditCollectionItemEnabled = true;

        #region Commands

        ICommand _cmdNewClick;
        ICommand _cmdEditItemsClick;
        ICommand _cmdSaveClick;
        ICommand _cmdEditCollectionClick;
        ICommand _cmdDoneEditCollectionClick;
        ICommand _cmdSelectAllProducts;
        ICommand _cmdSelectNoneProducts;
        #endregion

        #region Constructors

        private CollectionsViewModel()
        {
            // All Books is added before the stored collections, so index 0 is always All Books and
            // the loops that start at 1 skip it.
            CreateAllBooksCollection();
            LoadCollectionList();          
            // With no stored collections the list holds only All Books (Count 1), so editing is
            // disabled.
            EditCollectionItemEnabled = _objAllCollectionItems.Count != 1;
        }

        private void CreateAllBooksCollection()
        {
            // ID -2 marks All Books and -1 marks a new entry not yet stored. IsEditable false
            // makes the InEditMode setter ignore it.
            CollectionViewModel objAllBooksItem = new CollectionViewModel(new CollectionItem { ID = -2, Name = ALL_BOOKS, IsEditable = false, InEditMode = false });
            _objAllCollectionItems.Add(objAllBooksItem);
            // Passing false selects All Books without clearing filters or refreshing the products.
            CollectionSelected(objAllBooksItem, false);
            _bCollectionChanged = false;
        }
        #endregion

        #region Properties

        public ObservableCollection<CollectionViewModel> CollectionItems
        {
            get { return _objAllCollectionItems; }
        }

        /// <summary>
        /// Gets or sets whether NEW button is enabled.
        /// </summary>
        public bool IsNewButtonEnable
        {
            get
            {
                return _isNewButtonEnable;
            }
            set
            {
                _isNewButtonEnable = value;
                RaisePropertyChanged("IsNewButtonEnable");
            }
        }

        public bool EditCollectionItemEnabled
        {
            get
            {
                return _bEditCollectionItemEnabled;
            }
            set
            {
                _bEditCollectionItemEnabled = value;
                RaisePropertyChanged("EditCollectionItemEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the EDIT button is visible.
        /// </summary>
        public bool IsEditButtonVisible
        {
            get
            {
                return _bEditButtonVisible;
            }
            set
            {
                _bEditButtonVisible = value;
                RaisePropertyChanged("IsEditButtonVisible");
            }
        }

        public bool InEditCollectionsMode
        {
            get
            {
                return _bInEditCollectionsMode;
            }
            set
            {
                _bInEditCollectionsMode = value;
                RaisePropertyChanged("InEditCollectionsMode");
            }
        }

        public bool ShowSelectAll
        {
            get
            {
                return _bShowSelectAll;
            }
            set
            {
                _bShowSelectAll = value;
                RaisePropertyChanged("ShowSelectAll");
            }
        }

        public bool ShowSelectNone
        {
            get
            {
                return _bShowSelectNone;
            }
            set
            {
                _bShowSelectNone = value;
                RaisePropertyChanged("ShowSelectNone");
            }
        }

        /// <summary>
        /// Read-only; only CollectionSelected changes it, when an entry with ID -2 is selected.
        /// </summary>
        public bool AllProductsCollectionSelected
        {
            get
            {
                return _bAllProductsCollectionSelected;
            }
        }

        public bool ShowEditProductsInCollectionsButton
        {
            get
            {
                return _bShowEditProductsInCollectionsButton;
            }
            set
            {
                _bShowEditProductsInCollectionsButton = value;
                RaisePropertyChanged("ShowEditProductsInCollectionsButton");
            }
        }
        #endregion

        #region Event Handlers

        public ICommand NewClick
        {
            get
            {
                if (_cmdNewClick == null)
                {
                    _cmdNewClick = new DelegateCommand(OnNewClick, () => true);
                }
                return _cmdNewClick;
            }
        }

        public ICommand EditClick
        {
            get
            {
                if (_cmdEditItemsClick == null)
                {
                    _cmdEditItemsClick = new DelegateCommand(OnEditClick, () => true);
                }
                return _cmdEditItemsClick;
            }
        }

        public ICommand EditCollectionClick
        {
            get
            {
                if (_cmdEditCollectionClick == null)
                {
                    _cmdEditCollectionClick = new DelegateCommand(OnEditCollectionClick, () => true);
                }
                return _cmdEditCollectionClick;
            }
        }

        public ICommand DoneEditCollectionClick
        {
            get
            {
                if (_cmdDoneEditCollectionClick == null)
                {
                    _cmdDoneEditCollectionClick = new DelegateCommand(OnDoneEditCollectionClick, () => true);
                }
                return _cmdDoneEditCollectionClick;
            }
        }

        public ICommand SelectAll
        {
            get
            {
                if (_cmdSelectAllProducts == null)
                {
                    _cmdSelectAllProducts = new DelegateCommand(OnSelectAll, () => true);
                }
                return _cmdSelectAllProducts;
            }
        }

        public ICommand SelectNone
        {
            get
            {
                if (_cmdSelectNoneProducts == null)
                {
                    _cmdSelectNoneProducts = new DelegateCommand(OnSelectNone, () => true);
                }
                return _cmdSelectNoneProducts;
            }
        }

        public ICommand SaveClick
        {
            get
            {
                if (_cmdSaveClick == null)
                {
                    _cmdSaveClick = new DelegateCommand(OnSaveClick, () => true);
                }
                return _cmdSaveClick;
            }
        }

        public List<String> ProductsInCurrentCollection
        {
            get
            {
                return _objProductsInCurrentCollection;
            }
        }

        private void OnNewClick()
        {
            IsNewButtonEnable = false;
            IsEditButtonVisible = false;
            AddCollectionItem();

        }

        private void OnEditClick()
        {
            _bInEditItemsMode = true;

            // Index 1 onward skips All Books. Entries whose IsEditable is false also ignore the
            // flag.
            for (int i = 1; i < CollectionItems.Count; i++)
            {
                _objAllCollectionItems[i].InEditMode = true;
            }
            // New and Edit stay hidden until Save ends the rename session.
            IsNewButtonEnable = false;
            IsEditButtonVisible = false;
        }

        private void OnEditCollectionClick()
        {
            // Until Done, a card click selects the book for the move (ProductMode.SELECT); Done
            // puts back the mode the products had.
            if (!InEditCollectionsMode)
            {
                // On a repeated click the mode is already SELECT, so saving it again would make
                // Done restore SELECT instead of the earlier mode.
                _objModeBeforeMove = ProductsViewModel.Instance.Mode;
                ProductsViewModel.Instance.SetToMode(ProductMode.SELECT);
            }
            InEditCollectionsMode = true;
            // Select All is offered first. OnSelectAll and OnSelectNone then swap which of the two
            // buttons is shown.
            ShowSelectAll = true;
        }

        private void OnSelectNone()
        {
            // Clears the book selection and offers Select All again, so only one of the two
            // buttons shows at a time.
            ProductsViewModel.Instance.DeselectAllForCollectionMovement();
            ShowSelectAll = true;
            ShowSelectNone = false;
        }

        private void OnSelectAll()
        {
            // Marks every book for the move and switches the visible button to Select None.
            ProductsViewModel.Instance.SelectAllForCollectionMove();
            ShowSelectAll = false;
            ShowSelectNone = true;
        }

        private void OnDoneEditCollectionClick()
        {
            // The saved mode is restored only when move mode was active, so a Done without a prior
            // Edit does not apply a stale mode. The deselect below always runs.
            if (InEditCollectionsMode)
            {
                ProductsViewModel.Instance.SetToMode(_objModeBeforeMove);
            }
            InEditCollectionsMode = false;
            ShowSelectAll = false;
            ShowSelectNone = false;
            ProductsViewModel.Instance.DeselectAllForCollectionMovement();
        }

        /// <summary>
        /// Action Event Handler for SAVE button
        /// </summary>
        private void OnSaveClick()
        {
            // The rename session and the New add are told apart by this flag.
            if (_bInEditItemsMode)
            {
                _bInEditItemsMode = false;
                // A count of 1 means only All Books is present, so there is nothing to rename.
                if (CollectionItems.Count > 1)
                {
                    // Valid names are collected for update; empty or duplicate names are reset to their original value
                    List<KeyValuePair<int, string>> newCollection = new List<KeyValuePair<int, string>>();
                    List<CollectionViewModel> objIgnoreAndResetList = new List<CollectionViewModel>();

                    for (int i = 1; i < CollectionItems.Count; i++)
                    {
                        CollectionViewModel objItem = _objAllCollectionItems[i] as CollectionViewModel;
                        objItem.InEditMode = false;

                        // Find returns a default pair (Key 0) when nothing matches, so Key > 0
                        // means an earlier entry in this save already claimed the name, ignoring
                        // case. Example: entries "Fiction" (ID 3) then "fiction" (ID 5): the
                        // second finds Key 3 and is reset.
                        KeyValuePair<int, string> objColl = newCollection.Find(x => x.Value.ToLower() == objItem.Name.ToLower());
                        // IsDupplicateName checks the database, so a name left unchanged also
                        // lands in the reset list and gets its stored name back. Only names that
                        // actually changed to something new are written.
                        if (string.IsNullOrEmpty(objItem.Name) || (objColl.Key > 0) || IsDupplicateName(objItem.Name) || objItem.Name.ToLower() == ALL_BOOKS.ToLower())
                        {
                            objIgnoreAndResetList.Add(objItem);
                        }
                        else
                        {
                            newCollection.Add(new KeyValuePair<int, string>(objItem.ID, objItem.Name));
                        }
                    }

                    // Only accepted renames are written, and an empty list makes no database call.
                    UpdateCollectionItems(newCollection);
                    // The stored rows are read after the update, so reset entries get the names
                    // now in the database.
                    DataRowCollection allRows = DatabaseManager.Instance.FetchAllProductCollections().Tables["product_collection"].Rows;
                    ResetItemsWithOriginalName(allRows, objIgnoreAndResetList);
                }
            }
            else
            {
                // Otherwise Save finishes an add started by New.
                SaveCollectionItem();
            }


            IsNewButtonEnable = true;
            IsEditButtonVisible = true;
            // Recomputed because an add or a removal may have changed how many entries follow All
            // Books.
            EditCollectionItemEnabled = _objAllCollectionItems.Count != 1;
        }

        private void UpdateCollectionItems(List<KeyValuePair<int, string>> objList)
        {
            if (objList.Count > 0)
            {
                DatabaseManager.Instance.UpdateEditableCollectionItems(objList);
            }
        }

        /// <summary>
        /// Get the original collection name if there is a duplicate or duplicate
        /// value is supplied
        /// </summary>
        /// <param name="objIgnoreAndResetList">Collection Items ignored to be updated in the Database</param>
        private void ResetItemsWithOriginalName(DataRowCollection allRows, List<CollectionViewModel> objIgnoreAndResetList)
        {
            // Each stored row is matched to a reset entry by ID. Rows with no match, and entries
            // with no row, are left as they are.
            for (int i = 0; i < allRows.Count; i++)
            {
                DataRow objRow = allRows[i];
                // The ID is converted the same way as in LoadCollectionList, so the ID comparison
                // below matches.
                int iID = Convert.ToInt16(objRow["collection_id"]);
                String strValue = objRow["collection_name"].ToString();

                CollectionViewModel objCollection = objIgnoreAndResetList.Find((CollectionViewModel x) => { return x.ID == iID; });
                if (objCollection != null)
                {
                    objCollection.Name = strValue;
                }
            }
        }

        #endregion

        #region Collection Management
        public void LoadCollectionList()
        {
            // Caches the DatabaseManager that SaveCollectionItem uses. The constructor calls this
            // method, so the field is set before any save.
            _objDatabaseManager = DatabaseManager.Instance;
            DataRowCollection allRows = _objDatabaseManager.FetchAllProductCollections().Tables["product_collection"].Rows;

            for (int i = 0; i < allRows.Count; i++)
            {
                DataRow objRow = allRows[i];
                CollectionViewModel objCollection = new CollectionViewModel(
                    new CollectionItem
                    {
                        ID = (int)Convert.ToInt16(objRow["collection_id"]),
                        Name = objRow["collection_name"].ToString(),
                        IsEditable = Convert.ToBoolean(objRow["Is_Editable"]),
                        InEditMode = false
                    });

                // Subscribing lets the entry's Delete command remove it from this list.
                objCollection.OnDelete += new EventHandler(objCollection_OnDelete);
                _objAllCollectionItems.Add(objCollection);
            }
        }

        /// <summary>
        /// Add a new collection entry
        /// </summary>
        public void AddCollectionItem()
        {
            // The entry is appended last with ID -1 and an empty name, which is how
            // SaveCollectionItem finds it.
            CollectionViewModel objCollection = new CollectionViewModel(new CollectionItem { ID = -1, Name = string.Empty, InNewMode = true, IsEditable = true });
            objCollection.OnDelete += new EventHandler(objCollection_OnDelete);
            _objAllCollectionItems.Add(objCollection);

            // The focus request is deferred by 50 ms on the dispatcher instead of being raised
            // inside this call.
            DispatcherTimer timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 50) };
            timer.Tick += new EventHandler(SetFocusOnNewCollectionItem);
            timer.Start();
        }

        void SetFocusOnNewCollectionItem(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            // The handler unsubscribes and stops the timer, so it fires only once. A new delegate
            // to the same method and target compares equal, so the removal works.
            timer.Tick -= new EventHandler(SetFocusOnNewCollectionItem);
            timer.Stop();
            //Focus  on the last item in the list
            _objAllCollectionItems.Last().RaiseMoveFocus("Name");
        }

        void objCollection_OnDelete(object sender, EventArgs e)
        {
            CollectionViewModel objCurrentCollectionItem = sender as CollectionViewModel;
            // ID -1 is the unsaved new entry. Deleting it ends the add, so New and Edit come back;
            // deleting a stored entry leaves the buttons as they are.
            if (objCurrentCollectionItem.ID == -1)
            {
                IsNewButtonEnable = true;
                IsEditButtonVisible = true;
            }
            objCurrentCollectionItem.OnDelete -= new EventHandler(objCollection_OnDelete);
            _objAllCollectionItems.Remove(objCurrentCollectionItem);
            // Selection falls back to All Books. If All Books was already selected,
            // CollectionSelected returns early and nothing refreshes.
            CollectionSelected(_objAllCollectionItems.First<CollectionViewModel>() as CollectionViewModel, true);
        }

        /// <summary>
        /// Saves the collection item being added, or removes it if its name is empty,
        /// a duplicate, or could not be stored
        /// </summary>
        public void SaveCollectionItem()
        {
            // OnNewClick disables New, so a false value means an add is pending.
            if (!IsNewButtonEnable)
            {
                // Update Item that is being added - having id as -1.
                CollectionViewModel objCollection = _objAllCollectionItems[CollectionItems.Count - 1] as CollectionViewModel;
                // The entry leaves new mode whether it is kept or removed below.
                objCollection.InNewMode = false;

                // The name is compared with All Books case-insensitively, so "all books" is
                // refused just like an empty or stored name.
                if ((String.IsNullOrEmpty(objCollection.Name)) || (IsDupplicateName(objCollection.Name)) || (objCollection.Name.ToLower() == ALL_BOOKS.ToLower()))
                {
                    _objAllCollectionItems.Remove(objCollection);
                    return;
                }
                else
                {
                    // A return of -1 means the insert failed. Otherwise the stored ID replaces the
                    // placeholder -1.
                    int iID = _objDatabaseManager.AddProductCollection(objCollection.Name);
                    if (iID != -1)
                    {
                        objCollection.ID = iID;
                    }
                    else
                    {
                        _objAllCollectionItems.Remove(objCollection);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the products for the collection selected
        /// </summary>
        public void CollectionSelected(CollectionViewModel objCollectionItem, bool bUpdateDisplay)
        {
            // In move mode, a click on an entry picks the target collection for the selected
            // books.
            if (InEditCollectionsMode)
            {
                // Picking All Books only ends move mode and changes no stored data.
                if (objCollectionItem != _objAllCollectionItems.First<CollectionViewModel>() as CollectionViewModel)
                {
                    List<String> objSelectedProducts = ProductsViewModel.Instance.GetSelectedProductsForCollectionChange();
                    AddMoveProductsToCollection(objSelectedProducts, objCollectionItem);
                }

                // This ends move mode by restoring the product mode and clearing the selection,
                // hides the popup, and then carries on with normal selection of the clicked entry.
                OnDoneEditCollectionClick();
                PopupViewModel.Instance.ShowHideCollectionPopup = false;
            }

            // Clicks on entries being renamed, or on the current selection, cause no reselect or
            // refresh.
            if (objCollectionItem.InEditMode || (objCollectionItem == _objSelectedCollectionItem))
            {
                return;
            }

            for (int index = 0; index < CollectionItems.Count; index++)
            {
                _objAllCollectionItems[index].Selected = false;
            }

            objCollectionItem.Selected = true;
            _objSelectedCollectionItem = objCollectionItem;
            // All Books is recognised by ID -2, and AddProductToAllProductsCollection and other
            // callers of the property rely on this flag.
            _bAllProductsCollectionSelected = (objCollectionItem.ID == -2); //AllBooks ID


            // The only false caller shown is the constructor. Every click passes true.
            if (bUpdateDisplay)
            {
                _bCollectionChanged = true;
                // UpdateView is cleared on each filter before its DeselectAll runs, and a single
                // products update follows at the end.
                foreach (FilterViewModel objFilter in FiltersViewModel.Instance.Filters)
                {
                    objFilter.UpdateView = false;
                    objFilter.DeselectAll.Execute(null);
                }
                ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
            }
        }

        private void AddMoveProductsToCollection(List<String> objList, CollectionViewModel objCollectionItem)
        {
            if (objList.Count > 0)
            {
                // The books are added when they were chosen from All Books, and moved out of the
                // current collection otherwise.
                if (_objSelectedCollectionItem == (_objAllCollectionItems.First<CollectionViewModel>() as CollectionViewModel))
                {
                    // Adding leaves each book's other memberships in place, while the move below
                    // takes the books out of the current source collection.
                    DatabaseManager.Instance.AddProductsToCollection(objList, objCollectionItem.ID);
                }
                else
                {
                    DatabaseManager.Instance.MoveProductsToNewCollection(objList, _objSelectedCollectionItem.ID, objCollectionItem.ID);
                }
            }
        }

        public void AddProductToAllProductsCollection(String strID)
        {
            // IDs are appended only while All Books is selected, with no duplicate check.
            if (_objSelectedCollectionItem.ID == -2) //AllBooks ID
            {
                _objProductsInCurrentCollection.Add(strID);
            }
        }

        /// <summary>
        /// Displays products based on the selected collection
        /// </summary>
        public void FilterList(IEnumerable<ProductViewModel> objListToFilter)
        {
            // The ID list is rebuilt once per selection change. Later calls reuse it.
            if (_bCollectionChanged)
            {
                _bCollectionChanged = false;
                SetCollectionItems();
            }

            foreach (ProductViewModel objProductView in objListToFilter)
            {
                // Members are only unlocked, and their visibility is left to other code.
                // Non-members are collapsed and locked so nothing else can show them.
                if (_objProductsInCurrentCollection.Contains(objProductView.ID))
                {
                    objProductView.AllowVisibilityChange = true;
                }
                else
                {
                    objProductView.Visible = Visibility.Collapsed;
                    objProductView.AllowVisibilityChange = false;
                }
            }
            // The first item, if any, is always shown, whether or not it is in the collection. An
            // empty list (a library nothing has arrived in yet) is left as it is.
            if (objListToFilter.Any())
            {
                objListToFilter.First<ProductViewModel>().AllowVisibilityChange = true;
                objListToFilter.First<ProductViewModel>().Visible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same rule as FilterList, applied to the explore list's item type. It shares the same
        /// flag, so only whichever of the two runs first reloads the IDs.
        /// </summary>
        public void ExploreFilterList(IEnumerable<ExploreProductViewModel> objListToFilter)
        {
            if (_bCollectionChanged)
            {
                _bCollectionChanged = false;
                SetCollectionItems();
            }

            foreach (ExploreProductViewModel objProductView in objListToFilter)
            {
                if (_objProductsInCurrentCollection.Contains(objProductView.ID))
                {
                    objProductView.AllowVisibilityChange = true;
                }
                else
                {
                    objProductView.Visible = Visibility.Collapsed;
                    objProductView.AllowVisibilityChange = false;
                }
            }
            // Same rule as FilterList: the first item, if any, is always shown.
            if (objListToFilter.Any())
            {
                objListToFilter.First<ExploreProductViewModel>().AllowVisibilityChange = true;
                objListToFilter.First<ExploreProductViewModel>().Visible = Visibility.Visible;
            }
        }
        #endregion

        #region Private Methods
        private void SetCollectionItems()
        {
            try
            {
                {
                    // A fresh list is assigned first. If an exception occurs, it keeps the IDs
                    // read before the failure.
                    _objProductsInCurrentCollection = new List<String>();

                    DataRowCollection allRows;

                    // Stored collections have IDs of 0 or more. All Books (-2), and the unsaved
                    // -1, list every product instead.
                    if (_objSelectedCollectionItem.ID > -1) //Invalid ID
                    {
                        #region Use Existing Collection
                        allRows = DatabaseManager.Instance.GetProductsForCollection(_objSelectedCollectionItem.ID).Tables["Product_Collection_Details"].Rows;
                        for (int i = 0; i < allRows.Count; i++)
                        {
                            DataRow dataRow = allRows[i];
                            if (dataRow["PRODUCT_ID"] != null)
                            {
                                _objProductsInCurrentCollection.Add(dataRow["Product_ID"].ToString());
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region Need All Possible Product Values
                        allRows = DatabaseManager.Instance.FetchAllProducts().Tables["Products"].Rows;
                        for (int i = 0; i < allRows.Count; i++)
                        {
                            DataRow dataRow = allRows[i];
                            if (dataRow["PRODUCTID"] != null)
                            {
                                _objProductsInCurrentCollection.Add(dataRow["PRODUCTID"].ToString());
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so filtering goes on with whatever IDs
                // were gathered.
                HandleException.ExceptionLogging(Config.LogFile, "FetchCollectionItems() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private bool IsDupplicateName(String collectionName)
        {
            // Returns true when the database already has this name. Used both for renames and for
            // new entries.
            return DatabaseManager.Instance.IsCollectionNameExist(collectionName);
        }
        #endregion
    }


    /// <summary>
    /// CollectionViewModel represents a collection object.
    /// </summary>
    public class CollectionViewModel : ObservableObject, IFocusMover
    {
        /// <summary>
        /// Raised by OnRemove after the database delete. The owning list subscribes and removes the
        /// entry.
        /// </summary>
        public event EventHandler OnDelete;
        /// <summary>
        /// All properties read and write through this one CollectionItem.
        /// </summary>
        readonly CollectionItem _objCollectionItem;
        readonly DatabaseManager _objDatabaseManager;

        #region Commands and Events
        ICommand _cmdSelect;
        ICommand _cmdDelete;
        /// <summary>
        /// Raised by RaiseMoveFocus with a property name, for whatever view subscribes.
        /// </summary>
        public event EventHandler<MoveFocusEventArgs> MoveFocus;
        #endregion

        #region Constructors

        public CollectionViewModel(CollectionItem objCollectionItem)
        {
            _objCollectionItem = objCollectionItem;
            _objDatabaseManager = DatabaseManager.Instance;
        }
    
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ID <see cref="int"/>
        /// </summary>
        public int ID
        {
            get { return _objCollectionItem.ID; }
            // The setter sends no change notification. SaveCollectionItem uses it to replace -1
            // with the stored ID.
            set{_objCollectionItem.ID = value;}
        }

        /// <summary>
        /// Gets or sets the Name of the Collection Item <see cref="string"/>
        /// </summary>
        public string Name
        {
            get { return _objCollectionItem.Name; }
            set
            {
                _objCollectionItem.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool IsEditable
        {
            get { return _objCollectionItem.IsEditable; }
            set {_objCollectionItem.IsEditable = value;}
        }

        /// <summary>
        /// Gets or sets whether the Collection is in Edit Mode
        /// </summary>
        public bool InEditMode
        {
            get { return _objCollectionItem.InEditMode; }
            set
            {
                // Entries that are not editable, such as All Books, silently keep their current
                // value.
                if (IsEditable)
                {
                    _objCollectionItem.InEditMode = value;
                    RaisePropertyChanged("InEditMode");
                }
            }
        }

        public bool InNewMode
        {
            get { return _objCollectionItem.InNewMode; }
            set
            {
                _objCollectionItem.InNewMode = value;
                RaisePropertyChanged("InNewMode");
            }
        }

        public bool Selected
        {
            get { return _objCollectionItem.Selected; }
            set
            {
                _objCollectionItem.Selected = value;
                RaisePropertyChanged("Selected");
            }
        }
        #endregion

        #region Event Handlers
        public ICommand Select
        {
            get
            {
                if (_cmdSelect == null)
                {
                    _cmdSelect = new DelegateCommand(OnClickSelect, () => true);
                }
                return _cmdSelect;
            }
        }

        /// <summary>
        /// Event Handler for the Delete Command
        /// </summary>
        public ICommand Delete
        {
            get
            {
                if (_cmdDelete == null)
                {
                    _cmdDelete = new DelegateCommand(OnRemove, () => true);
                }
                return _cmdDelete;
            }
        }

        private void OnClickSelect()
        {
            // Selection always goes through the singleton, with a display refresh.
            CollectionsViewModel.Instance.CollectionSelected(this, true);
        }

        private void OnRemove()
        {
            // Only stored entries are deleted from the database. The -1 new entry and the -2 All
            // Books entry are skipped.
            if (this.ID > -1)
            {
                _objDatabaseManager.DeleteProductCollection((int)Convert.ToInt16(this.ID));
            }

            // The handler is copied first so the null check and the call use the same delegate.
            EventHandler handler = this.OnDelete;
            if (null != handler)
            {
                EventArgs e = new EventArgs();
                handler(this, e);
            }
        }
    #endregion

        #region IFocusMover implementation

        /// <summary>
        /// The property name passed is the one the view should focus. AddCollectionItem passes
        /// "Name".
        /// </summary>
        public void RaiseMoveFocus(String focusedProperty)
        {
            EventHandler<MoveFocusEventArgs> handler = this.MoveFocus;
            if (null != handler)
            {
                MoveFocusEventArgs e = new MoveFocusEventArgs(focusedProperty);
                handler(this, e);
            }
        }
        #endregion
    }
}
