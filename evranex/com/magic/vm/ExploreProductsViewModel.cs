/*
 * Keeps the explore library's products as view models in one singleton, builds them from product
 * records or database rows, copies download state into them from other sources, and launches each
 * one according to its type. Products live in two parallel collections: a List used for duplicate
 * lookups and an ObservableCollection bound to the view, and adding, removing, clearing and
 * resetting update both. Visibility comes from filter passes (UpdateView, search, favourite,
 * assigned, folder view) that collapse items, after which NoContent is recomputed and
 * LoadUnloadProductViews marks a scroll window of items for loading. A launch checks licence and
 * theme state, may divert to a forced or optional update event, and usually ends by adding the
 * product to the user's library and the local database.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Input;
using MvvmFoundation.Wpf;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.interfaces;
using evranex.com.magic.model;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.vo;
using evranex.com.utils;
using csecure.com.security;
using System.Collections.ObjectModel;
using HtmlAgilityPack;
using System.IO;
using System.Text;
using System.Windows.Threading;
using Ionic.Zip;
using RusticiSoftware.TinCanAPILibrary.Model;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Singleton view model for the explore shelf. It registers itself as the IActionableObject
    /// handler for the "Product" and "Collaboration" keys, so Open is reached through
    /// ActionableObjectManager as well as from the UI.
    /// </summary>
    public class ExploreProductsViewModel : ObservableObject, IActionableObject
    {
        #region Member variables

        /// <summary>
        /// First index of the scroll window that LoadUnloadProductViews uses; Reset and the
        /// constructor restore it.
        /// </summary>
        private const int INITIAL_START_INDEX = 0;
        /// <summary>
        /// Last index of the initial scroll window. The window check is inclusive, so 0..50 covers
        /// 51 visible items.
        /// </summary>
        private const int INITIAL_END_INDEX = 50;

        /// <summary>
        /// Set by CancelAllDownloads. While true, the moment the downloading count falls to zero
        /// raises ProductsDownloadCancelled.
        /// </summary>
        private bool _bAppExiting;
        /// <summary>
        /// Pairs of product ID and reader theme ID whose stored theme is outdated or missing,
        /// filled by AddReaderThemesToList and read by DownloadReaderThemes.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _lstReaderThemes = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// The only instance, created lazily by Instance; the constructor throws if it is already
        /// set.
        /// </summary>
        private static ExploreProductsViewModel _objInstance;
        /// <summary>
        /// Plain list mirror of the bound collection, used for ID lookups and FindAll queries;
        /// every add and removal is applied to both collections.
        /// </summary>
        private List<ExploreProductViewModel> _lstAllProducts = new List<ExploreProductViewModel>();
        /// <summary>
        /// Collection bound to the shelf view; its order is the display order and MoveProducts
        /// reorders it.
        /// </summary>
        private ObservableCollection<ExploreProductViewModel> _objAllProducts = new ObservableCollection<ExploreProductViewModel>();
        /// <summary>
        /// Backing field of ProductsManipulation.
        /// </summary>
        private bool _bProductsManipulation = false;
        private ICommand _cmdSearch;
        private ICommand _cmdSearchCancel;
        private ICommand _cmdFavorite;
        private ICommand _cmdAssigned;
        private ICommand _cmdExploreLibrary;
        private string _strSearchText;
        /// <summary>
        /// Backing field of SearchCancelVisibility, kept in step with whether SearchText is
        /// non-empty.
        /// </summary>
        private bool searchCancelVisibility = false;

        /// <summary>
        /// Count of products selected while collections are being edited;
        /// OnProductSelectionForCollectionMovementChanged adds or subtracts one per change and
        /// DeselectAllForCollectionMovement resets it.
        /// </summary>
        private int _iNumProductsForCollectionMovementSelected = 0;
        private bool _bNoContent = false;
        private string _strLockScreenMsg;
        /// <summary>
        /// One-shot flags for toolbar elements: once an element is switched on, its flag stops the
        /// visibility methods from setting it again, and FolderViewVisibility clears the flag when
        /// it hides the element. IsFilterViewVisible saves the filter panel state on entering
        /// folder view so it can be put back later.
        /// </summary>
        private bool Sync_Check = false, Teach_Noti_Check = false, Assessment_Check = false, admin_check = false, IsFilterViewVisible = false, Search_check = false, Sort_check = false;
        /// <summary>
        /// Reader used for the last opened book, set only in the BOOK branch of LaunchProduct; null
        /// until then.
        /// </summary>
        private BaseReaderManager _objBookReader;
        /// <summary>
        /// Current scroll window passed in by ScrollProducts and read by LoadUnloadProductViews.
        /// </summary>
        private int StartIndex, EndIndex;
        /// <summary>
        /// Backing field of TitleAuthorVisibility, seeded from configuration in the constructor.
        /// </summary>
        private bool _bTitleAuthorVisbility = true;
        /// <summary>
        /// ID of the folder product opened last; empty means the shelf is not in folder view. The
        /// back-navigation methods read it to decide where to return.
        /// </summary>
        public string CurrentFolderProductId { get; set; } = string.Empty;
        #endregion

        #region Events

        /// <summary>
        /// Raised from TotalProductsDownloadingCountChanged when an app exit is pending and no
        /// download is left running.
        /// </summary>
        public event EventHandler ProductsDownloadCancelled;
        /// <summary>
        /// Raised by SendProductLaunchingEvent.
        /// </summary>
        public event EventHandler ProductLaunching;
        /// <summary>
        /// Raised whenever TitleAuthorVisibility is set, so the library can recompute its height.
        /// </summary>
        public event EventHandler UpdateLibraryHeight;
        /// <summary>
        /// Raised with the product as sender when it has an optional update pending at launch; the
        /// product itself is not opened here in that case.
        /// </summary>
        public event EventHandler ProductOptionalUpdate;
        /// <summary>
        /// Raised with the product as sender when it has a forced update pending at launch; this
        /// takes precedence over the optional update.
        /// </summary>
        public event EventHandler ProductForceUpdate;
        /// <summary>
        /// Raised from LaunchPage so the view can close an open browser before another product
        /// opens.
        /// </summary>
        public event EventHandler CloseBrowserInstance;
        /// <summary>
        /// Static event raised with a null sender when a product that is not downloaded is opened,
        /// after ExploreBookInfoViewModel has been loaded with it.
        /// </summary>
        public static event EventHandler DisplayBookInfo;
        /// <summary>
        /// Static event raised with a null sender when the explore products service reply arrives.
        /// </summary>
        public static event EventHandler FilterProductsInfo;
        #endregion

        #region Private parameterized constructor

        /// <summary>
        /// Private so that Instance is the only way to construct it. It hooks static product events
        /// and the service's theme event; because those are static, they keep this instance
        /// reachable for the life of the program.
        /// </summary>
        private ExploreProductsViewModel()
        {
            // Instance assigns _objInstance only after this constructor returns, so this guard
            // fires only if the constructor is reached while an instance already exists.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ExploreProductsViewModel can only be instantiated once");
            }
            // Every product opens in download-and-launch mode until SetToMode or Open changes it.
            Mode = ProductMode.DOWNLOAD_AND_LAUNCH;
            StartIndex = INITIAL_START_INDEX;
            EndIndex = INITIAL_END_INDEX;
            // A change in the static downloading count is what drives IsAnyDownloadInProgress and
            // the exit-time cancel event.
            ExploreProductViewModel.TotalProductsDownloadingCountChanged += new EventHandler(TotalProductsDownloadingCountChanged);
            // Products raise this static event to ask for a launch; it routes to LaunchProduct.
            ExploreProductViewModel.LaunchProduct += new EventHandler(LaunchProduct);
            // The service asks for a theme check through this event; see
            // CheckForProductThemeDownload.
            ServiceManager.Instance.CheckForContentThemeDownload += new EventHandler(CheckForProductThemeDownload);
            ActionableObjectManager.Instance.Register("Product", this);
            ActionableObjectManager.Instance.Register("Collaboration", this);
            // Goes through the property setter, so it raises PropertyChanged and runs
            // InvokeEvents; during construction no handler is attached yet and the collection is
            // empty, so both have no effect.
            TitleAuthorVisibility = evranex.com.magic.config.Config.TitleAuthorVisbility;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Property to get the instance of the ProductsViewModel class
        /// </summary>
        public static ExploreProductsViewModel Instance
        {
            // Creates the singleton on first read and returns the same object on every later read.
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new ExploreProductsViewModel();
                }
                return _objInstance;
            }
        }

        public bool TitleAuthorVisibility
        {
            get => _bTitleAuthorVisbility;
            // The setter raises the change and recomputes heights even when the value is
            // unchanged.
            set
            {
                _bTitleAuthorVisbility = value;
                RaisePropertyChanged("TitleAuthorVisibility");
                InvokeEvents();
            }
        }

        /// <summary>
        /// Tells the library to recompute its height, then asks each product to recompute its own,
        /// since showing or hiding title and author changes the tile size.
        /// </summary>
        private void InvokeEvents()
        {
            UpdateLibraryHeight?.Invoke(this, EventArgs.Empty);
            foreach (ExploreProductViewModel product in Products)
            {
                product.UpdateHeight();
            }
        }

        /// <summary>
        /// Property to get the ProductsManipulation flag.
        /// If this flag is true, then, a thread is processing some products (downloading, unzipping, decrypting, etc). 
        /// During this period, user is restricted to open the bookcase and execute actions on products.
        /// </summary>
        public bool ProductsManipulation
        {
            // Read by the UI to block bookcase actions while a worker is processing products.
            get { return _bProductsManipulation; }
            set
            {
                _bProductsManipulation = value;
                RaisePropertyChanged("ProductsManipulation");
            }
        }

        /// <summary>
        /// Property to get the Products collection
        /// </summary>
        public ObservableCollection<ExploreProductViewModel> Products
        {
            // Products and _objAllProducts name the same collection, so clearing or changing one
            // changes the other.
            get { return _objAllProducts; }
            set { _objAllProducts = value; }
        }

        /// <summary>
        /// True while the static downloading count is non-zero; updated by
        /// TotalProductsDownloadingCountChanged.
        /// </summary>
        public bool IsAnyDownloadInProgress { get; set; } = false;
        #endregion

        #region Commands



        /// <summary>
        /// Created lazily on first read. The can-execute delegate returns true, so the command
        /// never disables its button.
        /// </summary>
        public ICommand SearchClick
        {
            get
            {
                if (null == _cmdSearch)
                {
                    _cmdSearch = new DelegateCommand(OnSearchClick, () => { return true; });
                }
                return _cmdSearch;
            }
        }

        /// <summary>
        /// Lazily created command. Its handler puts the first collection back and reruns the filter
        /// pass; it does not clear SearchText.
        /// </summary>
        public ICommand SearchCancel
        {
            get
            {
                if (null == _cmdSearchCancel)
                {
                    _cmdSearchCancel = new DelegateCommand(OnSearchCancel, () => { return true; });
                }
                return _cmdSearchCancel;
            }
        }

        /// <summary>
        /// Text the search filter matches against; setting it also shows or hides the cancel
        /// button.
        /// </summary>
        public string SearchText
        {
            get { return _strSearchText; }
            set
            {
                _strSearchText = value;
                // An empty or null text hides the cancel button and any other text shows it, for
                // example "" gives false and "a" gives true.
                SearchCancelVisibility = !string.IsNullOrEmpty(_strSearchText);
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Bound to the search cancel button's visibility.
        /// </summary>
        public bool SearchCancelVisibility
        {
            get
            {
                return searchCancelVisibility;
            }
            set
            {
                searchCancelVisibility = value;
                RaisePropertyChanged("SearchCancelVisibility");
            }
        }

        /// <summary>
        /// Favourite, assigned and explore-library commands share DeselectAndUpdateView; the
        /// narrowing itself happens in FavoriteProduct, AssignedProduct and ExploreLibraryProduct.
        /// </summary>
        public ICommand FavoriteClick
        {
            get
            {
                if (null == _cmdFavorite)
                {
                    _cmdFavorite = new DelegateCommand(OnFavoriteClick, () => { return true; });
                }
                return _cmdFavorite;
            }
        }

        /// <summary>
        /// Lazily created command; clicking it deselects everything and reruns the filter pass.
        /// </summary>
        public ICommand AssignedClick
        {
            get
            {
                if (null == _cmdAssigned)
                {
                    _cmdAssigned = new DelegateCommand(OnAssignedClick, () => { return true; });
                }
                return _cmdAssigned;
            }
        }

        /// <summary>
        /// Lazily created command; clicking it deselects everything and reruns the filter pass.
        /// </summary>
        public ICommand ExploreLibraryClick
        {
            get
            {
                if (null == _cmdExploreLibrary)
                {
                    _cmdExploreLibrary = new DelegateCommand(OnExploreLibraryClick, () => { return true; });
                }
                return _cmdExploreLibrary;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Property to get the current mode of ProductsViewModel
        /// </summary>
        public ProductMode Mode { get; private set; }

        /// <summary>
        /// Property to get if product data saving is forcefully enabled or not
        /// </summary>
        public bool AllowDataSavingForcefully
        {
            // False until a book has been opened, then taken from that book's reader.
            get
            {
                return null == _objBookReader ? false : _objBookReader.AllowDataSavingForcefully;
            }
        }

        /// <summary>
        /// Property to get if need to check for problematic processes
        /// </summary>
        public bool CheckForProblematicProcesses
        {
            // False while no reader exists.
            get
            {
                return null == _objBookReader ? false : _objBookReader.CheckForProblematicProcesses;
            }
            set
            {
                // Writes straight to the reader, so a book must have been opened before this
                // setter is used.
                _objBookReader.CheckForProblematicProcesses = value;
            }
        }

        /// <summary>
        /// Property to get the instance of reader component currently used for opening a book, null if no book present
        /// </summary>
        public BaseReaderManager BookReader
        {
            // The reader last set in LaunchProduct, or null if no book has been opened yet.
            get
            {
                return _objBookReader;
            }
        }

        /// <summary>
        /// Property to get / set whether to show no content panel or not
        /// </summary>
        public bool NoContent
        {
            // Drives the "no content" panel; TotalVisibleProductsOnShelf sets it after each filter
            // pass.
            get { return _bNoContent; }
            set
            {
                _bNoContent = value;
                RaisePropertyChanged("NoContent");
            }
        }

        /// <summary>
        /// Property to form the product viewmodels collection
        /// </summary>
        /// <param name="objProductInfo"></param>
        public void AddProduct(Product objProductInfo)
        {
            //if type equals external resources, AND external resources not allowed as per LMS settings Resources section: selling resources, thumbnail and other permissions settings; then this product wont be added for listing
            if (objProductInfo.Type.Equals(ProductType.EXT_RESOURCE) && !evranex.com.magic.config.ComponentVisibilityManager.Instance.ShowExternalResources)
                return;

            //adding new product other than the existing products
            if (_lstAllProducts.Find(objTemp => objTemp.ID == objProductInfo.ID) == null)
            {
                // Adds a product only when no product with the same ID is already listed, so
                // repeated calls with one ID add it once. External resources are also skipped when
                // the visibility settings turn them off. The view model subclass is picked by type
                // in GetActualExploreProductViewModel.
                ExploreProductViewModel product = GetActualExploreProductViewModel(objProductInfo);
                // The expiry period is worked out once, when the product is added.
                product.ExpiryPeriod = product.GetExpiryPeriod();
                int count = _objAllProducts.Count;
                int index = _objAllProducts.IndexOf(product);
                // Inserting at the current count appends, so with 3 items the new one goes to
                // index 3 and display order follows insertion order.
                _objAllProducts.Insert(count, product);
                // The plain list is updated too, so the duplicate check above sees this product
                // next time.
                _lstAllProducts.Add(product);

                // Registers the ID with the collections view model so the "all products"
                // collection contains it.
                CollectionsViewModel.Instance.AddProductToAllProductsCollection(product.ID);

                // My resources hold no package, so only other items go through the unzip and theme
                // checks.
                if (product.ResourceType != ResourceType.MY_RESOURCE)
                    UnzipProduct(product);

                // Reset removes this subscription again;
                // OnProductSelectionForCollectionMovementChanged keeps the selection count.
                product.ProductSelectionForCollectionMovementChanged += new EventHandler(OnProductSelectionForCollectionMovementChanged);
            }
        }

        /// <summary>
        /// Like AddProduct, but first copies download state into the new view model. The source is
        /// an active entry in ProductsDownloadManager first, then the main library's product, then
        /// a row of libraryProducts. Any exception is logged and swallowed; if it happens before
        /// the insert, the product is not added.
        /// </summary>
        public void AddExploreProduct(Product objProductInfo, DataSet libraryProducts = null)
        {
            try
            {
                //if type equals external resources, AND external resources not allowed as per LMS settings Resources section: selling resources, thumbnail and other permissions settings; then this product wont be added for listing
                if (objProductInfo.Type.Equals(ProductType.EXT_RESOURCE) && !evranex.com.magic.config.ComponentVisibilityManager.Instance.ShowExternalResources)
                    return;

                //adding new product other than the existing products
                if (_lstAllProducts.Find(objTemp => objTemp.ID == objProductInfo.ID) == null)
                {
                    ExploreProductViewModel product = GetActualExploreProductViewModel(objProductInfo);
                    product.ExpiryPeriod = product.GetExpiryPeriod();
                    // Local copy of the ID for the lookup lambdas below.
                    string pID = objProductInfo.ID;

                    // A live download entry holds the freshest state, so it wins over the other
                    // sources.
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == pID) == null)
                    {
                        // Otherwise, if the main library list already holds this ID, its view
                        // model supplies the state.
                        if (ProductsViewModel.Instance != null && ProductsViewModel.Instance.Products.Count > 0 && ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == pID) != null)
                        {
                            UpdateProductDownloadStatus(pID, product);
                        }
                        else
                        {
                            // Last resort is the DataSet row; with libraryProducts null no row is
                            // found and no state is copied.
                            UpdateProductDownloadStatus(pID, product, libraryProducts);
                        }

                    }
                    else
                    {
                        // Copies state from the live download entry.
                        UpdateDownloadInfo(pID, product);
                    }


                    // Same append-at-end step as in AddProduct.
                    int count = _objAllProducts.Count;
                    _objAllProducts.IndexOf(product);
                    _objAllProducts.Insert(count, product);
                    _lstAllProducts.Add(product);

                    CollectionsViewModel.Instance.AddProductToAllProductsCollection(product.ID);

                    // Items other than my resources go through the unzip and theme check, as in
                    // AddProduct.
                    if (product.ResourceType != ResourceType.MY_RESOURCE)
                        UnzipProduct(product);

                    // Same selection subscription as in AddProduct.
                    product.ProductSelectionForCollectionMovementChanged += new EventHandler(OnProductSelectionForCollectionMovementChanged);
                }
            }
            catch (Exception x)
            {
                // Logs and drops the error; callers are not told whether the product was added.
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: AddExploreProduct() " + x.Message, x.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Snapshots the live download entry into the view model through UpdateDownloadStatus, then
        /// reads the update flags from the database. With no entry for the ID, nothing changes.
        /// </summary>
        private void UpdateDownloadInfo(string pID, ExploreProductViewModel objProduct)
        {
            DownloadInfo Info = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == pID);

            if (Info != null)
            {
                bool isDownloading = Info.IsDownloading;
                bool isProductDownloaded = Info.IsDownloaded;
                // Lower-cased so that UpdateDownloadStatus's exact comparisons with "unzipped" and
                // "themed" match; a null path becomes empty.
                string productPath = !string.IsNullOrEmpty(Info.ProductPath) ? Info.ProductPath.ToLower() : string.Empty;
                bool isProductExtracted = Info.IsProductExtracted;
                double downloadedSize = Info.DownloadedSize;
                double totalSize = Info.TotalSize;
                bool isPaused = Info.IsPaused;


                UpdateDownloadStatus(objProduct, isDownloading, isProductDownloaded, isProductExtracted, productPath, downloadedSize, totalSize, isPaused);

                // The two flag reads each run their own FetchProductInfo query for this product.
                objProduct.OptionalUpdate = GetOptionalUpdateValueFromDB(objProduct.ID);
                objProduct.ForceUpdate = GetForceUpdateValueFromDB(objProduct.ID);
            }
        }

        /// <summary>
        /// Same as UpdateDownloadInfo, but the source is the main library's ProductViewModel with
        /// this ID; no match leaves the view model unchanged.
        /// </summary>
        private void UpdateProductDownloadStatus(string pID, ExploreProductViewModel objProduct)
        {
            ProductViewModel Product = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == pID);

            if (Product != null)
            {
                bool isDownloading = Product.IsDownloading;
                bool isProductDownloaded = Product.IsDownloaded;
                // Lower-cased for the same exact comparisons; null becomes empty.
                string productPath = !string.IsNullOrEmpty(Product.ProductPath) ? Product.ProductPath.ToLower() : string.Empty;
                bool isProductExtracted = Product.IsProductExtracted;
                double downloadedSize = Product.DownloadedSize;
                double totalSize = Product.TotalSize;
                bool isPaused = Product.IsPaused;


                UpdateDownloadStatus(objProduct, isDownloading, isProductDownloaded, isProductExtracted, productPath, downloadedSize, totalSize, isPaused);

                objProduct.OptionalUpdate = GetOptionalUpdateValueFromDB(objProduct.ID);
                objProduct.ForceUpdate = GetForceUpdateValueFromDB(objProduct.ID);
            }
        }

        /// <summary>
        /// Copies state from a database row, where the downloaded and extracted columns are
        /// "yes"/"no" text matched case-insensitively, and an empty value counts as "NO". No live
        /// download can be known from a row, so isDownloading is passed as false.
        /// </summary>
        private void UpdateProductDownloadStatus(string pID, ExploreProductViewModel objProduct, DataSet libraryProducts)
        {
            DataRow objRow = GetProdctRoWFromDataSet(pID, libraryProducts);

            if (objRow != null)
            {
                string isProductDownloaded = !string.IsNullOrEmpty(Convert.ToString(objRow["isProductDownloaded"])) ? Convert.ToString(objRow["isProductDownloaded"]) : "NO";
                string productPath = !string.IsNullOrEmpty(Convert.ToString(objRow["ProductPath"])) ? Convert.ToString(objRow["ProductPath"]).ToLower() : string.Empty;
                string isProductExtracted = !string.IsNullOrEmpty(Convert.ToString(objRow["isProductExtracted"])) ? Convert.ToString(objRow["isProductExtracted"]) : "NO";
                double downloadedSize = Convert.ToDouble(objRow["Downloaded"]);
                double totalSize = Convert.ToDouble(objRow["TotalSize"]);
                bool isProductDownloaded_Bool = isProductDownloaded.ToLower() == "yes";
                bool isProductExtracted_Bool = isProductExtracted.ToLower() == "yes";
                // A part-downloaded row counts as paused: 40 of 100 gives true, while 0 of 100 and
                // 100 of 100 both give false.
                bool isPaused = (downloadedSize > 0 && downloadedSize < totalSize);


                UpdateDownloadStatus(objProduct, false, isProductDownloaded_Bool, isProductExtracted_Bool, productPath, downloadedSize, totalSize, isPaused);

                objProduct.OptionalUpdate = GetOptionalUpdateValueFromDB(objProduct.ID);
                objProduct.ForceUpdate = GetForceUpdateValueFromDB(objProduct.ID);
            }
        }

        /// <summary>
        /// Reads the stored OptionalUpdate value for the product, decodes it and parses it as a
        /// boolean, for example "True" or "false". A missing row gives false. Text that is not a
        /// boolean makes Convert.ToBoolean throw, and that exception reaches the caller because
        /// nothing catches it here.
        /// </summary>
        private bool GetOptionalUpdateValueFromDB(string productId)
        {
            bool isUpdate = false;
            DataSet productsInfo = DatabaseManager.Instance.FetchProductInfo(productId);
            DataRow objRow = GetProdctRoWFromDataSet(productId, productsInfo);

            if (objRow != null)
            {
                isUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["OptionalUpdate"].ToString()));
            }

            return isUpdate;
        }

        /// <summary>
        /// Same as GetOptionalUpdateValueFromDB, but for the ForceUpdate column.
        /// </summary>
        private bool GetForceUpdateValueFromDB(string productId)
        {
            bool isUpdate = false;
            DataSet productsInfo = DatabaseManager.Instance.FetchProductInfo(productId);
            DataRow objRow = GetProdctRoWFromDataSet(productId, productsInfo);

            if (objRow != null)
            {
                isUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["ForceUpdate"].ToString()));
            }

            return isUpdate;
        }

        /// <summary>
        /// Writes download state onto the view model and derives the percentage. A product that is
        /// neither marked downloaded nor at 100 percent loses its path and extracted flag. A
        /// "themed" path means all processing has finished, so the busy flags are cleared.
        /// </summary>
        private static void UpdateDownloadStatus(ExploreProductViewModel objProduct, bool isDownloading, bool isProductDownloaded, bool isProductExtracted, string productPath, double downloadedSize, double totalSize, bool isPaused)
        {
            // Sizes of 0 and 0 mean nothing is known yet, so both become -1 and the percentage
            // follows as -1.
            if (downloadedSize == 0 && totalSize == 0)
                downloadedSize = totalSize = -1;

            int downloadedPercentage = 0;

            // -1 total gives -1 percent, 0 total with a known download gives 0, otherwise the
            // floored downloaded size is divided by the total.
            if (totalSize == -1)
                downloadedPercentage = -1;
            else if (totalSize == 0)
                downloadedPercentage = 0;
            else
            {
                // For example 33.7 of 200 gives 33 * 100 / 200 = 16.5, and Convert.ToInt32 rounds
                // half to even, giving 16; 150 of 150 gives 100.
                downloadedPercentage = Convert.ToInt32(Math.Floor(downloadedSize) * 100 / Convert.ToDouble(totalSize));
            }

            // 100 percent keeps the path even when the downloaded flag is false, so a finished
            // transfer that is not yet flagged keeps its state.
            if (!isProductDownloaded && downloadedPercentage != 100)
            {
                productPath = string.Empty;
                isProductExtracted = false;
            }

            objProduct.IsDownloading = isDownloading;
            objProduct.IsDownloaded = isProductDownloaded;
            objProduct.IsProductExtracted = isProductExtracted;
            // The product menu only appears once the package is unzipped or themed; the comparison
            // is case-sensitive, which is why callers lower-case the path.
            objProduct.ProductMenuVisibility = (productPath == "unzipped" || productPath == "themed");
            objProduct.DownloadedSize = downloadedSize;
            objProduct.TotalSize = totalSize;
            objProduct.DownloadedPercentage = downloadedPercentage;
            objProduct.IsPaused = isPaused;
            objProduct.ProductPath = productPath;

            // Runs after the assignments above, so for a themed product it overrides the
            // isDownloading value just written.
            if(productPath ==  "themed")
            {
                objProduct.IsPreProcessing = false;
                objProduct.PreProcessingMsg = "";
                objProduct.ShowAnimation = false;
                objProduct.IsDownloading = false;
                objProduct.IsReaderThemeDownloading = false;
            }
        }

        /// <summary>
        /// Returns the first row of the first table whose ProductId matches, or null when the
        /// DataSet is null, has no tables or has no rows. The ID is placed into a DataTable.Select
        /// filter expression as is; if Select throws on it, the error is logged and null is
        /// returned.
        /// </summary>
        private DataRow GetProdctRoWFromDataSet(string productId, DataSet ds)
        {
            DataRow objRow = null;
            try
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    objRow = ds.Tables[0].Select("ProductId = " + productId).FirstOrDefault();
                }
            }
            catch (Exception x)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: GetProdctRoWFromDataSet() " + x.Message, x.StackTrace, Config.WriteLog);
            }
            return objRow;
        }

        /// <summary>
        /// Method to clear the products collection
        /// </summary>

        public void ClearAllProducts()
        {
            // Empties both product collections and the shared explore product string in
            // CommonUtil; event subscriptions on the removed products are left as they are.
            _lstAllProducts.Clear();
            _objAllProducts.Clear();
            CommonUtil._strExploreProducts = string.Empty;
        }

        public void RemoveProducts(string strProducts)
        {
            // A product is removed when its ID is one of the comma-separated IDs in strProducts.
            // The loop runs over a copy, so removing items during it is allowed.
            string[] ids = strProducts.Split(',').Select(id => id.Trim()).ToArray();
            foreach (ExploreProductViewModel product in _lstAllProducts.ToList<ExploreProductViewModel>())
            {
                // IDs are compared exactly after trimming, so "12, 34" removes products "12" and
                // "34" but not "123".
                if (ids.Contains(product.ID))
                {
                    // Removed from both collections so that lookups and the view stay in step.
                    _lstAllProducts.Remove(product);
                    _objAllProducts.Remove(product);
                }
            }
        }

        /// <summary>
        /// Method to unzip a product if it can be
        /// </summary>
        /// <param name="objProduct">Product to be unzipped</param>
        private static void UnzipProduct(ExploreProductViewModel objProduct)
        {
            // Resumes the package pipeline from the state stored in ProductPath, compared
            // case-insensitively. Interrupted unzipping restarts from a clean folder, a zipped
            // package is unzipped, an unzipped one fetches its reader theme unless a sync is
            // running, and an archiving one resumes archiving. An empty path, "themed" or any
            // other value does nothing.
            if (!string.IsNullOrEmpty(objProduct.ProductPath))
            {
                if (objProduct.ProductPath.ToLower().Equals("unzipping"))
                {
                    // Deletes the half-extracted folder at ProductRootDirectory\ID before
                    // unzipping again, so no old and new files are mixed.
                    DeleteDirectory(objProduct.ProductRootDirectory + "\\" + objProduct.ID);
                    objProduct.Unzip();
                }
                else if (objProduct.ProductPath.ToLower().Equals("zipped"))
                {
                    objProduct.Unzip();
                }
                else if (objProduct.ProductPath.ToLower().Equals("unzipped") && !SyncVM.Instance.SyncFlag)
                {
                    objProduct.PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                    // The finalizing message stays on the tile while the theme is validated and
                    // downloaded.
                    objProduct.ValidateAndDownloadReaderTheme();
                }
                else if (objProduct.ProductPath.ToLower().Equals("archiving"))
                {
                    ArchiveVM.Instance.ArchiveProduct(objProduct);
                }
            }
        }

        /// <summary>
        /// Returns the selected products that can be archived: downloaded, archivable, with a path
        /// of exactly "unzipped" (a "themed" product does not qualify), and not waiting on a forced
        /// reader resource update. A selected product that fails these checks is deselected as a
        /// side effect.
        /// </summary>
        public List<ExploreProductViewModel> GetProductsToArchive()
        {
            List<ExploreProductViewModel> lstSelectedProducts = new List<ExploreProductViewModel>();
            foreach (ExploreProductViewModel product in _objAllProducts)
            {
                if (product.Selected)
                {
                    if (product.IsDownloaded && product.IsArchivable && product.ProductPath.ToLower().Equals("unzipped") && !(product.ForceUpdate && product.UpdateType.Equals(ContentUpdateType.READER_RESOURCE_FILE)))
                        lstSelectedProducts.Add(product);
                    else
                        product.Selected = false;
                }
            }
            return lstSelectedProducts;
        }

        /// <summary>
        /// Pauses every product that is downloading and not pre-processing. The exiting flag is
        /// stored so that when the downloading count reaches zero,
        /// TotalProductsDownloadingCountChanged raises ProductsDownloadCancelled; if no count
        /// change follows, that event is not raised from here.
        /// </summary>
        public void CancelAllDownloads(bool bIsAppExiting)
        {
            _bAppExiting = bIsAppExiting;
            foreach (ExploreProductViewModel product in _objAllProducts)
            {
                if (!product.IsPreProcessing && product.IsDownloading)
                {
                    product.PauseDownload();
                }
            }
        }

        ///<summary>
        ///This method is used to update the Library when coming from multiple pages.
        ///<param name="objPoint">Point to be updated from where updation method is called in the Library</param>
        ///</summary>
        public void UpdateView(ViewUpdateBeginPoint objPoint)
        {
            // Set only after the VIEW_FILTER stage has run in this call; it is then passed to the
            // resource filter.
            bool reachLastPoint = false;
            // Walks the enum values in ascending order. When the loop reaches objPoint it runs
            // that stage and moves objPoint to the next higher value, so the following iteration
            // matches too and every later stage runs in turn.
            foreach (ViewUpdateBeginPoint viewUpdatePoint in Enum.GetValues(typeof(ViewUpdateBeginPoint)))
            {

                if (viewUpdatePoint == objPoint)
                {
                    //Executing Filters only for the filter required to sort the data.
                    switch (viewUpdatePoint)
                    {
                        case ViewUpdateBeginPoint.COLELCTIONS:
                            // Collection stage: the collections view model filters the shelf for
                            // the selected collection.
                            CollectionsViewModel.Instance.ExploreFilterList(_objAllProducts);
                            break;
                        case ViewUpdateBeginPoint.VIEW_FILTER:
                            // Filter stage: every user filter is applied again, with this view
                            // model as the sender.
                            foreach (FilterViewModel filter in FiltersViewModel.Instance.Filters)
                            {
                                filter.ApplyFilterOnUpdateView(this, new EventArgs());
                            }

                            // Ends collection editing so the filtered shelf is shown in normal
                            // mode.
                            CollectionsViewModel.Instance.DoneEditCollectionClick.Execute(null);
                            reachLastPoint = true;
                            break;
                        case ViewUpdateBeginPoint.RESOURCE:
                            // Passed by ref, so ResourceVM can replace the bound collection
                            // through the field.
                            ResourceVM.Instance.ApplyResourceFilter(ref _objAllProducts, reachLastPoint);
                            break;
                    }
                    try
                    {
                        // Moves to the next higher value. Past the last stage, FirstOrDefault
                        // returns the zero-valued default, which no later iteration matches, so
                        // the cascade stops.
                        objPoint = Enum.GetValues(typeof(ViewUpdateBeginPoint)).Cast<ViewUpdateBeginPoint>().FirstOrDefault(e => (int)e > (int)objPoint);
                    }
                    catch (Exception)
                    {
                    }
                    // NoContent is recomputed after each stage, so the final value reflects the
                    // last stage that ran.
                    TotalVisibleProductsOnShelf();
                    continue;
                }

            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the IDs of selected products in display order, hidden ones included.
        /// </summary>
        public List<string> GetSelectedProductsForCollectionChange()
        {
            List<string> lstProductIDs = new List<string>();
            foreach (ExploreProductViewModel product in Products)
            {
                if (product.Selected)
                {
                    lstProductIDs.Add((product as ExploreProductViewModel).ID);
                }
            }
            return lstProductIDs;
        }

        /// <summary>
        /// Method to select all products for collection movement
        /// </summary>
        public void SelectAllForCollectionMove()
        {

            // Selects only the visible products, so collapsed ones stay out of a collection move.
            foreach (ExploreProductViewModel product in Products)
            {
                if (product.Visible == Visibility.Visible)
                    product.Selected = true;
            }
        }

        /// <summary>
        /// Same rule as SelectAllForCollectionMove: products that are not visible are left
        /// unselected.
        /// </summary>
        public void SelectAll()
        {
            foreach (ExploreProductViewModel product in Products)
            {
                if (product.Visible == Visibility.Visible)
                    product.Selected = true;
            }
        }

        /// <summary>
        /// Clears the selection on every product, visible or not; the collection-move counter is
        /// left unchanged.
        /// </summary>
        public void DeselectAll()
        {
            foreach (ExploreProductViewModel product in Products)
            {
                product.Selected = false;
            }
        }

        /// <summary>
        /// Method to deselect all products for collection movement
        /// </summary>
        public void DeselectAllForCollectionMovement()
        {
            // Clears every selection, then resets the counter, which has to agree with the
            // now-empty selection.
            foreach (ExploreProductViewModel product in Products)
            {
                product.Selected = false;
            }
            _iNumProductsForCollectionMovementSelected = 0;

        }

        /// <summary>
        /// Method to reset to initial state
        /// </summary>
        public void Reset()
        {
            // Clearing the search text also hides the cancel button through the SearchText setter.
            SearchText = string.Empty;
            NoContent = false;

            //while navigating back to library
            foreach (ExploreProductViewModel product in Products)
            {
                // Each product is detached from the selection counter and paused before the
                // collections are emptied.
                product.ProductSelectionForCollectionMovementChanged -= new EventHandler(OnProductSelectionForCollectionMovementChanged);
                product.Pause();
            }
            // Products still pre-processing are taken out first so their work in progress keeps
            // its view model after the reset.
            List<ExploreProductViewModel> lstPreProcessingProducts = _lstAllProducts.FindAll(p => p.IsPreProcessing == true);
            Products.Clear();
            _objAllProducts.Clear();
            _lstAllProducts.Clear();

            // Puts the kept products back in their original order, and the plain list becomes that
            // same set.
            for (int count = 0; count < lstPreProcessingProducts.Count; count++)
                _objAllProducts.Insert(count, lstPreProcessingProducts[count]);
            _lstAllProducts = lstPreProcessingProducts;
            // Selects the first collection, so at least one collection item has to exist; First
            // throws otherwise.
            CollectionsViewModel.Instance.CollectionSelected(CollectionsViewModel.Instance.CollectionItems.First(), false);
            FiltersViewModel.Instance.DisposeResources();

            /// Remove event
            if (MainViewModel.Instance.BaseUserManager != null)
                MainViewModel.Instance.BaseUserManager.ProductsAdded -= new EventHandler(OnProductsAdded);

            // The scroll window goes back to 0..50 for the next library load.
            StartIndex = INITIAL_START_INDEX;
            EndIndex = INITIAL_END_INDEX;
        }

        /// <summary>
        /// Method to forcefully save the product data
        /// </summary>
        public void ForcefullySaveBookData()
        {
            // Uses the book reader directly, so a book must have been opened first.
            _objBookReader.SaveDataForcefully();
        }

        /// <summary>
        /// Method to get the problematic processes
        /// </summary>
        public void GetProblematicProcesses()
        {
            // Uses the book reader directly, so a book must have been opened first.
            _objBookReader.GetProblematicProcesses();
        }

        public void SetToMode(ProductMode objMode)
        {
            Mode = objMode;
        }
        /// <summary>
        /// Each call adds one more subscription to ProductsAdded and Reset removes one, so calls
        /// should be paired with Reset.
        /// </summary>
        public void SetEventsOnLogin()
        {
            if (MainViewModel.Instance != null && MainViewModel.Instance.BaseUserManager != null)
                MainViewModel.Instance.BaseUserManager.ProductsAdded += new EventHandler(OnProductsAdded);
        }

        /// <summary>
        /// Stores the new window and marks the visible products inside it for loading, for example
        /// 50..100 once the user has scrolled down.
        /// </summary>
        public void ScrollProducts(int iIndexFrom, int iIndexTo)
        {
            StartIndex = iIndexFrom;
            EndIndex = iIndexTo;
            LoadUnloadProductViews();
        }

        /// <summary>
        /// Maps a product type to the type string the reader expects. Both simulation types give
        /// "simulation", and any type not listed, such as links, LTI tools or external resources,
        /// gives an empty string.
        /// </summary>
        public static string GetProductType(ProductType Type)
        {
            switch (Type)
            {
                case ProductType.BOOK:
                    return "epub";
                case ProductType.AUDIO:
                    return "audio";
                case ProductType.VIDEO:
                    return "video";
                case ProductType.GAME:
                    return "game";
                case ProductType.SIMULATION:
                case ProductType.Simulation_online:
                    return "simulation";
                case ProductType.PDF:
                    return "pdf";
                case ProductType.SCORM_COURSE:
                    return "scorm_course";
                case ProductType.SCORM:
                    return "scorm";
                case ProductType.WORD:
                    return "word";
                case ProductType.EXCEL:
                    return "excel";
                case ProductType.PPT:
                    return "ppt";
                case ProductType.FOLDER:
                    return "folder";
            }
            return string.Empty;
        }
        /// <summary>
        /// Method to Add Reader Themes to List
        /// </summary>
        public void DownloadReaderThemes()
        {
            // Only downloaded items take part; external resources, web links, link resources, LTI
            // tools and my resources are left out.
            foreach (ExploreProductViewModel objProduct in _lstAllProducts.FindAll(objTemp => (objTemp.IsDownloaded && !objTemp.Type.Equals(ProductType.EXT_RESOURCE) && !objTemp.Type.Equals(ProductType.WEB_LINK) && !objTemp.Type.Equals(ProductType.LINK) && !objTemp.Type.Equals(ProductType.LTI_TOOL) && !objTemp.ResourceType.Equals(ResourceType.MY_RESOURCE))))
            {
                // First pass: collects the products whose stored reader theme is outdated or
                // missing.
                AddReaderThemesToList(objProduct);
            }
            // Second pass: each listed product in the bound collection is marked busy, its stored
            // theme record is deleted and the theme is downloaded again.
            foreach (ExploreProductViewModel objProduct in Products)
            {
                // List.Find on key-value pairs returns a default pair with a null Key when nothing
                // matches, so an empty Key means the product is not listed.
                if (!string.IsNullOrEmpty((LstReaderThemes.Find(x => x.Key.Equals(objProduct.ID)).Key)))
                {
                    objProduct.IsPreProcessing = true;
                    DatabaseManager.Instance.DeleteReaderTheme(objProduct.ReaderThemeID);
                    objProduct.PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                    objProduct.DownloadReaderTheme();
                }
            }
        }

        /// <summary>
        /// Method to Add Reader Themes to List
        /// </summary>
        /// <param name="objProduct">Product</param>
        private void AddReaderThemesToList(ExploreProductViewModel objProduct)
        {
            // Adds the product's pair to the theme list in three cases. A stored theme row and a
            // product version that differ after trimming are added, for example "2" against "3". A
            // missing row or an empty product version adds the product if it is downloaded. A null
            // DataSet also adds it if it is downloaded.
            DataSet objData = DatabaseManager.Instance.FetchReaderThemeInfo(objProduct.ReaderThemeID);

            if (objData != null)
            {
                if (objData.Tables["ReaderThemeInfo"].Rows.Count > 0 && !string.IsNullOrEmpty(objProduct.ReaderThemeVersion))
                {
                    if (!objData.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Trim().Equals(objProduct.ReaderThemeVersion.Trim()))
                    {
                        _lstReaderThemes.Add(new KeyValuePair<string, string>(objProduct.ID, objProduct.ReaderThemeID));
                    }
                }
                else
                {
                    if (objProduct.IsDownloaded)
                    {
                        _lstReaderThemes.Add(new KeyValuePair<string, string>(objProduct.ID, objProduct.ReaderThemeID));
                    } 
                }
            }
            else
            {
                if (objProduct.IsDownloaded)
                {
                    _lstReaderThemes.Add(new KeyValuePair<string, string>(objProduct.ID, objProduct.ReaderThemeID));
                }                   
            }
        }

        /// <summary>
        ///This will delete specified directory
        /// </summary>
        /// <param name="target_dir">folder path</param>
        public static void DeleteDirectory(string target_dir)
        {
            // Deletes a folder tree bottom-up. Files have their attributes reset to Normal so that
            // read-only files can be removed, then subfolders are deleted recursively, then the
            // empty folder itself. A path that does not exist does nothing.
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

                // A non-recursive delete is enough here because the files and subfolders were
                // removed above.
                Directory.Delete(target_dir, false);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see and share later additions.
        /// </summary>
        public List<KeyValuePair<string, string>> LstReaderThemes
        {
            get { return _lstReaderThemes; }
        }

        #endregion

        #region AppBar release methods

        /// <summary>
        /// Message shown on the lock screen while a launch waits for a resource update.
        /// </summary>
        public string LockScreenMsg
        {
            get
            {
                return _strLockScreenMsg;
            }
            set
            {
                _strLockScreenMsg = value;
                RaisePropertyChanged("LockScreenMsg");
            }
        }

        /// <summary>
        /// Page number passed to LaunchPage and stored before any checks run.
        /// </summary>
        public string PageNo { get;  set; }
        /// <summary>
        /// Opens a product by ID in a fixed order of steps: licence check, then the book info view
        /// for products that are not downloaded, then the theme check for books, then the launch
        /// through LaunchLinkedProductNow. An error in the inner download or theme steps is logged
        /// and the launch still goes ahead.
        /// </summary>
        public void LaunchPage(string ID, string pageNo)
        {
            try
            {
                PageNo = pageNo;
                //Check if this product is present in this user's collection
                ExploreProductViewModel exploreProduct = Products.FirstOrDefault(p => p.ID.Equals(ID));
                // Refused when the ID is not on the shelf, or when both licence dates are present
                // and ConfirmValidity fails; with either date empty, validity is not checked.
                if (exploreProduct == null || (!string.IsNullOrEmpty(exploreProduct.SysDate) && !string.IsNullOrEmpty(exploreProduct.SubExpiryDate) && !exploreProduct.ConfirmValidity()))
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NON_ACCESSIBLE_CONTENT_DUE_TO_LICENCE_MSG"));
                    return;
                }

                try
                {
                    // A product that is not downloaded opens its info view instead. The info view
                    // is loaded and the browser closed only when DisplayBookInfo has subscribers,
                    // but the lock screen is shown in both cases and the launch stops.
                    if (!exploreProduct.IsDownloaded)
                    {
                        // This product is not there in this user's collection by not downloaded, so opens the book info view
                        EventHandler eventHandler = DisplayBookInfo;
                        if (eventHandler != null)
                        {
                            ExploreBookInfoViewModel.Instance.InitiateValues(exploreProduct);
                            evranex.com.magic.config.ComponentVisibilityManager.Instance.ExploreBookInfoVisibility = false;
                            eventHandler(null, EventArgs.Empty);
                            CloseBrowserInstance?.Invoke(this, EventArgs.Empty);
                        }
                        evranex.com.magic.events.ComponentViewManager.ShowComponent(Component.LockScreen);
                        return;
                    }

                    // A book that is not yet themed must have its theme present; without it a
                    // message is shown and nothing opens.
                    if (exploreProduct.Type.Equals(ProductType.BOOK) && !exploreProduct.ProductPath.ToLower().Equals("themed"))
                    {
                        if (!exploreProduct.CheckTheme())
                        {
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_READER_THEME_NOT_FOUND_MSG"));
                            return;
                        }
                        else
                        {
                            // The theme was found, so the product is marked as theme-complete
                            // before launching.
                            exploreProduct.UpdateThemeDownloadCompleteStatus();
                        }
                    }
                }
                catch(Exception x)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: LaunchPage(Inner) " + x.Message, x.StackTrace, Config.WriteLog);
                }

                // Document types keep the browser open; every other type closes it before
                // launching.
                if (!exploreProduct.Type.Equals(ProductType.PDF) && !exploreProduct.Type.Equals(ProductType.WORD) && !exploreProduct.Type.Equals(ProductType.EXCEL) && !exploreProduct.Type.Equals(ProductType.PPT))
                {
                    CloseBrowserInstance?.Invoke(this, EventArgs.Empty);
                }

                // Remembered so that LaunchLinkedProductNow and LaunchNow know which product to
                // act on.
                LinkedProduct = exploreProduct;
                LaunchLinkedProductNow();
            }
            catch (Exception x)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: LaunchPage() " + x.Message, x.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to launch a linked product
        /// </summary>
        private void LaunchLinkedProductNow()
        {
            try
            {
                // A forced update is checked first and an optional update second. In either case
                // the lock screen shows the syncing message and the update event is raised instead
                // of launching; only a product with no pending update goes straight to
                // LaunchProduct.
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
                    LaunchProduct(LinkedProduct, new EventArgs());
                }
            }
            catch (Exception x)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: LaunchLinkedProductNow() " + x.Message, x.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The product chosen by LaunchPage; LaunchLinkedProductNow and LaunchNow read it.
        /// </summary>
        private ExploreProductViewModel LinkedProduct;

        /// <summary>
        /// DispatcherTimer tick handler. It stops and detaches its own timer so it runs once, then
        /// makes the same update-or-launch choice as LaunchLinkedProductNow. A sender that is not a
        /// DispatcherTimer fails the cast, and that error is logged.
        /// </summary>
        private void LaunchNow(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer activateTimer = (DispatcherTimer)sender;
                activateTimer.Stop();
                activateTimer.Tick -= new EventHandler(LaunchNow);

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
                    LaunchProduct(LinkedProduct, new EventArgs());
                }
            }
            catch (Exception x)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: LaunchNow() " + x.Message, x.StackTrace, Config.WriteLog);
            }
        }
        #endregion
        /// <summary>
        /// IActionableObject entry point. Looks the product up by ID among the shelf products; an
        /// unknown ID does nothing. A downloaded and extracted product is opened through its
        /// SelectProduct command in download-and-launch mode, and any other product loads its info
        /// view. ObjectID is stored only when the product is found.
        /// </summary>
        public void Open(string strID, string strTitle, string strObjectID)
        {
            ExploreProductViewModel objProduct = Products.ToList<ExploreProductViewModel>().Find(objTemp => objTemp.ID == strID);

            if (objProduct != null)
            {
                ObjectID = strObjectID;

                if (objProduct.IsDownloaded && objProduct.IsProductExtracted)
                {
                    Mode = ProductMode.DOWNLOAD_AND_LAUNCH;
                    objProduct.SelectProduct.Execute(null);
                }
                else
                {
                    ExploreBookInfoViewModel.Instance.InitiateValues(objProduct);
                }
            }
        }

        public void Delete(string strID)
        {
        }

        public void HandleUniqueCase(string strID, string strAction, string strEntityID, string strTitle)
        {
        }

        /// <summary>
        /// Object ID given to the last successful Open lookup.
        /// </summary>
        public string ObjectID { get; set; }

        #region Event handlers

        /// <summary>
        /// Keeps IsAnyDownloadInProgress in line with the static downloading count. During app
        /// exit, reaching zero raises ProductsDownloadCancelled, which lets shutdown go on.
        /// </summary>
        private void TotalProductsDownloadingCountChanged(object sender, EventArgs e)
        {
            IsAnyDownloadInProgress = ExploreProductViewModel.TotalProductsDownloading != 0;
            if (!IsAnyDownloadInProgress && _bAppExiting)
            {
                ProductsDownloadCancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Method to decode a data
        /// </summary>
        /// <param name="strData">Data to be decoded which is encoded using security library</param>
        private string DecodeData(string strData)
        {
            // Decrypts with the content securer; when no securer exists the text is returned
            // unchanged.
            SecurityManager objSecurityManager = SecurityVM.Instance.ContentSecurer;
            return objSecurityManager == null ? strData : objSecurityManager.DecryptString(strData);
        }

        /// <summary>
        /// Opens a product according to its type and then, under recent sorting, moves it to the
        /// front. The product comes from ObjectDataEventArgs or from the sender, so one of them
        /// must carry a product. Branches that fail the network or LRS check return early and skip
        /// MoveProducts.
        /// </summary>
        protected void LaunchProduct(object sender, EventArgs e)
        {
            // The product comes from an ObjectDataEventArgs when one is passed, otherwise from the sender.
            ExploreProductViewModel product = (e as ObjectDataEventArgs)?.Data as ExploreProductViewModel ?? sender as ExploreProductViewModel;

            // Stays true except in the video branch, where VideoManager can report a failed
            // launch.
            bool bProductLaunched = true;
            switch (product.Type)
            {
                case ProductType.BOOK:
                    // GetLauncher returns the MReadManager instance for books; it is kept in
                    // _objBookReader for the forced-save and process checks.
                    _objBookReader = GetLauncher(product);
                    _objBookReader.Open(product.ID, product.Name, GetProductType(product.Type), product.Key, product.ManageSessionData, product.ReaderThemeID, null, null);
                    // Syncs the book's resources after the reader has been asked to open it.
                    ExploreProductResourcesManager.Instance.SyncProductResources(product.ID, product);
                    AddProductToMyLibrary(product);
                    break;
                case ProductType.PDF:
                    // Builds ProductLocalFilePath + ID\ID.pdf, for example product "42" gives
                    // ...42\42.pdf.
                    StringBuilder pdfFile = new StringBuilder();
                    pdfFile.Append(evranex.com.magic.config.Config.ProductLocalFilePath);
                    pdfFile.Append(product.ID);
                    pdfFile.Append(@"\");
                    pdfFile.Append(product.ID);
                    pdfFile.Append(CommonUtil.ConcatenateString(".", "pdf"));

                    // The encrypted PDF is decrypted to a file whose location is then opened in
                    // the internal browser.
                    string tummyURL = SecurityVM.Instance.CreateDecryptedFile(pdfFile.ToString(), product.Key, product.IsRedownloaded);
                    // Toolbar buttons are hidden while the content is open.
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.NotificationVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                    // Clears the redownloaded and archived flags once the file has been decrypted
                    // for viewing.
                    product.IsRedownloaded = false;
                    product.IsArchived = false;
                    evranex.com.magic.vm.externalComponents.InternalBrowserManager.Instance.NavigateToURL(tummyURL);

                    /* Add product in my library on product launch */
                    AddProductToMyLibrary(product);
                    break;
                case ProductType.VIDEO:

                    bProductLaunched = LaunchVideo(product);
                    break;
                case ProductType.AUDIO:

                    LaunchAudio(product);
                    break;
                // Games and SCORM items need network access and an LRS configuration, because
                // LaunchGameAndScorm writes that configuration into the page.
                case ProductType.GAME:
                case ProductType.SCORM:
                case ProductType.SCORM_COURSE:
                    if (!evranex.com.utils.Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }

                    if (string.IsNullOrEmpty(ReaderConfig.Instance.LRSCOnfig))
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LRS_DATA_NOT_FOUND_MSG"));
                        return;
                    }

                    LaunchGameAndScorm(product);
                    break;

                case ProductType.SIMULATION:
                case ProductType.Simulation_online:

                    // Simulations start from ID/index.htm under the product folder, and fall back
                    // to index.html by appending "l" when the .htm file does not exist.
                    StringBuilder HtmlURL = new StringBuilder();
                    HtmlURL.Append(evranex.com.magic.config.Config.ProductLocalFilePath);
                    HtmlURL.Append(product.ID);
                    HtmlURL.Append("/index.htm");
                    if (!File.Exists(HtmlURL.ToString()))
                        HtmlURL.Append("l");

                    StringBuilder HTMLFile = new StringBuilder();
                    HTMLFile.Append(@"file:///");
                    HTMLFile.Append(HtmlURL);

                    // Opening is recorded with the Played verb.
                    StatementVerb Verb = Analytics.Verbs.Played;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.NotificationVisibility = false;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                    AnalyticsEnabledInternalBrowserManager.Instance.Open(HTMLFile.ToString(), product.ID, product.Name, product.Type, Verb);
                    /* Add product in my library on product launch */
                    AddProductToMyLibrary(product);
                    break;
                // External resources need the network; here the product is added to the library
                // before PssViewModel opens it.
                case ProductType.EXT_RESOURCE:
                    if (!evranex.com.utils.Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }

                    /* Add product in my library on product launch */
                    AddProductToMyLibrary(product);
                    PssViewModel.Instance.Open(product.ID, product.LaunchToolId, product.Name);
                    break;
                // WEB_LINK goes to LaunchLink and LINK goes to LaunchWebLink; both check the
                // network first.
                case ProductType.WEB_LINK:
                    if (!evranex.com.utils.Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }
                    LaunchLink(product);
                    break;
                case ProductType.LINK:
                    if (!evranex.com.utils.Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }
                    LaunchWebLink(product);
                    break;
                case ProductType.LTI_TOOL:
                    if (!evranex.com.utils.Network.IsAvailable)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                        return;
                    }
                    OpenLTITool(product);
                    break;
                // Office documents are added to the library and opened through DocumentManager
                // with the product key.
                case ProductType.WORD:
                case ProductType.EXCEL:
                case ProductType.PPT:
                    AddProductToMyLibrary(product);
                    DocumentManager.Instance.Open(product.ID, product.Name, product.Key);
                    break;
                // Folders open nothing: the folder ID is remembered and the shelf shows its
                // children.
                case ProductType.FOLDER:
                    CurrentFolderProductId = product.ID;
                    ShowChildProduct(product.ID);
                    break;

            }
            MoveProducts(product, bProductLaunched);
        }

        /// <summary>
        /// Under the "recent" sort, a launched product moves to index 0 and the others shift down
        /// one place, for example from index 7 to the top. The "help" product and failed video
        /// launches stay where they are. The product must be in the bound collection.
        /// </summary>
        private void MoveProducts(ExploreProductViewModel objProduct, bool bProductLaunched)
        {
            if (SortingVM.Instance.SelectedSortType == SortType.RECENT && objProduct.ID != "help" && bProductLaunched)
            {
                int iSelectedIndex = _objAllProducts.IndexOf(objProduct);
                _objAllProducts.Move(iSelectedIndex, 0);
            }
        }

        /// <summary>
        /// An empty ID does nothing; otherwise the tool is added to the library and opened by ID.
        /// </summary>
        private void OpenLTITool(ExploreProductViewModel objProduct)
        {
            if (!string.IsNullOrEmpty(objProduct.ID))
            {
                AddProductToMyLibrary(objProduct);
                LTIToolProductManager.Instance.Open(objProduct.ID);
            }
        }

        /// <summary>
        /// Opens a game (index.html) or SCORM item (indexmb.html) in the analytics browser. Before
        /// that it edits the page in place with HtmlAgilityPack so the content can read the product
        /// ID and LRS configuration.
        /// </summary>
        private void LaunchGameAndScorm(ExploreProductViewModel objProduct)
        {
            HtmlDocument GameScormHtmlDoc = new HtmlDocument();

            StringBuilder HtmlURL = new StringBuilder();
            HtmlURL.Append(Config.ProductLocalFilePath);
            HtmlURL.Append(objProduct.ID);

            if (objProduct.Type == ProductType.GAME)
                HtmlURL.Append("/index.html");
            else
                HtmlURL.Append("/indexmb.html");

            GameScormHtmlDoc.Load(HtmlURL.ToString());
            if (!File.Exists(HtmlURL.ToString()))
                HtmlURL.Append("l");

            // Only the first script inside body is checked. Once the injected script is prepended
            // it is the first one and starts with "window.productId=", so later launches do not
            // inject again; a page with no body script is left unchanged.
            HtmlNode Script = GameScormHtmlDoc.DocumentNode.SelectSingleNode("//body//script");
            if (Script != null && !string.IsNullOrEmpty(Script.InnerHtml) &&
                !Script.InnerHtml.ToLower().StartsWith("window.productid"))
            {
                HtmlNode body = GameScormHtmlDoc.DocumentNode.SelectSingleNode("//body");
                HtmlNode newJavaScript = GameScormHtmlDoc.CreateElement("script");
                newJavaScript.Id = "windowCheck";
                newJavaScript.Attributes.Add("type", "text/javascript");
                // The product ID is written as a bare JavaScript expression and the LRS
                // configuration text is appended as is, so the stored configuration has to be a
                // valid script value such as a JSON object.
                newJavaScript.InnerHtml = "window.productId=" + objProduct.ID.ToString() + "; window.scormData=" +
                                          ReaderConfig.Instance.LRSCOnfig;
                body.PrependChild(newJavaScript);
                // Saves over the page file so the injected script is present when the browser
                // loads it.
                GameScormHtmlDoc.Save(HtmlURL.ToString());
            }

            StringBuilder HTMLFile = new StringBuilder();
            HTMLFile.Append(@"file:///");
            HTMLFile.Append(HtmlURL);
            StatementVerb Verb = Analytics.Verbs.Played;
            AnalyticsEnabledInternalBrowserManager.Instance.Open(HTMLFile.ToString(), objProduct.ID, objProduct.Name,
                objProduct.Type, Verb);

            // For SCORM types the browser opens hidden; only games stay visible.
            if (objProduct.Type != ProductType.GAME)
                evranex.com.magic.vm.externalComponents.InternalBrowserManager.Instance.Visible = false;
            /* Add product in my library on product launch */
            AddProductToMyLibrary(objProduct);
        }

        /// <summary>
        /// Opens ProductServerPath only when it parses as an absolute URI, so a value without a
        /// scheme shows the invalid-link message and the product is not added to the library.
        /// </summary>
        private void LaunchWebLink(ExploreProductViewModel objProduct)
        {
            Uri weblinkUri;
            if (!string.IsNullOrWhiteSpace(objProduct.ProductServerPath) &&
                Uri.TryCreate(objProduct.ProductServerPath, UriKind.Absolute, out weblinkUri))
            {
                LinkTypeProductManager.Instance.Open(objProduct.ProductServerPath);
                /* Add product in my library on product launch */
                AddProductToMyLibrary(objProduct);
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LIBRARY_INVALID_WEBLINK"));
            }
        }

        /// <summary>
        /// Same rule as LaunchWebLink: only an absolute URI opens and is added to the library.
        /// </summary>
        private void LaunchLink(ExploreProductViewModel objProduct)
        {
            Uri linkUri;
            if (!string.IsNullOrWhiteSpace(objProduct.ProductServerPath) &&Uri.TryCreate(objProduct.ProductServerPath, UriKind.Absolute, out linkUri))
            {
                LinkTypeProductManager.Instance.Open(objProduct.ProductServerPath);
                /* Add product in my library on product launch */
                AddProductToMyLibrary(objProduct);
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LIBRARY_INVALID_WEBLINK"));
            }
        }

        /// <summary>
        /// Decrypts the audio file ProductLocalFilePath + ID\ID with .ogg on a system reported as
        /// "xp" and .mp3 otherwise, then plays it in the internal browser.
        /// </summary>
        private void LaunchAudio(ExploreProductViewModel objProduct)
        {
            StringBuilder objAudio = new StringBuilder();

            objAudio.Append(Config.ProductLocalFilePath);
            objAudio.Append(objProduct.ID);
            objAudio.Append(@"\");
            objAudio.Append(objProduct.ID);

            if (CommonUtil.GetWindowsName().ToLower() == "xp")
                objAudio.Append(CommonUtil.ConcatenateString(".", "ogg"));
            else
                objAudio.Append(CommonUtil.ConcatenateString(".", "mp3"));

            string strURL = SecurityVM.Instance.CreateDecryptedFile(objAudio.ToString(), objProduct.Key, objProduct.IsRedownloaded);
            evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.NotificationVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
            objProduct.IsRedownloaded = false;
            objProduct.IsArchived = false;
            evranex.com.magic.vm.externalComponents.InternalBrowserManager.Instance.NavigateToURL(strURL);
            /* Add product in my library on product launch */
            AddProductToMyLibrary(objProduct);
        }

        /// <summary>
        /// Prefers ID.mp4 and then ID.mov. If neither exists the path keeps no extension, the
        /// existence check fails and an unsupported-format message is shown. The product is added
        /// to the library in every case.
        /// </summary>
        private bool LaunchVideo(ExploreProductViewModel objProduct)
        {
            bool bProductLaunched = true;
            StringBuilder objVideoFile = new StringBuilder();

            objVideoFile.Append(Config.ProductLocalFilePath);
            objVideoFile.Append(objProduct.ID);
            objVideoFile.Append(@"\");
            objVideoFile.Append(objProduct.ID);

            if (File.Exists(objVideoFile.ToString() + CommonUtil.ConcatenateString(".", "mp4")))
                objVideoFile.Append(CommonUtil.ConcatenateString(".", "mp4"));
            else if (File.Exists(objVideoFile.ToString() + CommonUtil.ConcatenateString(".", "mov")))
                objVideoFile.Append(CommonUtil.ConcatenateString(".", "mov"));

            if (File.Exists(objVideoFile.ToString()))
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility = false;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.NotificationVisibility = false;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AdminButtonVisible = false;

                // Decrypts the found file, giving the URL the browser uses for mp4; the mov path
                // opens through VideoManager with the key instead.
                string strURL = SecurityVM.Instance.CreateDecryptedFile(objVideoFile.ToString(), objProduct.Key, objProduct.IsRedownloaded);
                objProduct.IsRedownloaded = false;
                objProduct.IsArchived = false;
                string ext = Path.GetExtension(objVideoFile.ToString());

                // A mov launch reports its own success, which decides whether MoveProducts
                // reorders the shelf.
                if (ext.Contains("mov"))
                    bProductLaunched = evranex.com.magic.vm.externalComponents.VideoManager.Instance.Open(objProduct.ID, objProduct.Name, objProduct.Key);
                else if (ext.Contains("mp4"))
                    evranex.com.magic.vm.externalComponents.InternalBrowserManager.Instance.NavigateToURL(strURL);
            }
            else
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("UNSUPPORTED_VIDEO_FORMAT"));
            }
            /* Add product in my library on product launch */
            AddProductToMyLibrary(objProduct);
            return bProductLaunched;
        }

        /// <summary>
        /// Makes sure a launched product appears in the main library list and in the local products
        /// table. When the table has no row yet, the product is inserted and marked downloaded and
        /// unzipped so that later lookups treat it as local.
        /// </summary>
        private void AddProductToMyLibrary(ExploreProductViewModel objProduct)
        {
            if (objProduct != null)
            {
                if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == objProduct.ID) == null)
                    ProductsViewModel.Instance.AddProduct(objProduct.Product);

                if (!IsProductExistInProductsInDB(objProduct.ID))
                {
                    DatabaseManager.Instance.Add(objProduct.Product);
                    DatabaseManager.Instance.UpdateIsProductDownloaded(objProduct.ID, "YES", 1, 1, null);
                    DatabaseManager.Instance.UpdateIsProductUpzipped(objProduct.ID, "YES", string.Empty);
                }
            }
        }

        /// <summary>
        /// True when FetchProductInfo returns at least one row in its first table. An empty ID or
        /// any exception gives false, and an exception is also logged.
        /// </summary>
        public bool IsProductExistInProductsInDB(string productId)
        {
            bool isExist = false;
            try
            {
                if (!string.IsNullOrEmpty(productId))
                {
                    DataSet downloadedProductsInfo = DatabaseManager.Instance.FetchProductInfo(productId);

                    if (downloadedProductsInfo != null && downloadedProductsInfo.Tables.Count > 0 && downloadedProductsInfo.Tables[0].Rows.Count > 0)
                    {
                        isExist = true;
                    }
                }
            }
            catch (Exception x)
            {
                isExist = false;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel :: IsProductExistInProductsInDB() " + x.Message, x.StackTrace, Config.WriteLog);
            }
            return isExist;
        }

        /// <summary>
        /// Shows only the my-resource items whose Parent is parentID, collapses everything else,
        /// then switches the toolbar to folder mode. Other items are never shown by this method.
        /// With no such children, the current visibility is left unchanged and a message is
        /// shown.
        /// </summary>
        public void ShowChildProduct(string parentID)
        {
            if (_objAllProducts != null && _objAllProducts.Count > 0)
            {
                List<ExploreProductViewModel> objChildProducts = _objAllProducts.ToList<ExploreProductViewModel>().FindAll(objProduct => (objProduct.ResourceType == ResourceType.MY_RESOURCE && objProduct.Parent == parentID));
                if (objChildProducts != null && objChildProducts.Count > 0)
                {
                    foreach (ExploreProductViewModel objProduct in _objAllProducts)
                    {
                        // AllowVisibilityChange is set before Visible so that the product accepts
                        // the new visibility.
                        objProduct.AllowVisibilityChange = true;
                        if (CheckChildProduct(objChildProducts, objProduct))
                            objProduct.Visible = Visibility.Visible;
                        else
                            objProduct.Visible = Visibility.Collapsed;
                    }

                    FolderViewVisibility();
                }
                else
                {
                    MessageBox.Show(CommonUtil.GetActualText("CONTENT_NOT_AVAILABLE_TEXT"));
                }
            }
        }

        /// <summary>
        /// Linear search by ID in the list of child products.
        /// </summary>
        private bool CheckChildProduct(List<ExploreProductViewModel> objListTemp, ExploreProductViewModel objProduct)
        {
            bool isMatch = false;
            if (objListTemp.FirstOrDefault(x => x.ID == objProduct.ID) != null)
                isMatch = true;
            return isMatch;
        }

        /// <summary>
        /// Goes up one folder level. A folder with a parent shows the parent's children; a
        /// top-level folder clears the folder state, brings back the explore view and reruns the
        /// filters from VIEW_FILTER. Nothing happens outside folder view or when the folder ID is
        /// no longer on the shelf.
        /// </summary>
        public void GetProductsOnBackToLibrary()
        {
            if (!string.IsNullOrEmpty(this.CurrentFolderProductId))
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ExploreProductViewModel objProduct = _objAllProducts.ToList<ExploreProductViewModel>().Find(x => x.ID == this.CurrentFolderProductId);
                    if (objProduct != null)
                    {
                        if (!string.IsNullOrEmpty(objProduct.Parent))
                            ShowChildProduct(objProduct.Parent);
                        else
                        {
                            this.CurrentFolderProductId = string.Empty;
                            ExploreViewVisibility();
                            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return path from the book info view, used only while in folder view with the
        /// my-resources back button showing. A product with a parent shows the parent's children, a
        /// top-level folder shows its own children, and any other top-level product returns to the
        /// library. Outside folder view it always returns to the library view.
        /// </summary>
        public void GetProductsOnBackToLibraryByBookInfo()
        {
            if (!string.IsNullOrEmpty(this.CurrentFolderProductId) && evranex.com.magic.config.ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility == true)
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ExploreProductViewModel objProduct = _objAllProducts.ToList<ExploreProductViewModel>().Find(x => x.ID == this.CurrentFolderProductId);
                    if (objProduct != null)
                    {
                        if (!string.IsNullOrEmpty(objProduct.Parent))
                            ShowChildProduct(objProduct.Parent);
                        else
                        {
                            if (objProduct.Type == evranex.com.magic.enums.ProductType.FOLDER)
                                ShowChildProduct(objProduct.ID);
                            else
                            {
                                this.CurrentFolderProductId = string.Empty;
                                LibraryViewVisibility();
                                UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                            }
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

        /// <summary>
        /// Same folder logic as GetProductsOnBackToLibraryByBookInfo, but outside folder view it
        /// does nothing instead of refreshing the library.
        /// </summary>
        public void GetProductsOnArchieve()
        {
            if (!string.IsNullOrEmpty(this.CurrentFolderProductId) && evranex.com.magic.config.ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility == true)
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ExploreProductViewModel objProduct = _objAllProducts.ToList<ExploreProductViewModel>().Find(x => x.ID == this.CurrentFolderProductId);
                    if (objProduct != null)
                    {
                        if (!string.IsNullOrEmpty(objProduct.Parent))
                            ShowChildProduct(objProduct.Parent);
                        else
                        {
                            if (objProduct.Type == evranex.com.magic.enums.ProductType.FOLDER)
                                ShowChildProduct(objProduct.ID);
                            else
                            {
                                this.CurrentFolderProductId = string.Empty;
                                LibraryViewVisibility();
                                UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same branching as GetProductsOnBackToLibraryByBookInfo, run after a download completes
        /// so the shelf returns to the right folder or to the library.
        /// </summary>
        public void GetProductsOnDownloadCompleted()
        {
            if (!string.IsNullOrEmpty(this.CurrentFolderProductId) && evranex.com.magic.config.ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility == true)
            {
                if (_objAllProducts != null && _objAllProducts.Count > 0)
                {
                    ExploreProductViewModel objProduct = _objAllProducts.ToList<ExploreProductViewModel>().Find(x => x.ID == this.CurrentFolderProductId);
                    if (objProduct != null)
                    {
                        if (!string.IsNullOrEmpty(objProduct.Parent))
                            ShowChildProduct(objProduct.Parent);
                        else
                        {
                            if (objProduct.Type == evranex.com.magic.enums.ProductType.FOLDER)
                                ShowChildProduct(objProduct.ID);
                            else
                            {
                                this.CurrentFolderProductId = string.Empty;
                                LibraryViewVisibility();
                                UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
                            }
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

        /// <summary>
        /// Audio, external resource, both link types and LTI tools get dedicated subclasses; every
        /// other type uses the base view model.
        /// </summary>
        private ExploreProductViewModel GetActualExploreProductViewModel(Product objProductInfo)
        {
            switch (objProductInfo.Type)
            {
                case ProductType.AUDIO:
                    return new ExploreAudioProductViewModel(objProductInfo);
                case ProductType.EXT_RESOURCE:
                    return new ExploreExternalResourceProductViewModel(objProductInfo);
                case ProductType.WEB_LINK:
                case ProductType.LINK:
                    return new ExploreLinkTypeProductViewModel(objProductInfo);
                case ProductType.LTI_TOOL:
                    return new ExploreLTIToolProductViewModel(objProductInfo);
                default:
                    return new ExploreProductViewModel(objProductInfo);
            }
        }

        /// <summary>
        /// Method to send products launching event
        /// </summary>
        private void SendProductLaunchingEvent()
        {
            // Raises ProductLaunching with this view model as sender.
            ProductLaunching?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Method to get instance of reader component supplied with a product
        /// </summary>
        /// <param name="objProduct">Product for which to get the reader component instance</param>
        /// <returns>Reader component instance supplied with the product</returns>
        private BaseReaderManager GetLauncher(ExploreProductViewModel objProduct)
        {
            // Only books have a reader component; every other type gets null.
            if (objProduct.Type == ProductType.BOOK)
                return evranex.com.magic.vm.externalComponents.MReadManager.Instance;
            return null;
        }

        /// <summary>
        /// Puts the first collection back, clears the selection when there is search text, then
        /// reruns the filter pass from VIEW_FILTER.
        /// </summary>
        private void OnSearchClick()
        {
            CollectionsViewModel.Instance.CollectionSelected(CollectionsViewModel.Instance.CollectionItems.First(), false);
            if (!string.IsNullOrEmpty(SearchText))
            {
                DeselectAll();
            }

            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }
        private void OnSearchCancel()
        {
            CollectionsViewModel.Instance.CollectionSelected(CollectionsViewModel.Instance.CollectionItems.First(), false);
            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }


        /// <summary>
        /// Only narrows the shelf: products that are visible and do not match are collapsed, and
        /// collapsed products are never shown. A pass that sets the base visibility has to run
        /// first.
        /// </summary>
        public void SearchProduct()
        {
            foreach (ExploreProductViewModel objProduct in _objAllProducts)
            {
                objProduct.AllowVisibilityChange = true;
                if (objProduct.Visible == Visibility.Visible)
                {
                    if (DoesProductQualifySearchCriteria(objProduct))
                        objProduct.Visible = Visibility.Visible;
                    else
                        objProduct.Visible = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Case-insensitive substring match on author, name, description, both ISBNs and keywords;
        /// for example "rob" matches an author "Roberts". An empty search text matches everything.
        /// All six fields and SearchText must be non-null.
        /// </summary>
        private bool DoesProductQualifySearchCriteria(ExploreProductViewModel objProduct)
        {
            string searchText = SearchText.ToLower();
            if (objProduct.Author.ToLower().Contains(searchText)
                || objProduct.Name.ToLower().Contains(searchText)
                || objProduct.Description.ToLower().Contains(searchText)
                || objProduct.ISBN13.ToLower().Contains(searchText)
                || objProduct.ISBN10.ToLower().Contains(searchText)
                || objProduct.KeyWords.ToLower().Contains(searchText))
                return true;
            return false;
        }

        private void OnFavoriteClick()
        {
            DeselectAndUpdateView();
        }

        /// <summary>
        /// Narrows the visible products to favourites; it hides but never reveals.
        /// </summary>
        public void FavoriteProduct()
        {
            foreach (ExploreProductViewModel objProduct in _objAllProducts)
            {
                objProduct.AllowVisibilityChange = true;
                if (objProduct.Visible == Visibility.Visible)
                {
                    if (IsFavouriteProduct(objProduct))
                        objProduct.Visible = Visibility.Visible;
                    else
                        objProduct.Visible = Visibility.Collapsed;
                }
            }
        }

        private bool IsFavouriteProduct(ExploreProductViewModel objProduct)
        {
            return (objProduct.Favourite);
        }

        private void OnAssignedClick()
        {
            DeselectAndUpdateView();
        }

        /// <summary>
        /// Deselection is skipped when there is no collection; the filter pass runs either way.
        /// </summary>
        private void DeselectAndUpdateView()
        {
            if (_objAllProducts != null)
            {
                DeselectAll();
            }

            UpdateView(ViewUpdateBeginPoint.VIEW_FILTER);
        }

        /// <summary>
        /// Narrows the visible products to assigned ones; it hides but never reveals.
        /// </summary>
        public void AssignedProduct()
        {
            foreach (ExploreProductViewModel objProduct in _objAllProducts)
            {
                objProduct.AllowVisibilityChange = true;
                if (objProduct.Visible == Visibility.Visible)
                {
                    if (IsAssignedProduct(objProduct))
                        objProduct.Visible = Visibility.Visible;
                    else
                        objProduct.Visible = Visibility.Collapsed;
                }
            }
        }

        private bool IsAssignedProduct(ExploreProductViewModel objProduct)
        {
            return (objProduct.Assigned);
        }

        private void OnExploreLibraryClick()
        {
            DeselectAndUpdateView();
        }

        /// <summary>
        /// Narrows the visible products to those linked to the user: assigned, favourite, or in any
        /// download or processing state.
        /// </summary>
        public void ExploreLibraryProduct()
        {
            foreach (ExploreProductViewModel objProduct in _objAllProducts)
            {
                objProduct.AllowVisibilityChange = true;
                if (objProduct.Visible == Visibility.Visible)
                {
                    if (IsExploreLibraryProduct(objProduct))
                        objProduct.Visible = Visibility.Visible;
                    else
                        objProduct.Visible = Visibility.Collapsed;
                }
            }
        }

        private bool IsExploreLibraryProduct(ExploreProductViewModel objProduct)
        {
            if (objProduct.Assigned || objProduct.Favourite
                || objProduct.IsDownloaded
                || objProduct.IsDownloading
                || objProduct.IsPaused
                || objProduct.IsPreProcessing
                || objProduct.IsProductExtracted)
                return true;
            else return false;
        }

        /// <summary>
        /// Event handler called when selection state of a product for collection change is changed
        /// </summary>
        private void OnProductSelectionForCollectionMovementChanged(object sender, EventArgs e)
        {
            // Selection changes are counted only while collections are being edited.
            if(CollectionsViewModel.Instance.InEditCollectionsMode)
            {
                if ((sender as ExploreProductViewModel).Selected)
                {
                    _iNumProductsForCollectionMovementSelected++;
                }
                else
                {
                    _iNumProductsForCollectionMovementSelected--;
                }

                // Compares the count plus one with the size of the current collection; for example
                // 4 selected in a collection of 5 gives 5 == 5, so Select None is offered instead
                // of Select All.
                if (_iNumProductsForCollectionMovementSelected + 1 == CollectionsViewModel.Instance.ProductsInCurrentCollection.Count)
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

        /// <summary>
        /// Event handler called when new products are added to the product collection
        /// </summary>
        private void OnProductsAdded(object sender, EventArgs e)
        {
            // After new products arrive, updates NoContent, loads the current scroll window and
            // recalculates the student resources tab.
            TotalVisibleProductsOnShelf();
            LoadUnloadProductViews();
            ShowHideStudentResourcesTab();
        }

        private static void ShowHideStudentResourcesTab()
        {
            // The tab is considered only for the "LEARNER" and "IND_LEARNER" user types; every
            // other type hides it.
            string dUserType = LoginVM.Instance.UserTypeInJSON;
            if (dUserType == "LEARNER" || dUserType == "IND_LEARNER")
            {
                // Shown only when class and my resources are both visible, no sync is running and
                // the current explore tab is "library"; it then opens with class resources
                // selected.
                if (ComponentVisibilityManager.Instance.ClassResourceVisibility == true && ComponentVisibilityManager.Instance.MyResourceVisibility == true && SyncVM.Instance.SyncFlag == false && evranex.com.magic.config.Config.ExploreCurrentTab.ToLower() == "library")
                {
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.StudentResourceTabVisibility = true;
                    StudentResourceTabVM.Instance.SharedReourceSelected = false;
                    StudentResourceTabVM.Instance.ClassReourceSelected = true;
                }
                else
                {
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                }
            }
            else
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
            }
        }

        /// <summary>
        /// Method to update the visible products number
        /// </summary>
        private void TotalVisibleProductsOnShelf()
        {
            // Collapses every CONTENT_TIER_REPOS product and notes whether anything else is
            // visible. NoContent is updated only when the shelf has products, so an empty shelf
            // keeps its previous value.
            bool isAtleastOneProductVisible = false;
            foreach (ExploreProductViewModel product in _objAllProducts)
            {
                if (product.Type.Equals(ProductType.CONTENT_TIER_REPOS))
                {
                    product.Visible = Visibility.Collapsed;
                }
                else if (product.Visible == Visibility.Visible)
                {
                    isAtleastOneProductVisible = true;
                }
            }

            if (_objAllProducts.Any())
            {
                if (!isAtleastOneProductVisible)
                    NoContent=true;
                else
                    NoContent=false;
            }
        }

        /// <summary>
        /// Marks visible products inside the scroll window for loading. Each hidden product moves
        /// the window forward by one, so the window counts visible items: with 0..50 and the first
        /// three items hidden, items 3..53 load. This method only sets Load to true and never
        /// resets it.
        /// </summary>
        private void LoadUnloadProductViews()
        {
            int iStartCount = StartIndex;
            int iEndCount = EndIndex;


            for (int iCounter = 0; iCounter < Products.Count; iCounter++)
            {
                ExploreProductViewModel objProduct = Products[iCounter];
                if (objProduct.Visible == Visibility.Visible)
                {
                    if (iCounter >= iStartCount && iCounter <= iEndCount)
                        objProduct.Load = true;
                }
                else
                {
                    iStartCount++;
                    iEndCount++;
                }
            }
        }

        /// <summary>
        /// Method to handle CheckForContentThemeDownload event
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">EventArgs</param>
        private void CheckForProductThemeDownload(object sender, EventArgs e)
        {
            // Runs only online and outside a sync: downloaded books that are not yet themed get
            // the finalizing message and a theme check.
            if (evranex.com.utils.Network.IsAvailable && !SyncVM.Instance.SyncFlag)
            {
                foreach (ExploreProductViewModel objProduct in Products)
                {
                    if (objProduct.Type.Equals(ProductType.BOOK) && objProduct.IsDownloaded && !objProduct.ProductPath.ToLower().Equals("themed"))
                    {
                        objProduct.PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                        objProduct.ValidateAndDownloadReaderTheme();
                    }
                }
            }
        }

        /// <summary>
        /// Collapses every product.
        /// </summary>
        public void HideProduct()
        {
            foreach (ExploreProductViewModel objProduct in _objAllProducts)
            {
                objProduct.AllowVisibilityChange = true;
                objProduct.Visible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the toolbar and library to normal when the book info view is not showing. The
        /// filter panel state saved by FolderViewVisibility is put back, and search and sorting are
        /// switched on only if folder view switched them off.
        /// </summary>
        private void LibraryViewVisibility()
        {
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.ExploreBookInfoVisibility == false)
            {
                UpdateVisibilities();
                evranex.com.magic.config.ComponentVisibilityManager.Instance.UserInfoVisibility = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.LibraryVisibility = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.LogoVisibility = true;
                FiltersViewModel.Instance.FilterViewVisibility = IsFilterViewVisible;
                FiltersViewModel.Instance.FilterCloseBtnVisibility = IsFilterViewVisible;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.FilterVisibility = true;
                if (Search_check == false)
                {
                    Search_check = true;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.SearchVisible = true;
                }
                if (Sort_check == false)
                {
                    Sort_check = true;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.SortingVisibility = true;
                }
                evranex.com.magic.config.ComponentVisibilityManager.Instance.FilterButtonsScrollBarVisibility = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;
            }
        }

        private void UpdateVisibilities()
        {
            // The teacher notification button is for user types other than learner and the two
            // admin types.
            if (Teach_Noti_Check == false && !LoginVM.Instance.UserTypeInJSON.Equals("LEARNER") && !LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN"))
            {
                
                evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = true;
             
            }
            // Sync is shown the first time and after each folder view.
            if (Sync_Check == false)
            {
                Sync_Check = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility = true;
            }
            // The assessment button is for user types other than the teacher and admin types.
            if (Assessment_Check == false && !LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER") && !LoginVM.Instance.UserTypeInJSON.Equals("SCHOOL_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("DISTRICT_ADMIN") && !LoginVM.Instance.UserTypeInJSON.Equals("TEACHER"))
            {
                Assessment_Check = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = true;
            }
            // The admin button is for every user type except "LEARNER".
            if (admin_check == false && !LoginVM.Instance.UserTypeInJSON.Equals("LEARNER"))
            {
                admin_check = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AdminButtonVisible = true;
            }
        }

        /// <summary>
        /// Same steps as LibraryViewVisibility, but it shows the explore view instead of the
        /// library view.
        /// </summary>
        private void ExploreViewVisibility()
        {
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.ExploreBookInfoVisibility == false)
            {
                UpdateVisibilities();
                evranex.com.magic.config.ComponentVisibilityManager.Instance.UserInfoVisibility = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.ExploreViewVisibility = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.LogoVisibility = true;
                FiltersViewModel.Instance.FilterViewVisibility = IsFilterViewVisible;
                FiltersViewModel.Instance.FilterCloseBtnVisibility = IsFilterViewVisible;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.FilterVisibility = true;
                if (Search_check == false)
                {
                    Search_check = true;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.SearchVisible = true;
                }
                if (Sort_check == false)
                {
                    Sort_check = true;
                    evranex.com.magic.config.ComponentVisibilityManager.Instance.SortingVisibility = true;
                }
                evranex.com.magic.config.ComponentVisibilityManager.Instance.FilterButtonsScrollBarVisibility = true;
                evranex.com.magic.config.ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = false;

            }
        }

        /// <summary>
        /// Enters folder view: hides the toolbar elements and clears the matching one-shot flags so
        /// the library and explore views switch them on again later. Then it shows the my-resources
        /// back button.
        /// </summary>
        private void FolderViewVisibility()
        {
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.AdminButtonVisible == true)
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AdminButtonVisible = false;
                admin_check = false;
            }
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility == true)
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
                Teach_Noti_Check = false;
            }
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility == true)
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.SyncVisibility = false;
                Sync_Check = false;
            }
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility == true)
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                Assessment_Check = false;
            }
            evranex.com.magic.config.ComponentVisibilityManager.Instance.UserInfoVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.LogoVisibility = false;
            // The filter panel state is saved before it is hidden on the next line; in the other
            // order the saved value would always be false.
            IsFilterViewVisible = FiltersViewModel.Instance.FilterViewVisibility;
            FiltersViewModel.Instance.FilterViewVisibility = false;
            FiltersViewModel.Instance.FilterCloseBtnVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.FilterVisibility = false;
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.SearchVisible == true)
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.SearchVisible = false;
                Search_check = false;
            }
            if (evranex.com.magic.config.ComponentVisibilityManager.Instance.SortingVisibility == true)
            {
                evranex.com.magic.config.ComponentVisibilityManager.Instance.SortingVisibility = false;
                Sort_check = false;
            }
            evranex.com.magic.config.ComponentVisibilityManager.Instance.FilterButtonsScrollBarVisibility = false;
            evranex.com.magic.config.ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility = true;
        }

        /// <summary>
        /// Shows a wait popup, subscribes OnExploreProductsInfoRecieved and asks the service for a
        /// page of products with the current token and user name. The reply is handled in that
        /// handler.
        /// </summary>
        public void GetExploreProducts(int offset, int limit,
            string searchText, string exploreCurrentTab, string subTab, UserFilter[] userFilters,
            string orderBy, string productIds, bool notPersistUserFilter)
        {
            MainViewModel.Instance.PopupManager.PopupMessage = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
            PopupViewModel.Instance.DisplayMessagePopup = true;
            PopupViewModel.Instance.ShowAnimation = true;
            ServiceManager.Instance.OnExploreProductsInfoReceived += new EventHandler(OnExploreProductsInfoRecieved);
            ServiceManager.Instance.GetExploreProducts(offset, limit, searchText, exploreCurrentTab, subTab, LoginVM.Instance.Token, userFilters, orderBy, productIds, false, LoginVM.Instance.UserName);
        }

        /// <summary>
        /// Gets the Explore product based on the corresponding filters set by the user
        /// </summary>
        /// <param name="offset">Offset count of the product</param>
        /// <param name="limit">Maximum number of product to be fetched</param>
        /// <param name="searchText">Search Text parameters used in the lookup</param>
        /// <param name="exploreCurrentTab">Library,Net Grade,Assessment</param>
        /// <param name="subTab">Library=MyResource, NetResource, Featured, All, NetDownloaded,NetNotDownloaded,CLass</param>
        /// <param name="userFilters">The Filter value and filter type used to filter the data</param>
        /// <param name="orderBy">The order by clause used to order the collection for specific field and order - Asc or Desc</param>
        /// <param name="productIds">Comma seperated product Ids, used in case of filtering for Library and my resources</param>
        /// <param name="notPersistUserFilter">Flag to store the applied filter</param>
        public void GetFilterExploreProducts(int offset, int limit, string searchText, string exploreCurrentTab, string subTab, UserFilter[] userFilters, string orderBy, string productIds, bool notPersistUserFilter)
        {
            // Passes every argument through to GetExploreProducts.
            GetExploreProducts(offset, limit, searchText, exploreCurrentTab, subTab, userFilters, orderBy, productIds, false);
        }

        /// <summary>
        /// Event Handler for the GetExploreProduct Service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExploreProductsInfoRecieved(object sender, EventArgs e)
        {
            // Unsubscribes first so that one request leads to one handling, then hides both popups
            // and raises FilterProductsInfo.
            ServiceManager.Instance.OnExploreProductsInfoReceived -= new EventHandler(OnExploreProductsInfoRecieved);
            MainViewModel.Instance.PopupManager.PopupMessage = string.Empty;
            MainViewModel.Instance.PopupManager.DisplayMessagePopup = false;
            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.ShowAnimation = false;
            FilterProductsInfo?.Invoke(null, EventArgs.Empty);

        }

        /// <summary>
        /// Reads the stored product ID string for the logged-in user from the first row's
        /// ProductIds column; no row or any error gives an empty string.
        /// </summary>
        public string GetExploreLibraryUserProductIds()
        {
            string productIds = string.Empty;
            try
            {
                DataSet userProductInfo = DatabaseManager.Instance.FetchExploreLibraryUserProductIds(LoginVM.Instance.UserInfo.LoginID);

                if (userProductInfo != null && userProductInfo.Tables != null && userProductInfo.Tables.Count > 0 && userProductInfo.Tables[0].Rows.Count > 0)
                {
                    productIds = Convert.ToString(userProductInfo.Tables[0].Rows[0]["ProductIds"]);
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreExploreProductsViewModel: GetExploreLibraryUserProductIds() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
            return productIds;
        }

        /// <summary>
        /// Fetches product rows for the given ID string; an error is logged and gives null.
        /// </summary>
        public DataSet GetExploreLibraryUserProducts(string productIds)
        {
            DataSet userProductInfo;
            try
            {
                userProductInfo = DatabaseManager.Instance.FetchProductInfo(productIds);
            }
            catch (Exception exp)
            {
                userProductInfo = null;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreExploreProductsViewModel: GetExploreLibraryUserProductIds() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }

            return userProductInfo;
        }

        /// <summary>
        /// Loads rows for the given IDs and turns them into shelf products; a failure of the fetch
        /// itself is not caught here.
        /// </summary>
        public void LoadExploreLibraryProducts(string productsIds)
        {
            DataSet ds = DatabaseManager.Instance.FetchProductInfo(productsIds);
            ProcessProductsInfoFromDatabase(ds);
        }

        /// <summary>
        /// Builds a Product from each row of the "Products" table, decoding most columns with
        /// DecodeData, and adds it through AddProduct, which skips IDs already listed. Each row has
        /// its own try, so one bad row is logged and skipped while the rest still load.
        /// </summary>
        protected void ProcessProductsInfoFromDatabase(DataSet ds)
        {
            foreach (DataRow objRow in ds.Tables["Products"].Rows)
            {
                if (objRow["PRODUCTID"] != null)
                {
                    try
                    {
                        Product objProduct = new Product
                        {
                            ID = objRow["PRODUCTID"].ToString(),
                            Name = (DecodeData(objRow["Title"].ToString()).Replace("''", "'"))
                        };

                        objProduct.Author = (DecodeData(objRow["Author"].ToString()).Replace("''", "'"));
                        objProduct.ListImagePath = DecodeData(objRow["ListThumbnailPath"].ToString());
                        objProduct.GridImagePath = DecodeData(objRow["GridThumbnailPath"].ToString());
                        // Thumbnail sizes must decode to integers; any other text throws and the
                        // row is skipped.
                        objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objRow["ThumbnailHeight"].ToString()));
                        objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objRow["ThumbnailWidth"].ToString()));
                        objProduct.Description = (DecodeData(objRow["MetaData"].ToString()).Replace("''", "'"));
                        objProduct.ISBN10 = DecodeData(objRow["ISBN10"].ToString());
                        objProduct.ISBN13 = DecodeData(objRow["ISBN13"].ToString());
                        objProduct.ReadingLevel = (DecodeData(objRow["ReadingLevel"].ToString()).Replace("''", "'"));
                        // The reading level is shown only when it has visible text.
                        objProduct.ShowReadingLevelInfo = !string.IsNullOrEmpty(objProduct.ReadingLevel) && objProduct.ReadingLevel.Trim() != String.Empty;

                        objProduct.UDID = DecodeData(objRow["UDID"].ToString());
                        objProduct.ProductServerPath = DecodeData(objRow["ProductServerPath"].ToString());
                        objProduct.RenderMetadata = DecodeData(objRow["RenderMetadata"].ToString());
                        objProduct.IsDownloaded = (objRow["isProductDownloaded"].ToString().ToLower() == "yes");
                        objProduct.IsProductExtracted = (objRow["isProductExtracted"].ToString().ToLower() == "yes");
                        objProduct.ProductPath = DecodeData(objRow["ProductPath"].ToString());
                        // Same menu rule as UpdateDownloadStatus: the path must be unzipped or
                        // themed.
                        objProduct.ProductMenuVisibility = (DecodeData(objRow["ProductPath"].ToString()).ToLower() == "unzipped"
                                                    || DecodeData(objRow["ProductPath"].ToString()).ToLower() == "themed");
                        objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objRow["downloaded"].ToString()));
                        // TotalSize is converted straight from the column, while the downloaded
                        // size above is decoded first.
                        objProduct.TotalSize = Convert.ToDouble(objRow["totalSize"]);
                        // The decoded integer is cast directly to ProductType.
                        objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objRow["ProductType"].ToString()));

                        // Falls back to "0" for both values when the columns cannot be read.
                        UpdateLaunchToolIdAndType(objProduct, objRow);

                        // The password-update option appears only for external resources whose
                        // launch tool type is "sso tile", in any case.
                        objProduct.PssUpdatePswdVisibility = (objProduct.Type.Equals(ProductType.EXT_RESOURCE) && objProduct.LaunchToolType.ToLower().Equals("sso tile"));
                        objProduct.BookInfoAnalyticsVisbility = (objProduct.Type.Equals(ProductType.BOOK) && evranex.com.magic.config.ComponentVisibilityManager.Instance.AnalyticsButtonVisibility);
                        objProduct.BookInfoAnnotationVisbility = (objProduct.Type.Equals(ProductType.BOOK) && evranex.com.magic.config.ComponentVisibilityManager.Instance.AnnotationStatsVisibility);

                        objProduct.ModifiedDate = (DecodeData(objRow["modified_date"].ToString()));

                        // These three flags are always true for products loaded from the database.
                        objProduct.IsArchivable = true;
                        objProduct.ManageSessionData = true;
                        objProduct.CollectionChangable = true;

                        objProduct.SysDate = DecodeData(objRow["SysDate"].ToString());
                        objProduct.SubStartDate = DecodeData(objRow["SubStartDate"].ToString());
                        objProduct.SubExpiryDate = DecodeData(objRow["SubExpiryDate"].ToString());
                        objProduct.Key = DecodeData(objRow["ProductAuth"].ToString());

                        // Sets DownloadedPercentage from the two sizes just read.
                        UpdateDownloadedPercentage(objProduct);


                        objProduct.ProductOrder = objRow["ProductOrder"].ToString();

                        // A stored "True" in any case counts only when content update
                        // notifications are switched on in Config.
                        objProduct.OptionalUpdate = DecodeData(objRow["OptionalUpdate"].ToString()).ToLower() == true.ToString().ToLower() && Config.ContentUpdateNotification == true;
                        objProduct.ForceUpdate = DecodeData(objRow["ForceUpdate"].ToString()).ToLower() == true.ToString().ToLower() && Config.ContentUpdateNotification == true;
                        // Products loaded from the database always get the reader resource file
                        // update type, which GetProductsToArchive checks.
                        objProduct.UpdateType = ContentUpdateType.READER_RESOURCE_FILE;
                        objProduct.Version = objRow["Version"].ToString();
                        objProduct.KeyWords = DecodeData(objRow["KeyWords"].ToString());


                        // The theme version comes from the theme table, or "0" when it is missing;
                        // see FetchReaderThemeVersion.
                        objProduct.ReaderThemeID = objRow["ReaderThemeID"].ToString();
                        DataSet objReaderThemeData = DatabaseManager.Instance.FetchReaderThemeInfo(objProduct.ReaderThemeID);
                        FetchReaderThemeVersion(objReaderThemeData, objProduct);

                        // Loads the product's filter name and range pairs used by the filter
                        // views.
                        DataSet objProductFilterData = DatabaseManager.Instance.FetchProductFilterInfo(objProduct.ID, "");
                        FetchProductFilter(objProductFilterData, objProduct);


                        FetchResourceType(objRow, objProduct);
                        objProduct.ThumbnailVersion = objRow["ThumbnailVersion"].ToString();
                        objProduct.Parent = objRow["Parent"].ToString();
                        // Favourite and Assigned are read straight from their columns without
                        // decoding.
                        objProduct.Favourite = Convert.ToBoolean(objRow["Favourite"]);
                        objProduct.Assigned = Convert.ToBoolean(objRow["Assigned"]);

                        // The catalogue fields below are decoded with DatabaseManager's decoder
                        // rather than the security-based DecodeData above.
                        objProduct.Genre = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Genre"]));
                        objProduct.LexileLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["LexileLevel"]));
                        objProduct.GuidedReadingLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GuidedReadingLevel"]));
                        objProduct.Language = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Language"]));
                        objProduct.GradeFrom = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeFrom"]));
                        objProduct.GradeTo = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeTo"]));
                        objProduct.GradeLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeLevel"]));
                        objProduct.BookType = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["BookType"]));
                        // Goes through the singleton's AddProduct, which filters external
                        // resources and skips IDs already listed.
                        _objInstance.AddProduct(objProduct);
                    }
                    catch (Exception x)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ExploreExploreProductsViewModel :: ProcessProductsInfoFromDatabase() " + x.Message, x.StackTrace, Config.WriteLog);
                    }
                }
            }
        }

        /// <summary>
        /// Percentage is the floor of the ratio times 100, for example 45 of 200 gives 22. A zero
        /// total gives 0, and a negative total leaves the percentage unchanged.
        /// </summary>
        private void UpdateDownloadedPercentage(Product objProduct)
        {
            if (objProduct.TotalSize > 0)
            {
                objProduct.DownloadedPercentage = Convert.ToInt32(Math.Floor((objProduct.DownloadedSize / objProduct.TotalSize) * 100));
            }
            else if (objProduct.TotalSize == 0)
            {
                objProduct.DownloadedPercentage = 0;
            }
        }

        /// <summary>
        /// Reading a column that the row does not have throws, and both values then fall back to
        /// "0".
        /// </summary>
        private void UpdateLaunchToolIdAndType(Product objProduct, DataRow objRow)
        {
            try
            {
                objProduct.LaunchToolId = DecodeData(objRow["LaunchToolId"].ToString());
                objProduct.LaunchToolType = DecodeData(objRow["LaunchToolType"].ToString());
            }
            catch (Exception)
            {
                objProduct.LaunchToolId = "0";
                objProduct.LaunchToolType = "0";
            }
        }

        /// <summary>
        /// Takes the trimmed version from the first theme row; a null DataSet or an empty table
        /// gives "0".
        /// </summary>
        private void FetchReaderThemeVersion(DataSet objDataSet, Product objProduct)
        {
            if (objDataSet != null)
            {
                if (objDataSet.Tables["ReaderThemeInfo"].Rows.Count > 0)
                    objProduct.ReaderThemeVersion = objDataSet.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Trim();
                else
                    objProduct.ReaderThemeVersion = "0";
            }
            else
                objProduct.ReaderThemeVersion = "0";
        }

        /// <summary>
        /// Replaces the product's filter list with the rows of the "ProductFilters" table; a null
        /// DataSet leaves the existing list unchanged.
        /// </summary>
        private void FetchProductFilter(DataSet objDataSet, Product objProduct)
        {
            if (objDataSet != null)
            {
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (var row in objDataSet.Tables["ProductFilters"].Rows)
                {
                    ProductFilters obj = new ProductFilters(((System.Data.DataRow)row)["FilterName"].ToString(), ((System.Data.DataRow)row)["FilterRange"].ToString());
                    objProduct.ListProductFilters.Add(obj);
                }
            }
        }


        /// <summary>
        /// Compares the decoded text with the enum names; text that matches none leaves
        /// ResourceType at its current value.
        /// </summary>
        private void FetchResourceType(DataRow objRow, Product objProduct)
        {
            if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.TEACHER_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.TEACHER_RESOURCE;
            }
            else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.CLASS_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.CLASS_RESOURCE;
            }
            else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.MY_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.MY_RESOURCE;
            }
        }

        /// <summary>
        /// Refreshes the downloaded and extracted flags on the given view model from its first
        /// database row and returns the same object; no row leaves it unchanged.
        /// </summary>
        public ExploreProductViewModel UpdateDownloadedProduct(ExploreProductViewModel pvm, string productId)
        {
            DataSet ds=GetExploreLibraryUserProducts(productId);
            if (ds !=null && ds.Tables.Count>0 && ds.Tables[0].Rows.Count>0)
            {
                var row = ds.Tables[0].Rows[0];
                if (row != null)
                {
                    pvm.IsDownloaded = (row["isProductDownloaded"].ToString().ToLower() == "yes");
                    pvm.IsProductExtracted = (row["isProductExtracted"].ToString().ToLower() == "yes");
                }
            }
            return pvm;
        }

        /// <summary>
        /// Inserts or updates the logged-in user's record for the product with its downloaded,
        /// assigned and favourite flags. A null product or empty login ID does nothing, and errors
        /// are logged.
        /// </summary>
        public void AddUpdateExploreUserProductInfo(Product objProduct)
        {
            try
            {
                string loginId = LoginVM.Instance.UserInfo.LoginID;

                if (objProduct != null && !string.IsNullOrEmpty(loginId))
                {
                    if (DatabaseManager.Instance.IsProductExistForUserInExploreProductInfo(loginId, objProduct.ID))
                    {
                        DatabaseManager.Instance.UpdateExploreProductInfo(new ExploreUserProductInfo(loginId, objProduct.ID,
                            objProduct.IsDownloaded, objProduct.Assigned, true, objProduct.Favourite,""));
                    }
                    else
                    {
                        DatabaseManager.Instance.AddExploreProductInfo(new ExploreUserProductInfo(loginId, objProduct.ID,
                            objProduct.IsDownloaded, objProduct.Assigned, true, objProduct.Favourite,""));
                    }
                }
            }
            catch (Exception x)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductsViewModel::AddUpdateExploreUserProductInfo() " + x.Message, x.StackTrace, Config.WriteLog);
            }
        }

        #endregion
    }
}
