/*
 * Keeps the only library view model: one list and one observable collection of product view
 * models, kept in step by AddProduct and the remove methods, plus search, favourite, assigned and
 * explore filters that set each product's Visible flag. UpdateView runs its collection, filter,
 * resource and sorting steps from a chosen point onward, and the grid's view filter then shows
 * only visible products. Database rows become products through GetProductData and
 * ProcessExploreProductInfoFromDB. A launch goes from LaunchPage through LaunchLinkedProductNow to
 * LaunchProduct, which opens the product by its type and raises events for the host views. Use
 * Instance, because the constructor subscribes to shared events and throws if it runs twice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Text;
using System.Data;
using MvvmFoundation.Wpf;
using System.Timers;
using System.Security;
using System.Windows.Threading;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.vm;
using evranex.com.magic.vm.Analytics;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.com.magic.model;
using evranex.com.magic.commands;
using evranex.com.magic.events;
using System.IO;
using Newtonsoft.Json;
using HtmlAgilityPack;
using System.Linq;
using evranex.com.magic.interfaces;
using System.Collections.ObjectModel;
using RusticiSoftware.TinCanAPILibrary.Model;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// ViewModel for Products instance of MFI
    /// </summary>
    public class ProductsViewModel : ObservableObject, IActionableObject
    {
        #region VARIABLES

        /// <summary>
        ///Flag for checking current application state (used for canceling downloads)
        /// </summary>
        private bool _bAppExiting;

        /// <summary>
        /// instance variable for the singleton class
        /// </summary>
        private static ProductsViewModel _objInstance;

        //(Rostering UAT Changes)
        /// <summary>
        /// List of product's reader theme id and product id with updated reader theme to download
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _lstReaderThemes = new List<KeyValuePair<string, string>>();

        /// <summary>
        ///A boolean indicating if any Roster activity is going on.
        ///Always use the property so that the collection removal gets stopped while any update activity is going on with collection
        /// </summary>
        private bool _bProductsManipulation;

        /// <summary>
        ///store list of the products
        /// </summary>
        private List<ProductViewModel> _lstAllProducts = new List<ProductViewModel>();

        /// <summary>
        ///store list of the products in observable collection
        /// </summary>
        private ObservableCollection<ProductViewModel> _objAllProducts = new ObservableCollection<ProductViewModel>();

        /// <summary>
        ///Command for Search
        /// </summary>
        private ICommand _cmdSearch;

        /// <summary>
        ///Command for Cancel Search
        /// </summary>
        private ICommand _cmdSearchCancel;

        /// <summary>
        /// Command for Favorite ICONS
        /// </summary>
        private ICommand _cmdFavorite;

        /// <summary>
        /// Command for Assigned ICONS
        /// </summary>
        private ICommand _cmdAssigned;

        /// <summary>
        /// Command for the explore library ICON
        /// </summary>
        private ICommand _cmdExploreLibrary;

        //for search option

        /// <summary>
        /// Content for search textbox
        /// </summary>
        private string _strSearchText;

        //Use visibility of search cancel button...
        /// <summary>
        /// Show Cancel button Visibility
        /// </summary>
        private bool searchCancelVisibility;

        /// <summary>
        /// Starts true, but the constructor overwrites it with the configured value before any view
        /// reads it.
        /// </summary>
        private bool _bTitleAuthorVisbility = true;

        /// <summary>
        /// Number of products selected for movement from and to a collection
        /// </summary>
        private int _iNumProductsForCollectionMovementSelected;
        /// <summary>
        /// Backing field of NoContent. Write it through the property so that the no-title message
        /// is updated with it.
        /// </summary>
        private bool _bNoContent;

        /// <summary>
        /// Holds an empty string whenever NoContent is false. It carries text only when the library
        /// is empty and loading has finished.
        /// </summary>
        private string noTitleFoundMessage;

        /// <summary>
        /// Message to send to lock screen
        /// </summary>
        private string _strLockScreenMsg;

        //COMPONENT VISIBILITY CONTROL(S)
        private bool Sync_Check;
        /// <summary>
        /// These flags, together with Sync_Check above, record which header controls the library or
        /// explore layout has switched on. FolderViewVisibility clears a flag when it hides that
        /// control, so the control is switched on again on the way back.
        /// </summary>
        private bool Teach_Noti_Check;
        private bool Assessment_Check;
        private bool admin_check;
        private bool Search_check;
        private bool Sort_check;
        /// <summary>
        /// Starts empty and takes the offline/total form, such as 3/10, once UpdateCount has run.
        /// </summary>
        private string offlineContentCount = string.Empty;

        //new variable offline library
        /// <summary>
        /// An object of BaseReaderManager class
        /// </summary>
        private BaseReaderManager _objBookReader;

        /// <summary>
        /// Set by LaunchPage just before LaunchLinkedProductNow, which takes no parameter and
        /// launches whatever product this field holds.
        /// </summary>
        private ProductViewModel LinkedProduct;


        #endregion

        #region PROPERTIES

        /// <summary>
        /// Get collection view
        /// </summary>
        public System.ComponentModel.ICollectionView CollectionView { get; }

        /// <summary>
        /// Holds the id of the current parent product on the My Resource view
        /// </summary>
        public string CurrentFolderProductId { get; set; } = string.Empty;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Constructor
        /// </summary>
        private ProductsViewModel()
        {
            // A second construction throws. Instance builds the object once and returns it on
            // every later call, so the subscriptions below are made only once.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ProductsViewModel can only be instantiated once");
            }
            // The mode starts as DOWNLOAD_AND_LAUNCH. Open sets it back to DOWNLOAD_AND_LAUNCH
            // before a scan launch.
            Mode = ProductMode.DOWNLOAD_AND_LAUNCH;


            // ProductViewModel raises these two static events for every product, so this object
            // sees download-count changes and launch requests from all of them. Nothing in this
            // class removes these subscriptions.
            ProductViewModel.TotalProductsDownloadingCountChanged += TotalProductsDownloadingCountChanged;
            ProductViewModel.LaunchProduct += LaunchProduct;
            // The service's theme-check event is handled by CheckForProductThemeDownload, which
            // finalises reader themes of downloaded books.
            ServiceManager.Instance.CheckForContentThemeDownload += CheckForProductThemeDownload;

            // The same object is registered under both keys, so the manager resolves either key to
            // this view model.
            ActionableObjectManager.Instance.Register("Product", this);
            ActionableObjectManager.Instance.Register("Collaboration", this);

            // Assigning through the property also raises UpdateLibraryHeight, which has no
            // subscribers yet because this instance is still being built.
            TitleAuthorVisibility = Config.TitleAuthorVisbility;
            // CollectionView wraps the collection instance that exists at this moment. The
            // Products setter does not rebind it. ShowVisibleProductsOnLibrary sets its Filter
            // later.
            CollectionView = CollectionViewSource.GetDefaultView(_objAllProducts);

            // UpdateImageSource gets a product ID as its sender. The second handler receives the
            // web-details reply that completes an online document launch started in LaunchProduct.
            ServiceManager.Instance.UpdateImageSource += UpdateImageSource;
            ServiceManager.Instance.OnPDFTronProductWebDetailsResponseReceived += this.OnPDFTronProductWebDetailsResponseReceived;
        }

        /// <summary>
        /// Update Thumbnail when thumbsiz api responds with new url
        /// </summary>
        /// <param name="sender">Returns string of productid</param>
        /// <param name="e"></param>
        private void UpdateImageSource(object sender, EventArgs e)
        {
            // The sender carries the product ID as a string, not a product object. The search runs
            // over a copy of the collection.
            string productId = sender as string;
            ProductViewModel product = Products.ToList().Find(delegate (ProductViewModel objTemp) { return objTemp.ID == productId; });
            if (product != null)
            {
                // A thumbnail reply unlocks the tile. The grid then shows the cached PNG named
                // after the ID when it exists, and the default book image otherwise. For ID 57 the
                // file checked is GridThumbnailPath plus 57.png.
                product.IsLocked = false;
                if (File.Exists(Config.GridThumbnailPath + product.ID + CommonUtil.ConcatenateString(".", "png")))
                {
                    product.ImageSource = Config.GridThumbnailPath + product.ID + CommonUtil.ConcatenateString(".", "png");
                }
                else
                {
                    product.ImageSource = CommonUtil.DefaultThumbnailImagePath + "book_default.png";
                }
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// For singleton class, get the instance
        /// </summary>
        public static ProductsViewModel Instance
        {
            get
            {
                // Created on the first read. Every later read returns that same object.
                if (_objInstance == null)
                {
                    _objInstance = new ProductsViewModel();
                }
                return _objInstance;
            }
        }
        /// <summary>
        /// To check whether it is feasible to show title and author configurable property
        /// </summary>
        public bool TitleAuthorVisibility
        {
            get { return _bTitleAuthorVisbility; }
            set
            {
                _bTitleAuthorVisbility = value;
                RaisePropertyChanged("TitleAuthorVisibility");
                // Every assignment, even of an unchanged value, raises the property change first
                // and then UpdateLibraryHeight through InvokeEvents.
                InvokeEvents();
            }
        }
        /// <summary>
        /// Used to invoke events
        /// </summary>
        private void InvokeEvents()
        {
            // Raised with this view model as sender and empty arguments. With no subscriber
            // nothing happens.
            UpdateLibraryHeight?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// A getter setter to access ProductsManipulation property
        /// </summary>
        public bool ProductsManipulation
        {
            get { return _bProductsManipulation; }
            set
            {
                _bProductsManipulation = value;
                RaisePropertyChanged("ProductsManipulation");
            }
        }
        /// <summary>
        /// ProductViewModel List that stores all products in it 
        /// </summary>
        public ObservableCollection<ProductViewModel> Products
        {
            // Products and _objAllProducts are the same collection. The setter swaps the field
            // without change notification and leaves _lstAllProducts and CollectionView as they
            // were.
            get { return _objAllProducts; }
            set { _objAllProducts = value; }
        }
        /// <summary>
        /// flag to check download is going on or not
        /// </summary>
        public bool IsAnyDownloadInProgress { get; set; }

        /// <summary>
        /// Click on search 
        /// </summary>
        public ICommand SearchClick
        {
            get
            {
                if (_cmdSearch == null)
                {
                    // Each command is built on its first read and cached. The can-execute delegate
                    // always returns true, so the command itself never disables its button.
                    _cmdSearch = new DelegateCommand(OnSearchClick, () =>
                    {
                        return true;
                    });
                }
                return _cmdSearch;
            }
        }

        /// <summary>
        /// Click on CancelSearch
        /// </summary>
        public ICommand SearchCancel
        {

            get
            {
                if (_cmdSearchCancel == null)
                {
                    // Same lazy pattern. Executing it clears the search text, reselects the first
                    // collection and reruns the view update from VIEW_FILTER.
                    _cmdSearchCancel = new DelegateCommand(OnSearchCancel, () =>
                    {
                        return true;
                    });
                }
                return _cmdSearchCancel;
            }
        }
        /// <summary>
        /// SearchText
        /// </summary>
        public string SearchText
        {
            get { return _strSearchText; }
            set
            {
                // The text is stored before SearchCancelVisibility is derived from it. The cancel
                // button therefore shows for any non-empty text, including text made only of
                // spaces.
                _strSearchText = value;
                //if we have something in search box, then make search button visible and vice-versa
                SearchCancelVisibility = !string.IsNullOrEmpty(_strSearchText);
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Text of the form offline/total, written by UpdateCount, for example 3/10.
        /// </summary>
        public string OfflineContentCount
        {
            get
            {
                return offlineContentCount;
            }
            set
            {
                offlineContentCount = value;
                RaisePropertyChanged("OfflineContentCount");
            }
        }
        /// <summary>
        /// Getter setter of SearchCancelVisibility
        /// </summary>
        public bool SearchCancelVisibility
        {
            get { return searchCancelVisibility; }
            set
            {
                searchCancelVisibility = value;
                RaisePropertyChanged("SearchCancelVisibility");
            }

        }
        /// <summary>
        /// ICommand when clicked on favorite ICON
        /// </summary>
        public ICommand FavoriteClick
        {
            get
            {
                if (_cmdFavorite == null)
                {
                    // Executing this command sets FavoriteFilterApplied, clears the selection and
                    // reruns the view update from VIEW_FILTER.
                    _cmdFavorite = new DelegateCommand(OnFavoriteClick, () =>
                    {
                        return true;
                    });
                }
                return _cmdFavorite;
            }
        }
        /// <summary>
        /// ICommand when clicked on assigned ICON
        /// </summary>
        public ICommand AssignedClick
        {
            get
            {
                if (_cmdAssigned == null)
                {
                    // Executing this command sets AssignedFilterApplied, clears the selection and
                    // reruns the view update from VIEW_FILTER.
                    _cmdAssigned = new DelegateCommand(OnAssignedClick, () =>
                    {
                        return true;
                    });
                }
                return _cmdAssigned;
            }
        }

        /// <summary>
        /// ICommand when clicked on explore ICON
        /// </summary>
        public ICommand ExploreLibraryClick
        {
            get
            {
                if (_cmdExploreLibrary == null)
                {
                    // Executing this command sets ExploreLibraryFilterApplied, clears the
                    // selection and reruns the view update. The explore narrowing itself runs only
                    // in the explore view on the library tab.
                    _cmdExploreLibrary = new DelegateCommand(OnExploreLibraryClick, () =>
                    {
                        return true;
                    });
                }
                return _cmdExploreLibrary;
            }
        }

        /// <summary>
        /// Property for the IsSearchFilterApplied field
        /// </summary>
        public bool SearchFilterApplied { get; set; }

        /// <summary>
        /// Property for the IsAssignedFilterApplied field
        /// </summary>
        public bool FavoriteFilterApplied { get; set; }
        
        /// <summary>
        /// Property for the IsAssignedFilterApplied field
        /// </summary>
        public bool AssignedFilterApplied { get; set; }

        /// <summary>
        /// Property for the ExploreLibraryFilterApplied field
        /// </summary>
        public bool ExploreLibraryFilterApplied { get; set; }

        /// <summary>
        /// A getter of _mode to tell about current mode
        /// </summary>
        public ProductMode Mode { get; private set; }

        public bool AllowDataSavingForcefully
        {
            // Stays false until a book has been launched, because _objBookReader is assigned only
            // in the BOOK branch of LaunchProduct.
            get { return (_objBookReader != null && _objBookReader.AllowDataSavingForcefully); }
        }

        public bool CheckForProblematicProcesses
        {
            get { return (_objBookReader != null && _objBookReader.CheckForProblematicProcesses); }
            // The getter tolerates a missing reader, but the setter writes straight through to it.
            // A book must therefore have been launched before this is set.
            set { _objBookReader.CheckForProblematicProcesses = value; }
        }
        /// <summary>
        /// A getter to get the BookReader for this instance
        /// </summary>
        public BaseReaderManager BookReader
        {
            get { return _objBookReader; }
        }

        //Shows No Content available screen
        public bool NoContent
        {
            get { return _bNoContent; }
            set
            {
                _bNoContent = value;
                // Only a true value computes a message, and only after sync, the reader update and
                // filter view loading have all finished and no sync is running. Before then the
                // message is cleared, so the empty-library text does not appear while loading.
                if (_bNoContent)
                {
                    if (BaseUserVM.SynchronizeComplete && ReaderUpdater.Instance.ReaderUpdateProcessCompleted && !SyncVM.Instance.SyncFlag && FiltersViewModel.Instance.FilterViewLoaded)
                    {
                        // Class resources choose among three texts. Every other resource tab shows
                        // the content-not-available text.
                        if (ResourceVM.Instance.SelectedResource == ResourceType.CLASS_RESOURCE)
                        {
                            // In class resources, an empty list with filters or a search active
                            // means nothing matched. Without them, the text depends on whether the
                            // redeem box is offered.
                            if (FiltersViewModel.Instance.SelectedFilters > 0 || SearchFilterApplied)
                            {
                                NoTitleFoundMessage = CommonUtil.GetActualText("NO_TITLES_MATCH_TEXT");
                            }
                            else
                            {
                                if (Config.ShowRedeemBox)
                                {
                                    NoTitleFoundMessage = CommonUtil.GetActualText("NO_CONTENT_FOUND_LIBRARY_TEXT");
                                }
                                else
                                {
                                    NoTitleFoundMessage = CommonUtil.GetActualText("CONTENT_NOT_AVAILABLE_TEXT");
                                }
                            }
                        }
                        else
                        {
                            NoTitleFoundMessage = CommonUtil.GetActualText("CONTENT_NOT_AVAILABLE_TEXT");
                        }
                    }
                    else
                    {
                        NoTitleFoundMessage = string.Empty;
                    }
                }
                else
                {
                    NoTitleFoundMessage = string.Empty;
                }
                // Change notification for NoContent comes after the message update, so a view that
                // reacts to NoContent already sees the matching message.
                RaisePropertyChanged("NoContent");
            }
        }
        public string NoTitleFoundMessage
        {
            get { return noTitleFoundMessage; }
            set
            {
                noTitleFoundMessage = value;
                RaisePropertyChanged("NoTitleFoundMessage");
            }
        }

        /// <summary>
        /// Stored by Open from its strObjectID argument before the product is selected.
        /// </summary>
        public string ObjectID { get; set; }

        //(Rostering UAT Changes)
        /// <summary>
        /// Property to get list contains product's reader theme ids which needed to download
        /// </summary>
        public List<KeyValuePair<string, string>> LstReaderThemes
        {
            // Returns the same list instance every time. DownloadReaderThemes clears and refills
            // it, so a caller holding it sees its contents change.
            get { return _lstReaderThemes; }
        }

        /// <summary>
        /// Message to send to lock screen
        /// </summary>
        public string LockScreenMsg
        {
            get { return _strLockScreenMsg; }
            set
            {
                _strLockScreenMsg = value;
                RaisePropertyChanged("LockScreenMsg");
            }
        }

        /// <summary>
        /// LaunchPage sets this before any check, so it holds the requested page even when that
        /// launch is refused.
        /// </summary>
        public string PageNo { get; set; }

        /// <summary>
        /// Adds the given product to the list.
        /// </summary>
        /// <param name="objProductInfo">The product to be added.</param>
        public void AddProduct(Product objProductInfo)
        {
            // External resources, links and LTI tools are dropped without any message while the
            // component manager hides external resources. Web links are not in this test and are
            // always accepted.
            if ((objProductInfo.Type == ProductType.EXT_RESOURCE || objProductInfo.Type == ProductType.LINK
                || objProductInfo.Type == ProductType.LTI_TOOL) && !ComponentVisibilityManager.Instance.ShowExternalResources)
            {

                return;
            }

            // A product whose ID is already held is ignored. Feeding the same rows twice adds
            // nothing and does not refresh the existing view model.
            if (_lstAllProducts.Find(delegate (ProductViewModel objTemp) { return objTemp.ID == objProductInfo.ID; }) == null)
            {
                ProductViewModel objProduct = GetActualProductViewModel(objProductInfo);
                // The expiry period is computed once, here, from the new view model's own data.
                objProduct.ExpiryPeriod = objProduct.GetExpiryPeriod();

                string filePath = Config.GridThumbnailPath + objProduct.ID + CommonUtil.ConcatenateString(".", "png");

                // Thumbnails are resolved here unless library optimisation is on, the network is
                // up and full content has not been requested. In that optimised case ImageSource
                // is left unset here, and UpdateImageSource can fill it when the thumbnail reply
                // comes.
                if (!Config.LibraryOptimizationEnable || !Network.IsAvailable || Config.GetAllContentClicked)
                {
                    objProduct.ImageSource = GetImageSource(filePath, objProduct);
                }

                // In the explore view a new product always goes to the end: iEndIndex equals
                // Count, so Insert acts like Add.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    int iEndIndex = _objAllProducts.Count;
                    _objAllProducts.IndexOf(objProduct);
                    _objAllProducts.Insert(iEndIndex, objProduct);
                    _lstAllProducts.Add(objProduct);
                }
                else
                {
                    // Outside the explore view, optimisation appends. Otherwise the product's
                    // index is looked up and it is inserted one place after it. A product that is
                    // not found gives -1, which becomes 0, so the product lands at the front.
                    if (Config.LibraryOptimizationEnable)
                    {
                        _objAllProducts.Add(objProduct);
                    }
                    else
                    {
                        var _iIndex = _objAllProducts.IndexOf(objProduct);
                        _objAllProducts.Insert(++_iIndex, objProduct);
                    }
                    _lstAllProducts.Add(objProduct);
                }
                // Every accepted product joins the all-products collection. Then any stored unzip
                // or archive state is resumed, the selection handler is attached and the offline
                // count is updated, in that order.
                CollectionsViewModel.Instance.AddProductToAllProductsCollection(objProduct.ID);
                SendCallToUnzip(objProduct);
                // This handler keeps the collection-move counter in step with the product's
                // selection. Reset removes it again.
                objProduct.ProductSelectionForCollectionMovementChanged += new EventHandler(OnProductSelectionForCollectionMovementChanged);

                UpdateOfflineContentList(objProduct);
            }
        }

        private void UpdateOfflineContentList(ProductViewModel objProduct)
        {
            // The count changes only while optimisation is on and full content has been requested.
            // An ID already listed is skipped, so one product never adds twice to the count.
            if (Config.LibraryOptimizationEnable && Config.GetAllContentClicked)
            {
                if (!ServiceManager.Instance.OfflineContentList.Contains(objProduct.ID))
                {
                    ServiceManager.Instance.OfflineContentList.Add(objProduct.ID);
                    UpdateCount();
                }

            }
        }

        private void SendCallToUnzip(ProductViewModel objProduct)
        {
            // My resources are never unzipped here.
            if (objProduct.ResourceType != ResourceType.MY_RESOURCE)
            {
                UnzipProduct(objProduct);
            }

        }

        /// <summary>
        /// Checks filePath, but builds the returned path again from GridThumbnailPath and the ID.
        /// AddProduct passes that same path, so the two agree.
        /// </summary>
        private string GetImageSource(string filePath, ProductViewModel objProduct)
        {
            string imgSource = string.Empty;
            if (File.Exists(filePath))
            {
                imgSource = Config.GridThumbnailPath + objProduct.ID + CommonUtil.ConcatenateString(".", "png");
            }
            else
            {
                imgSource = CommonUtil.DefaultThumbnailImagePath + "book_default.png";
            }

            return imgSource;
        }

        /// <summary>
        /// Adds the given product from explore library to the list.
        /// </summary>
        /// <param name="objProductInfo">The product to be added.</param>
        public void AddExploreProduct(Product objProductInfo, DataSet libraryProducts)
        {
            // Same type gate and duplicate check as AddProduct. Explore products always go to the
            // end of the collection, get no thumbnail here and are not added to the offline list.
            if ((objProductInfo.Type == ProductType.EXT_RESOURCE || objProductInfo.Type == ProductType.LINK
                || objProductInfo.Type == ProductType.LTI_TOOL) && !ComponentVisibilityManager.Instance.ShowExternalResources)
            {

                return;
            }

            if (_lstAllProducts.Find(delegate (ProductViewModel objTemp) { return objTemp.ID == objProductInfo.ID; }) == null)
            {
                ProductViewModel objProduct = GetActualProductViewModel(objProductInfo);
                objProduct.ExpiryPeriod = objProduct.GetExpiryPeriod();

                int iEndIndex = _objAllProducts.Count;
                _objAllProducts.IndexOf(objProduct);
                _objAllProducts.Insert(iEndIndex, objProduct);
                _lstAllProducts.Add(objProduct);
                CollectionsViewModel.Instance.AddProductToAllProductsCollection(objProduct.ID);


                if (objProduct.ResourceType != ResourceType.MY_RESOURCE)
                {
                    UnzipProduct(objProduct);
                }

                objProduct.ProductSelectionForCollectionMovementChanged += new EventHandler(OnProductSelectionForCollectionMovementChanged);
            }
        }

        /// <summary>
        /// Empties the list and the observable collection together. Unlike Reset, it keeps no
        /// preprocessing products and resets no search or filter state.
        /// </summary>
        public void ClearAllProducts()
        {
            _lstAllProducts.Clear();
            _objAllProducts.Clear();
        }

        /// <summary>
        /// Removes the specified product from the list.
        /// </summary>
        /// <param name="product">The product to be removed.</param>
        public void RemoveProduct(ProductViewModel product)
        {
            // Null is ignored. The product is removed from both stores so they stay in step, and a
            // product held in neither is a no-op.
            if (product != null)
            {
                _lstAllProducts.Remove(product);
                _objAllProducts.Remove(product);
            }
        }

        public void RemoveProducts(string strProducts)
        {
            // IDs are split on commas and trimmed, so the text "12, 15" removes products 12 and
            // 15. The loop walks a copy of the list because it removes items from the list being
            // read.
            string[] ids = strProducts.Split(',').Select(id => id.Trim()).ToArray();
            foreach (ProductViewModel productVM in _lstAllProducts.ToList<ProductViewModel>())
            {
                if (ids.Contains(productVM.ID))
                {
                    _lstAllProducts.Remove(productVM);
                    _objAllProducts.Remove(productVM);
                }
            }
        }

        /// <summary>
        /// Unzips the downloaded content
        /// </summary>
        /// <param name="objProduct"></param>
        private static void UnzipProduct(ProductViewModel objProduct)
        {
            // ProductPath doubles as a stored state word and is compared case-insensitively. A
            // null or empty path, or any other word such as themed, leaves the product untouched.
            if (!string.IsNullOrEmpty(objProduct.ProductPath))
            {
                if (objProduct.ProductPath.ToLower().Equals("unzipping"))
                {
                    // For a product still marked as unzipping, the folder named after its ID under
                    // ProductRootDirectory is deleted first, so extraction starts from an empty
                    // folder.
                    DeleteDirectory(objProduct.ProductRootDirectory + "\\" + objProduct.ID);
                    objProduct.Unzip();
                }
                else if (objProduct.ProductPath.ToLower().Equals("zipped"))
                {
                    objProduct.Unzip();
                }
                else if (objProduct.ProductPath.ToLower().Equals("unzipped") && !SyncVM.Instance.SyncFlag)
                {
                    //(Rostering UAT Changes)
                    objProduct.PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                    objProduct.ValidateAndDownloadReaderTheme();
                }
                else if (objProduct.ProductPath.ToLower().Equals("archiving"))
                {
                    // A product recorded as archiving is handed to ArchiveVM, which archives it.
                    ArchiveVM.Instance.ArchiveProduct(objProduct);
                }
            }
        }

        public List<ProductViewModel> GetProductsToArchive()
        {
            // Only selected products are considered. They qualify when downloaded, archivable,
            // with ProductPath unzipped, and not waiting on a forced update of the Normal type. A
            // selected product that fails these tests is deselected as a side effect, so
            // afterwards the selection matches the returned list.
            List<ProductViewModel> products = new List<ProductViewModel>();
            foreach (ProductViewModel product in _objAllProducts)
            {
                if (product.Selected)
                {
                    if (product.IsDownloaded && product.IsArchivable && product.ProductPath.ToLower().Equals("unzipped")
                        && !(product.ForceUpdate && product.UpdateType.Equals(ContentUpdateType.Normal)))
                    {
                        products.Add(product);
                    }
                    else
                    {
                        product.Selected = false;
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// Cancels downloads for all products
        /// </summary>
        public void CancelAllDownloads(bool bIsAppExiting)
        {
            // The exit flag is set before pausing, so TotalProductsDownloadingCountChanged can
            // raise ProductsDownloadCancelled once the last download has stopped.
            _bAppExiting = bIsAppExiting;
            foreach (ProductViewModel _objProduct in _objAllProducts)
            {
                // Preprocessing products are left as they are. Only products that are actually
                // downloading are paused.
                if (!(_objProduct.IsPreProcessing) && _objProduct.IsDownloading == true)
                {
                    _objProduct.PauseDownload();
                }
            }
        }

        public void ResumeAllDownloads()
        {

            foreach (ProductViewModel _objProduct in _objAllProducts)
            {
                // Mirrors CancelAllDownloads: only paused products that are not preprocessing are
                // resumed. The exit flag is not reset here.
                if (!(_objProduct.IsPreProcessing) && _objProduct.IsPaused == true)
                {
                    _objProduct.ResumeDownload();
                }
            }
        }

        /// <summary>
        /// This method has been added to update the View for multiple actions sequentially
        /// </summary>
        /// <param name="objPoint">from where you want to execute remaining actions</param>
        public void UpdateView(ViewUpdateBeginPoint objPoint)
        {
            // case_passed is the next step due. Enum values before it are passed over by the loop
            // below.
            ViewUpdateBeginPoint case_passed = objPoint;

            // Becomes true only when the VIEW_FILTER step has run earlier in this same call. The
            // SORTING and RESOURCE steps receive it, so a call that starts at SORTING always
            // passes false.
            bool isGoBackButtonClicked = false;

            // Steps run in the numeric order of ViewUpdateBeginPoint. The call runs the step it is
            // given and then every later one in the same pass, because after each step case_passed
            // moves to the next larger value, which this foreach reaches next. Starting at COLELCTIONS
            // therefore also runs VIEW_FILTER, RESOURCE and SORTING. Renumbering or reordering
            // the enum changes which steps follow a given starting point.
            foreach (ViewUpdateBeginPoint e in Enum.GetValues(typeof(ViewUpdateBeginPoint)))
            {
                if (e == case_passed)
                {
                    // The order of the case labels does not matter. The enum's numeric order
                    // decides which step runs first.
                    switch (e)
                    {
                        case ViewUpdateBeginPoint.COLELCTIONS:
                            // Hands the full product collection to the collections view model,
                            // which filters it by the selected collection.
                            CollectionsViewModel.Instance.FilterList(_objAllProducts);
                            break;

                        case ViewUpdateBeginPoint.VIEW_FILTER:
                            // Reapplies every filter, then executes the collections view model's
                            // done-edit command with no parameter. The flag set next is handed to
                            // the sorting and resource steps later in this same call.
                            UpdateFilterView();
                            CollectionsViewModel.Instance.DoneEditCollectionClick.Execute(null);
                            isGoBackButtonClicked = true;
                            break;

                        case ViewUpdateBeginPoint.SORTING:
                            // Sorting runs only when SortingVM reports a changed order. The field
                            // is passed by ref, so SortList may leave a different collection in
                            // it.
                            if (SortingVM.Instance.OrderChanged)
                            {
                                SortingVM.Instance.SortList(ref _objAllProducts, isGoBackButtonClicked);
                            }
                            break;

                        case ViewUpdateBeginPoint.RESOURCE:
                            // After the resource filter, the grid's view filter is set again so
                            // the grid reflects the new Visible values.
                            ResourceVM.Instance.ApplyResourceFilter(ref _objAllProducts, isGoBackButtonClicked);
                            ShowVisibleProductsOnLibrary();
                            break;
                    }
                    //Move on to the next update point
                    try
                    {
                        // FirstOrDefault picks the smallest enum value greater than the current
                        // one. After the last step it yields the enum default, and the loop has no
                        // later values left to match.
                        case_passed = Enum.GetValues(typeof(ViewUpdateBeginPoint)).Cast<ViewUpdateBeginPoint>().FirstOrDefault(point => point > case_passed);
                    }
                    catch (Exception) { }
                    // NoContent is recomputed after every step that runs, so the visibility left
                    // by the last step decides the final empty-library state.
                    TotalVisibleProductsOnShelf();
                }
            }
        }

        /// <summary>
        /// Updates the view by applying the current filter list
        /// </summary>
        private void UpdateFilterView()
        {
            // Each filter applies itself with this view model as sender. In the explore view on
            // the library tab, the explore narrowing then runs if that filter is applied and the
            // grid filter is not set here. In any other case the grid filter is set at once.
            foreach (FilterViewModel filter in FiltersViewModel.Instance.Filters)
            {
                filter.ApplyFilterOnUpdateView(this, new EventArgs());
            }
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower() == "library")
            {
                if (ExploreLibraryFilterApplied)
                {
                    ExploreLibraryProduct();
                }
            }
            else
            {
                ShowVisibleProductsOnLibrary();
            }
        }

        public List<string> GetSelectedProductsForCollectionChange()
        {
            // Returns the IDs of the selected products in collection order, including selected
            // products that are currently hidden.
            List<string> lstProductsForCollectionChange = new List<string>();
            foreach (ProductViewModel objProductTemp in Products)
            {
                if (objProductTemp.Selected)
                {
                    lstProductsForCollectionChange.Add(objProductTemp.ID);
                }
            }
            return lstProductsForCollectionChange;
        }

        /// <summary>
        /// Selects all products
        /// </summary>
        public void SelectAllForCollectionMove()
        {
            // Only visible products are selected, so hidden ones keep whatever state they had.
            // SelectAll below behaves the same way.
            foreach (ProductViewModel objProductTemp in Products)
            {
                if (objProductTemp.Visible == System.Windows.Visibility.Visible)
                    objProductTemp.Selected = true;
            }
        }

        /// <summary>
        /// Marks the Selected value of all Products to true
        /// </summary>
        public void SelectAll()
        {
            foreach (ProductViewModel objProductTemp in Products)
            {
                if (objProductTemp.Visible == System.Windows.Visibility.Visible)
                    objProductTemp.Selected = true;
            }
        }

        /// <summary>
        /// Marks the Selected value of all Products to false
        /// </summary>
        public void DeselectAll()
        {
            // Clears the selection on every product, hidden ones included.
            foreach (ProductViewModel objProductTemp in Products)
            {
                objProductTemp.Selected = false;
            }
        }

        /// <summary>
        /// Marks the selected value of all Products to false and should deselect all the products.
        /// </summary>
        public void DeselectAllForCollectionMovement()
        {
            foreach (ProductViewModel objProductTemp in Products)
            {
                objProductTemp.Selected = false;
            }
            // The counter is set to zero after the loop, whatever the selection-change handler did
            // to it while the products were being deselected.
            _iNumProductsForCollectionMovementSelected = 0;
        }

        /// <summary>
        /// Removes all the products from the list and resets any filter applied
        /// </summary>
        public void Reset()
        {
            // Search state is cleared first. Setting NoContent to false also clears the no-title
            // message.
            SearchText = string.Empty;
            SearchFilterApplied = false;
            NoContent = false;

            foreach (ProductViewModel objProductTemp in Products)
            {
                // Each product loses the selection handler and is paused before the stores are
                // emptied.
                objProductTemp.ProductSelectionForCollectionMovementChanged -= OnProductSelectionForCollectionMovementChanged;
                objProductTemp.Pause();
            }

            // Products still preprocessing survive the reset. They are collected now, put back
            // into the emptied collection in the same order, and this new list replaces the list
            // field.
            List<ProductViewModel> lstProductsPreProcessing = _lstAllProducts.FindAll(delegate (ProductViewModel p) { return p.IsPreProcessing; });

            Products.Clear();

            _objAllProducts.Clear();
            _lstAllProducts.Clear();

            for (int i = 0; i < lstProductsPreProcessing.Count; i++)
            {
                _objAllProducts.Insert(i, lstProductsPreProcessing[i]);
            }

            _lstAllProducts = lstProductsPreProcessing;
            // Reselects the first collection item. First throws when CollectionItems is empty, so
            // at least one collection must exist here.
            CollectionsViewModel.Instance.CollectionSelected(CollectionsViewModel.Instance.CollectionItems.First(), false);
            FiltersViewModel.Instance.DisposeResources();

            if (MainViewModel.Instance.BaseUserManager != null)
            {
                // Removes the ProductsAdded subscription made by SetEventsOnLogin.
                MainViewModel.Instance.BaseUserManager.ProductsAdded -= OnProductsAdded;
            }
        }

        /// <summary>
        /// ForcefullySaveBookData
        /// </summary>
        public void ForcefullySaveBookData()
        {
            // Needs a book to have been launched first. Until then _objBookReader is null.
            _objBookReader.SaveDataForcefully();
        }

        /// <summary>
        /// GetProblematicProcesses
        /// </summary>
        public void GetProblematicProcesses()
        {
            // Needs a book to have been launched first, like ForcefullySaveBookData.
            _objBookReader.GetProblematicProcesses();
        }

        /// <summary>
        /// Getter setter to change state of given product
        /// </summary>
        /// <param name="objMode">state to be updated in product</param>
        public void SetToMode(ProductMode objMode)
        {
            this.Mode = objMode;
        }

        /// <summary>
        /// Sets event handler on login
        /// </summary>
        public void SetEventsOnLogin()
        {
            if (MainViewModel.Instance != null)
            {
                if (MainViewModel.Instance.BaseUserManager != null)
                {
                    // Call this once per login. Reset removes one subscription, so two calls
                    // without a Reset between them would run OnProductsAdded twice for each event.
                    MainViewModel.Instance.BaseUserManager.ProductsAdded += OnProductsAdded;
                }
            }
        }

        /// <summary>
        /// Gets the string form of what product type is given as the parameter
        /// </summary>
        /// <param name="Type"> type of product as ProductType</param>
        /// <returns> product type in lowercase</returns>
        public static string GetProductType(ProductType Type)
        {
            // Maps a product type to the type word passed to the reader's Open. HTML and
            // SIMULATION both give simulation. A type not listed, such as LINK, gives an empty
            // string.
            switch (Type)
            {
                case ProductType.BOOK:
                    {
                        return "epub";
                    }
                case ProductType.AUDIO:
                    {
                        return "audio";
                    }
                case ProductType.VIDEO:
                    {
                        return "video";
                    }
                case ProductType.GAME:
                    {
                        return "game";
                    }
                case ProductType.HTML:
                case ProductType.SIMULATION:
                    {
                        return "simulation";
                    }
                case ProductType.PDF:
                    {
                        return "pdf";
                    }
                case ProductType.SCORM_COURSE:
                    {
                        return "scorm_course";
                    }
                case ProductType.SCORM:
                    {
                        return "scorm";
                    }
                case ProductType.WORD:
                    {
                        return "word";
                    }
                case ProductType.EXCEL:
                    {
                        return "excel";
                    }
                case ProductType.PPT:
                    {
                        return "ppt";
                    }
                case ProductType.FOLDER:
                    {
                        return "folder";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }


        //(Rostering UAT Changes)
        /// <summary>
        /// Add downloaded product to Reader Theme List
        /// </summary>
        public void DownloadReaderThemes()
        {
            // The queue is rebuilt from scratch on every call.
            _lstReaderThemes.Clear();
            List<ProductViewModel> lstDownloadedProducts = _lstAllProducts.FindAll(
                //(Product Reader Theme Update changes)
                delegate (ProductViewModel objTemp)
                {
                    // Link, web-link, external and LTI products and my resources have no reader
                    // theme, so they are never queued.
                    return (objTemp.IsDownloaded && !(objTemp.Type.Equals(ProductType.EXT_RESOURCE) ||
                                                    (objTemp.Type.Equals(ProductType.LINK)) ||
                                                    (objTemp.Type.Equals(ProductType.WEB_LINK)) ||
                                                    (objTemp.Type.Equals(ProductType.LTI_TOOL)) ||
                                                    objTemp.ResourceType.Equals(ResourceType.MY_RESOURCE)));
                }
            );
            // Keeps only those downloaded products whose stored theme is missing or has a
            // different version; see AddToReaderThemeList.
            AddToReaderThemeList(lstDownloadedProducts);
            // Walks the whole observable collection and acts on each product whose ID is a key in
            // the queue. When nothing matches, List.Find returns a default pair with a null Key,
            // which IsNullOrEmpty treats as not queued.
            foreach (ProductViewModel objProduct in Products)
            {
                if (!string.IsNullOrEmpty(LstReaderThemes.Find(
                    //(Product Reader Theme Update changes)
                    delegate (KeyValuePair<string, string> x) { return x.Key.Equals(objProduct.ID); }).Key)
                )
                {
                    // The download manager gets a finalising entry only if it does not already
                    // track the product, so a product is never listed twice there.
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == objProduct.ID) == null)
                    {
                        ProductsDownloadManager.Products.Add(
                               new DownloadInfo()
                               {
                                   Id = objProduct.ID,
                                   ProductPath = objProduct.ProductPath,
                                   IsDownloaded = true,
                                   IsPreProcessing = true,
                                   PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT")
                               }
                               );
                    }
                    // The product is marked preprocessing and its stored theme row is deleted
                    // before the new theme download starts.
                    objProduct.IsPreProcessing = true;
                    DatabaseManager.Instance.DeleteReaderTheme(objProduct.ReaderThemeID);
                    objProduct.PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                    objProduct.DownloadReaderTheme();
                }
            }
        }

        /// <summary>
        /// Add downloaded product to Reader Theme List
        /// </summary>
        private void AddToReaderThemeList(List<ProductViewModel> lstDownloadedProducts)
        {
            // A product is queued in three cases. First, its stored theme row has a version that
            // differs after trimming, for example stored 3 against product 4. Second, there is no
            // row or no product version. Third, no data set came back. The last two also require
            // IsDownloaded, which DownloadReaderThemes already guarantees.
            foreach (ProductViewModel objProduct in lstDownloadedProducts)
            {
                DataSet objDataSet = DatabaseManager.Instance.FetchReaderThemeInfo(objProduct.ReaderThemeID);
                if (objDataSet != null)
                {
                    if (objDataSet.Tables["ReaderThemeInfo"].Rows.Count > 0 && !string.IsNullOrEmpty(objProduct.ReaderThemeVersion))
                    {
                        if (!objDataSet.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Trim().Equals(objProduct.ReaderThemeVersion.Trim()))
                        {
                            //(Product Reader Theme Update changes)
                            _lstReaderThemes.Add(new KeyValuePair<string, string>(objProduct.ID, objProduct.ReaderThemeID));
                        }
                    }
                    else if (objProduct.IsDownloaded)
                    {
                        //(Product Reader Theme Update changes)
                        _lstReaderThemes.Add(new KeyValuePair<string, string>(objProduct.ID, objProduct.ReaderThemeID));
                    }
                }
                else
                {
                    if (objProduct.IsDownloaded)
                    {
                        //(Product Reader Theme Update changes)
                        _lstReaderThemes.Add(new KeyValuePair<string, string>(objProduct.ID, objProduct.ReaderThemeID));
                    }
                }
            }
        }

        /// <summary>
        /// Method to delete the directory, code from MSDN
        /// </summary>
        /// <param name="target_dir">Directory to be deleted</param>
        public static void DeleteDirectory(string target_dir)
        {
            // A missing directory is a no-op. Files are reset to normal attributes first because
            // File.Delete fails on read-only files. Subdirectories are emptied recursively, and
            // only then is the now-empty directory deleted without recursion.
            if (Directory.Exists(target_dir))
            {
                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);

                foreach (string file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                foreach (string dir in dirs)
                {
                    DeleteDirectory(dir);
                }
                Directory.Delete(target_dir, false);
            }
        }

        /// <summary>
        /// Method provides the functionality to launch other provider for given productID after onSearch and onClickFromWidget.
        /// </summary>
        /// <param name="ID">Product id to launch.</param>
        /// <param name="pageNo">Page number to open.</param>
        public void LaunchPage(string ID, string pageNo)
        {
            // The checks run in order and the first failure stops the launch: unknown product, an
            // explore product the user does not own, an expired licence, content not downloaded,
            // or a book without its theme. Any exception is logged and swallowed.
            try
            {
                PageNo = pageNo;
                ProductViewModel product = Products.FirstOrDefault(p => p.ID.Equals(ID));
                if (product == null)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NON_ACCESSIBLE_CONTENT_DUE_TO_LICENCE_MSG"));
                    return;
                }
                //When coming through the path to launch an explore library content directly while the explore config is true
                //then check if the product exists on this user's library and also is a explore library product or not.
                else if (ComponentVisibilityManager.Instance.ExploreViewVisibility && !IsExploreLibraryProduct(product))
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NON_ACCESSIBLE_CONTENT_DUE_TO_LICENCE_MSG"));
                    return;
                }

                // Validity is checked only when both the system date and the subscription expiry
                // date are present. If either is empty, the check is skipped.
                if (!string.IsNullOrEmpty(product.SysDate) && !string.IsNullOrEmpty(product.SubExpiryDate))
                {
                    if (!product.ConfirmValidity())
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NON_ACCESSIBLE_CONTENT_DUE_TO_LICENCE_MSG"));
                        return;
                    }
                }
                // A product that is not downloaded opens its course link in course mode. Otherwise
                // the book info screen opens and the lock screen is shown. Either way nothing is
                // launched.
                if (!product.IsDownloaded)
                {
                    if (Config.IsCourseTocOpen)
                    {
                        ObjectDataEventArgs e = new ObjectDataEventArgs();
                        e.Data = product;
                        ProductLink?.Invoke(null, e);
                    }
                    else
                    {
                        CallDisplayBookInfoEvent(product);
                        ComponentViewManager.ShowComponent(Component.LockScreen);
                    }
                    return;
                }
                // A book must be themed before it opens. A book not yet themed needs CheckTheme to
                // succeed, after which its theme-complete status is updated.
                if (product.Type.Equals(ProductType.BOOK) && !product.ProductPath.ToLower().Equals("themed"))
                {
                    if (!product.CheckTheme())
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_READER_THEME_NOT_FOUND_MSG"));
                        return;
                    }
                    product.UpdateThemeDownloadCompleteStatus();
                }
                // The browser is closed before the launch decision for every type except office
                // documents and PDF.
                CloseBrowser(product);
                LinkedProduct = product;
                LaunchLinkedProductNow();
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: LaunchPage() {e.Message}", e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Call event to open Book Info screen
        /// </summary>
        /// <param name="product">Product ViewModel for Book Info Properties</param>
        private void CallDisplayBookInfoEvent(ProductViewModel product)
        {
            // The event is copied to a local before the null test, so the same delegate is tested
            // and invoked. With no subscribers nothing happens, not even the book info setup.
            EventHandler bookInfoDisplayEvent = DisplayBookInfo;
            if (bookInfoDisplayEvent != null)
            {
                BookInfoViewModel.Instance.InitiateValues(product);
                ComponentVisibilityManager.Instance.BookInfoVisibility = false;
                bookInfoDisplayEvent(null, EventArgs.Empty);
                CloseBrowserInstance?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Close browser based on product type
        /// </summary>
        /// <param name="product">Product ViewModel to perform event based on its type</param>
        private void CloseBrowser(ProductViewModel product)
        {
            // Office documents and PDFs keep the browser instance. Every other type raises
            // CloseBrowserInstance.
            if (!product.Type.Equals(ProductType.EXCEL) && !product.Type.Equals(ProductType.PDF) && !product.Type.Equals(ProductType.PPT) && !product.Type.Equals(ProductType.WORD))
            {
                CloseBrowserInstance?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Decides on which criteria the product should be launched after it has been downloaded. <br />
        /// It can launch the product immediately, or it can redirect to the lock screen if the product is forcefully or optionally updated.
        /// </summary>
        private void LaunchLinkedProductNow()
        {
            try
            {
                // A forced update wins over an optional one. Both show the lock screen with the
                // syncing text and raise their event with the product as sender. Only a product
                // with neither flag launches now: through ProductLink in course mode, or through
                // LaunchProduct otherwise.
                if (LinkedProduct.ForceUpdate)
                {
                    LockScreenMsg = CommonUtil.GetActualText("PRODUCT_RESOURCES_SYNCING_MSG");
                    ComponentViewManager.ShowComponent(Component.LockScreen);
                    ProductForceUpdate?.Invoke(LinkedProduct, new EventArgs());
                }
                else if (LinkedProduct.OptionalUpdate)
                {
                    LockScreenMsg = CommonUtil.GetActualText("PRODUCT_RESOURCES_SYNCING_MSG");
                    ComponentViewManager.ShowComponent(Component.LockScreen);
                    ProductOptionalUpdate?.Invoke(LinkedProduct, new EventArgs());
                }
                else if (Config.IsCourseTocOpen)
                {
                    ObjectDataEventArgs e = new ObjectDataEventArgs();
                    e.Data = LinkedProduct;
                    ProductLink?.Invoke(null, e);
                }
                else
                {
                    ObjectDataEventArgs e = new ObjectDataEventArgs();
                    e.Data = LinkedProduct;
                    LaunchProduct(null, e);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: LaunchLinkedProductNow() {e.Message}", e.StackTrace, Config.WriteLog);
            }
        }

        private void LaunchNow(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = (DispatcherTimer)sender;
                timer.Stop();
                timer.Tick -= this.LaunchNow;
                if (LinkedProduct.ForceUpdate)
                {
                    LockScreenMsg = CommonUtil.GetActualText("PRODUCT_RESOURCES_SYNCING_MSG");
                    ComponentViewManager.ShowComponent(Component.LockScreen);
                    ProductForceUpdate?.Invoke(LinkedProduct, new EventArgs());
                }
                else if (LinkedProduct.OptionalUpdate)
                {
                    LockScreenMsg = CommonUtil.GetActualText("PRODUCT_RESOURCES_SYNCING_MSG");
                    ComponentViewManager.ShowComponent(Component.LockScreen);
                    ProductOptionalUpdate?.Invoke(LinkedProduct, new EventArgs());
                }
                else
                {
                    ObjectDataEventArgs e1 = new ObjectDataEventArgs();
                    e1.Data = LinkedProduct;
                    LaunchProduct(null, e1);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: LaunchNow() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method provides the functionality to launch other provider for given productID after onScan.
        /// </summary>
        /// <param name="strID">Product id to launch.</param>
        /// <param name="strTitle">Title of the product.</param>
        /// <param name="strObjectID">Object id to open.</param>
        public void Open(string strID, string strTitle, string strObjectID)
        {
            // Looks up the product by exact ID in a copy of the collection. An unknown ID shows
            // the title followed by the not-found text.
            ProductViewModel _objProduct = Products.ToList().Find(delegate (ProductViewModel objTemp) { return objTemp.ID == strID; });

            if (_objProduct != null)
            {
                // ObjectID is stored before either branch, so it is set even when the product is
                // not ready.
                this.ObjectID = strObjectID;

                // A product that is downloaded and extracted has the mode reset and its select
                // command executed. Otherwise only the book info values are loaded for it.
                if (_objProduct.IsDownloaded && _objProduct.IsProductExtracted)
                {
                    this.Mode = ProductMode.DOWNLOAD_AND_LAUNCH;
                    _objProduct.SelectProduct.Execute(null);
                }
                else
                {
                    BookInfoViewModel.Instance.InitiateValues(_objProduct);
                }
            }
            else
            {
                CommonUtil.ShowMessage(strTitle + CommonUtil.GetActualText("PRODUCT_NOT_FOUND_ERROR"));
            }
        }

        public void Delete(string strID)
        {
        }

        public void HandleUniqueCase(string strID, string strAction, string strEntityID, string strTitle)
        {
        }

        /// <summary>
        /// Raised from TotalProductsDownloadingCountChanged once no download remains while the
        /// application is exiting.
        /// </summary>
        public event EventHandler ProductsDownloadCancelled;

        /// <summary>
        /// Raised only in course mode by SendProductLaunchingEvent, with a bool in
        /// ObjectDataEventArgs.Data that tells whether the launch happened.
        /// </summary>
        public static event EventHandler ProductLaunching;

        public event EventHandler UpdateLibraryHeight;

        /// <summary>
        /// Raised by LaunchLinkedProductNow with the product as sender, after the lock screen is
        /// shown.
        /// </summary>
        public event EventHandler ProductOptionalUpdate;

        /// <summary>
        /// Raised by LaunchLinkedProductNow with the product as sender, after the lock screen is
        /// shown. It takes precedence over ProductOptionalUpdate.
        /// </summary>
        public event EventHandler ProductForceUpdate;

        /// <summary>
        /// Raised before launches of types other than office documents and PDF, and after the book
        /// info screen is requested.
        /// </summary>
        public event EventHandler CloseBrowserInstance;

        /// <summary>
        /// Raised with a null sender by CallDisplayBookInfoEvent.
        /// </summary>
        public static event EventHandler DisplayBookInfo;

        /// <summary>
        /// Raised in course mode with the product in ObjectDataEventArgs.Data, both for products
        /// that are not downloaded and for launches.
        /// </summary>
        public static event EventHandler ProductLink;

        /// <summary>
        /// Raised after a successful launch of any type other than SCORM in course mode, with the
        /// product as its data.
        /// </summary>
        public static event EventHandler SendInitializeTinCan;

        //For navigation to doc viewer
        public event EventHandler NavigateToDOCEvent;

        /// <summary>
        /// Raised by CheckPDFTronAnnotationsInSync before a launch, when the document view is
        /// visible in course mode.
        /// </summary>
        public static event EventHandler SyncPDFTronAnnotations;

        // Event Handler for Launch PDFTron with cookies set.
        public static event EventHandler SetPDFTronCookiesAndLaunch;

        // Event Handler for Launch SCORM or Activity with cookies set.
        public static event EventHandler SetScormAndActivityCookiesAndLaunch;

        /// <summary>
        /// Show products on the LibraryGrid
        /// </summary>
        private void ShowVisibleProductsOnLibrary()
        {
            // Runs on the UI thread through the application dispatcher, because a WPF collection
            // view belongs to that thread. Invoke blocks the caller until the filter is set.
            // Assigning Filter makes the view check every item again.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
                {
                    CollectionView.Filter = (item) =>
                    {
                        // Each item is cast to ProductViewModel, and only items whose Visible is
                        // Visible pass.
                        if ((item as ProductViewModel).Visible == System.Windows.Visibility.Visible)
                        {
                            //Returns a list of all product that are visible on the library grid.
                            return true;
                        }
                        return false;
                    };
                }
            );
        }


        /// <summary>
        /// When product download count gets changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TotalProductsDownloadingCountChanged(object sender, EventArgs e)
        {
            // Recomputed from the shared static count on every change, for example 2, then 1, then
            // 0 as downloads stop.
            IsAnyDownloadInProgress = (ProductViewModel.TotalProductsDownloading != 0);
            // Cancellation is reported only when the count reaches zero after
            // CancelAllDownloads(true). A zero count during normal running raises nothing.
            if (!IsAnyDownloadInProgress && _bAppExiting)
            {
                ProductsDownloadCancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Method to decode given data using SecurityManager.
        /// </summary>
        /// <param name="strData">encoded data.</param>
        /// <returns>Decoded string</returns>
        private string DecodeData(string strData)
        {
            // With no content securer, the input is returned unchanged.
            csecure.com.security.SecurityManager _objSecurityManager = SecurityVM.Instance.ContentSecurer;
            if (_objSecurityManager != null)
            {
                return _objSecurityManager.DecryptString(strData);
            }
            return strData;
        }

        /// <summary>
        /// Launch product with given ID 
        /// </summary>
        /// <param name="sender">ProductViewModel</param>
        /// <param name="e">Event Args</param>
        protected void LaunchProduct(object sender, EventArgs e)
        {
            // The event data must carry a ProductViewModel. isLaunched stays false unless a branch
            // gets as far as opening something, and it drives the events and the reordering after
            // the switch.
            ProductViewModel product = ((ObjectDataEventArgs)e).Data as ProductViewModel;
            bool isLaunched = false;
            // Raised before the switch, so any annotation sync starts before the new product
            // opens.
            CheckPDFTronAnnotationsInSync();
            switch (product.Type)
            {
                case ProductType.BOOK:
                    {
                        isLaunched = true;
                        // The reader manager is kept in _objBookReader, which the forced-save and
                        // process-check members use later.
                        _objBookReader = GetLauncher(product);
                        // Books of the kea_library type also pass their MBID and library type.
                        // Other books pass null for both.
                        if (product.LibraryType == "kea_library")
                        {
                            _objBookReader.Open(product.ID, product.Name, GetProductType(product.Type), product.Key, product.ManageSessionData, product.ReaderThemeID, product.MBID, product.LibraryType);
                        }
                        else
                        {
                            _objBookReader.Open(product.ID, product.Name, GetProductType(product.Type), product.Key, product.ManageSessionData, product.ReaderThemeID, null, null);
                        }
                        ProductResourcesManager.Instance.SyncProductResources(product.ID, product);
                        break;
                    }
                case ProductType.PDF:
                    {
                        // The online viewer is used only when it is enabled and the network is up.
                        // Otherwise the downloaded file is decrypted and opened locally.
                        if (Config.PDFTRONWebViewerEnabled && Network.IsAvailable)
                        {
                            // In course mode the launch data comes from the course view model and
                            // is validated at once. Outside course mode the details are requested
                            // from the service, and OnPDFTronProductWebDetailsResponseReceived
                            // finishes the launch.
                            if (Config.IsCourseTocOpen)
                            {
                                string pdftronParams = CourseTocVM.Instance.GetPdfTronParams();
                                string cloudFrontValue = CourseTocVM.Instance.CloudFrontKey;
                                string primaryDomainValue = CourseTocVM.Instance.ParentDomain;
                                string pdftronUrl = CourseTocVM.Instance.PdftronAppUrl;
                                string productID = GetIDFromURL(pdftronUrl);
                                if (ValidateFields(cloudFrontValue, primaryDomainValue, pdftronParams, productID, pdftronUrl))
                                {
                                    product.IsRedownloaded = false;
                                    product.IsArchived = false;
                                    isLaunched = true;
                                    SetCookiesAndLaunch(cloudFrontValue, primaryDomainValue, pdftronParams, productID, pdftronUrl);
                                }
                                else
                                {
                                    // isLaunched is still false here, so course listeners learn
                                    // that the launch failed.
                                    SendProductLaunchingEvent(isLaunched);
                                    CommonUtil.ShowMessage(Properties.Resources.ALERT_PRODUCT_LAUNCH_FAIL_MSG);
                                }

                            }
                            else
                            {
                                product.IsRedownloaded = false;
                                product.IsArchived = false;
                                isLaunched = true;
                                // isLaunched is set to true although nothing has opened yet,
                                // because the service reply completes this launch.
                                ServiceManager.Instance.GetPDFTronProductWebDetails(LoginVM.Instance.Token, LoginVM.Instance.JWTToken, product.ID);
                            }
                        }
                        else
                        {
                            // The local PDF lives at ProductLocalFilePath, then the ID, a
                            // backslash, the ID again and .pdf. For ID 42 that is 42\42.pdf under
                            // that root.
                            StringBuilder sb = new StringBuilder();
                            sb.Append(Config.ProductLocalFilePath);
                            sb.Append(product.ID);
                            sb.Append("\\");
                            sb.Append(product.ID);
                            sb.Append(CommonUtil.ConcatenateString(".", "pdf"));
                            if (File.Exists(sb.ToString()))
                            {
                                // The downloaded PDF is decrypted to a file, as for video.
                                string fileUrl = SecurityVM.Instance.CreateDecryptedFile(sb.ToString(), product.Key, product.IsRedownloaded);
                                product.IsRedownloaded = false;
                                product.IsArchived = false;

                                isLaunched = true;
                                // With the document view visible, the decrypted file goes to
                                // NavigateToDOCEvent. Otherwise the header buttons are hidden and
                                // the internal browser opens the file.
                                if (ComponentVisibilityManager.Instance.PdfTronViewVisibility)
                                {
                                    CustomDataEventArgs args = new CustomDataEventArgs();
                                    args.Data = fileUrl;
                                    NavigateToDOCEvent?.Invoke(product, args);
                                }
                                else
                                {
                                    HideHeaderButtons();
                                    InternalBrowserManager.Instance.NavigateToURL(fileUrl);
                                }
                            }
                            else
                            {
                                // The early return skips the course-mode reporting after the
                                // switch, so the failure is reported here.
                                SendProductLaunchingEvent(false);
                                CommonUtil.ShowMessage(CommonUtil.GetActualText("FILE_NOT_FOUND"));
                                return;
                            }
                        }
                        break;
                    }
                case ProductType.VIDEO:
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(Config.ProductLocalFilePath);
                        sb.Append(product.ID);
                        // The product folder must exist, because Directory.GetFiles throws for a
                        // missing folder. An empty folder leaves isLaunched false and shows no
                        // message.
                        string[] files = Directory.GetFiles(sb.ToString());

                        if (files.Any())
                        {
                            // The header buttons are hidden while the video plays. Unlike the
                            // audio branch, this one also hides the admin button.
                            ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                            ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                            ComponentVisibilityManager.Instance.SyncVisibility = false;
                            ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                            ComponentVisibilityManager.Instance.NotificationVisibility = false;
                            ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;

                            // Only the first file in the folder is decrypted and used.
                            // IsRedownloaded and IsArchived are cleared once the decrypted file
                            // exists.
                            string strUri = SecurityVM.Instance.CreateDecryptedFile(files[0], product.Key, product.IsRedownloaded);
                            product.IsRedownloaded = false;
                            product.IsArchived = false;

                            isLaunched = true;
                            string videoType = Path.GetExtension(strUri);
                            // The extension test uses Contains. So .mov, .mpeg, .wmv and .avi go
                            // to the video player, whose Open result becomes isLaunched. Anything
                            // else, such as .mp4, opens in the internal browser.
                            if (videoType.Contains("mov") || videoType.Contains("mpeg") || videoType.Contains("wmv") || videoType.Contains("avi"))
                            {
                                isLaunched = VideoManager.Instance.Open(product.ID, product.Name, strUri);
                            }
                            else
                            {
                                InternalBrowserManager.Instance.NavigateToURL(strUri);
                            }
                        }
                        break;
                    }
                case ProductType.AUDIO:
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(Config.ProductLocalFilePath);
                        sb.Append(product.ID);
                        // The same folder rules apply as for video. Audio always opens in the
                        // internal browser and leaves the admin button as it is.
                        string[] files = Directory.GetFiles(sb.ToString());

                        if (files.Any())
                        {
                            ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                            ComponentVisibilityManager.Instance.SyncVisibility = false;
                            ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                            ComponentVisibilityManager.Instance.NotificationVisibility = false;
                            ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;

                            string strUri = SecurityVM.Instance.CreateDecryptedFile(files[0], product.Key, product.IsRedownloaded);
                            product.IsRedownloaded = false;
                            product.IsArchived = false;

                            isLaunched = true;
                            InternalBrowserManager.Instance.NavigateToURL(strUri);
                        }
                        break;
                    }
                case ProductType.GAME:
                case ProductType.SCORM:
                case ProductType.SCORM_COURSE:
                    {
                        // SCORM types need the network. Games do not.
                        if (product.Type == ProductType.SCORM || product.Type == ProductType.SCORM_COURSE)
                        {
                            if (!Network.IsAvailable)
                            {
                                SendProductLaunchingEvent(false);
                                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                                return;
                            }
                        }

                        // A course link URL means the launch goes through the cookie event, and no
                        // local files are touched.
                        if (!string.IsNullOrEmpty(CourseTocVM.Instance.LinkURL))
                        {
                            isLaunched = true;
                            SetCookiesForScormAndActivity();
                        }
                        else
                        {
                            // A local launch needs the LRS configuration of the current mode: the
                            // course one in course mode, the library one otherwise. A missing one
                            // stops the launch with a message.
                            if (Config.IsCourseTocOpen)
                            {
                                if (string.IsNullOrEmpty(ReaderConfig.Instance.CourseLRSConfig))
                                {
                                    SendProductLaunchingEvent(false);
                                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LRS_DATA_NOT_FOUND_MSG"));
                                    return;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(ReaderConfig.Instance.LRSCOnfig))
                                {
                                    SendProductLaunchingEvent(false);
                                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LRS_DATA_NOT_FOUND_MSG"));
                                    return;
                                }
                            }

                            HtmlDocument doc = new HtmlDocument();
                            var temp = new StringBuilder();
                            temp.Append(Config.ProductLocalFilePath);
                            temp.Append(product.ID);
                            // Games start from index.html and SCORM types from indexmb.html,
                            // inside the product folder.
                            if (product.Type == ProductType.GAME)
                            {
                                temp.Append("/index.html");
                            }
                            else
                            {
                                temp.Append("/indexmb.html");
                            }

                            doc.Load(temp.ToString());

                            if (!System.IO.File.Exists(temp.ToString()))
                            {
                                temp.Append("l");
                            }

                            // If the first script in the body does not already start with
                            // window.productid, a script setting window.productId and
                            // window.scormData is prepended and the file saved back. That script
                            // then comes first, so later launches do not inject it again. A body
                            // with no script gets nothing.
                            var htmlNode = doc.DocumentNode.SelectSingleNode("//body//script");
                            if (htmlNode != null && !string.IsNullOrEmpty(htmlNode.InnerHtml) && !htmlNode.InnerHtml.ToLower().StartsWith("window.productid"))
                            {
                                HtmlNode body = doc.DocumentNode.SelectSingleNode("//body");
                                HtmlNode script = doc.CreateElement("script");
                                script.Id = "windowCheck";
                                script.Attributes.Add("type", "text/javascript");

                                // The ID is wrapped in single quotes to form a JavaScript string
                                // literal. The LRS configuration is inserted exactly as stored.
                                var id = $"'{product.ID.ToString()}'";
                                script.InnerHtml = "window.productId=" + id + "; window.scormData=" + (Config.IsCourseTocOpen ? ReaderConfig.Instance.CourseLRSConfig : ReaderConfig.Instance.LRSCOnfig);
                                body.PrependChild(script);

                                doc.Save(temp.ToString());
                            }

                            var url = new StringBuilder();
                            url.Append("file:///");
                            url.Append(temp);

                            // The statement verb is played for every game, SCORM and simulation
                            // launch.
                            StatementVerb verb_type = Verbs.Played;
                            isLaunched = true;
                            AnalyticsEnabledInternalBrowserManager.Instance.Open(url.ToString(), product.ID, product.Name, product.Type, verb_type);
                            // For SCORM types the internal browser is hidden after opening. Games
                            // keep it visible.
                            if (product.Type != ProductType.GAME)
                            {
                                InternalBrowserManager.Instance.Visible = false;
                            }
                        }
                        break;
                    }
                case ProductType.SIMULATION:
                case ProductType.HTML:
                    {
                        var temp = new StringBuilder();
                        temp.Append(Config.ProductLocalFilePath);
                        temp.Append(product.ID);
                        temp.Append("/index.htm");

                        // index.htm is tried first. If it is missing, appending l turns the path
                        // into index.html.
                        if (!System.IO.File.Exists(temp.ToString()))
                        {
                            temp.Append("l");
                        }

                        var url = new StringBuilder();
                        url.Append("file:///");
                        url.Append(temp);

                        StatementVerb verb_type = Verbs.Played;
                        // The header buttons, admin included, are hidden while the simulation
                        // runs.
                        ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                        ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                        ComponentVisibilityManager.Instance.SyncVisibility = false;
                        ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                        ComponentVisibilityManager.Instance.NotificationVisibility = false;
                        ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;

                        isLaunched = true;
                        AnalyticsEnabledInternalBrowserManager.Instance.Open(url.ToString(), product.ID, product.Name, product.Type, verb_type);
                        break;
                    }
                case ProductType.EXT_RESOURCE:
                    {
                        // Needs the network. Opening is delegated with the product ID, the launch
                        // tool ID read from the row, and the name.
                        if (!Network.IsAvailable)
                        {
                            SendProductLaunchingEvent(false);
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                            return;
                        }

                        isLaunched = true;
                        PssViewModel.Instance.Open(product.ID, product.LaunchToolId, product.Name);
                        break;
                    }
                case ProductType.LINK:
                case ProductType.WEB_LINK:
                    {
                        if (!Network.IsAvailable)
                        {
                            SendProductLaunchingEvent(false);
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                            return;
                        }

                        // Only an absolute URI in ProductServerPath is opened: in course mode by
                        // the internal browser, otherwise by the link manager. An empty or
                        // relative path shows the invalid-link message.
                        if (!string.IsNullOrWhiteSpace(product.ProductServerPath) && Uri.TryCreate(product.ProductServerPath, UriKind.Absolute, out Uri uriResult))
                        {
                            isLaunched = true;
                            if (Config.IsCourseTocOpen)
                            {
                                InternalBrowserManager.Instance.NavigateToURL(product.ProductServerPath);
                            }
                            else
                            {
                                LinkTypeProductManager.Instance.Open(product.ProductServerPath);
                            }
                        }
                        else
                        {
                            SendProductLaunchingEvent(false);
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LIBRARY_INVALID_WEBLINK"));
                            return;
                        }
                        break;
                    }
                case ProductType.LTI_TOOL:
                    {
                        if (!Network.IsAvailable)
                        {
                            SendProductLaunchingEvent(false);
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                            return;
                        }

                        // An LTI tool needs the network and a non-empty ID. An empty ID leaves
                        // isLaunched false and shows no message.
                        if (!string.IsNullOrEmpty(product.ID))
                        {
                            isLaunched = true;
                            LTIToolProductManager.Instance.Open(product.ID);
                        }
                        break;
                    }
                case ProductType.WORD:
                case ProductType.EXCEL:
                case ProductType.PPT:
                    {
                        // With the online viewer enabled, the document manager opens the file when
                        // only PDFs are supported online or when the network is down. Online, the
                        // course data or the service reply drives the viewer. Without the online
                        // viewer, the document view shows the first decrypted file, or the
                        // document manager opens it.
                        if (Config.PDFTRONWebViewerEnabled)
                        {
                            if (Config.OnlyPDFSupportedPDFTRON)
                            {
                                isLaunched = true;
                                DocumentManager.Instance.Open(product.ID, product.Name, product.Key);
                            }
                            else if (Network.IsAvailable)
                            {
                                if (Config.IsCourseTocOpen)
                                {
                                    string pdftronParams = CourseTocVM.Instance.GetPdfTronParams();
                                    string cloudFrontValue = CourseTocVM.Instance.CloudFrontKey;
                                    string primaryDomainValue = CourseTocVM.Instance.ParentDomain;
                                    string pdftronUrl = CourseTocVM.Instance.PdftronAppUrl;
                                    string productID = GetIDFromURL(pdftronUrl);
                                    if (ValidateFields(cloudFrontValue, primaryDomainValue, pdftronParams, productID, pdftronUrl))
                                    {
                                        isLaunched = true;
                                        SetCookiesAndLaunch(cloudFrontValue, primaryDomainValue, pdftronParams, productID, pdftronUrl);
                                    }
                                    else
                                    {
                                        SendProductLaunchingEvent(isLaunched);
                                        CommonUtil.ShowMessage(Properties.Resources.ALERT_PRODUCT_LAUNCH_FAIL_MSG);
                                    }
                                }
                                else
                                {
                                    isLaunched = true;
                                    // The analytics statement is sent as the details request goes
                                    // out, before the viewer opens.
                                    ServiceManager.Instance.GetPDFTronProductWebDetails(LoginVM.Instance.Token, LoginVM.Instance.JWTToken, product.ID);
                                    DocumentManager.Instance.SendTinCan(product.ID, product.Name);
                                }
                            }
                            else
                            {
                                isLaunched = true;
                                DocumentManager.Instance.Open(product.ID, product.Name, product.Key);
                            }
                        }
                        else if (ComponentVisibilityManager.Instance.PdfTronViewVisibility)
                        {
                            if (Config.OnlyPDFSupportedPDFTRON)
                            {
                                isLaunched = true;
                                DocumentManager.Instance.Open(product.ID, product.Name, product.Key);
                            }
                            else
                            {
                                // Only the first file in the product folder is decrypted and
                                // shown. IsRedownloaded is cleared once the decrypted file exists.
                                // An empty folder leaves isLaunched false.
                                string[] files = Directory.GetFiles(Config.ProductLocalFilePath + product.ID);
                                if (files.Any())
                                {
                                    isLaunched = true;
                                    CustomDataEventArgs args = new CustomDataEventArgs();
                                    args.Data = SecurityVM.Instance.CreateDecryptedFile(files[0], product.Key, product.IsRedownloaded);
                                    product.IsRedownloaded = false;
                                    NavigateToDOCEvent?.Invoke(product, args);
                                    DocumentManager.Instance.SendTinCan(product.ID, product.Name);
                                }
                            }
                        }
                        else
                        {
                            isLaunched = true;
                            DocumentManager.Instance.Open(product.ID, product.Name, product.Key);
                        }
                        break;
                    }
                case ProductType.FOLDER:
                    {
                        // The folder is recorded as the current folder first. The back-navigation
                        // methods read it to find the parent.
                        isLaunched = true;
                        CurrentFolderProductId = product.ID;
                        ShowChildProduct(product.ID);
                        break;
                    }
                case ProductType.PDF2SWF:
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.Append(Config.ProductLocalFilePath);
                        sb.Append(product.ID);
                        string[] files = Directory.GetFiles(sb.ToString());

                        // The first file in the folder is decrypted and opened in the internal
                        // browser. An empty folder leaves isLaunched false.
                        if (files.Any())
                        {
                            isLaunched = true;
                            string strUri = SecurityVM.Instance.CreateDecryptedFile(files[0], product.Key, product.IsRedownloaded);
                            InternalBrowserManager.Instance.NavigateToURL(strUri);
                        }
                        break;
                    }
                case ProductType.TEMPLATE:
                    {
                        // With a course link, the template opens through the platform login URL
                        // built by LaunchScormOrTemplateOrActivity. Otherwise index_template.html
                        // must exist in the product folder.
                        if (!string.IsNullOrEmpty(CourseTocVM.Instance.LinkURL))
                        {
                            isLaunched = true;
                            LaunchScormOrTemplateOrActivity();
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(Config.ProductLocalFilePath);
                            sb.Append(product.ID);
                            sb.Append("\\");
                            sb.Append("index_template.html");
                            if (File.Exists(sb.ToString()))
                            {
                                isLaunched = true;
                                InternalBrowserManager.Instance.NavigateToURL(sb.ToString());
                            }
                            else
                            {
                                SendProductLaunchingEvent(false);
                                CommonUtil.ShowMessage(CommonUtil.GetActualText("FILE_NOT_FOUND"));
                                return;
                            }
                        }
                        break;
                    }
                case ProductType.ACTIVITY:
                    {
                        if (!string.IsNullOrEmpty(CourseTocVM.Instance.LinkURL))
                        {
                            isLaunched = true;
                            SetCookiesForScormAndActivity();
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(Config.ProductLocalFilePath);
                            sb.Append(product.ID);
                            sb.Append("\\");
                            // index.htm is preferred over index.html. If neither exists, the
                            // folder path itself fails the File.Exists test and the file-not-found
                            // message shows.
                            if (File.Exists(sb.ToString() + CommonUtil.ConcatenateString("index.", "htm")))
                            {
                                sb.Append(CommonUtil.ConcatenateString("index.", "htm"));
                            }
                            else if (File.Exists(sb.ToString() + CommonUtil.ConcatenateString("index.", "html")))
                            {
                                sb.Append(CommonUtil.ConcatenateString("index.", "html"));
                            }
                            if (File.Exists(sb.ToString()))
                            {
                                isLaunched = true;
                                InternalBrowserManager.Instance.NavigateToURL(sb.ToString());
                            }
                            else
                            {
                                SendProductLaunchingEvent(false);
                                CommonUtil.ShowMessage(CommonUtil.GetActualText("FILE_NOT_FOUND"));
                                return;
                            }
                        }
                        break;
                    }
                case ProductType.Help:
                    {
                        // The help book is the page shipped in the help folder.
                        isLaunched = true;
                        InternalBrowserManager.Instance.NavigateToURL(Config.HelpReaderPath);
                        break;
                    }
                case ProductType.INVALID:
                    {
                        // Invalid products never open. They show the feature availability text.
                        SendProductLaunchingEvent(false);
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("FEATURE_AVAILABILITY_TEXT"));
                        return;
                    }
                case ProductType.ASSESSMENT:
                {
                        // Needs the network. Version 2 assessments use ProductServerPath as the
                        // assessment ID and request feedback for the user's GUID. Older ones open
                        // ProductServerPath in the browser when it is set.
                        if (!Network.IsAvailable)
                        {
                            SendProductLaunchingEvent(false);
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                            return;
                        }

                        if (Config.AssessmentV2Enable)
                        {
                            var userGUID = LoginVM.Instance.UserInfo.GUID;
                            var assessmentId = product.ProductServerPath;
                            isLaunched = true;
                            // AssessmentManager's feedback reply opens the assessment by this id.
                            AssessmentManager.AssessmentId = assessmentId;
                            ServiceManager.Instance.GetAssessmentV2Feedback(LoginVM.Instance.JWTToken, assessmentId, userGUID);
                        }
                        else if(!string.IsNullOrEmpty(product.ProductServerPath))
                        {
                            isLaunched = true;
                            InternalBrowserManager.Instance.NavigateToURL(product.ProductServerPath);
                        }
                        break;
                    }
            }

            

            // In course mode, the outcome of every launch other than SCORM is reported whether it
            // succeeded or not, and the analytics session starts only on success. After the
            // switch, SCORM launches report nothing here.
            if (Config.IsCourseTocOpen) //For TPI
            {
                if (isLaunched && product.Type != ProductType.SCORM && product.Type != ProductType.SCORM_COURSE)
                {
                    ObjectDataEventArgs e1 = new ObjectDataEventArgs();
                    e1.Data = product;
                    SendInitializeTinCan?.Invoke(null, e1);
                }

                if (product.Type != ProductType.SCORM && product.Type != ProductType.SCORM_COURSE)
                {
                    SendProductLaunchingEvent(isLaunched);
                }
            }
            else
            {
                // In the library, when sorting by recent, a launched product other than the help
                // tile moves to the front. At index 7 it goes to 0, and the products at 0 to 6
                // shift down one place.
                if (SortingVM.Instance.SelectedSortType == SortType.RECENT && product.ID != "help" && isLaunched)
                {
                    int _iIndex = _objAllProducts.IndexOf(product);
                    _objAllProducts.Move(_iIndex, 0);
                }
            }
        }

        private void LaunchScormOrTemplateOrActivity()
        {
            // The [COURSE_ID] and [TOC_ID] placeholders in the landing page template take the
            // course view model's IDs, and [TOKEN] in the login URL takes the session token. The
            // landing page is URL-encoded because it travels as one query parameter, with the
            // header and footer hidden.
            string templateLandingPageUrl = Config.TemplateLandingPageURL.Replace("[COURSE_ID]", CourseTocVM.Instance.CourseId).Replace("[TOC_ID]", CourseTocVM.Instance.TocId);
            string urlToLaunch = Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token) + "&hideHeaderFooter=true&isCustomLandingPage=true&landingPage=" + System.Web.HttpUtility.UrlEncode(templateLandingPageUrl);
            InternalBrowserManager.Instance.NavigateToURL(urlToLaunch);
        }

        private string GetIDFromURL(string pdftronUrl)
        {
            // Returns the value of the id query parameter. A malformed URL is logged and gives an
            // empty string, and a URL without id gives null. In both cases ValidateFields then
            // refuses the launch.
            string id = string.Empty;
            try
            {
                Uri uri = new Uri(pdftronUrl);
                id = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("id");
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel: GetIDFromURL() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }

            return id;
        }

        /// <summary>
        /// Hides all header buttons like sync, settings, etc...
        /// </summary>
        private void HideHeaderButtons()
        {
            // Course mode leaves the header buttons as they are.
            if (!Config.IsCourseTocOpen)
            {
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.SyncVisibility = false;
                ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                ComponentVisibilityManager.Instance.NotificationVisibility = false;
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
            }
        }

        /// <summary>
        /// Check If Pdftron annotations are in to sync if course toc is open.
        /// </summary>
        private void CheckPDFTronAnnotationsInSync()
        {
            // Nothing is raised unless the document view is visible and course mode is active.
            if (ComponentVisibilityManager.Instance.PdfTronViewVisibility)
            {
                if (Config.IsCourseTocOpen)
                {
                    SyncPDFTronAnnotations?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Updates the Products List with the products in the tapped folder
        /// </summary>
        /// <param name="parentID">ID of the tapped folder</param>
        public void ShowChildProduct(string parentID)
        {
            // Folder children are my resources whose Parent equals parentID. Only they stay
            // visible, and every other product is collapsed.
            if (_objAllProducts != null && _objAllProducts.Count > 0)
            {
                // Folder children are searched in a copy of the collection. If there are none, a
                // message box shows and no visibility changes.
                List<ProductViewModel> _products = _objAllProducts.ToList<ProductViewModel>().FindAll(delegate (ProductViewModel objProduct) { return (objProduct.ResourceType == ResourceType.MY_RESOURCE && objProduct.Parent == parentID); });
                if (_products != null && _products.Count > 0)
                {
                    foreach (ProductViewModel objProductTemp in _objAllProducts)
                    {
                        // AllowVisibilityChange is set on each product before its Visible is
                        // written, as in the other visibility filters of this class.
                        objProductTemp.AllowVisibilityChange = true;
                        if (CheckChildProduct(_products, objProductTemp))
                            objProductTemp.Visible = System.Windows.Visibility.Visible;
                        else
                            objProductTemp.Visible = System.Windows.Visibility.Collapsed;
                    }
                    // After the grid filter is set again, the header controls switch to the folder
                    // layout and the back button appears.
                    ShowVisibleProductsOnLibrary();
                    FolderViewVisibility();
                }
                else
                {
                    MessageBox.Show(CommonUtil.GetActualText("CONTENT_NOT_AVAILABLE_TEXT"));

                }

            }
        }

        /// <summary>
        /// For checking whether the product (to show on my resource screen) exist in the Product List, else avoid it
        /// </summary>
        /// <param name="objListTemp">Product List</param>
        /// <param name="objProduct">Product Object</param>
        /// <returns></returns>
        private bool CheckChildProduct(List<ProductViewModel> objListTemp, ProductViewModel objProduct)
        {
            bool status = false;
            // Membership is tested by ID, not by object reference.
            if (objListTemp.FirstOrDefault(x => x.ID == objProduct.ID) != null)
            {
                status = true;
            }
            return status;
        }

        /// <summary>
        /// It will change product list on go back button click from my resources screen
        /// </summary>
        public void GetProductsOnBackToLibrary()
        {
            // Going back moves up one level. A folder with a parent shows its parent's children,
            // and a top-level folder restores the library or explore view and reruns the view
            // update from VIEW_FILTER.
            if (!string.IsNullOrEmpty(CurrentFolderProductId) && _objAllProducts != null && _objAllProducts.Count > 0)
            {
                // The current folder must still be in the collection. If it is gone, nothing
                // changes.
                ProductViewModel product = _objAllProducts.ToList<ProductViewModel>().Find(delegate (ProductViewModel objProduct) { return objProduct.ID == CurrentFolderProductId; });
                if (product != null)
                {
                    if (!string.IsNullOrEmpty(product.Parent))
                    {
                        ShowChildProduct(product.Parent);
                    }
                    else
                    {
                        CurrentFolderProductId = string.Empty;
                        if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                        {
                            ExploreViewVisibility();
                        }
                        else
                        {
                            LibraryViewVisibility();
                        }
                        UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                    }
                }
            }
        }

        public void GetProductsOnBackToLibraryByBookInfo()
        {
            // Works like going back, but only while the my-resources back button is showing. A
            // top-level folder shows its own children again, and a product that is not a folder
            // clears the current folder. With no current folder, or with the button hidden, the
            // library layout returns and the view update reruns from VIEW_FILTER.
            if (!string.IsNullOrEmpty(CurrentFolderProductId) && ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ProductViewModel product = _objAllProducts.ToList<ProductViewModel>().Find(delegate (ProductViewModel objProduct) { return objProduct.ID == CurrentFolderProductId; });
                    if (product != null)
                    {
                        if (!string.IsNullOrEmpty(product.Parent))
                        {
                            ShowChildProduct(product.Parent);
                        }
                        else if (product.Type == ProductType.FOLDER)
                        {
                            ShowChildProduct(product.ID);
                        }
                        else
                        {
                            CurrentFolderProductId = string.Empty;
                            LibraryViewVisibility();
                            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                        }
                    }
                }
            }
            else
            {
                LibraryViewVisibility();
                UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
            }
        }
        public void GetProductsOnArchieve()
        {
            // Makes the same choice as the book-info variant, but never reruns the view update.
            // Without a current folder, or with the back button hidden, it changes nothing.
            if (!string.IsNullOrEmpty(CurrentFolderProductId) && ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ProductViewModel product = _objAllProducts.ToList<ProductViewModel>().Find(delegate (ProductViewModel objProduct) { return objProduct.ID == CurrentFolderProductId; });
                    if (product != null)
                    {
                        if (!string.IsNullOrEmpty(product.Parent))
                        {
                            ShowChildProduct(product.Parent);
                        }
                        else if (product.Type == ProductType.FOLDER)
                        {
                            ShowChildProduct(product.ID);
                        }
                        else
                        {
                            CurrentFolderProductId = string.Empty;
                            LibraryViewVisibility();
                        }
                    }
                }
            }
        }
        public void GetProductsOnDownloadCompleted()
        {
            // Makes the same choice as GetProductsOnArchieve. Without a current folder, or with
            // the back button hidden, it still restores the library layout, but it does not rerun
            // the view update.
            if (!string.IsNullOrEmpty(CurrentFolderProductId) && ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ProductViewModel product = _objAllProducts.ToList<ProductViewModel>().Find(delegate (ProductViewModel objProduct) { return objProduct.ID == CurrentFolderProductId; });
                    if (product != null)
                    {
                        if (!string.IsNullOrEmpty(product.Parent))
                        {
                            ShowChildProduct(product.Parent);
                        }
                        else if (product.Type == ProductType.FOLDER)
                        {
                            ShowChildProduct(product.ID);
                        }
                        else
                        {
                            CurrentFolderProductId = string.Empty;
                            LibraryViewVisibility();
                        }
                    }
                }
            }
            else
            {
                LibraryViewVisibility();
            }
        }

        private ProductViewModel GetActualProductViewModel(Product objProductInfo)
        {
            // Picks the view model subclass from the product type: audio, external resource, link
            // and web link, or LTI tool. Every other type uses the base ProductViewModel.
            switch (objProductInfo.Type)
            {
                case ProductType.AUDIO:
                    return new AudioProductViewModel(objProductInfo);
                case ProductType.EXT_RESOURCE:
                    return new ExternalResourceProductViewModel(objProductInfo);
                case ProductType.LINK:
                case ProductType.WEB_LINK:
                    return new LinkTypeProductViewModel(objProductInfo);
                case ProductType.LTI_TOOL:
                    return new LTIToolProductViewModel(objProductInfo);
                default:
                    return new ProductViewModel(objProductInfo);
            }
        }

        private void SendProductLaunchingEvent(bool showNavGrid)
        {
            // Outside course mode nothing is raised, so callers may call this without checking the
            // mode.
            if (Config.IsCourseTocOpen)
            {
                ObjectDataEventArgs args = new ObjectDataEventArgs();
                args.Data = showNavGrid;
                ProductLaunching?.Invoke(null, args);
            }
        }

        /// <summary>
        ///Returns a BaseReaderManager subclass based on the product
        /// </summary>
        /// <param name="objProduct">Product for which to return the subclass</param>
        /// <returns>BaseReaderManager subclass</returns>
        private BaseReaderManager GetLauncher(ProductViewModel objProduct)
        {
            // Only books have a reader manager here. The one caller is the BOOK branch, so it
            // never gets null.
            if (objProduct.Type == ProductType.BOOK)
            {
                return MReadManager.Instance;
            }
            return null;
        }

        /// <summary>
        /// Apply filter on current product list according to Download status
        /// </summary>
        /// <param name="objProduct">ProductViewModel</param>
        private void FilterProductOnSync(ProductViewModel objProduct)
        {
            // With no search text and the all-products collection selected, the whole view update
            // reruns from VIEW_FILTER. With no search text and another collection selected, the
            // product is collapsed and further visibility changes are turned off for it. With
            // search text, visibility follows the search criteria alone.
            if (string.IsNullOrEmpty(SearchText))
            {
                if (CollectionsViewModel.Instance.AllProductsCollectionSelected)
                {
                    Instance.UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                }
                else
                {
                    objProduct.Visible = System.Windows.Visibility.Collapsed;
                    objProduct.AllowVisibilityChange = false;
                }
            }
            else
            {
                if (DoesProductQualifySearchCriteria(objProduct))
                    objProduct.Visible = System.Windows.Visibility.Visible;
                else
                    objProduct.Visible = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// On click event of search button
        /// </summary>
        private void OnSearchClick()
        {
            // A search always starts from the first collection item. Non-empty text marks the
            // search as applied and clears the selection before the view update.
            CollectionsViewModel.Instance.CollectionSelected(CollectionsViewModel.Instance.CollectionItems.First(), false);
            if (!string.IsNullOrEmpty(SearchText))
            {
                SearchFilterApplied = true;
                DeselectAll();
            }
            else
            {
                SearchFilterApplied = false;
            }
            // Starting at VIEW_FILTER reapplies the filters and then runs sorting and resource
            // filtering.
            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }

        /// <summary>
        /// On search cancellation
        /// </summary>
        private void OnSearchCancel()
        {
            // The text is cleared first, and the SearchText setter hides the cancel button. Then
            // the first collection is reselected and the view update reruns from VIEW_FILTER.
            SearchText = "";
            CollectionsViewModel.Instance.CollectionSelected(CollectionsViewModel.Instance.CollectionItems.First(), false);
            SearchFilterApplied = false;

            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }

        /// <summary>
        /// method to search on all products on the basis of SearchFlag
        /// </summary>
        public void SearchProduct()
        {
            // Only products that are still visible are tested, so the search narrows what earlier
            // filters left and never reveals a hidden product.
            foreach (ProductViewModel objProductTemp in _objAllProducts)
            {
                objProductTemp.AllowVisibilityChange = true;
                if (objProductTemp.Visible == System.Windows.Visibility.Visible)
                {
                    if (DoesProductQualifySearchCriteria(objProductTemp))
                        objProductTemp.Visible = System.Windows.Visibility.Visible;
                    else
                        objProductTemp.Visible = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Checks if the given product qualifies the search criteria. search is performed on title, author, description, isbn13, isbn10, keywords...
        /// </summary>
        /// <param name="objProduct">Product to be checked against the search criteria.</param>
        /// <returns>true if the product qualifies the criteria or false</returns>
        private bool DoesProductQualifySearchCriteria(ProductViewModel objProduct)
        {
            // A case-insensitive substring match over author, name, description, both ISBNs and
            // keywords. For example, bell matches a title Bluebell. SearchText and all six fields
            // must be non-null, because ToLower is called on each.
            string searchText = SearchText.ToLower();
            if (objProduct.Author.ToLower().Contains(searchText) || objProduct.Name.ToLower().Contains(searchText) || objProduct.Description.ToLower().Contains(searchText) || objProduct.ISBN13.ToLower().Contains(searchText) || objProduct.ISBN10.ToLower().Contains(searchText) || objProduct.KeyWords.ToLower().Contains(searchText))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On click event of favorite button
        /// </summary>
        private void OnFavoriteClick()
        {
            // The filter flag is set and the selection cleared. The view update from VIEW_FILTER
            // then applies this filter together with the others.
            if (_objAllProducts != null)
            {
                FavoriteFilterApplied = true;
                DeselectAll();
            }
            else
            {
                FavoriteFilterApplied = false;
            }
            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }

        /// <summary>
        /// method to filter all products on the basis of favourite selected
        /// </summary>
        public void FavoriteProduct()
        {
            // Narrows the visible products to favourites. Products already hidden are not checked
            // again.
            foreach (ProductViewModel objProductTemp in _objAllProducts)
            {
                objProductTemp.AllowVisibilityChange = true;
                if (objProductTemp.Visible == System.Windows.Visibility.Visible)
                {
                    if (IsFavouriteProduct(objProductTemp))
                        objProductTemp.Visible = System.Windows.Visibility.Visible;
                    else
                        objProductTemp.Visible = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private bool IsFavouriteProduct(ProductViewModel objProduct)
        {
            return objProduct.Favourite;
        }

        /// <summary>
        /// On click event of assigned button
        /// </summary>
        private void OnAssignedClick()
        {
            // Sets the assigned flag, clears the selection and reruns the view update, as the
            // favourite click does.
            if (_objAllProducts != null)
            {
                AssignedFilterApplied = true;
                DeselectAll();
            }
            else
            {
                AssignedFilterApplied = false;
            }
            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }

        /// <summary>
        /// method to filter all products on the basis of assigned selected
        /// </summary>
        public void AssignedProduct()
        {
            // Narrows the visible products to assigned ones. Products already hidden stay hidden.
            foreach (ProductViewModel objProductTemp in _objAllProducts)
            {
                objProductTemp.AllowVisibilityChange = true;
                if (objProductTemp.Visible == System.Windows.Visibility.Visible)
                {
                    if (IsAssignedProduct(objProductTemp))
                        objProductTemp.Visible = System.Windows.Visibility.Visible;
                    else
                        objProductTemp.Visible = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private bool IsAssignedProduct(ProductViewModel objProduct)
        {
            return objProduct.Assigned;
        }

        /// <summary>
        /// On click event of explore library button
        /// </summary>
        private void OnExploreLibraryClick()
        {
            // Sets the explore flag, clears the selection and reruns the view update.
            // UpdateFilterView applies the narrowing only in the explore view on the library tab.
            if (_objAllProducts != null)
            {
                ExploreLibraryFilterApplied = true;
                DeselectAll();
            }
            else
            {
                ExploreLibraryFilterApplied = false;
            }
            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }

        /// <summary>
        /// Filters all products on the basis of explore library selected
        /// </summary>
        public void ExploreLibraryProduct()
        {
            // Narrows the visible products to those the user owns, as judged by
            // IsExploreLibraryProduct. Products already hidden stay hidden.
            foreach (ProductViewModel objProductTemp in _objAllProducts)
            {
                objProductTemp.AllowVisibilityChange = true;
                if (objProductTemp.Visible == System.Windows.Visibility.Visible)
                {
                    if (IsExploreLibraryProduct(objProductTemp))
                        objProductTemp.Visible = System.Windows.Visibility.Visible;
                    else
                        objProductTemp.Visible = System.Windows.Visibility.Collapsed;
                }
            }
        }

        public bool IsExploreLibraryProduct(ProductViewModel objProduct)
        {
            // A product counts as the user's own when any one of seven flags holds: assigned,
            // favourite, downloaded, downloading, paused, preprocessing or extracted. LaunchPage
            // uses the same test to refuse other explore products.
            if (objProduct.Assigned || objProduct.Favourite
                || objProduct.IsDownloaded || objProduct.IsDownloading
                || objProduct.IsPaused || objProduct.IsPreProcessing
                || objProduct.IsProductExtracted
                )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Listens to changes in product selection for collection movement
        /// </summary>
        /// <param name="sender">ProductViewModel object triggerring the change.</param>
        /// <param name="e">EventArgs</param>
        private void OnProductSelectionForCollectionMovementChanged(object sender, EventArgs e)
        {
            // The counter changes only in collection edit mode. Selection changes outside that
            // mode are ignored.
            if (CollectionsViewModel.Instance.InEditCollectionsMode)
            {
                if (((ProductViewModel)sender).Selected)
                {
                    _iNumProductsForCollectionMovementSelected++;
                }
                else
                {
                    _iNumProductsForCollectionMovementSelected--;
                }

                // One is added to the counter before the comparison. With 5 products in the
                // current collection, Select None shows once the counter reaches 4, and Select All
                // shows for any other count.
                if ((_iNumProductsForCollectionMovementSelected + 1) == CollectionsViewModel.Instance.ProductsInCurrentCollection.Count)
                {
                    CollectionsViewModel.Instance.ShowSelectAll = false;
                    CollectionsViewModel.Instance.ShowSelectNone = true;
                }
                else
                {
                    CollectionsViewModel.Instance.ShowSelectAll = true;
                    CollectionsViewModel.Instance.ShowSelectNone = false;
                }
            }
        }

        #region BusQueue

        private void OnProductsAdded(object sender, EventArgs e)
        {
            // The help tile joins the library (once: AddProduct keeps one product an ID), then
            // visible products are recounted and the student tab and the offline grid refreshed.
            MainViewModel.Instance.LoadHelpBook();
            TotalVisibleProductsOnShelf();
            ShowHideStudentResourcesTab();
            ShowHideOfflineContentGrid();
        }

        private void ShowHideOfflineContentGrid()
        {
            // Both grids follow the optimisation setting. The total is the number of
            // comma-separated entries in the product list, for example three for three IDs, and
            // the offline text is then refreshed.
            ComponentVisibilityManager.Instance.OfflineContentGridVisibility = Config.LibraryOptimizationEnable;
            ComponentVisibilityManager.Instance.GetAllContentGridVisibility = Config.LibraryOptimizationEnable;
            if (Config.LibraryOptimizationEnable)
            {
                CommonUtil._strProductsCount = (CommonUtil._strProducts.Split(',').Count());
                UpdateCount();
            }
        }

        private void UpdateCount()
        {
            // The offline count is capped at the total, so 12 offline products against 10 shows
            // 10/10.
            int offlineCount = ServiceManager.Instance.OfflineContentList.Count;
            if (offlineCount > CommonUtil._strProductsCount)
            {
                offlineCount = CommonUtil._strProductsCount;
            }
            OfflineContentCount = offlineCount.ToString() + "/" + CommonUtil._strProductsCount.ToString();
        }

        private static void ShowHideStudentResourcesTab()
        {
            // Only learners and individual learners can see the tab, and only when both class and
            // my-resource views are available and no sync is running. In the explore view it shows
            // only on the library tab, with class resources preselected. Outside explore it simply
            // shows.
            string _strUserType = LoginVM.Instance.UserTypeInJSON;

            if (_strUserType == "LEARNER" || _strUserType == "IND_LEARNER")
            {
                if (ComponentVisibilityManager.Instance.ClassResourceVisibility && ComponentVisibilityManager.Instance.MyResourceVisibility && !SyncVM.Instance.SyncFlag)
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
        /// Display the product on library or not based on the visibility.
        /// </summary>
        public void TotalVisibleProductsOnShelf()
        {
            // An empty collection, or one whose only visible product is the help tile, sets
            // NoContent. A single other visible product clears it.
            bool found = false;
            foreach (ProductViewModel _objProduct in _objAllProducts)
            {
                // Assessments are always collapsed from the shelf (the assessment button and
                // courses open them) and never count as visible content; nor does the help tile.
                if (_objProduct.Type.Equals(ProductType.ASSESSMENT))
                {
                    _objProduct.Visible = System.Windows.Visibility.Collapsed;
                }
                else if (_objProduct.Visible == System.Windows.Visibility.Visible && _objProduct.ID != "help")
                {
                    found = true;
                }
            }
            if (_objAllProducts.Any())
            {
                if (!found)
                {
                    NoContent = true;
                }
                else
                {
                    NoContent = false;
                }
            }
            else
            {
                NoContent = true;
            }
        }

        private void CheckForProductThemeDownload(object sender, EventArgs e)
        {
            // Runs only online and outside a sync. Each downloaded book whose ProductPath is not
            // themed gets the finalising message and has its reader theme validated and
            // downloaded.
            if (Network.IsAvailable && !SyncVM.Instance.SyncFlag)
            {
                foreach (ProductViewModel objProduct in Products)
                {
                    if (objProduct.Type.Equals(ProductType.BOOK) && objProduct.IsDownloaded && !objProduct.ProductPath.ToLower().Equals("themed"))
                    {
                        //(Rostering UAT Changes)
                        objProduct.PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                        objProduct.ValidateAndDownloadReaderTheme();
                    }
                }
            }
        }

        public void HideProduct()
        {
            // Collapses every product, allowing each change first. The grid filter is not set
            // again here.
            foreach (ProductViewModel _objProduct in _objAllProducts)
            {
                _objProduct.AllowVisibilityChange = true;
                _objProduct.Visible = System.Windows.Visibility.Collapsed;
            }
        }

        private void LibraryViewVisibility()
        {
            // Nothing changes while the book info screen is visible. A check flag records that a
            // control was switched on here, so each control is switched on once and again only
            // after FolderViewVisibility has switched it off.
            if (!ComponentVisibilityManager.Instance.BookInfoVisibility)
            {
                UpdateLibraryVisibilities();
                ComponentVisibilityManager.Instance.UserInfoVisibility = true;
                ComponentVisibilityManager.Instance.LibraryVisibility = true;
                ComponentVisibilityManager.Instance.LogoVisibility = true;
                FiltersViewModel.Instance.FilterViewVisibility = FiltersViewModel.Instance.FilterViewVisibility;
                FiltersViewModel.Instance.FilterCloseBtnVisibility = FiltersViewModel.Instance.FilterViewVisibility;
                ComponentVisibilityManager.Instance.FilterVisibility = true;
                if (!Search_check)
                {
                    Search_check = true;
                    ComponentVisibilityManager.Instance.SearchVisible = true;
                }
                if (!Sort_check)
                {
                    Sort_check = true;
                    ComponentVisibilityManager.Instance.SortingVisibility = true;
                }
                ComponentVisibilityManager.Instance.FilterButtonsScrollBarVisibility = true;
                ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;
            }
        }

        /// <summary>
        /// Updates the visibilities of the library components
        /// </summary>
        private void UpdateLibraryVisibilities()
        {
            // Each header button is shown only for the user types and configuration switches that
            // allow it, and only while its check flag is clear.
            if (!Teach_Noti_Check && !LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") && !LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN") && Config.TeacherNotificationsAvailable)
            {
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = true;
            }
            if (!Sync_Check)
            {
                Sync_Check = true;
                ComponentVisibilityManager.Instance.SyncVisibility = true;
            }
            if (!Assessment_Check && !LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER") && !LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("TEACHER") && Config.AssessmentButtonVisibility)
            {
                Assessment_Check = true;
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = true;
            }
            if (!admin_check && !LoginVM.Instance.UserTypeInJSON.Equals(UserType.LEARNER) && LoginVM.Instance.UserTypeInJSON != "IND_USER" && LoginVM.Instance.UserTypeInJSON != "ECOM_USER" && Config.AdminButtonVisible)
            {
                admin_check = true;
                ComponentVisibilityManager.Instance.AdminButtonVisible = true;
            }
        }

        private void ExploreViewVisibility()
        {
            // Mirrors LibraryViewVisibility, but switches on the explore view instead of the
            // library and uses UpdateExploreVisibilities.
            if (!ComponentVisibilityManager.Instance.BookInfoVisibility)
            {
                UpdateExploreVisibilities();
                ComponentVisibilityManager.Instance.UserInfoVisibility = true;
                ComponentVisibilityManager.Instance.ExploreViewVisibility = true;
                ComponentVisibilityManager.Instance.LogoVisibility = true;
                FiltersViewModel.Instance.FilterViewVisibility = FiltersViewModel.Instance.FilterViewVisibility;
                FiltersViewModel.Instance.FilterCloseBtnVisibility = FiltersViewModel.Instance.FilterViewVisibility;
                ComponentVisibilityManager.Instance.FilterVisibility = true;
                if (!Search_check)
                {
                    Search_check = true;
                    ComponentVisibilityManager.Instance.SearchVisible = true;
                }
                if (!Sort_check)
                {
                    Sort_check = true;
                    ComponentVisibilityManager.Instance.SortingVisibility = true;
                }
                ComponentVisibilityManager.Instance.FilterButtonsScrollBarVisibility = true;
                ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;
            }
        }

        private void UpdateExploreVisibilities()
        {
            // Unlike UpdateLibraryVisibilities, these tests read user types only, and not the
            // configuration switches for teacher notifications, assessments and admin.
            if (!Teach_Noti_Check && !LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") && !LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN"))
            {
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = true;
            }
            if (!Sync_Check)
            {
                Sync_Check = true;
                ComponentVisibilityManager.Instance.SyncVisibility = true;
            }
            if (!Assessment_Check && !LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER") && !LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("TEACHER"))
            {
                Assessment_Check = true;
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = true;
            }
            if (!admin_check && !LoginVM.Instance.UserTypeInJSON.Equals(UserType.LEARNER))
            {
                admin_check = true;
                ComponentVisibilityManager.Instance.AdminButtonVisible = true;
            }
        }

        private void FolderViewVisibility()
        {
            // Each button that is showing is hidden and its check flag cleared, so going back to
            // the library or explore view switches it on again. User info, logo, filter, search
            // and sorting hide, and the my-resources back button shows.
            if (ComponentVisibilityManager.Instance.AdminButtonVisible)
            {
                ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                admin_check = false;
            }
            if (ComponentVisibilityManager.Instance.TeacherNotificationVisibility)
            {
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                Teach_Noti_Check = false;
            }
            if (ComponentVisibilityManager.Instance.SyncVisibility)
            {
                ComponentVisibilityManager.Instance.SyncVisibility = false;
                Sync_Check = false;
            }
            if (ComponentVisibilityManager.Instance.AssessmentButtonVisibility)
            {
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                Assessment_Check = false;
            }
            ComponentVisibilityManager.Instance.UserInfoVisibility = false;
            ComponentVisibilityManager.Instance.LogoVisibility = false;
            FiltersViewModel.Instance.FilterViewVisibility = false;
            FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
            ComponentVisibilityManager.Instance.FilterVisibility = false;
            if (ComponentVisibilityManager.Instance.SearchVisible)
            {
                ComponentVisibilityManager.Instance.SearchVisible = false;
                Search_check = false;
            }
            if (ComponentVisibilityManager.Instance.SortingVisibility)
            {
                ComponentVisibilityManager.Instance.SortingVisibility = false;
                Sort_check = false;
            }
            ComponentVisibilityManager.Instance.FilterButtonsScrollBarVisibility = false;
            ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = true;
        }


        public void GetExploreProducts(int offset, int limit, string searchText, string exploreCurrentTab, string subTab,
            UserFilter[] userFilters, string orderBy, string productIds, bool notPersistUserFilter)
        {
            // Forwards the paging, search, tab, filter and order arguments to the service with the
            // session token and user name. Results come back through the service, not as a return
            // value.
            ServiceManager.Instance.GetExploreProducts(offset, limit, searchText, exploreCurrentTab, subTab, LoginVM.Instance.Token, userFilters, orderBy, productIds, false, LoginVM.Instance.UserName);
        }

        /// <summary>
        /// Get explore library user product IDs
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetExploreLibraryUserProductIds(string userId)
        {
            // Reads the ProductIds column of the first row for the logged-in user. No row, no
            // table, a null data set or an exception all give an empty string.
            string productsIds = string.Empty;
            try
            {
                DataSet Ds = DatabaseManager.Instance.FetchExploreLibraryUserProductIds(LoginVM.Instance.UserInfo.LoginID);
                if (Ds != null)
                {
                    if (Ds.Tables != null && Ds.Tables.Count > 0)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            productsIds = Convert.ToString(Ds.Tables[0].Rows[0]["ProductIds"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel: GetExploreLibraryUserProductIds() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
            return productsIds;

        }

        /// <summary>
        /// Get ExploreLibrary user products based ProductIds from DB
        /// </summary>
        /// <param name="productIds"></param>
        /// <returns></returns>
        public DataSet GetExploreLibraryUserProducts(string productIds)
        {
            // A database failure is logged and null is returned, so callers must handle null.
            DataSet Ds;
            try
            {
                Ds = DatabaseManager.Instance.FetchProductInfo(productIds);
            }
            catch (Exception ex)
            {
                Ds = null;
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel: GetExploreLibraryUserProductIds() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
            return Ds;
        }

        /// <summary>
        /// Load explore library products information from DB and update or added to observable collection
        /// </summary>
        /// <param name="productsIds"></param>
        public void LoadExploreLibraryProducts(string productsIds)
        {
            // Unlike the Get methods, this lets database errors propagate. Each row then goes
            // through AddProduct, so IDs already held are skipped.
            DataSet dataset = DatabaseManager.Instance.FetchProductInfo(productsIds);
            ProcessProductsInfoFromDatabase(dataset);
        }

        /// <summary>
        /// Get Updated explorelibrary userproduct 
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public DataSet GetUpdatedExploreUserProduct(string userID)
        {
            DataSet Ds;
            try
            {
                // A database failure is logged and null is returned.
                Ds = DatabaseManager.Instance.GetUpdatedExploreUserProduct(userID);
            }
            catch (Exception ex)
            {
                Ds = null;
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel: GetAllLibraryUserProductsFromDB() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
            return Ds;
        }


        public void UpdateLibraryProductsForFavourite()
        {
            try
            {
                // An empty library skips the query. Each returned row sets the favourite flag of
                // the matching product, and rows for products not in the library are ignored by
                // SetFavoriteValue.
                if (Instance.Products != null)
                {
                    if (Instance.Products.Count > 0)
                    {
                        DataSet Ds = Instance.GetUpdatedExploreUserProduct(LoginVM.Instance.UserInfo.LoginID);
                        if (Ds != null)
                        {
                            if (Ds.Tables.Count > 0)
                            {
                                if (Ds.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow objRow in Ds.Tables[0].Rows)
                                    {
                                        if (objRow != null)
                                        {
                                            string productId = Convert.ToString(objRow["ProductId"]);
                                            // IsFavourite must convert to a boolean. A failure is
                                            // logged, and the remaining rows are not applied.
                                            bool Favourite = Convert.ToBoolean(objRow["IsFavourite"]);
                                            SetFavoriteValue(productId, Favourite);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: UpdateLibraryProductsForFavourite() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
        }

        private void SetFavoriteValue(string productID, bool favourite)
        {
            // A missing ID is a no-op. The product is looked up a second time for the write.
            if (Products.FirstOrDefault(p => p.ID == productID) != null)
                Products.FirstOrDefault(p => p.ID == productID).Favourite = favourite;
        }

        /// <summary>
        /// Process Products info from Database
        /// </summary>
        /// <param name="ds">DataSet</param>
        protected void ProcessProductsInfoFromDatabase(DataSet ds)
        {
            // The data set must contain a table named Products. Each row is handled on its own, so
            // one bad row does not stop the others.
            foreach (DataRow objRow in ds.Tables["Products"].Rows)
            {
                ProcessProductInfoFromDB(objRow);
            }
        }

        /// <summary>
        /// Updates or insert products in the global list ProductInfo
        /// </summary>
        /// <param name="objRow">Datarow</param> 
        public void ProcessProductInfoFromDB(System.Data.DataRow objRow)
        {
            // Errors in one row are logged and that row skipped. The product is added through the
            // singleton field, which is this same instance.
            if (objRow["PRODUCTID"] != null)
            {
                try
                {
                    Product objProduct = GetProductData(objRow);
                    _objInstance.AddProduct(objProduct);
                }
                catch (Exception e)
                {
                    HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: ProcessProductInfoFromDB() {e.Message}", e.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Get Product from data row
        /// </summary>
        /// <param name="objRow"></param>
        /// <returns></returns>
        public Product GetProductData(System.Data.DataRow objRow)
        {
            // Most text columns are stored encoded and pass through DecodeData. Flags compare
            // against yes case-insensitively. In titles, authors, descriptions and reading levels,
            // each doubled single quote becomes one.
            DataSet objDataSet;
            ProductFilters productFilter;
            Product objProduct = new Product();
            objProduct.ID = objRow["PRODUCTID"].ToString();
            objProduct.Name = DecodeData(objRow["Title"].ToString()).Replace("''", "'");
            objProduct.Author = DecodeData(objRow["Author"].ToString()).Replace("''", "'");
            objProduct.ListImagePath = DecodeData(objRow["ListThumbnailPath"].ToString());
            objProduct.GridImagePath = DecodeData(objRow["GridThumbnailPath"].ToString());
            // Thumbnail sizes, the downloaded size and the type must decode to numbers. Otherwise
            // Convert throws, and ProcessProductInfoFromDB skips the row.
            objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objRow["ThumbnailHeight"].ToString()));
            objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objRow["ThumbnailWidth"].ToString()));
            objProduct.Description = DecodeData(objRow["MetaData"].ToString()).Replace("''", "'");
            objProduct.ISBN10 = DecodeData(objRow["ISBN10"].ToString());
            objProduct.ISBN13 = DecodeData(objRow["ISBN13"].ToString());
            objProduct.ReadingLevel = DecodeData(objRow["ReadingLevel"].ToString()).Replace("''", "'");
            objProduct.ShowReadingLevelInfo = objProduct.ReadingLevel != null && objProduct.ReadingLevel.Trim() != string.Empty;
            objProduct.UDID = DecodeData(objRow["UDID"].ToString());
            objProduct.ProductServerPath = DecodeData(objRow["ProductServerPath"].ToString());
            objProduct.RenderMetadata = DecodeData(objRow["RenderMetadata"].ToString());
            objProduct.IsDownloaded = (objRow["isProductDownloaded"].ToString().ToLower() == "yes");
            objProduct.IsProductExtracted = (objRow["isProductExtracted"].ToString().ToLower() == "yes");
            objProduct.ProductPath = DecodeData(objRow["ProductPath"].ToString());
            // The product menu shows only for content that is unzipped or themed.
            objProduct.ProductMenuVisibility = (DecodeData(objRow["ProductPath"].ToString()).ToLower() == "unzipped"
                || DecodeData(objRow["ProductPath"].ToString()).ToLower() == "themed");
            objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objRow["downloaded"].ToString()));
            objProduct.TotalSize = Convert.ToDouble(objRow["totalSize"]);
            objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objRow["ProductType"].ToString()));
            // Missing launch tool columns make the DataRow indexer throw. Both values then default
            // to the text 0.
            try
            {
                objProduct.LaunchToolId = DecodeData(objRow["LaunchToolId"].ToString());
                objProduct.LaunchToolType = DecodeData(objRow["LaunchToolType"].ToString());
            }
            catch
            {
                objProduct.LaunchToolId = "0";
                objProduct.LaunchToolType = "0";
            }
            // The password-update option applies only to external resources whose launch tool type
            // is sso tile, compared case-insensitively.
            objProduct.PssUpdatePswdVisibility = (objProduct.Type.Equals(ProductType.EXT_RESOURCE) && objProduct.LaunchToolType.ToLower().Equals("sso tile"));
            objProduct.BookInfoAnalyticsVisbility = (objProduct.Type.Equals(ProductType.BOOK)) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;
            objProduct.BookInfoAnnotationVisbility = (objProduct.Type.Equals(ProductType.BOOK)) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility;
            objProduct.ModifiedDate = DecodeData(objRow["modified_date"].ToString());
            objProduct.IsArchivable = true;
            objProduct.ManageSessionData = true;
            objProduct.CollectionChangable = true;
            objProduct.SysDate = DecodeData(objRow["SysDate"].ToString());
            objProduct.SubStartDate = DecodeData(objRow["SubStartDate"].ToString());
            objProduct.SubExpiryDate = DecodeData(objRow["SubExpiryDate"].ToString());
            objProduct.Key = DecodeData(objRow["ProductAuth"].ToString());
            // The percentage is floored, so 300 of 1200 gives 25 and 1199 of 1200 gives 99. A
            // negative total leaves the default value.
            if (objProduct.TotalSize > 0)
                objProduct.DownloadedPercentage = Convert.ToInt32(Math.Floor(objProduct.DownloadedSize / objProduct.TotalSize * 100));
            else if (objProduct.TotalSize == 0)
                objProduct.DownloadedPercentage = 0;
            objProduct.ProductOrder = objRow["ProductOrder"].ToString();
            // Update flags count only while content update notifications are enabled. Either way
            // UpdateType starts as Normal.
            objProduct.OptionalUpdate = DecodeData(objRow["OptionalUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
            objProduct.ForceUpdate = DecodeData(objRow["ForceUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
            objProduct.UpdateType = ContentUpdateType.Normal;
            objProduct.Version = objRow["Version"].ToString();
            objProduct.KeyWords = DecodeData(objRow["KeyWords"].ToString());

            //FOR READER THEME UPDATE
            objProduct.ReaderThemeID = objRow["ReaderThemeID"].ToString();
            // The theme version comes from the stored theme row, or 0 when there is none.
            objDataSet = DatabaseManager.Instance.FetchReaderThemeInfo(objProduct.ReaderThemeID);
            objProduct.ReaderThemeVersion = GetReaderThemeVersion(objDataSet);
            // Filters are rebuilt only when the filter query returns a data set, which must then
            // contain a ProductFilters table.
            objDataSet = DatabaseManager.Instance.FetchProductFilterInfo(objProduct.ID, "");
            if (objDataSet != null)
            {
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (DataRow objfilterrow in objDataSet.Tables["ProductFilters"].Rows)
                {
                    productFilter = new ProductFilters(objfilterrow["FilterName"].ToString(), objfilterrow["FilterRange"].ToString());
                    objProduct.ListProductFilters.Add(productFilter);
                }
            }
            UpdateRessourceType(objRow, objProduct);

            objProduct.ThumbnailVersion = objRow["ThumbnailVersion"].ToString();
            objProduct.Parent = objRow["Parent"].ToString();

            // Favourite and Assigned must convert to booleans. The remaining descriptive columns
            // use the database manager's decoder instead of DecodeData.
            objProduct.Favourite = Convert.ToBoolean(objRow["Favourite"]);
            objProduct.Assigned = Convert.ToBoolean(objRow["Assigned"]);
            objProduct.Genre = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Genre"]));
            objProduct.LexileLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["LexileLevel"]));
            objProduct.GuidedReadingLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GuidedReadingLevel"]));
            objProduct.Language = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Language"]));

            objProduct.GradeFrom = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeFrom"]));
            objProduct.GradeTo = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeTo"]));
            objProduct.GradeLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeLevel"]));
            objProduct.BookType = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["BookType"]));
            objProduct.CourseId = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["CourseId"]));

            return objProduct;
        }

        /// <summary>
        /// update ressource type
        /// </summary>
        /// <param name="objRow"></param>
        /// <param name="objProduct"></param>
        private void UpdateRessourceType(DataRow objRow, Product objProduct)
        {
            // The decoded value is compared with the enum names TEACHER_RESOURCE, MY_RESOURCE and
            // CLASS_RESOURCE, case-sensitively. Anything else leaves the default resource type.
            if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.TEACHER_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.TEACHER_RESOURCE;

            }
            else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.MY_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.MY_RESOURCE;

            }
            else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.CLASS_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.CLASS_RESOURCE;

            }
        }

        /// <summary>
        ///Returns the ReaderTheme Version of the Product
        /// </summary>
        /// <param name="objDataSet"></param>
        /// <returns>ReaderTheme Version</returns>
        private string GetReaderThemeVersion(DataSet objDataSet)
        {
            // Returns the trimmed version from the first ReaderThemeInfo row, or 0 when there is
            // no data set or no row.
            string version = "0";
            if (objDataSet != null)
            {
                if (objDataSet.Tables["ReaderThemeInfo"].Rows.Count > 0)
                {
                    version = objDataSet.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Trim();
                }
            }
            return version;
        }

        /// <summary>
        /// gets ProductViewModel from product
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public ProductViewModel GetProductViewModel(Product product)
        {
            // Builds the right view model subclass with its expiry period, without adding it to
            // the library.
            ProductViewModel objProduct = GetActualProductViewModel(product);
            objProduct.ExpiryPeriod = objProduct.GetExpiryPeriod();
            return objProduct;
        }

        /// <summary>
        /// Updates or insert Explore library products in the global list ProductInfo
        /// </summary>
        /// <param name="objRow">Datarow</param> 
        private void ProcessExploreProductInfoFromDB(System.Data.DataRow objRow)
        {
            // Builds a product from an explore row much as GetProductData does, with different
            // columns for the downloaded, favourite and assigned flags and no course ID. It then
            // adds the product through AddProduct. A conversion error is logged and the row
            // skipped.
            if (objRow["PRODUCTID"] != null)
            {
                try
                {
                    DataSet objDataSet;
                    Product objProduct = new Product();
                    objProduct.ID = objRow["PRODUCTID"].ToString();
                    objProduct.Name = DecodeData(objRow["Title"].ToString()).Replace("''", "'");
                    objProduct.Author = DecodeData(objRow["Author"].ToString()).Replace("''", "'");
                    objProduct.ListImagePath = DecodeData(objRow["ListThumbnailPath"].ToString());
                    objProduct.GridImagePath = DecodeData(objRow["GridThumbnailPath"].ToString());
                    objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objRow["ThumbnailHeight"].ToString()));
                    objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objRow["ThumbnailWidth"].ToString()));
                    objProduct.Description = DecodeData(objRow["MetaData"].ToString()).Replace("''", "'");
                    objProduct.ISBN10 = DecodeData(objRow["ISBN10"].ToString());
                    objProduct.ISBN13 = DecodeData(objRow["ISBN13"].ToString());
                    objProduct.ReadingLevel = DecodeData(objRow["ReadingLevel"].ToString()).Replace("''", "'");
                    objProduct.ShowReadingLevelInfo = objProduct.ReadingLevel != null && objProduct.ReadingLevel.Trim() != string.Empty;
                    objProduct.UDID = DecodeData(objRow["UDID"].ToString());
                    objProduct.ProductServerPath = DecodeData(objRow["ProductServerPath"].ToString());
                    objProduct.RenderMetadata = DecodeData(objRow["RenderMetadata"].ToString());

                    objProduct.IsDownloaded = (objRow["EPIsDownloaded"].ToString().ToLower() == "yes");
                    objProduct.IsProductExtracted = objRow["isProductExtracted"].ToString().ToLower() == "yes";
                    objProduct.ProductPath = DecodeData(objRow["ProductPath"].ToString());
                    objProduct.ProductMenuVisibility = (DecodeData(objRow["ProductPath"].ToString()).ToLower() == "unzipped"
                        || DecodeData(objRow["ProductPath"].ToString()).ToLower() == "themed");
                    objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objRow["downloaded"].ToString()));
                    objProduct.TotalSize = Convert.ToDouble(objRow["totalSize"]);

                    objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objRow["ProductType"].ToString()));
                    try
                    {
                        objProduct.LaunchToolId = DecodeData(objRow["LaunchToolId"].ToString());
                        objProduct.LaunchToolType = DecodeData(objRow["LaunchToolType"].ToString());
                    }
                    catch
                    {
                        objProduct.LaunchToolId = "0";
                        objProduct.LaunchToolType = "0";
                    }
                    objProduct.PssUpdatePswdVisibility = (objProduct.Type.Equals(ProductType.EXT_RESOURCE) && objProduct.LaunchToolType.ToLower().Equals("sso tile"));
                    objProduct.BookInfoAnalyticsVisbility = (objProduct.Type.Equals(ProductType.BOOK)) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;
                    objProduct.BookInfoAnnotationVisbility = (objProduct.Type.Equals(ProductType.BOOK)) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility;
                    objProduct.ModifiedDate = DecodeData(objRow["modified_date"].ToString());
                    objProduct.IsArchivable = true;
                    objProduct.ManageSessionData = true;
                    objProduct.CollectionChangable = true;
                    objProduct.SysDate = DecodeData(objRow["SysDate"].ToString());
                    objProduct.SubStartDate = DecodeData(objRow["SubStartDate"].ToString());
                    objProduct.SubExpiryDate = DecodeData(objRow["SubExpiryDate"].ToString());
                    objProduct.Key = DecodeData(objRow["ProductAuth"].ToString());
                    UpdateDownloadedPercentage(objProduct);
                    objProduct.ProductOrder = objRow["ProductOrder"].ToString();
                    objProduct.OptionalUpdate = DecodeData(objRow["OptionalUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.ForceUpdate = DecodeData(objRow["ForceUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.UpdateType = ContentUpdateType.Normal;
                    objProduct.Version = objRow["Version"].ToString();
                    objProduct.KeyWords = DecodeData(objRow["KeyWords"].ToString());

                    //FOR READER THEME UPDATE
                    objProduct.ReaderThemeID = objRow["ReaderThemeID"].ToString();
                    objDataSet = DatabaseManager.Instance.FetchReaderThemeInfo(objProduct.ReaderThemeID);
                    objProduct.ReaderThemeVersion = GetReaderThemeVersion(objDataSet);
                    objDataSet = DatabaseManager.Instance.FetchProductFilterInfo(objProduct.ID, "");
                    UpdateProductFiltersList(objDataSet, objProduct);
                    UpdateRessourceType(objRow, objProduct);

                    objProduct.ThumbnailVersion = objRow["ThumbnailVersion"].ToString();
                    objProduct.Parent = objRow["Parent"].ToString();
                    //code for My Resource
                    objProduct.Favourite = Convert.ToBoolean(objRow["IsFavourite"]);
                    objProduct.Assigned = Convert.ToBoolean(objRow["IsAssigned"]);
                    objProduct.Genre = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Genre"]));
                    objProduct.LexileLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["LexileLevel"]));
                    objProduct.GuidedReadingLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GuidedReadingLevel"]));
                    objProduct.Language = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Language"]));

                    objProduct.GradeFrom = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeFrom"]));
                    objProduct.GradeTo = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeTo"]));
                    objProduct.GradeLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeLevel"]));
                    objProduct.BookType = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["BookType"]));
                    


                    _objInstance.AddProduct(objProduct);
                }
                catch (Exception e)
                {
                    HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: ProcessProductInfoFromDB() {e.Message}", e.StackTrace, Config.WriteLog);
                }
            }
        }
        private void UpdateProductFiltersList(DataSet objDataSet, Product objProduct)
        {
            // A null data set leaves the existing filter list as it was. Otherwise the list is
            // replaced, not merged.
            if (objDataSet != null)
            {
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (DataRow objfilterrow in objDataSet.Tables["ProductFilters"].Rows)
                {
                    ProductFilters productFilter = new ProductFilters(objfilterrow["FilterName"].ToString(), objfilterrow["FilterRange"].ToString());
                    objProduct.ListProductFilters.Add(productFilter);
                }
            }
        }

        private void UpdateDownloadedPercentage(Product objProduct)
        {
            // The same floored percentage as GetProductData: 512 of 1024 gives 50.
            if (objProduct.TotalSize > 0)
                objProduct.DownloadedPercentage = Convert.ToInt32(Math.Floor(objProduct.DownloadedSize / objProduct.TotalSize * 100));
            else if (objProduct.TotalSize == 0)
                objProduct.DownloadedPercentage = 0;
        }

        /// <summary>
        /// Get explore library downloaded users products
        /// </summary>
        /// <returns></returns>
        public DataSet GetDownloadedStatusOfExploreUserProduct()
        {
            DataSet Ds = null;
            try
            {
                // Returns null unless a login ID exists and the query returns at least one row, so
                // callers only need to test for null.
                if (!string.IsNullOrEmpty(LoginVM.Instance.UserInfo.LoginID))
                {
                    DataSet tempDs = DatabaseManager.Instance.GetDownloadedStatusOfExploreUserProduct(LoginVM.Instance.UserInfo.LoginID);
                    if (tempDs != null)
                    {
                        if (tempDs.Tables.Count > 0)
                        {
                            if (tempDs.Tables[0].Rows.Count > 0)
                            {
                                Ds = tempDs;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: GetDownloadedStatusOfExploreUserProduct() {ex.Message}", ex.StackTrace, Config.WriteLog);
                return null;
            }
            return Ds;
        }

        public DataSet GetOfflineUpdatedExploreUserProduct(string userId)
        {
            DataSet dsOfflineUpdated = null;
            try
            {
                // An empty user ID or a database error gives null.
                if (!string.IsNullOrEmpty(userId))
                {
                    dsOfflineUpdated = DatabaseManager.Instance.GetOfflineUpdatedExploreUserProduct(userId);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: GetOfflineUpdatedExploreUserProduct() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
            return dsOfflineUpdated;
        }

        public void UpdateOfflineUpdatedExploreProduct()
        {
            try
            {
                // Runs only online. Each row changed while offline is sent to the service as a
                // favourite update stamped with the current UTC time, then written back locally
                // with the same stamp.
                if (Network.IsAvailable)
                {
                    string userId = LoginVM.Instance.UserInfo.LoginID;
                    DataSet dsOfflineUpdatedProducts = GetOfflineUpdatedExploreUserProduct(userId);
                    if (dsOfflineUpdatedProducts != null && dsOfflineUpdatedProducts.Tables.Count > 0 && dsOfflineUpdatedProducts.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in dsOfflineUpdatedProducts.Tables[0].Rows)
                        {
                            string dateLastUpdated = CommonUtil.GetJSONFromUserDateTime(DateTime.Now.ToUniversalTime());
                            ExploreUserProductInfo exploreUserProductInfo = new ExploreUserProductInfo(userId, Convert.ToString(row["productId"]), Convert.ToBoolean(row["isDownloaded"]), Convert.ToBoolean(row["isAssigned"]), true, Convert.ToBoolean(row["isFavourite"]), dateLastUpdated);
                            // Product IDs must be numeric, because the service call converts them
                            // to int. The catch is outside the loop, so a failure stops the
                            // remaining rows and is logged.
                            ServiceManager.Instance.AddUpdateFavoriteToProduct(Convert.ToInt32(exploreUserProductInfo.ProductId), "FAVOURITE", exploreUserProductInfo.IsFavourite, dateLastUpdated, LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.Token);
                            DatabaseManager.Instance.UpdateExploreProductInfo(exploreUserProductInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: UpdateOfflineUpdatedExploreProduct() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Update explore user products which is downloaded in DB
        /// </summary>
        public void UpdateDownloadExploreLibraryProducts()
        {
            try
            {
                // For each row, three cases apply. A product tracked by the download manager takes
                // its state from the manager. An untracked product already in the library takes it
                // from the row. An unknown product is built from the row and added.
                DataSet dataset = GetDownloadedStatusOfExploreUserProduct();
                if (dataset != null)
                {
                    if (dataset.Tables.Count > 0)
                    {
                        if (dataset.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow objRow in dataset.Tables[0].Rows)
                            {
                                string pID = Convert.ToString(objRow["ProductId"]);
                                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == pID) == null)
                                {
                                    if (Products.FirstOrDefault(p => p.ID == pID) != null)
                                    {
                                        UpdateProductDownloadStatus(objRow, pID);

                                        Products.FirstOrDefault(p => p.ID == pID).Assigned = Convert.ToBoolean(objRow["IsAssigned"]);
                                        Products.FirstOrDefault(p => p.ID == pID).Favourite = Convert.ToBoolean(objRow["IsFavourite"]);
                                        // OptionalUpdate and ForceUpdate are decoded and must read
                                        // as true or false. Otherwise Convert.ToBoolean throws and
                                        // the remaining rows are skipped.
                                        Products.FirstOrDefault(p => p.ID == pID).OptionalUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["OptionalUpdate"].ToString()));
                                        Products.FirstOrDefault(p => p.ID == pID).ForceUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["ForceUpdate"].ToString()));
                                    }
                                    else
                                    {
                                        ProcessExploreProductInfoFromDB(objRow);
                                    }
                                }
                                else
                                {
                                    DownloadInfo downloadingProduct = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == pID);
                                    UpdateCollection(downloadingProduct, objRow, pID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: UpdateDownloadExploreLibraryProducts() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateCollection(DownloadInfo downloadingProduct, DataRow objRow, string pID)
        {
            // The live download state is used instead of the database row. The product must be in
            // Products, because each property write looks it up again.
            if (downloadingProduct != null)
            {
                #region DownloadVariables
                bool isDownloading = downloadingProduct.IsDownloading;
                bool isDownloaded = downloadingProduct.IsDownloaded;
                string productPath = !string.IsNullOrEmpty(downloadingProduct.ProductPath) ? downloadingProduct.ProductPath.ToLower() : string.Empty;
                bool isProductExtracted = downloadingProduct.IsProductExtracted;
                double downloadedSize = downloadingProduct.DownloadedSize;
                double totalSize = downloadingProduct.TotalSize;
                bool isPaused = downloadingProduct.IsPaused;
                #endregion

                // Sizes pass by ref, so UpdateProductStatus can turn 0 of 0 into -1 of -1.
                UpdateProductStatus(pID, productPath, isDownloading, ref downloadedSize, ref totalSize, isDownloaded, isProductExtracted, isPaused);
                Products.FirstOrDefault(p => p.ID == pID).Assigned = Convert.ToBoolean(objRow["IsAssigned"]);
                Products.FirstOrDefault(p => p.ID == pID).Favourite = Convert.ToBoolean(objRow["IsFavourite"]);
                Products.FirstOrDefault(p => p.ID == pID).OptionalUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["OptionalUpdate"].ToString()));
                Products.FirstOrDefault(p => p.ID == pID).ForceUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["ForceUpdate"].ToString()));

            }
        }

        private void UpdateProductDownloadStatus(DataRow objRow, string pID)
        {
            try
            {
                string productDownloaded = string.Empty;
                // An empty flag column counts as NO. The downloaded flag accepts yes or true.
                productDownloaded = !string.IsNullOrEmpty(Convert.ToString(objRow["isProductDownloaded"])) ? Convert.ToString(objRow["isProductDownloaded"]) : "NO";
                string isProductExtracted = !string.IsNullOrEmpty(Convert.ToString(objRow["isProductExtracted"])) ? Convert.ToString(objRow["isProductExtracted"]) : "NO";
                string productPath = !string.IsNullOrEmpty(Convert.ToString(objRow["ProductPath"])) ? Convert.ToString(objRow["ProductPath"]).ToLower() : string.Empty;
                double DownloadedSize = Convert.ToDouble(objRow["Downloaded"]);
                double totalSize = Convert.ToDouble(objRow["TotalSize"]);
                bool isProductDownloaded = productDownloaded.ToLower() == "yes" || productDownloaded.ToLower() == "true";
                bool isProductExtracted1 = isProductExtracted.ToLower() == "yes";
                // The product counts as paused when only part of it was fetched: 300 of 1000 is
                // paused, while 0 or 1000 of 1000 is not. The row never marks it as downloading.
                bool isPaused = (DownloadedSize > 0 && DownloadedSize < totalSize);
                UpdateProductStatus(pID, productPath, false, ref DownloadedSize, ref totalSize, isProductDownloaded, isProductExtracted1, isPaused);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, $"ProductsViewModel :: UpdateProductDownloadStatus() {ex.Message}", ex.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateProductStatus(string pID, string productPath, bool isDownloading, ref double downloadedSize
            , ref double totalSize, bool isProductDownloaded, bool isProductExtracted, bool isPaused)
        {
            int downloadedPercentage = 0;
            #region PROCESS VALIDATIONS
            // Sizes of 0 and 0 become -1 and -1, and the percentage becomes -1, meaning no size is
            // known. A zero total with some downloaded size gives 0. Otherwise the floored
            // downloaded size times 100 is divided by the total and converted, so 512.7 of 1024
            // gives 50.
            if (downloadedSize == 0 && totalSize == 0)
                downloadedSize = totalSize = -1;

            if (totalSize == -1)
                downloadedPercentage = -1;
            else if (totalSize == 0)
                downloadedPercentage = 0;
            else
                downloadedPercentage = Convert.ToInt32((Math.Floor(downloadedSize) * 100) / Convert.ToDouble(totalSize));
            // A product neither flagged downloaded nor at 100 percent loses its path and extracted
            // flag, so partly fetched content shows no menu. At 100 percent, an unflagged product
            // keeps its path.
            if (!isProductDownloaded && downloadedPercentage != 100)
            {
                productPath = string.Empty;
                isProductExtracted = false;
            }
            #endregion

            // Each write looks the product up again by ID, so the product must be in Products.
            Products.FirstOrDefault(p => p.ID == pID).IsDownloading = isDownloading;
            #region Update downloaded properties
            Products.FirstOrDefault(p => p.ID == pID).IsDownloaded = isProductDownloaded;
            Products.FirstOrDefault(p => p.ID == pID).IsProductExtracted = isProductExtracted;
            Products.FirstOrDefault(p => p.ID == pID).ProductMenuVisibility = (productPath == "unzipped"
                || productPath == "themed");
            Products.FirstOrDefault(p => p.ID == pID).DownloadedSize = downloadedSize;
            Products.FirstOrDefault(p => p.ID == pID).TotalSize = totalSize;
            Products.FirstOrDefault(p => p.ID == pID).DownloadedPercentage = downloadedPercentage;
            Products.FirstOrDefault(p => p.ID == pID).IsPaused = isPaused;
            Products.FirstOrDefault(p => p.ID == pID).ProductPath = productPath;
            // Themed content is finished, so the preprocessing, message, animation, downloading
            // and theme-download states are all cleared.
            if (productPath == "themed")
            {
                Products.FirstOrDefault(p => p.ID == pID).IsPreProcessing = false;
                Products.FirstOrDefault(p => p.ID == pID).PreProcessingMsg = "";
                Products.FirstOrDefault(p => p.ID == pID).ShowAnimation = false;
                Products.FirstOrDefault(p => p.ID == pID).IsDownloading = false;
                Products.FirstOrDefault(p => p.ID == pID).IsReaderThemeDownloading = false;
            }
            #endregion
        }

        public ProductViewModel UpdateDownloadedProduct(ProductViewModel pvm, string productId)
        {
            // Refreshes only the downloaded and extracted flags of the given view model from the
            // first row found. The same object is returned, unchanged when there is no row or the
            // query failed.
            DataSet dataset = GetExploreLibraryUserProducts(productId);
            if (dataset != null)
            {
                if (dataset.Tables.Count > 0)
                {
                    if (dataset.Tables[0].Rows.Count > 0)
                    {
                        DataRow objRow = dataset.Tables[0].Rows[0];
                        if (objRow != null)
                        {
                            pvm.IsDownloaded = (objRow["isProductDownloaded"].ToString().ToLower() == "yes");
                            pvm.IsProductExtracted = (objRow["isProductExtracted"].ToString().ToLower() == "yes");
                        }
                    }
                }
            }
            return pvm;
        }

        private void OnPDFTronProductWebDetailsResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            // The reply is read dynamically. Nothing happens unless it has a
            // productWebDetailServiceResponse whose code is the string 200.
            dynamic response = e.Response;
            string cloudFrontValue = string.Empty;
            string primaryDomainValue = string.Empty;
            string pdftronParams = string.Empty;
            string pdftronUrl = string.Empty;
            //If response is not null and response has no errors.
            if (response != null && !string.IsNullOrEmpty(response.ToString()))
            {

                dynamic productWebDetails = response.productWebDetailServiceResponse;
                //If the productWebDetailResponse is not null, holds proper data and reports success.
                if (productWebDetails != null && !string.IsNullOrEmpty(productWebDetails.ToString()) && productWebDetails.code == "200")
                {
                    pdftronParams = productWebDetails.pdftronParams;
                    pdftronUrl = productWebDetails.pdftronUrl;

                    // Cookie entries are scanned by key. A later entry with the same key
                    // overwrites an earlier one, and other keys are ignored.
                    foreach (dynamic entry in productWebDetails.cookies.entry)
                    {
                        if (entry.key == "CloudFront-Key")
                        {
                            cloudFrontValue = entry.value;
                        }
                        else if (entry.key == "primary_domain")
                        {
                            primaryDomainValue = entry.value;
                        }
                    }
                    string productID = GetIDFromURL(pdftronUrl);
                    // The launch goes ahead only when all five values pass ValidateFields. Outside
                    // course mode, the header buttons are hidden first.
                    if (ValidateFields(cloudFrontValue, primaryDomainValue, pdftronParams, productID, pdftronUrl))
                    {
                        HideHeaderButtons();
                        SetCookiesAndLaunch(cloudFrontValue, primaryDomainValue, pdftronParams, productID, pdftronUrl);
                    }
                    else
                    {
                        // A reply that fails validation shows the launch-failure message. No
                        // ProductLaunching event is raised on this path.
                        CommonUtil.ShowMessage(Properties.Resources.ALERT_PRODUCT_LAUNCH_FAIL_MSG);
                    }
                }
            }
        }

        private bool ValidateFields(string cloudFrontValue, string primaryDomainValue, string pdftronParams, string productID, string pdftronURL)
        {


            // All five values must be non-empty, and the viewer URL must be absolute with an http
            // or https scheme. A file or ftp URL is refused.
            if (string.IsNullOrEmpty(cloudFrontValue) || string.IsNullOrEmpty(primaryDomainValue) || string.IsNullOrEmpty(pdftronParams) || string.IsNullOrEmpty(productID) || string.IsNullOrEmpty(pdftronURL))
            {
                return false;
            }
            if (!Uri.TryCreate(pdftronURL, UriKind.Absolute, out Uri uriResult) || (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
            {
                return false;
            }

            return true;

        }

        private void SetCookiesAndLaunch(string cloudFrontValue, string primaryDomainValue, string pdftronParams, string productID, string pdftronUrl)
        {
            // Packs the five values into event arguments and raises the static event with a null
            // sender.
            LaunchPdfTronEventArgs eventArgs = new LaunchPdfTronEventArgs();
            eventArgs.CloudFrontValue = cloudFrontValue;
            eventArgs.PrimaryDomainValue = primaryDomainValue;
            eventArgs.PdftronParams = pdftronParams;
            eventArgs.ProductID = productID;
            eventArgs.PdftronUrl = pdftronUrl;
            SetPDFTronCookiesAndLaunch?.Invoke(null, eventArgs);
        }

        private void SetCookiesForScormAndActivity()
        {
            // Every value is read from the course view model at the moment of the call.
            ScormAndActivityEventArgs eventArgs = new ScormAndActivityEventArgs();
            eventArgs.CloudFrontKey = CourseTocVM.Instance.CloudFrontKey;
            eventArgs.CloudFrontDomain = CourseTocVM.Instance.CloudFrontDomain;
            eventArgs.PrimaryDomainValue = CourseTocVM.Instance.ParentDomain;
            eventArgs.ScormAndActivityLaunchURL = CourseTocVM.Instance.ScormAndActivityLaunchURL;
            SetScormAndActivityCookiesAndLaunch?.Invoke(null, eventArgs);
        }
        #endregion
        #endregion
    }
}
