/*
 * Wraps one Product record as a bindable view model. Most properties read and write straight
 * through to the record, and many setters also raise change notification and copy the value onto
 * the shared BookInfoViewModel. Clicks go through OnClick or OnClickFromCourseToc, which check the
 * subscription dates and selection mode, then launch, download, pause, or archive the item for an
 * update. A download starts in StartDownload, runs on a worker thread, and reports through
 * DownloadProgressChanged and DownloadCompleted; Unzip then extracts the archive while a reader
 * theme is checked, downloaded and unzipped, and dispatcher timers poll ProductPath until it reads
 * "unzipped" or "themed". Progress state is mirrored by hand into the
 * ProductsDownloadManager.Products entry whose Id equals ID, so both copies must be updated
 * together, and the static events and downloading count are shared by every instance.
 */
using MvvmFoundation.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.vo;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using model.com.magic.model;

using Ionic.Zip;

namespace evranex.com.magic.vm
{
    public partial class ProductViewModel : ObservableObject
    {
        #region PRIVATE_FIELDS_DECLARATIONS
        
        /// <summary>
        /// Command fields start null and are created and cached by their property getters on first
        /// read.
        /// </summary>
        private ICommand _cmdInkPad;
        private ICommand _cmdSelectProduct;
        private ICommand _cmdUpgradeProduct;
        private ICommand _cmdPssUpdatePswd;
        
        /// <summary>
        /// The wrapped record, fixed at construction. Nearly every property delegates to it, so
        /// changes made through the view model are visible to anyone else holding the same Product.
        /// </summary>
        private readonly Product _objProduct;
        private readonly DatabaseManager _objDatabaseManager;
        private readonly ServiceManager _objServiceManager;
        /// <summary>
        /// Static backing for TotalProductsDownloading, so a single count is shared by every
        /// product view model. DownloadCompleted shows its network error messages only when this
        /// count is exactly 1.
        /// </summary>
        private static int _iTotalProductsDownloading;
        /// <summary>
        /// Set only around the low-disk-space message in CheckForLowDiskSpaceMsg; DownloadCompleted
        /// reads it to decide whether to send an Enter keystroke.
        /// </summary>
        private bool _bLowDiskSpaceMessageAppearing;
        /// <summary>
        /// Captured once from Config.ProductLocalFilePath. Paths are built by appending ID and
        /// ".zip" directly to it, with no separator added in this code.
        /// </summary>
        private readonly string _strProductRootPath;
        /// <summary>
        /// Replaced with a new client by DownloadReaderTheme before each theme download;
        /// StartReaderthemeDownload and PauseReaderThemeDownload use whatever instance is current.
        /// </summary>
        private DownloadFileAsyncExtended _objReaderThemeDownloadClient;
        /// <summary>
        /// Reset to false by StartDownload. VerifyRequiredSpace adds the first estimate of a
        /// download to the running total while this is false, and after that only adjusts the total
        /// by differences.
        /// </summary>
        private bool _bRequiredSpaceVerified;
        private bool _bShowLowDiskSpaceMessage;
        /// <summary>
        /// Megabytes this download still needs on the latest progress tick: bytes left to fetch
        /// plus one and a half times the archive size for extraction.
        /// </summary>
        private double _dRequiredSpaceCurrent;
        /// <summary>
        /// Estimate from the previous tick; VerifyRequiredSpace moves the running total by the
        /// change between this and the current estimate, and CheckForLowDiskSpaceMsg subtracts it
        /// when a download ends.
        /// </summary>
        private double _dRequiredSpacePrevious;
        /// <summary>
        /// Running disk requirement in megabytes, compared with free space on every progress tick.
        /// It is an instance field, so it covers only this view model's downloads.
        /// </summary>
        private double _dTotalRequiredSpace;
        /// <summary>
        /// Backing store for ImageSource; unlike most properties, this value is kept on the view
        /// model and not on the Product.
        /// </summary>
        private string imageSource;
        #endregion PRIVATE_FIELDS_DECLARATIONS

        #region EVENT_DECLARATION

        /// <summary>
        /// Raised by OpenProduct with a null sender and this view model in
        /// ObjectDataEventArgs.Data.
        /// </summary>
        public static event EventHandler LaunchProduct;
        /// <summary>
        /// Raised from the DownloadedPercentage setter each time the value becomes 100, after both
        /// update flags have been cleared.
        /// </summary>
        public static event EventHandler ForceUpdateValueChanged;
        /// <summary>
        /// Raised on the dispatcher thread by UpdateThumbnailView, with this view model in
        /// ObjectDataEventArgs.Data, once extraction and theme handling are finished.
        /// </summary>
        public static event EventHandler Download_Completed;
        /// <summary>
        /// Raised with the download's completion arguments when a download ends with an error
        /// message while the course table of contents is open.
        /// </summary>
        public static event EventHandler Download_Error;

        /// <summary>
        /// Receives the download client's progress percentage together with the ID of the product
        /// being downloaded.
        /// </summary>
        public delegate void ProgressChangeDelegate(double percentage, string id);
        public event ProgressChangeDelegate ProgressChanged;
        /// <summary>
        /// Static and raised by the Selected setter with a null sender, so listeners can't tell
        /// which product changed without checking the collection.
        /// </summary>
        public static event EventHandler ProductSelectionChanged;
        /// <summary>
        /// Raised on every assignment to TotalProductsDownloading, even when the value is
        /// unchanged.
        /// </summary>
        public static event EventHandler TotalProductsDownloadingCountChanged;
        /// <summary>
        /// Instance event, raised with this view model as sender through
        /// RaiseProductSelectionForCollectionMovementChangedEvent.
        /// </summary>
        public event EventHandler ProductSelectionForCollectionMovementChanged;
        public delegate void DisplayPreProcessingMessageDelegate(string message, string id);
        /// <summary>
        /// Raised by the PreProcessingMsg setter only while Config.IsCourseTocOpen is true,
        /// carrying the message and this product's ID.
        /// </summary>
        public event DisplayPreProcessingMessageDelegate DisplayPreProcessingMessage;
        #endregion EVENT_DECLARATION

        #region CONSTRUCTOR

        /// <summary>
        /// Each instance gets its own download client; the database and service managers are shared
        /// singletons. The client may later be replaced by PauseDownload with the one stored in the
        /// download manager entry.
        /// </summary>
        public ProductViewModel(Product objProduct)
        {
            _objProduct = objProduct;
            DownloadClient = new DownloadFileAsyncExtended();
            _strProductRootPath = Config.ProductLocalFilePath;
            _objDatabaseManager = DatabaseManager.Instance;
            _objServiceManager = ServiceManager.Instance;     
        }

        #endregion CONSTRUCTOR

        #region PUBLIC_INTERFACES

        #region PUBLIC_PROPERTIES
        public string LibraryType
        {
            get
            {
                return _objProduct.LibraryType;
            }
            set
            {
                _objProduct.LibraryType = value;
            }
        }

        public string MBID
        {
            get
            {
                return _objProduct.MBID;
            }
            set
            {
                _objProduct.MBID = value;
            }
        }

        public string TocID
        {
            get
            {
                return _objProduct.TocID;
            }
            set
            {
                _objProduct.TocID = value;
            }
        }

        /// <summary>
        /// When false, the Visible setter ignores every assignment, which keeps the card at its
        /// current visibility.
        /// </summary>
        public bool AllowVisibilityChange { get; set; } = true;

        /// <summary>
        /// Backing field for Load; it starts true.
        /// </summary>
        private bool _bLoad = true;
        
        /// <summary>
        /// Static, so one count is shared by all product view models; the setter raises
        /// TotalProductsDownloadingCountChanged after each write.
        /// </summary>
        public static int TotalProductsDownloading
        {
            get
            {
                return _iTotalProductsDownloading;
            }
            set
            {
                _iTotalProductsDownloading = value;
                if (TotalProductsDownloadingCountChanged != null)
                    TotalProductsDownloadingCountChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// To download and resume download
        /// </summary>
        public DownloadFileAsyncExtended DownloadClient { get; set; }
       
        /// <summary>
        /// Returns the wrapped record itself, so callers edit the same object this view model reads
        /// from.
        /// </summary>
        public Product Product => _objProduct;

        public string ID
        {
            get
            {
                return _objProduct.ID;
            }
            set
            {
                _objProduct.ID = value;
            }
        }

        public bool ShowAnimation
        {
            get
            {
                return _objProduct.ShowAnimation;
            }
            set
            {
                _objProduct.ShowAnimation = value;
                // BookInfoViewModel is a single shared instance, so whichever product sets this
                // last decides what the book info panel shows.
                BookInfoViewModel.Instance.ShowAnimation = value;
                RaisePropertyChanged("ShowAnimation");
            }
        }
       
        public bool ProductMenuVisibility
        {
            get
            {
                return _objProduct.ProductMenuVisibility;
            }
            set
            {
                _objProduct.ProductMenuVisibility = value;
                RaisePropertyChanged("ProductMenuVisibility");
            }
        }

        public bool BookInfoAnalyticsVisbility
        {
            get
            {
                return _objProduct.BookInfoAnalyticsVisbility;
            }
            private set
            {
                _objProduct.BookInfoAnalyticsVisbility = value;
                RaisePropertyChanged("BookInfoAnalyticsVisbility");
            }
        }

        public bool BookInfoAnnotationVisbility
        {
            get
            {
                return _objProduct.BookInfoAnnotationVisbility;
            }
            private set
            {
                _objProduct.BookInfoAnnotationVisbility = value;
                RaisePropertyChanged("BookInfoAnnotationVisbility");
            }
        }
        
        public string ProductPath
        {
            get
            {
                return _objProduct.ProductPath;
            }
            set
            {
                _objProduct.ProductPath = value;
                RaisePropertyChanged("ProductPath");
            }
        }

        public Visibility Visible
        {
            get
            {
                return _objProduct.Visible;
            }
            set
            {
                // The setter does nothing while AllowVisibilityChange is false, and then raises no
                // notification either.
                if ( AllowVisibilityChange)
                {
                    _objProduct.Visible = value;
                    RaisePropertyChanged("Visible");
                }            
            }
        }

        public string Name
        {
            get
            {
                return _objProduct.Name;
            }
            set
            {
                _objProduct.Name = value;
            }
        }

        public string Author
        {
            get
            {
                return _objProduct.Author;
            }
            set
            {
                _objProduct.Author = value;
            }
        }

        public string Description
        {
            get
            {
                return _objProduct.Description;
            }
            set
            {
                _objProduct.Description = value;
            }
        }

        public string ListImagePath
        {
            get
            {
                return _objProduct.ListImagePath;
            }
            set
            {
                _objProduct.ListImagePath = value;
            }
        }

        public string GridImagePath
        {
            get
            {
                return _objProduct.GridImagePath;
            }
            set
            {
                _objProduct.GridImagePath = value;
            }
        }

        public string ProductServerPath
        {
            get
            {
                return _objProduct.ProductServerPath;
            }
            set
            {
                _objProduct.ProductServerPath = value;
            }
        }

        public string ReadingLevel
        {
            get
            {
                return _objProduct.ReadingLevel;
            }
            set
            {
                _objProduct.ReadingLevel = value;
            }
        }

        public string ISBN10
        {
            get
            {
                return _objProduct.ISBN10;
            }
            set
            {
                _objProduct.ISBN10 = value;
            }
        }

        public string ISBN13
        {
            get
            {
                return _objProduct.ISBN13;
            }
            set
            {
                _objProduct.ISBN13 = value;
            }
        }

        public ProductType Type
        {
            get
            {
                return _objProduct.Type;
            }
            set
            {
                _objProduct.Type = value;
            }
        }

        public string LaunchToolId
        {
            get
            {
                return _objProduct.LaunchToolId;
            }
            set
            {
                _objProduct.LaunchToolId = value;
            }
        }

        public string LaunchToolType
        {
            get
            {
                return _objProduct.LaunchToolType;
            }
            set
            {
                _objProduct.LaunchToolType = value;
            }
        }

        public bool PssUpdatePswdVisibility
        {
            get
            {
                return _objProduct.PssUpdatePswdVisibility;
            }
            set
            {
                _objProduct.PssUpdatePswdVisibility = value;
            }
        }

        public string UDID
        {
            get
            {
                return _objProduct.UDID;
            }
            set
            {
                _objProduct.UDID = value;
            }
        }

        /// <summary>
        /// Read-only; this is the root captured from Config in the constructor, not a per-product
        /// folder.
        /// </summary>
        public string ProductRootDirectory
        {
            get
            {
                return _strProductRootPath;
            }
        }

        public string RenderMetadata
        {
            get
            {
                return _objProduct.RenderMetadata;
            }
            set
            {
                _objProduct.RenderMetadata = value;
            }
        }

        public int ThumbnailHeight
        {
            get
            {
                return _objProduct.ThumbnailHeight;
            }
            set
            {
                _objProduct.ThumbnailHeight = value;
            }
        }

        public int ThumbnailWidth
        {
            get
            {
                return _objProduct.ThumbnailWidth;
            }
            set
            {
                _objProduct.ThumbnailWidth = value;
            }
        }

        public int DownloadedPercentage
        {
            get
            {
                return _objProduct.DownloadedPercentage;
            }
            set
            {
                _objProduct.DownloadedPercentage = value;
                // Copies the value stored on the record to the shared book info panel before any
                // other reaction.
                BookInfoViewModel.Instance.DownloadedPercentage = _objProduct.DownloadedPercentage;
                // Reaching 100 clears both update offers and raises ForceUpdateValueChanged. This
                // happens on any assignment of 100, so callers that want a flag set afterwards, as
                // ForceUpdateOnArchiveComplete does, must set it after this assignment.
                if (DownloadedPercentage == 100)
                {
                    OptionalUpdate = false;
                    ForceUpdate = false;

                    if (ForceUpdateValueChanged != null)
                        ForceUpdateValueChanged(null, EventArgs.Empty);
                }
                RaisePropertyChanged("DownloadedPercentage");
            }
        }

        public int ReadingLevelAsInteger
        {
            get
            {
                return _objProduct.ReadingLevelAsInteger;
            }
        }

        public double DownloadedSize
        {
            get
            {
                return _objProduct.DownloadedSize;
            }
            set
            {
                _objProduct.DownloadedSize = value;
            }
        }

        public double TotalSize
        {
            get
            {
                return _objProduct.TotalSize;
            }
            set
            {
                _objProduct.TotalSize = value;
                // A zero or negative total, including the -1 used by SetToArchivedState, leaves
                // the percentage untouched.
                if (TotalSize > 0)
                {
                    // DownloadedSize must already hold the new byte count, which is why callers
                    // set it first. Example: 512 of 2048 bytes gives 25. Convert.ToInt32 rounds to
                    // the nearest integer, so 999 of 1000 gives 99.9, which rounds to 100.
                    int iDownloadedPercentage = Convert.ToInt32(DownloadedSize / value * 100);
                    // A rounded 100 is not written here, so completion is only set by code that
                    // checks the floored value, such as UpdateProductsDownloadManagerProperties.
                    if (iDownloadedPercentage != 100)
                    {
                        DownloadedPercentage = iDownloadedPercentage;
                    }
                }
            }
        }

        public bool IsDownloaded
        {
            get
            {
                return _objProduct.IsDownloaded;
            }
            set
            {
                _objProduct.IsDownloaded = value;
                // Mirrors the downloaded state onto the shared book info panel before notifying
                // the binding.
                BookInfoViewModel.Instance.Downloaded = value;
                RaisePropertyChanged("IsDownloaded");
            }
        }

        public bool IsArchivable
        {
            get
            {
                return _objProduct.IsArchivable;
            }
        }

        public bool IsProductExtracted
        {
            get
            {
                return _objProduct.IsProductExtracted;
            }
            set
            {
                _objProduct.IsProductExtracted = value;
                RaisePropertyChanged("IsProductExtracted");
            }
        }
                
        public bool IsDownloading
        {
            get
            {
                return _objProduct.IsDownloading;
            }
            set
            {
                _objProduct.IsDownloading = value;
                // Mirrors the downloading state onto the shared book info panel.
                BookInfoViewModel.Instance.Downloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }
        
        public bool IsPaused
        {
            get
            {
                return _objProduct.IsPaused;
            }
            set
            {
                _objProduct.IsPaused = value;
                // Mirrors the paused state onto the shared book info panel.
                BookInfoViewModel.Instance.IsPaused = value;
                RaisePropertyChanged("IsPaused");
            }
        }

        public bool IsPreProcessing
        {
            get
            {
                return _objProduct.IsPreProcessing;
            }
            set
            {
                _objProduct.IsPreProcessing = value;
                RaisePropertyChanged("IsPreProcessing");
            }
        }

        public bool IsReaderThemeDownloading
        {
            get
            {
                return _objProduct.IsReaderThemeDownloading;
            }
            set
            {
                _objProduct.IsReaderThemeDownloading = value;
                RaisePropertyChanged("IsReaderThemeDownloading");
            }
        }

        /// <summary>
        /// Dummy property to avoid UI load
        /// </summary>
        public bool Load
        {
            get
            {
                return _bLoad;
            }
            set
            {
                // Assigning the current value returns early and raises no change notification.
                if (_bLoad == value)
                    return;
                _bLoad = value;
                RaisePropertyChanged("Load");
            }
        }

        public bool Selected
        {
            get
            {
                return _objProduct.Selected;
            }
            set
            {
                _objProduct.Selected = value;
                RaisePropertyChanged("Selected");
                // The static event fires on every assignment, even when the value did not change.
                ProductSelectionChanged?.Invoke(null, EventArgs.Empty);
            }
        }
        
        public bool CollectionChangable
        {
            get
            {
                return _objProduct.CollectionChangable;
            }
            set
            {
                _objProduct.CollectionChangable = value;
            }
        }
        
        /// <summary>
        /// Control visibility of reading level for En_ G1 - G5 content
        /// </summary>
        public bool ShowReadingLevelInfo
        {
            get
            {
                return _objProduct.ShowReadingLevelInfo;
            }
        }

        /// <summary>
        /// To decide whether session is maintained by the product itself or not
        /// </summary>
        public bool ManageSessionData
        {
            get
            {
                return _objProduct.ManageSessionData;
            }
        }

        public string ModifiedDate
        {
            get
            {
                return _objProduct.ModifiedDate;
            }
            set
            {
                _objProduct.ModifiedDate = value;
            }
        }

        public string SysDate
        {
            get
            {
                return _objProduct.SysDate;
            }
            set
            {
                _objProduct.SysDate = value;
            }
        }

        public string SubStartDate
        {
            get
            {
                return _objProduct.SubStartDate;
            }
            set
            {
                _objProduct.SubStartDate = value;
            }
        }

        public string SubExpiryDate
        {
            get
            {
                return _objProduct.SubExpiryDate;
            }
            set
            {
                _objProduct.SubExpiryDate = value;
            }
        }

        public string ExpiryPeriod
        {
            get
            {
                return _objProduct.ExpirtyPeriod;
            }
            set
            {
                _objProduct.ExpirtyPeriod = value;
                RaisePropertyChanged("ExpiryPeriod");
            }
        }

        public bool ExpiryPeriodVisibility
        {
            get
            {
                return _objProduct.ExpirtyPeriodVisibility;
            }
            set
            {
                _objProduct.ExpirtyPeriodVisibility = value;
                RaisePropertyChanged("ExpiryPeriodVisibility");
            }
        }

        public ICommand SelectProduct
        {
            get
            {
                // Created once; its can-execute delegate always returns true, so it is never
                // disabled by the command system.
                if (_cmdSelectProduct == null)
                    _cmdSelectProduct = new DelegateCommand(OnClick, () => { return true; });
                return _cmdSelectProduct;
            }
        }

        public ICommand UpgradeProduct
        {
            get
            {
                // Created once; OnUpgradeClick does its own guarding because this command is
                // always enabled.
                if (_cmdUpgradeProduct == null)
                    _cmdUpgradeProduct = new DelegateCommand(OnUpgradeClick, () => { return true; });
                return _cmdUpgradeProduct;
            }
        }

        public string Key
        {
            get
            {
                return _objProduct.Key;
            }
            set
            {
                _objProduct.Key = value;
            }
        }

        public ICommand InkPadClick
        {
            get
            {
                // Created once and always enabled; OnInkPadClick catches and logs its own
                // failures.
                if (_cmdInkPad == null)
                    _cmdInkPad = new DelegateCommand(OnInkPadClick, () => { return true; });
                return _cmdInkPad;
            }
        }
        
        public string ProductOrder
        {
            get
            {
                return _objProduct.ProductOrder;
            }
            set
            {
                _objProduct.ProductOrder = value;
            }
        }

        public int ProductOrderAsInteger
        {
            get
            {
                return _objProduct.ProductOrderAsInteger;
            }
        }

        public bool IsArchived
        {
            get
            {
                return _objProduct.IsArchived;
            }
            set
            {
                _objProduct.IsArchived = value;
            }
        }

        public bool IsRedownloaded
        {
            get
            {
                return _objProduct.IsRedownloaded;
            }
            set
            {
                _objProduct.IsRedownloaded = value;
            }
        }

        public bool OptionalUpdate
        {
            get
            {
                return _objProduct.OptionalUpdate;
            }
            set
            {
                _objProduct.OptionalUpdate = value;
                BookInfoViewModel.Instance.OptionalUpdate = _objProduct.OptionalUpdate;
                RaisePropertyChanged("OptionalUpdate");
            }
        }

        public bool ForceUpdate
        {
            get
            {
                return _objProduct.ForceUpdate;
            }
            set
            {
                _objProduct.ForceUpdate = value;
                BookInfoViewModel.Instance.ForceUpdate = _objProduct.ForceUpdate;
                RaisePropertyChanged("ForceUpdate");
            }
        }

        public string Version
        {
            get
            {
                return _objProduct.Version;
            }
            set
            {
                _objProduct.Version = value;
                RaisePropertyChanged("Version");
            }
        }

        public bool Archiving
        {
            get
            {
                return _objProduct.Archiving;
            }
            set
            {
                _objProduct.Archiving = value;
                RaisePropertyChanged("Archiving");
            }
        }

        public ContentUpdateType UpdateType
        {
            get
            {
                return _objProduct.UpdateType;
            }
            set
            {
                _objProduct.UpdateType = value;
                RaisePropertyChanged("UpdateType");
            }
        }

        public string KeyWords
        {
            get
            {
                return _objProduct.KeyWords;
            }
            set
            {
                _objProduct.KeyWords = value;
            }
        }

        public string ReaderThemeID
        {
            get
            {
                return _objProduct.ReaderThemeID;
            }
            set
            {
                _objProduct.ReaderThemeID = value;
            }
        }

        public string ReaderThemeVersion
        {
            get
            {
                return _objProduct.ReaderThemeVersion;
            }
            set
            {
                _objProduct.ReaderThemeVersion = value;
            }
        }

        public List<ProductFilters> ListProductFilters
        {
            get
            {
                return _objProduct.ListProductFilters;
            }
            set
            {
                _objProduct.ListProductFilters = value;
            }
        }

        public ResourceType ResourceType
        {
            get
            {
                return _objProduct.ResourceType;
            }
            set
            {
                _objProduct.ResourceType = value;
            }
        }

        public string ThumbnailVersion
        {
            get
            {
                return _objProduct.ThumbnailVersion;
            }
            set
            {
                _objProduct.ThumbnailVersion = value;
            }
        }

        public ICommand PssUpdatePswdClick
        {
            get
            {
                if (_cmdPssUpdatePswd == null)
                    _cmdPssUpdatePswd = new DelegateCommand(OnPssUpdatePswdClick, () => { return true; });
                return _cmdPssUpdatePswd;
            }
        }

        public bool CancelLocalFileDownload
        {
            get
            {
                return _objProduct.CancelLocalFileDownload;
            }
            set
            {
                // PauseDownload sets this to true, and the LAN copy loop in
                // WriteContentInBuildPath checks it after each block.
                _objProduct.CancelLocalFileDownload = value;
                RaisePropertyChanged("CancelLocalFileDownload");
            }
        }

        public string PreProcessingMsg
        {
            get
            {
                return _objProduct.PreProcessingMsg;
            }
            set
            {
                _objProduct.PreProcessingMsg = value;
                // The message is copied to the shared book info panel on every assignment.
                BookInfoViewModel.Instance.PreProcessingMsg = value;

                // The event is raised only while a course table of contents is open; otherwise
                // only bindings see the change.
                if(Config.IsCourseTocOpen)
                DisplayPreProcessingMessage?.Invoke(value, ID);

                RaisePropertyChanged("PreProcessingMsg");
            }
        }

        public string Parent
        {
            get
            {
                return _objProduct.Parent;
            }
            set
            {
                _objProduct.Parent = value;
            }
        }

        public bool Folder
        {
            get
            {
                return _objProduct.Folder;
            }
            set
            {
                _objProduct.Folder = value;
            }
        }

        public bool Favourite
        {
            get
            {
                return _objProduct.Favourite;
            }
            set
            {
                _objProduct.Favourite = value;
                BookInfoViewModel.Instance.Favourite = _objProduct.Favourite;
                RaisePropertyChanged("Favourite");
            }
        }

        public bool Assigned
        {
            get
            {
                return _objProduct.Assigned;
            }
            set
            {
                _objProduct.Assigned = value;
                RaisePropertyChanged("Assigned");
            }
        }

        public string Genre
        {
            get
            {
                return _objProduct.Genre;
            }
            set
            {
                _objProduct.Genre = value;
                RaisePropertyChanged("Genre");
            }
        }

        public string LexileLevel
        {
            get
            {
                return _objProduct.LexileLevel;
            }
            set
            {
                _objProduct.LexileLevel = value;
                RaisePropertyChanged("LexileLevel");
            }
        }

        public string DraReadingLevel
        {
            get
            {
                return _objProduct.DraReadingLevel;
            }
            set
            {
                _objProduct.DraReadingLevel = value;
                RaisePropertyChanged("DraReadingLevel");
            }
        }

        public string GuidedReadingLevel
        {
            get
            {
                return _objProduct.GuidedReadingLevel;
            }
            set
            {
                _objProduct.GuidedReadingLevel = value;
                RaisePropertyChanged("GuidedReadingLevel");
            }
        }

        public string Language
        {
            get
            {
                return _objProduct.Language;
            }
            set
            {
                _objProduct.Language = value;
                RaisePropertyChanged("Language");
            }
        }

        public string GradeFrom
        {
            get
            {
                return _objProduct.GradeFrom;
            }
            set
            {
                _objProduct.GradeFrom = value;
                RaisePropertyChanged("GradeFrom");
            }
        }

        public string GradeTo
        {
            get
            {
                return _objProduct.GradeTo;
            }
            set
            {
                _objProduct.GradeTo = value;
                RaisePropertyChanged("GradeTo");
            }
        }

        public string GradeLevel
        {
            get
            {
                return _objProduct.GradeLevel;
            }
            set
            {
                _objProduct.GradeLevel = value;
                RaisePropertyChanged("GradeLevel");
            }
        }

        public string BookType
        {
            get
            {
                return _objProduct.BookType;
            }
            set
            {
                _objProduct.BookType = value;
                RaisePropertyChanged("BookType");
            }
        }

        public string Publisher
        {
            get
            {
                return _objProduct.Publisher;
            }
            set
            {
                _objProduct.Publisher = value;
                RaisePropertyChanged("Publisher");
            }
        }

        public string Subject
        {
            get
            { 
                return _objProduct.Subject;
            }
            set
            {
                _objProduct.Subject = value;
                RaisePropertyChanged("Subject");
            }
        }

        public string Subject2
        {
            get
            {
                return _objProduct.Subject2;
            }
            set
            {
                _objProduct.Subject2 = value;
                RaisePropertyChanged("Subject2");
            }
        }

        public string ReadingEarly
        {
            get
            {
                return _objProduct.ReadingEarly;
            }
            set
            {
                _objProduct.ReadingEarly = value;
                RaisePropertyChanged("ReadingEarly");
            }
        }

        public string TCMReadingLevel
        {
            get
            {
                return _objProduct.TCMReadingLevel;
            }
            set
            {
                _objProduct.TCMReadingLevel = value;
                RaisePropertyChanged("TCMReadingLevel");
            }
        }

        public string AgeFrom
        {
            get
            {
                return _objProduct.AgeFrom;
                }
            set
            {
                _objProduct.AgeFrom = value;
                RaisePropertyChanged("AgeFrom");
                }

        }

        public string AgeTo
        {
            get
            {
                return _objProduct.AgeTo;
            }
            set
            {
                _objProduct.AgeTo = value;
                RaisePropertyChanged("AgeTo");
            }
      
        }
        public string CourseId
        {
            get
            {
                return _objProduct.CourseId;
            }
            set
            {
                _objProduct.CourseId = value;
                RaisePropertyChanged("CourseId");
            }

        }
        public bool IsPrintable
        {
            get
            {
                return _objProduct.IsPrintable;
            }
            set
            {
                _objProduct.IsPrintable = value;
            }
        }

        public bool IsLocked
        {
            get
            {
                return _objProduct.IsLocked;
            }
            set
            {
                _objProduct.IsLocked = value;
            }
        }

        public bool IsDownloadable
        {
            get
            {
                return _objProduct.IsDownloadable;
            }
            set
            {
                _objProduct.IsDownloadable = value;
            }
        }

        public string ImageSource
        {
            get
            {
                return imageSource;
            }
            set
            {
                imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }

        public Visibility ReadingLevelVisibility
        {
            get
            {
                // Collapsed when library-card metadata is turned off in Config or
                // GuidedReadingLevel is null or empty. The value is computed on every read.
                if (!Config.LibraryCardMetaDataVisibility || string.IsNullOrEmpty(GuidedReadingLevel))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility LexileLevelVisibility
        {
            get
            {
                // Collapsed when library-card metadata is turned off in Config or ReadingLevel is
                // null or empty; the visibility is not tied to LexileLevel.
                if (!Config.LibraryCardMetaDataVisibility || string.IsNullOrEmpty(ReadingLevel))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public double ProductHeight
        {
            get
            {
                // Stored in the record's Height field under a different name.
                return _objProduct.Height;
            }
            set
            {
                _objProduct.Height = value;
                RaisePropertyChanged("ProductHeight");
            }
        }

        #endregion PUBLIC_PROPERTIES
        #region PUBLIC_METHODS

        private void OnPssUpdatePswdClick()
        {
            // PssViewModel receives only the product ID, the launch tool ID and the display name.
            PssViewModel.Instance.GetPssDetails(ID, LaunchToolId, Name);
        }

        private DateTime GetFormatedDateTime(string strDateTime)
        {
            // Expects month-day-year, a single space, then hour:minute:second, for example
            // "MM-dd-yyyy HH:mm:ss". Input without a space or with too few parts throws
            // IndexOutOfRangeException, and non-numeric parts throw FormatException.
            string[] arDateTime = strDateTime.Split(' ');
            string[] arDate = arDateTime[0].Split('-');
            string[] arTime = arDateTime[1].Split(':');
            // The parts are read in the order month, day, year. The result is only labelled UTC;
            // no time-zone conversion is done.
            return new DateTime(int.Parse(arDate[2]), int.Parse(arDate[0]), int.Parse(arDate[1]), int.Parse(arTime[0]), int.Parse(arTime[1]), int.Parse(arTime[2]), DateTimeKind.Utc);
        }

        private bool ConfirmProductValidity()
        {
            bool bCanDownload = true;
            // In read-only mode every product is allowed, and the dates are not parsed at all.
            if (Config.ReadOnlyMode)
                return bCanDownload;
            DateTime dtSysDate = GetFormatedDateTime(SysDate);
            DateTime dtSubExpiryDate = GetFormatedDateTime(SubExpiryDate);
            // FindSystemTimeZoneById throws when the zone is not registered on the machine, and
            // nothing in this method catches that exception.
            TimeZoneInfo nstTimeZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
            DateTime nstCurTime = TimeZoneInfo.ConvertTime(DateTime.Now, nstTimeZone);
            // Formatting the current time and parsing it back with the same format trims fractions
            // of a second and gives it the same UTC label as the parsed server dates.
            nstCurTime = GetFormatedDateTime(nstCurTime.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            TimeSpan ts = nstCurTime.Subtract(dtSysDate);
            // TimeSpan.Days truncates toward zero, so the clock is replaced with SysDate only when
            // it is at least a full day behind. A clock set several days back therefore cannot
            // extend the licence.
            if (ts.Days < 0)
                nstCurTime = dtSysDate;
            ts = nstCurTime.Subtract(dtSubExpiryDate);
            // Any positive component means the expiry has passed. Example: one second past expiry
            // gives Seconds 1 and fails. A span exactly at expiry, or any negative span, passes.
            if (ts.Seconds > 0 || ts.Minutes > 0 || ts.Hours > 0 || ts.Days > 0)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LICENCE_HAS_EXPIRED_TITLE_TEXT"));
                // A downloaded, archivable and already extracted item is archived as soon as the
                // licence is found expired.
                if (IsDownloaded && IsArchivable && IsProductExtracted)
                {
                    ArchiveVM.Instance.ArchiveProduct(this);
                }

                bCanDownload = false;
            }
            return bCanDownload;
        }
        
        private void OnClick()
        {
            // Clicks are ignored while archiving or extraction is running.
            if (Archiving || IsPreProcessing)
                return;

            // The licence check runs only when both SysDate and SubExpiryDate are present; items
            // missing either date are never blocked here.
            if (!string.IsNullOrEmpty(SysDate) && !string.IsNullOrEmpty(SubExpiryDate))
            {
                if (!ConfirmProductValidity())
                {
                    return;
                }
            }

            // In selection mode a click only toggles Selected and never launches or downloads.
            if (ProductsViewModel.Instance.Mode == ProductMode.SELECT)
            {
                ToggleSelection();
                return;
            }
            
            LaunchOrDownload(_objProduct.Type);
        }

        /// <summary>
        /// Course TOC items and folders open directly and are never downloaded. For other items a
        /// click starts, or pauses, an unfinished download. A downloaded item with a forced update
        /// is archived first: OPTIONAL marks that origin, and ForceUpdateOnArchiveComplete then
        /// downloads it again.
        /// </summary>
        private void LaunchOrDownload(ProductType type)
        {
            if(type == ProductType.COURSESTOC || type == ProductType.FOLDER)
            {
                OpenProduct();
                return;
            }

            if (!IsDownloaded)
            {
                if (!IsDownloading)
                {
                    Download();
                }
                else
                {
                    // A click during an active download pauses it, so the same card toggles
                    // between downloading and paused.
                    PauseDownload();
                }
                return;
            }
            else if (ForceUpdate)
            {
                UpdateType = ContentUpdateType.OPTIONAL;
                ForceUpdate = false;
                ArchiveVM.Instance.ArchiveProduct(this);
                return;
            }
            OpenProduct();         
        }

        public void OnClickFromCourseToc(string artifactId)
        {
            // Applies the same guards as OnClick, in the same order, but passes the artifact ID on
            // so a download uses the course download endpoint.
            if (Archiving || IsPreProcessing)
                return;

            if (!string.IsNullOrEmpty(SysDate) && !string.IsNullOrEmpty(SubExpiryDate))
            {
                if (!ConfirmProductValidity())
                {
                    return;
                }
            }

            if (ProductsViewModel.Instance.Mode == ProductMode.SELECT)
            {
                ToggleSelection();
                return;
            }

            LaunchOrDownloadFromCourse(_objProduct.Type, artifactId);
        }

        private void LaunchOrDownloadFromCourse(ProductType type, string artifactId)
        {
            // Course table-of-contents items do nothing from this path; unlike OnClick they are
            // not opened.
            if (type == ProductType.COURSESTOC)
            {
                return;
            }

            // A downloaded item without a forced update falls through every branch and nothing
            // happens; opening is left to the caller.
            if (!IsDownloaded)
            {
                if (!IsDownloading)
                {
                    Download(artifactId);
                }
                else
                {
                    PauseDownload();
                }
                return;
            }
            else if (ForceUpdate)
            {
                UpdateType = ContentUpdateType.OPTIONAL;
                ForceUpdate = false;
                ArchiveVM.Instance.ArchiveProduct(this);
                return;
            }
        }

        /// <summary>
        /// A downloaded item is archived with FORCE so ForceUpdateOnArchiveComplete downloads
        /// the new version afterwards. An item not yet downloaded is simply downloaded.
        /// </summary>
        private void OnUpgradeClick()
        {
            // Unlike OnClick, this check does not include IsPreProcessing.
            if (Archiving)
                return;

            if (!string.IsNullOrEmpty(SysDate) && !string.IsNullOrEmpty(SubExpiryDate))
            {
                if (!ConfirmProductValidity())
                {
                    return;
                }
            }

            if (ProductsViewModel.Instance.Mode == ProductMode.SELECT)
            {
                ToggleSelection();
                return;
            }
            
            if(IsDownloaded)
            {
                // Archiving is set before the archive starts so further clicks return at the
                // guards while it runs. FORCE marks the origin that ForceUpdateOnArchiveComplete
                // uses if archiving fails.
                Archiving = true;
                UpdateType = ContentUpdateType.FORCE;
                OptionalUpdate = false;
                ProductMenuVisibility = false;
                ArchiveVM.Instance.ArchiveProduct(this);
                return;
            }
            Download();
        }

        private void RaiseProductSelectionForCollectionMovementChangedEvent()
        {
            ProductSelectionForCollectionMovementChanged?.Invoke(this, new EventArgs());
        }

        private void Download(string artifactId = null)
        {
            // Without a network the user gets a message and no state changes.
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }
            
            // Set before the branch, so the card shows as downloading even before the transfer
            // thread starts.
            IsDownloading = true;
            // Both sizes at -1 is the archived or never-downloaded state that SetToArchivedState
            // writes. That case starts a fresh download with a "NO" database row and zero sizes;
            // any other case resumes from what is on disk.
            if (DownloadedSize == -1 && TotalSize == -1)
            {
                DownloadedPercentage = 0;
                _objDatabaseManager.UpdateIsProductDownloaded(ID, "NO", 0, 0, null);
                // Makes sure the shared product root exists before the first file is written into
                // it.
                CommonUtil.CreateDirectory(ProductRootDirectory);
                StartDownload(false, artifactId);
                return;
            }
            StartDownload(true,artifactId);
        }

        private void StartDownload(bool bResume, string artifactId = null)
        {
            try
            {
                // Each download starts with its disk requirement not yet counted, so
                // VerifyRequiredSpace adds it once on the first progress tick.
                _bRequiredSpaceVerified = false;
                // Handlers are added on every start; DownloadCompleted removes them, so a start
                // that never completes would leave them attached when the next start adds them
                // again.
                DownloadClient.DownloadProgressChanged += DownloadProgressChanged;
                DownloadClient.DownloadCompleted += DownloadCompleted;
                DownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.PERCENTAGE_1;
                string strFilePath = string.Empty;
                
                if (_objProduct.ResourceType == ResourceType.MY_RESOURCE)
                {
                    if (!string.IsNullOrEmpty(_objProduct.ProductServerPath))
                    {
                        string productServerPath = GetProductServerPath();
                        // My resources keep the server file's extension in a folder named by ID.
                        // The path stays empty when the server path is not an absolute URI or has
                        // no extension.
                        strFilePath = GetFilePath(productServerPath, bResume);
                    }
                }
                else
                {
                    // Other archives go to root + ID + ".zip", the same path Unzip reads
                    // back.
                    strFilePath = _strProductRootPath + ID + CommonUtil.ConcatenateString(".", "zip");
                }


                // The shared parameter object doubles as the user token; progress handlers write
                // byte counts into it, and DownloadCompleted compares those counts.
                DownloadParams param = new DownloadParams();

                // The URI is set only for plain product downloads; artifact downloads leave it
                // unset and build their URL in DownloadContent.
                if (!string.IsNullOrEmpty(ProductServerPath) && string.IsNullOrEmpty(artifactId))
                {
                    param.Uri = new Uri(ProductServerPath);
                }

                param.Path = strFilePath;
                // Carries the product ID to the client by default; DownloadContent replaces it
                // with the access token for artifact downloads.
                param.ExtraInfo = ID;

                // The status argument is appended to the product URL: START for a new file,
                // INPROGRESS when a partial file already exists at the target path.
                string strArg = "&downloadStatus=START";
                if (File.Exists(strFilePath))
                {
                    strArg = "&downloadStatus=INPROGRESS";
                }
                // The encryption key is fetched once, 100 ms after the start, on the dispatcher.
                // UpdateEncryption stops the timer on its first tick. My resources have no key
                // step.
                if (_objProduct.ResourceType != ResourceType.MY_RESOURCE)
                {
                    // Download encryption keys after 100 milli seconds
                    DispatcherTimer dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += new EventHandler(UpdateEncryption);
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    dispatcherTimer.Start();
                }
                string strURL = "";

                // Read on the calling thread before the worker starts, so the worker uses the LAN
                // path configured at this moment.
                string localContentPath = LanConfigurationInfoViewModel.Instance.LocalContentPath;
                bool localContentExist = false;

                // Set again after the Download call because ResumeDownload calls this method
                // directly.
                IsDownloading = true;

                // The "help" item never gets its modified date updated, here or in OpenProduct.
                if (ID != "help")
                {
                    ModifiedDate = CommonUtil.GetCurrentDateTime();
                    DatabaseManager.Instance.UpdateModifiedDate(ID, ModifiedDate);
                }

                // The download manager entry is created or refreshed before the worker thread
                // starts, so progress handlers can find it by ID.
                AddInfoToProductsDownloadManager(bResume, strFilePath);
                
                // The LAN check and the start of the transfer run on a new thread. The surrounding
                // try covers only creating and starting the thread, not the work inside the
                // lambda.
                Thread th = new Thread(() =>
                {
                    localContentExist = ComponentVisibilityManager.Instance.LanPopupVisibility && ExploreProductViewModel.IsLocalContentExist(ID);

                    strURL = DownloadContent(bResume, strFilePath, param, strArg, strURL, localContentPath, localContentExist, artifactId);
                });
                th.Start();
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StartDownload() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void AddInfoToProductsDownloadManager(bool bResume, string strFilePath)
        {
            // A fresh start zeroes the sizes first; because TotalSize is set to 0, its setter does
            // not recompute the percentage.
            if (!bResume)
            {
                DownloadedPercentage = 0;
                DownloadedSize = 0.0D;
                TotalSize = 0.0D;

                // An entry that already exists for this ID is left as it is on a fresh start,
                // including its old sizes and source path.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) == null)
                {
                    ProductsDownloadManager.Products.Add(new DownloadInfo
                    {
                        Id = ID,
                        DownloadClient = DownloadClient,
                        DownLoadedPercentage = 0,
                        DownloadedSize = 0.0D,
                        TotalSize = 0.0D,
                        SourceFilePath = strFilePath,
                        IsDownloading = true
                    });
                }
            }
            else
            {
                // On resume an existing entry takes this view model's client, sizes and path and
                // is marked downloading; otherwise a new entry is added with the current values.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadClient = DownloadClient;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = true;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = false;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownLoadedPercentage = DownloadedPercentage;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize = DownloadedSize;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = TotalSize;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).SourceFilePath = strFilePath;
                    }
                else
                {
                    ProductsDownloadManager.Products.Add(new DownloadInfo
                    {
                        Id = ID,
                        DownloadClient = DownloadClient,
                        DownLoadedPercentage = DownloadedPercentage,
                        DownloadedSize = DownloadedSize,
                        TotalSize = TotalSize,
                        SourceFilePath = strFilePath,
                        IsDownloading = true
                    });
                }
            }
        }

        private string GetFilePath(string productServerPath, bool bResume)
        {
            string strFilePath = string.Empty;
            // Only an absolute, well-formed URI whose path has an extension produces a file path;
            // anything else returns an empty string.
            if (Uri.IsWellFormedUriString(productServerPath, UriKind.Absolute))
            {
                var uri = new Uri(productServerPath);
                if (Path.HasExtension(uri.AbsoluteUri))
                {
                    string extension = Path.GetExtension(uri.AbsoluteUri);
                    // My resources each get a folder named after ID under the product root. A
                    // fresh download deletes and recreates that folder so no earlier file remains,
                    // while a resume keeps the partial file.
                    string strCoursePath = _strProductRootPath + ID;
                    if (!Directory.Exists(strCoursePath))
                    {
                        Directory.CreateDirectory(strCoursePath);
                    }
                    else if (!bResume)
                    {
                        Directory.Delete(strCoursePath, true);
                        Directory.CreateDirectory(strCoursePath);
                    }

                    // Example: with ID 42 and a server file ending in ".pdf", the target is root +
                    // "42\42.pdf".
                    strFilePath = strCoursePath + "\\" + ID + extension;
                }
            }

            return strFilePath;
        }

        private string GetProductServerPath()
        {
            string productServerPath;
            // Everything from the first "?" onward is dropped, so the file extension comes from
            // the path and not from the query string. Example: "…/doc.pdf?sig=x" becomes
            // "…/doc.pdf".
            if (_objProduct.ProductServerPath.Contains("?"))
            {
                productServerPath = _objProduct.ProductServerPath.Split('?')[0];
            }
            else
            {
                productServerPath = _objProduct.ProductServerPath;
            }

            return productServerPath;
        }

        private string DownloadContent(bool bResume, string strFilePath, DownloadParams param, 
                                        string strArg, string strURL, string localContentPath, bool localContentExist, string artifactId)
        {
            
            // Added for LAN
            if (localContentExist && ComponentVisibilityManager.Instance.LanPopupVisibility)
            {
                // A LAN copy or LAN transfer is used only when local content was found and the LAN
                // popup is still visible.
                strURL = GetFileFromServerContentPath(bResume, strFilePath, param, strURL, localContentPath);
            }
            else
            {
                if (!string.IsNullOrEmpty(artifactId))
                {
                    // Artifact downloads use the tenant URL plus the course download template,
                    // with "[ID]" replaced by the artifact ID.
                    strURL = Config.KeaTenantUrl + "/" + Config.CourseDownloadURL.Replace("[ID]", artifactId);
                    // The access token, with its prefix, replaces the product ID that
                    // StartDownload put in ExtraInfo.
                    param.ExtraInfo = "KeaAccessToken:" + LoginVM.Instance.KeaAccessToken;
                }
                else
                {
                    // The "[TOKEN]" placeholder in the server path is replaced with the login
                    // token before the status argument is appended.
                    strURL = ProductServerPath.Replace("[TOKEN]", LoginVM.Instance.Token) + strArg;
                }
                
                DownloadClient.DowloadFileAsync(strURL, strFilePath, param, bResume);
            }
                

            // Returns the URL actually used; in the local file-copy case it is returned unchanged.
            return strURL;
        }

        private static bool CheckIfIntranetContentExist(string strURL)
        {
            bool fileExists;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
                // A HEAD request fetches only headers, so existence is checked without
                // transferring the file.
                request.Method = "HEAD";

                // Credentials are attached only when both the LAN user name and the password are
                // set.
                if(!string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.UserName) && !string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.Password))
                request.Credentials =  new NetworkCredential(LanConfigurationInfoViewModel.Instance.UserName, LanConfigurationInfoViewModel.Instance.Password);

                // Any exception, including an error status such as 404 surfaced by GetResponse,
                // lands in the catch and returns false. The response is disposed straight away.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    fileExists = true;
                }
            }
            catch (Exception)
            {
                fileExists = false;
            }

            return fileExists;
        }

        private string GetFileFromServerContentPath(bool bResume, string strFilePath, DownloadParams param,
                                                        string strURL,string localContentPath)
        {
            // Looks for the archive as a file named ID + ".zip" directly inside the configured
            // local content path.
            if (File.Exists(localContentPath + "\\" + ID + "." + "zip"))
            {
                string localSourceFilePath = localContentPath + "\\" + ID + "." + "zip";

                if (File.Exists(localSourceFilePath))
                {
                    // The total is set from the source length before copying, so the progress and
                    // percentage have a denominator from the start.
                    TotalSize = new FileInfo(localSourceFilePath).Length;

                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = new FileInfo(localSourceFilePath).Length;

                    if (File.Exists(strFilePath))
                    {
                        // WriteContentInBuildPath opens the destination with FileMode.CreateNew,
                        // which throws if the file exists, so any earlier copy is removed first.
                        File.Delete(strFilePath);
                    }

                    // Used Thread because we found that, for large size content, while copying in Build path, 
                    //                Product Welcome/Loading Screen lags due to copy from a thread (Synchronous)
                    StartThread(localSourceFilePath, strFilePath, localContentPath);
                    
                }
            }
            else
            {
                // Without a local file, the content is fetched over HTTP when a LAN path or a full
                // user name and password pair is configured; otherwise nothing is started.
                if (!string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.LocalContentPath)
                    || (!string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.UserName) && !string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.Password)))
                {
                    // Here the local content path is used as the host part of an HTTP URL, not as
                    // a folder.
                    strURL = "http://" + localContentPath + "/" + ID + "." + "zip";
                    DownloadClient.DowloadFileAsync(strURL, strFilePath, param, bResume, isCompressed: false, timeOut: 0,
                                                    networkCredential: new NetworkCredential(LanConfigurationInfoViewModel.Instance.UserName, LanConfigurationInfoViewModel.Instance.Password));
                }
            }

            return strURL;
        }

        private void StartThread(string localSourceFilePath, string strFilePath, string localContentPath)
        {
            Thread thread = new Thread(() =>
            {
                // The copy runs on its own thread. Extraction and the theme copy start only when
                // the copy reached 100%, so a paused or cancelled copy leaves the partial file in
                // place.
                CopyContentFromLocalServer(localSourceFilePath, strFilePath);

                if (DownloadedPercentage == 100)
                {
                    var task = new Action(() =>
                    {
                        Unzip();
                        CopyThemeFromLocalContentServer(localContentPath);
                    });
                    // BeginInvoke runs Unzip and the theme copy on a thread-pool thread, passing
                    // EndInvoke as the callback to end the call.
                    task.BeginInvoke(task.EndInvoke, null);
                }
            });
            thread.Start();

        }

        public void CopyContentFromLocalServer(string sourceFilePath, string destFilePath)
        {
            // The copy buffer is 1 MiB (1024 × 1024 bytes) and is reused for every block.
            byte[] buffer = new byte[1048576];
            // Cleared before copying, so a pause from an earlier copy does not stop this one.
            CancelLocalFileDownload = false;

            WriteContentInBuildPath(sourceFilePath, destFilePath, buffer);

            IsDownloading = false;
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;

            if (TotalSize > 0)
            {
                // Floors the percentage. Example: a copy cancelled after 3 MiB of 10 MiB gives 30
                // and leaves the item not downloaded.
                DownloadedPercentage = Convert.ToInt32(Math.Floor((DownloadedSize / TotalSize * 100)));
            }

            IsDownloaded = DownloadedPercentage == 100;

            if (DownloadedPercentage == 100)
            {
                IsDownloaded = true;

                // The manager entry is marked downloaded only if some entry's SourceFilePath
                // equals sourceFilePath, ignoring case.
                if (ProductsDownloadManager.Products.FirstOrDefault(item => !string.IsNullOrEmpty(item.SourceFilePath) && string.Compare(item.SourceFilePath, sourceFilePath, true) == 0) != null)
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = IsDownloaded;
            }
            else
            {
                IsDownloaded = false;
            }
        }

        private void WriteContentInBuildPath(string sourceFilePath, string destFilePath, byte[] buffer)
        {
            using (FileStream source = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
            {
                // The length is read once, so every progress update reports the same total.
                long fileLength = source.Length;

                using (FileStream dest = new FileStream(destFilePath, FileMode.CreateNew, FileAccess.Write))
                {
                    long totalBytes = 0;
                    int currentBlockSize = 0;

                    while ((currentBlockSize = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        totalBytes += currentBlockSize;

                        // DownloadedSize is set before TotalSize because the TotalSize setter
                        // computes the percentage from the current DownloadedSize.
                        DownloadedSize = totalBytes;
                        TotalSize = fileLength;

                        dest.Write(buffer, 0, currentBlockSize);

                        // The cancel flag is checked after each block is written, so a pause stops
                        // the copy at a block boundary and leaves a partial destination file.
                        if (CancelLocalFileDownload)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private void CopyThemeFromLocalContentServer(string localContentPath)
        {
            try
            {
                string source = localContentPath + "/Themes/" + ReaderThemeID + "." + "zip";
                string destination = Config.ReaderThemePath + ReaderThemeID + "." + "zip";
                if(!Directory.Exists(Config.ReaderThemePath))
                {
                    Directory.CreateDirectory(Config.ReaderThemePath);
                }
                // The theme zip is copied only when the extracted theme folder is missing and the
                // source zip exists. File.Copy without overwrite throws if the destination zip is
                // already there, and that exception is logged by the catch.
                if (!Directory.Exists(Config.ReaderThemePath + ReaderThemeID)
                       && File.Exists(source))
                {
                    File.Copy(source, destination);
                    // This reuses the product's own size properties for the theme file, which also
                    // recomputes DownloadedPercentage through the TotalSize setter.
                    TotalSize = new FileInfo(source).Length;
                    do
                    {
                        DownloadedSize = new FileInfo(destination).Length;
                    } while (TotalSize != DownloadedSize);

                    if (File.Exists(destination))
                    {
                        UnzipReaderTheme();
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CopyThemeFromLocalContentServer() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateEncryption(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            // The timer is stopped and unhooked on its first tick, so the key is requested once
            // per download start.
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= new EventHandler(UpdateEncryption);
            UpdateProductEncryptionKey();
        }

        private void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // The byte counts are stored on the shared DownloadParams token, which
                // DownloadCompleted later compares to decide whether the file is complete.
                DownloadParams userToken = (DownloadParams)e.UserToken;
                userToken.TotalByte = e.TotalBytesToReceive;
                userToken.ReceivedByte = e.BytesReceived;

                // DownloadedSize is written before TotalSize so the TotalSize setter computes the
                // percentage from the new byte count.
                DownloadedSize = userToken.ReceivedByte;
                TotalSize = e.TotalBytesToReceive;

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize = userToken.ReceivedByte;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = e.TotalBytesToReceive;
                }

                if (ProgressChanged != null)
                {
                    ProgressChanged(e.ProgressPercentage, ID);
                }
                // The disk check runs on every progress tick and may pause this download.
                VerifyRequiredSpace();
              
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void VerifyRequiredSpace()
        {
            // Sizes are in bytes and are divided by 1048576 to get MiB. Example: a 100 MiB archive
            // with 40 MiB received needs 60 MiB more to download plus 150 MiB for extraction, 210
            // MiB in all.
            double dContentRequiredSpace = (TotalSize - DownloadedSize) / 1048576.0;
            double dUnzipBuildSpace = (TotalSize / 1048576.0) * 1.5;
            _dRequiredSpaceCurrent = dContentRequiredSpace + dUnzipBuildSpace;

            // On the first tick of a download the previous estimate is zero, so it is seeded with
            // the current one.
            if (_dRequiredSpacePrevious == 0)
            {
                _dRequiredSpacePrevious = _dRequiredSpaceCurrent;
            }

            if (!_bRequiredSpaceVerified)
            {
                // The first tick adds the whole estimate, 210 in the example, to the running
                // total.
                _dTotalRequiredSpace += _dRequiredSpaceCurrent;
            }
            else
            {
                // Later ticks subtract only the drop. Example: at 50 MiB received the estimate is
                // 200, so the total falls by 10, to 200.
                _dTotalRequiredSpace -= (_dRequiredSpacePrevious - _dRequiredSpaceCurrent);
                _dRequiredSpacePrevious = _dRequiredSpaceCurrent;
            }
            // When free space is below the running requirement, the download is paused and the
            // low-space message is queued for DownloadCompleted to show.
            if (!IsEnoughDiskSpaceAvailable(_dTotalRequiredSpace))
            {
                PauseDownload();
                _bShowLowDiskSpaceMessage = true;
            }
            _bRequiredSpaceVerified = true;
        }

        private void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams userToken = (DownloadParams)e.UserToken;
            try
            {
                // Runs first so this download's estimate is removed from the running total and any
                // low-space message is shown before the rest of the completion work.
                CheckForLowDiskSpaceMsg();
                DownloadFileAsyncExtended client = (DownloadFileAsyncExtended)sender;
                Thread.Sleep(100);

                // Handlers are removed so the next StartDownload, which adds them again, does not
                // receive events twice.
                DownloadClient.DownloadProgressChanged -= DownloadProgressChanged;
                DownloadClient.DownloadCompleted -= DownloadCompleted;
               
                // A download is complete only when the received and total byte counts match and
                // the total is not zero; a zero total is treated as nothing received.
                if (userToken.ReceivedByte == userToken.TotalByte && userToken.TotalByte != 0)
                {
                    _objDatabaseManager.UpdateIsProductDownloaded(ID, "YES", userToken.ReceivedByte, userToken.TotalByte,
                        "zipped");

                    if (IsArchived)
                    {
                        IsRedownloaded = true;
                    }
                    if (_bLowDiskSpaceMessageAppearing)
                    {
                        // While the low-disk message flag is set, an Enter keystroke is sent to
                        // the active window and the flag is cleared.
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                        _bLowDiskSpaceMessageAppearing = false;
                    }
                }
                else
                {
                    // An incomplete download records its partial sizes with "NO" only when the
                    // total is known; a zero total leaves the database row alone.
                    if (userToken.TotalByte != 0)
                    {
                        _objDatabaseManager.UpdateIsProductDownloaded(ID, "NO", userToken.ReceivedByte, userToken.TotalByte, null);
                    }
                }

                // Error messages are skipped when the client reports CancelDownload, and are shown
                // only when this is the single download in progress.
                if (!client.CancelDownload)
                {
                    if (e.ErrorMessage != null && !Network.IsAvailable && TotalProductsDownloading == 1)
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    }
                    else if (e.ErrorMessage != null && Network.IsAvailable && TotalProductsDownloading == 1)
                    {
                        CommonUtil.ShowMessage(Errors.GetMessage(Errors.ERROR_500, "COD106: ", LoginVM.Instance.UserInfo.Type));
                        HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + e.ErrorMessage, string.Empty, Config.WriteLog);
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
            // Called outside the try, so downloading flags and completion handling run even when
            // the block above throws.
            UpdateProductsDownloadManagerProperties(e);
        }

        private void UpdateProductsDownloadManagerProperties(FileDownloadCompletedEventArgs e)
        {
            double iDownloadedSize = 0.0D;
            double iTotalSize = 0.0D;
            bool downloaded = false;

            IsDownloading = false;

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
                // Completion is judged from the download manager entry's sizes, not the token.
                // Without an entry both stay zero and the download counts as not finished.
                iDownloadedSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize;
                iTotalSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize;
            }

            if (iTotalSize > 0)
            {
                // The percentage is floored, so 99.99% stays 99 and is not treated as complete.
                // Example: 10485760 of 10485760 bytes gives 100.
                int iDownloadedPercentage = Convert.ToInt32(Math.Floor((iDownloadedSize / iTotalSize * 100)));
                if (iDownloadedPercentage == 100)
                {
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = iTotalSize;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize = iDownloadedSize;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownLoadedPercentage = iDownloadedPercentage;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = true;

                        // Completion is recorded only when the manager entry exists; the view
                        // model copies the entry's numbers so both agree.
                        downloaded = true;

                        TotalSize = iTotalSize;
                        DownloadedSize = iDownloadedSize;
                        DownloadedPercentage = iDownloadedPercentage;
                        IsDownloaded = true;
                    }
                    // Only when the explore view is showing is the explore-product record updated
                    // for this product.
                    if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                        ExploreProductsViewModel.Instance.AddUpdateExploreUserProductInfo(Product);
                }
            }

            HandledDownloadCompletion(downloaded, e);
        }

        /// <summary>
        /// My resources need no unpacking and are marked "themed" and extracted straight away.
        /// Other items go to Unzip. A failure reports only when the client supplied an error
        /// message: a pause or cancel with no message returns silently.
        /// </summary>
        private void HandledDownloadCompletion(bool downloaded, FileDownloadCompletedEventArgs e)
        {
            if (downloaded)
            {
                if (_objProduct.ResourceType == ResourceType.MY_RESOURCE)
                {
                    UpdateType = ContentUpdateType.THEME;
                    DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");

                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;

                    IsProductExtracted = true;
                    UpdateThumbnailView();
                }
                else
                {
                    Unzip();
                }
            }
            else
            {
                // A download that ends with no error message, such as a pause, changes nothing
                // further here.
                if (e.ErrorMessage != null)
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (Config.IsCourseTocOpen)
                            Download_Error?.Invoke(this, e);
                        else if (_objProduct.ResourceType == ResourceType.MY_RESOURCE)
                            CommonUtil.ShowMessage(CommonUtil.GetActualText("PRODUCT_DOWNLOAD_ERROR_COURSE_TOC").Replace("{status_code}", "105").Replace("{product_name}", _objProduct.Name));
                        // Any reported failure resets the book info button text to the download
                        // caption.
                        BookInfoViewModel.Instance.ReadBtnText = CommonUtil.GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
                    }));
            }
        }

        private void UpdateProductEncryptionKey()
        {           
            // The callback runs when the service responds. It stores the new key in the database
            // and copies it onto the matching product in ProductsViewModel, which is found by ID
            // and may be a different instance from this one.
            _objServiceManager.GetProductData(ID, LoginVM.Instance.Token, LoginVM.Instance.UserName, objProduct =>
            {
                try
                {
                    if (objProduct != null)
                    {
                        _objDatabaseManager.UpdateProductEncryptionKey(objProduct);
                        if (ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == objProduct.ID) != null)
                        {
                            ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == objProduct.ID).Key = objProduct.Key;
                        }
                    }
                }
                catch (Exception exp)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "OnUnzipComplete(), OnResponseReceived Handler from _objServiceManager.GetProductData ::: " + exp.Message, exp.StackTrace, Config.WriteLog);
                }
            });
        }

        /// <summary>
        /// Thread-pool callback; state is not used. Refreshes this item from the server, then
        /// reports the completed download. My resources have no encryption key to store.
        /// </summary>
        private void UpdateDownloadStatus(object state)
        {           
            _objServiceManager.GetProductData(ID, LoginVM.Instance.Token, LoginVM.Instance.UserName, objProduct =>
            {
                try
                {
                    if (objProduct != null)
                    {
                        // My resources carry no encryption key, so only other types update it in
                        // the database.
                        if (objProduct.ResourceType != ResourceType.MY_RESOURCE)
                        {
                            _objDatabaseManager.UpdateProductEncryptionKey(objProduct);
                        }
                        // Refreshing from the server also clears ForceUpdate and OptionalUpdate,
                        // and the server is then told the download completed.
                        UpdateProductViewModelInstance(objProduct);
                        OnContentDownloadUpdateServer();
                    }
                }
                catch (Exception exp)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "OnUnzipComplete(), OnResponseReceived Handler from _objServiceManager.GetProductData ::: " + exp.Message, exp.StackTrace, Config.WriteLog);
                }
            });
        }
        private void CheckForLowDiskSpaceMsg()
        {
            // Removes this download's last estimate from the running total and resets both
            // estimates, so the next download starts counting from zero.
            _dTotalRequiredSpace -= _dRequiredSpacePrevious;
            _dRequiredSpacePrevious = 0;
            _dRequiredSpaceCurrent = 0;
            // The queued low-space message is shown once, then the flag is cleared so later
            // completions do not repeat it.
            if (_bShowLowDiskSpaceMessage)
            {
                _bLowDiskSpaceMessageAppearing = true;
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NOT_ENOUGH_MEMORY_MSG"));
                _bLowDiskSpaceMessageAppearing = false;
                _bShowLowDiskSpaceMessage = false;
            }
        }

        private void StartReaderthemeDownload()
        {
            try
            {
                // Called after DownloadReaderTheme has created a fresh client; the card shows the
                // finalizing text while the theme downloads.
                PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsReaderThemeDownloading = true;
                }
                IsReaderThemeDownloading = true;
                if (!Directory.Exists(Config.ReaderThemePath))
                {
                    Directory.CreateDirectory(Config.ReaderThemePath);
                }
                // The handlers are removed again in ReaderThemeDownloadCompleted.
                _objReaderThemeDownloadClient.DownloadProgressChanged += ReaderThemeDownloadProgressChanged;
                _objReaderThemeDownloadClient.DownloadCompleted += ReaderThemeDownloadCompleted;
                _objReaderThemeDownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.PERCENTAGE_1;

                // The URL template has its theme ID and tenant placeholders filled in, and the zip
                // is saved under ReaderThemePath as theme ID + ".zip".
                String strFileURL = Config.ReaderThemeDownloadURL.Replace("[READER_THEME_ID]", ReaderThemeID).Replace("[TENANT]", Config.Tenant);
                string strFilePath = Config.ReaderThemePath + ReaderThemeID + CommonUtil.ConcatenateString(".", "zip");

                DownloadParams param = new DownloadParams
                {
                    Uri = new Uri(strFileURL),
                    Path = strFilePath,
                    ExtraInfo = ReaderThemeID
                };
                
                // Theme downloads always start from the beginning; the resume flag is false.
                _objReaderThemeDownloadClient.DowloadFileAsync(strFileURL, strFilePath, param, false);
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StartReaderthemeDownload() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void ReaderThemeDownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // Only the byte counts are recorded, for the completeness check in
                // ReaderThemeDownloadCompleted; theme progress is not shown.
                DownloadParams userToken = (DownloadParams)e.UserToken;
                userToken.TotalByte = e.TotalBytesToReceive;
                userToken.ReceivedByte = e.BytesReceived;
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void ReaderThemeDownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams userToken = (DownloadParams)e.UserToken;
            try
            {
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsReaderThemeDownloading = false;
                }
                IsReaderThemeDownloading = false;
                Thread.Sleep(100);

                _objReaderThemeDownloadClient.DownloadProgressChanged -= ReaderThemeDownloadProgressChanged;
                _objReaderThemeDownloadClient.DownloadCompleted -= ReaderThemeDownloadCompleted;
                // A complete theme file is unzipped. Anything else, or any exception, goes to
                // OnInvalidReaderThemeZip, which still lets the product card finish.
                if (userToken.ReceivedByte == userToken.TotalByte && userToken.TotalByte != 0)
                {
                    UnzipReaderTheme();
                }
                else
                {
                    OnInvalidReaderThemeZip();
                }
            }
            catch (Exception exp)
            {
                OnInvalidReaderThemeZip();
                HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void UnzipReaderTheme()
        {
            string zipFilePath = Config.ReaderThemePath + ReaderThemeID + CommonUtil.ConcatenateString(".", "zip");
            FileInfo zipFileInfo = new FileInfo(zipFilePath);
            try
            {
                if (zipFileInfo.Exists)
                {
                    // The animation is turned on before validation, and every outcome then leads
                    // to the ProductPath polling that turns it off.
                    ShowAnimation = true;

                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = true;
                    }

                    // CheckZip from the Ionic zip library validates the archive before any
                    // extraction starts.
                    if (ZipFile.CheckZip(zipFilePath))
                    {
                        UnzipTaskVO objUnzipTaskVo = new UnzipTaskVO
                        {
                            ZipFilePath = zipFilePath,
                            UnzipPath = Config.ReaderThemePath + ReaderThemeID,
                            DeleteZipAfterExtraction = true
                        };

                        Unzip objUnzip = new Unzip();
                        objUnzip.StartTask(objUnzipTaskVo, OnReaderThemeUnzipComplete);
                    }
                    else
                    {
                        OnInvalidReaderThemeZip();
                    }
                }
                else
                {
                    OnInvalidReaderThemeZip();
                }
            }
            catch (Exception exp)
            {
                OnInvalidReaderThemeZip();
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: UnzipReaderTheme() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void OnInvalidReaderThemeZip()
        {
            // The timer is created inside a dispatcher call so its ticks run on the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(UpdateUIOnUnzipComplete);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                dispatcherTimer.Start();
            }));
        }

        private void UpdateUIOnUnzipComplete(object sender, EventArgs e)
        {
            try
            {
                // An empty ProductPath returns before the timer is stopped, so polling continues
                // every 500 ms until a value appears.
                if (string.IsNullOrEmpty(ProductPath))
                {
                    return;
                }
                DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
                dispatcherTimer.Stop();

                // Either value counts as finished, compared case-insensitively; any other value
                // restarts the timer for another 500 ms.
                if (ProductPath.ToLower().Equals("unzipped") || ProductPath.ToLower().Equals("themed"))
                {
                    dispatcherTimer.Tick -= new EventHandler(CheckForContentUnzipComplete);
                    // Use Dispatcher.Invoke synchronously instead of BeginInvoke
                    // So that unzip, zip delete, message popup displaying and product archive happens quickly
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Records the product as extracted with the "unzipped" marker, then clears
                        // the card's progress display.
                        DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "unzipped");

                        if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                        {
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                        }
                        IsProductExtracted = true;
                        UpdateThumbnailView();
                    }));
                }
                else
                {
                    dispatcherTimer.Start();
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductsViewModel :: UpdateUIOnUnzipComplete() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }
        private bool IsEnoughDiskSpaceAvailable(double lRequiredSpace)
        {
            // Free space is measured on the drive holding Config.ApplicationPath, not on the
            // product root drive. Example: 500 MiB free against a requirement of 210 returns true.
            DriveInfo driveDetails = new DriveInfo(Path.GetPathRoot(Config.ApplicationPath));
            if ((driveDetails.AvailableFreeSpace / 1048576.0) < lRequiredSpace)
            {
                return false;
            }
            return true;
        }

        private void OnInvalidZip()
        {
            // Pre-processing is cleared first, and UpdateType is set to THEME so that
            // ForceUpdateOnArchiveComplete, if it runs after the archive, does not download again.
            IsPreProcessing = false;
            PreProcessingMsg = "";
            UpdateType = ContentUpdateType.THEME;  
            ShowAnimation = false;

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = "";
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = false;
            }

            // The zip error text is placed in the popup, and the product is then archived with the
            // archiving message showing.
            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("ID_ZIP_ERROR_MSG"); 
            Archiving = true;
            ShowAnimation = true;

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = true;
            }

            PreProcessingMsg = CommonUtil.GetActualText("ID_APPLICATION_ARCHIVING_MSG");

            ArchiveVM.Instance.ArchiveProduct(this, false);

            // The popup is hidden after 10 seconds by a one-shot timer.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 10);
            dispatcherTimer.Tick += new EventHandler(HideInvalidZipMessage);
            dispatcherTimer.Start();
        }

        private void HideInvalidZipMessage(object sender, EventArgs e)
        {
            // The timer is stopped and unhooked on its first tick.
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= new EventHandler(HideInvalidZipMessage);
            PopupViewModel.Instance.DisplayMessagePopup = false;
        }
       
        private void ToggleSelection()
        {
            // Goes through the Selected setter so the selection-changed event fires.
            Selected = !Selected;
        }      

        public void OpenProduct()
        {

            // Any open privacy policy view is closed before the product is opened.
            if (ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
                ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;

            // Every item except "help" records the open time as its modified date, both on the
            // record and in the database.
            if (ID != "help")
            {
                ModifiedDate = CommonUtil.GetCurrentDateTime();
                DatabaseManager.Instance.UpdateModifiedDate(ID, ModifiedDate);
            }
            ObjectDataEventArgs e = new ObjectDataEventArgs();
            e.Data = this;
            // Without a subscriber, nothing is opened; this method does not launch anything
            // itself.
            if (LaunchProduct != null) LaunchProduct(null, e);
        }

        private void OnInkPadClick()
        {
            try
            {
                string strSelectedLanguage = MultiLanguageViewModel.Instance.GetLanguage();
                string strCountryCode = "";

                if (!string.IsNullOrEmpty(strSelectedLanguage))
                {
                    // The language code is looked up only when a language is selected; otherwise
                    // no lang parameter is added.
                    strCountryCode = MultiLanguageViewModel.Instance.GetLanguageCode(strSelectedLanguage);
                }
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("j_username=");
                stringBuilder.Append(CommonUtil.UrlEncode(LoginVM.Instance.UserName));
                stringBuilder.Append("&j_password=");
                stringBuilder.Append(CommonUtil.UrlEncode(LoginVM.Instance.Password));
                // The landing page parameters after "landingPageParam=" use "|" as a separator,
                // and a "#blog" fragment follows them.
                stringBuilder.Append("&hideHeaderFooter=true&landingPage=" + Config.StudentPortalURLBase + "/index.html&landingPageParam=");
                stringBuilder.Append("productId=");
                stringBuilder.Append(ID);
				stringBuilder.Append("|isNative=true");
				stringBuilder.Append("|tenant=");
				stringBuilder.Append(Config.Tenant);
                stringBuilder.Append("#blog");
                if (!string.IsNullOrEmpty(strCountryCode))
                {
                    stringBuilder.Append("&lang=");
                    // Only the part before the first "-" is sent. Example: "en-US" becomes "en".
                    stringBuilder.Append(strCountryCode.Split('-')[0]);
                }

                // The platform login URL has "[TOKEN]" replaced, and the built string is passed as
                // the second argument.
                InternalBrowserManager.Instance.NavigateToURL(Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token), stringBuilder.ToString());
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: OnInkPadClick() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateProductViewModelInstance(Product objProduct)
        {
            // Copies the server's descriptive, licence and theme fields. ID, Type and all download
            // state are left unchanged.
            Name = objProduct.Name;
            Author = objProduct.Author;
            ThumbnailHeight = objProduct.ThumbnailHeight;
            ThumbnailWidth = objProduct.ThumbnailWidth;
            Description = objProduct.Description;
            ISBN10 = objProduct.ISBN10;
            ISBN13 = objProduct.ISBN13;
            ReadingLevel = objProduct.ReadingLevel;
            ProductServerPath = objProduct.ProductServerPath;
            UDID = objProduct.UDID;
            RenderMetadata = objProduct.RenderMetadata;
            SysDate = objProduct.SysDate;
            SubStartDate = objProduct.SubStartDate;
            SubExpiryDate = objProduct.SubExpiryDate;
            Key = objProduct.Key;
            // Both update offers are cleared through their setters, which also update the book
            // info panel.
            ForceUpdate = false;
            OptionalUpdate = false;
            Version = objProduct.Version;
            KeyWords = objProduct.KeyWords;
            ReaderThemeID = objProduct.ReaderThemeID;
            ReaderThemeVersion = objProduct.ReaderThemeVersion;
            ResourceType = objProduct.ResourceType;
            ThumbnailVersion = objProduct.ThumbnailVersion;
        }

        private void OnContentDownloadUpdateServer()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The JSON is built by string concatenation. productId is written without quotes,
                // as a JSON number, and the other values go in unescaped.
                sb.Append("{\"object\":{\"downloadStatus\":\"COMPLETED\", \"deviceType\":\"");
                sb.Append(Config.DeviceType + "\", \"appId\": \"" + Config.AppID+ "\", \"productId\": " + ID);
                sb.Append(", \"token\": \"" + LoginVM.Instance.Token + "\", \"uuid\": \"" + UDID + "\", \"tenantName\": \"" + Config.Tenant + "\"}}");
                ServiceManager.Instance.UpdateServerOnDownloadComplete(Config.DownloadCompeteStatusURL, sb.ToString());
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: OnContentDownloadUpdateServer() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void CheckForContentUnzipComplete(object sender, EventArgs e)
        {
            try
            {
                string strProductPath = string.Empty;
                // The path is read from the download manager entry, not the view model. With no
                // entry, or an empty path, the timer keeps ticking.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    strProductPath = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath;
                }
                if (string.IsNullOrEmpty(strProductPath))
                {
                    return;
                }

                DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
                dispatcherTimer.Stop();

                // Finished when the entry's path is "unzipped" or "themed", in any case; otherwise
                // the timer is started again for another 500 ms.
                if (strProductPath.ToLower().Equals("unzipped") || strProductPath.ToLower().Equals("themed"))
                {
                    dispatcherTimer.Tick -= new EventHandler(CheckForContentUnzipComplete);
                    // Use Dispatcher.Invoke synchronously instead of BeginInvoke
                    // So that unzip, zip delete, message popup displaying and product archive happens quickly
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Records "themed" and marks both the view model and the entry as
                        // extracted and downloaded before the card is refreshed.
                        DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");
                        ProductPath = "themed";
                        IsProductExtracted = true;
                        IsDownloaded = true;
                        if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                        {
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath = "themed";
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = true;
                        }
                        UpdateThumbnailView();
                    }));
                }
                else
                {
                    dispatcherTimer.Start();
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: CheckForContentUnzipComplete() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateThumbnailView()
        {          
            // Clears the progress text and animation and shows the menu again, on the view model
            // and then on the manager entry.
            PreProcessingMsg = "";
            ShowAnimation = false;
            ProductMenuVisibility = true;
            IsPreProcessing = false;

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = "";
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductMenuVisibility = true;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = false;
            }

            // When the item has a parent and the My Resources back button is visible, the parent's
            // children are shown again.
            if (!string.IsNullOrEmpty(_objProduct.Parent) && ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                ProductsViewModel.Instance.ShowChildProduct(_objProduct.Parent);
            }
            // Dispatcher.Invoke runs the handlers synchronously on the UI thread even when this is
            // called from a worker.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ObjectDataEventArgs e = new ObjectDataEventArgs();
                e.Data = this;
                if (Download_Completed != null) Download_Completed(null, e);
            }));
        }

        private void UpdateThemeDownloaded(object sender, EventArgs e)
        {
            try
            {
                string strProductPath = string.Empty;
                // Same polling as CheckForContentUnzipComplete, used when no theme download was
                // needed, but it does not set IsDownloaded.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    strProductPath = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath;
                }
                if (string.IsNullOrEmpty(strProductPath))
                {
                    return;
                }

                DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
                dispatcherTimer.Stop();

                // "unzipped" or "themed" in any case ends the polling; any other value restarts
                // the one-second timer.
                if (strProductPath.ToLower().Equals("unzipped") ||
                    strProductPath.ToLower().Equals("themed"))
                {
                    dispatcherTimer.Tick -= new EventHandler(UpdateThemeDownloaded);
                    // Use Dispatcher.Invoke synchronously instead of BeginInvoke
                    // So that unzip, zip delete, message popup displaying and product archive happens quickly
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");
                        ProductPath = "themed";
                        IsProductExtracted = true;

                        if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                        {
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath = "themed";
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                        }
                        UpdateThumbnailView();
                    }));
                }
                else
                {
                    dispatcherTimer.Start();
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: UpdateThemeDownloaded() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public string GetExpiryPeriod()
        {
            string strExpiryLabel = "";
            try
            {
                // No label is shown in read-only mode, when expiry text is hidden, or when either
                // date is missing.
                if(Config.ReadOnlyMode || !ComponentVisibilityManager.Instance.ProductExpiryTextVisibility || string.IsNullOrEmpty(SysDate) || string.IsNullOrEmpty(SubExpiryDate))
                {
                    ExpiryPeriodVisibility = false;
                    return strExpiryLabel;
                }

                DateTime dtSysDate = GetFormatedDateTime(SysDate);
                DateTime dtSubExpiryDate = GetFormatedDateTime(SubExpiryDate);
                TimeZoneInfo nstTimeZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
                DateTime nstCurTime = TimeZoneInfo.ConvertTime(DateTime.Now, nstTimeZone);
                nstCurTime = GetFormatedDateTime(nstCurTime.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                TimeSpan ts = nstCurTime.Subtract(dtSysDate);
                // Here a clock less than a full day after SysDate is also replaced by SysDate,
                // because the test is <= 0, while ConfirmProductValidity uses < 0.
                if (ts.Days <= 0)
                    nstCurTime = dtSysDate;
                ts = dtSubExpiryDate.Subtract(nstCurTime);
                // Whole days are adjusted by leftover hours. Example: 5 days 3 hours left gives 6;
                // 2 hours past expiry gives Days 0 and Hours -2, so -1.
                int iLeft = ts.Days;
                if (ts.Hours > 0)
                {
                    ++iLeft;
                }
                else if (ts.Hours < 0)
                {
                    --iLeft;
                }
                // From 1 to 30 days shows the countdown text with "%i" replaced. Zero or less
                // shows expired; for example, 30 minutes left gives Days 0 and Hours 0, so 0,
                // which counts as expired. 31 or more hides the label.
                if ((iLeft > 0) && iLeft < 31)
                {
                    strExpiryLabel = CommonUtil.GetActualText("LICENCE_EXPIRY_IN_DAYS_TEXT").Replace("%i", iLeft.ToString());
                    ExpiryPeriodVisibility = true;
                }
                else if (iLeft <= 0)
                {
                    strExpiryLabel = CommonUtil.GetActualText("LICENCE_EXPIRED_TEXT");
                    ExpiryPeriodVisibility = true;
                }
                else
                {
                    ExpiryPeriodVisibility = false;
                }
            }
            catch(Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: GetExpiryPeriod() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
            return strExpiryLabel;
        }

        public void ValidateAndDownloadReaderTheme()
        {
            try
            {
                bool bDownloadTheme = false;
                // The card enters pre-processing here; it leaves it only through
                // UpdateThumbnailView or OnInvalidZip.
                IsPreProcessing = true;

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = true;
                }

                // Only HTML products check for a reader theme; every other type goes straight to
                // polling for completion.
                if (Type == ProductType.HTML) 
                {
                    bDownloadTheme = CanDownloadReaderTheme();
                }
                if (bDownloadTheme)
                {
                    // The stale theme row is deleted before the download, so CheckTheme reports no
                    // theme until OnReaderThemeUnzipComplete inserts the new version.
                    DatabaseManager.Instance.DeleteReaderTheme(ReaderThemeID);
                    DownloadReaderTheme();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        DispatcherTimer dispatcherTimer = new DispatcherTimer();
                        dispatcherTimer.Tick += new EventHandler(UpdateThemeDownloaded);
                        // Without a theme download, ProductPath is polled every second until
                        // extraction sets it.
                        dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                        dispatcherTimer.Start();
                    }));
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: ValidateAndDownloadReaderTheme() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private bool CanDownloadReaderTheme()
        {
            bool bDownloadTheme = false;
            DataSet ds = DatabaseManager.Instance.FetchReaderThemeInfo(ReaderThemeID);

            // A theme is needed when there is no DataSet, no row, or a stored version that differs
            // from ReaderThemeVersion. A non-null DataSet without a "ReaderThemeInfo" table
            // throws, and that exception reaches the caller's catch.
            if (ds != null)
            {
                if (ds.Tables["ReaderThemeInfo"].Rows.Count > 0)
                {
                    if(!ds.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Equals(ReaderThemeVersion))
                    {
                        bDownloadTheme = true;
                    }
                }
                else
                {
                    bDownloadTheme = true;
                }
            }
            else
            {
                bDownloadTheme = true;
            }
            return bDownloadTheme;
        }

        public void DownloadReaderTheme()
        {
            try
            {
                ShowAnimation = true;
                ProductMenuVisibility = false;
                // The item is marked not extracted while its theme is replaced.
                IsProductExtracted = false;

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = true;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductMenuVisibility = false;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = false;
                }

                if (Directory.Exists(Config.ReaderThemePath + ReaderThemeID))
                {
                    try
                    {
                        // Failure to delete the old theme folder is logged, and the download
                        // continues anyway.
                        Directory.Delete(Config.ReaderThemePath + ReaderThemeID, true);
                    }
                    catch (Exception exp)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: DownloadReaderTheme()1 " + exp.Message, exp.StackTrace, Config.WriteLog);
                    }
                }
                if (Network.IsAvailable)
                {
                    // A new client is made for each theme download. Offline, the theme step is
                    // skipped and the card is still finished through OnInvalidReaderThemeZip.
                    _objReaderThemeDownloadClient = new DownloadFileAsyncExtended();
                    StartReaderthemeDownload();
                }
                else
                {
                    OnInvalidReaderThemeZip();
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: DownloadReaderTheme()2 " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public void ResumeDownload()
        {
            try
            {
                // Calls StartDownload directly, so the network check in Download is not applied.
                StartDownload(true);
                if(ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = true;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPaused = false;
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ResumeDownload() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public void PauseDownload()
        {
            try
            {
                // Stops a LAN file copy at its next block, and also sets paused and not
                // downloading on both the view model and the entry.
                CancelLocalFileDownload = true;
                IsPaused = true;
                IsDownloading = false;

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPaused = true;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
                    // The client is taken from the download manager entry, so the transfer
                    // registered for this ID is cancelled even if another view model started it.
                    DownloadClient = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadClient;
                }
                DownloadClient.CancelAsync();
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PauseDownload() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public void PauseReaderThemeDownload()
        {
            try
            {
                // Cancels whichever theme client DownloadReaderTheme created most recently; any
                // exception, such as a null client, is logged.
                _objReaderThemeDownloadClient.CancelAsync();
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PauseReaderThemeDownload() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public void SetToArchivedState()
        {
            // The -1 sizes are what Download reads to start a fresh download. DownloadedSize is
            // set before TotalSize, and a -1 total skips the percentage recalculation.
            DownloadedSize = -1;
            // -1 is not 100, so the update flags are not changed by the setter; they are cleared
            // explicitly below.
            DownloadedPercentage = -1;
            IsDownloaded = false;
            IsDownloading = false;
            IsProductExtracted = false;
            Selected = false;
            TotalSize = -1;
            ProductMenuVisibility = false;
            ForceUpdate = false;
            OptionalUpdate = false;

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize = -1;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownLoadedPercentage = -1;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = -1;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductMenuVisibility = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ForceUpdate = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).OptionalUpdate = false;
                
            }

            // For Archive and Redownload
            if (Type.Equals(ProductType.EPUB_G1) || Type.Equals(ProductType.EPUB_G2) ||
                Type.Equals(ProductType.EPUB_TCM))
            {
                // Only EPUB_G1, EPUB_G2 and EPUB_TCM items are marked archived, which makes
                // DownloadCompleted set IsRedownloaded on their next complete download.
                IsArchived = true;
            }
        }

        public void Unzip()
        {
            IsPreProcessing = true;
            PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_AWAITING_EXTRACTION_TEXT");

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = true;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_AWAITING_EXTRACTION_TEXT");
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = true;
            }
            
            // Reads the same root + ID + ".zip" path that StartDownload writes for non-My-resource
            // items.
            string zipFilePath = _strProductRootPath + ID + CommonUtil.ConcatenateString(".", "zip");

            ShowAnimation = true; 

            // added to update  encryptionkey
            ThreadPool.QueueUserWorkItem(UpdateDownloadStatus, null);

            FileInfo zipFileInfo = new FileInfo(zipFilePath);

            // When the zip is missing, nothing else happens here and the card stays in
            // pre-processing.
            if (zipFileInfo.Exists)
            {
                try
                {
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        double downloadedSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize;
                        double totalSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize;
                        // The "unzipping" database state is written only when a download manager
                        // entry exists.
                        _objDatabaseManager.UpdateIsProductDownloaded(ID, "YES", downloadedSize, totalSize, "unzipping");
                    }
                    
                    FileInfo zipFI = new FileInfo(zipFilePath);
                    // The file length must equal TotalSize exactly. Example: 10485760 bytes
                    // against a total of 10485759 is treated as an invalid zip.
                    if (zipFI.Length == TotalSize)
                    {
                        UnzipTaskVO objUnzipTaskVo = new UnzipTaskVO
                        {
                            ZipFilePath = zipFilePath,
                            UnzipPath = Config.ProductUnzipPath,
                            DeleteZipAfterExtraction = true
                        };

                        Unzip objUnzip = new Unzip();
                        objUnzip.StartTask(objUnzipTaskVo, OnUnzipComplete);

                        PreProcessingMsg =CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_EXTRACTING_CONTENT_TEXT");
                        if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_EXTRACTING_CONTENT_TEXT");
                    }
                    else
                    {
                        OnInvalidZip();
                        return;
                    }

                    // Proceed with the theme unzip on having valid ProductZipFile to update state
                    ValidateAndDownloadReaderTheme();
                }
                catch (Exception exp)
                {
                    OnInvalidZip();
                    HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: Launch() " + exp.Message, exp.StackTrace, Config.WriteLog);
                }
            }
        }

        public void Pause()
        {
            // Only an active download is paused; otherwise the call does nothing.
            if (IsDownloading)
                PauseDownload();
        }

        /// <summary>
        /// After an archive error the item returns to downloaded and its update offer comes back.
        /// An archive started from a forced update (OPTIONAL) restores ForceUpdate; one started
        /// from the upgrade button (FORCE) restores OptionalUpdate. After a successful archive,
        /// any type except THEME is downloaded again, with the artifact endpoint when an ID is
        /// given.
        /// </summary>
        public void ForceUpdateOnArchiveComplete(bool bErrorOnArchive,string artifactID = null)
        {
            if (bErrorOnArchive)
            {
                IsDownloading = false;
                // Assigning 100 makes the setter clear both update flags, so the flags below must
                // be restored after this line.
                DownloadedPercentage = 100;

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownLoadedPercentage = 100;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductMenuVisibility = true;
                }

                // OPTIONAL, set by a click on a forced update, restores ForceUpdate; FORCE, set by
                // the upgrade button, restores OptionalUpdate.
                if (UpdateType == ContentUpdateType.OPTIONAL)
                {
                    OptionalUpdate = false;
                    ForceUpdate = true;
                }
                else if (UpdateType == ContentUpdateType.FORCE)
                {
                    OptionalUpdate = true;
                    ForceUpdate = false;
                }
                ProductMenuVisibility = true;
                return;
            }
            // THEME, which OnUnzipComplete and OnInvalidZip set, means no download follows the
            // archive.
            if(!UpdateType.Equals(ContentUpdateType.THEME))
            {
                if (!string.IsNullOrEmpty(artifactID))
                {
                    Download(artifactID);
                }
                else
                {
                    Download();
                }

                // In the explore view, the card stays visible only if the product belongs to the
                // explore library.
                if(ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    bool bExploreProduct = ProductsViewModel.Instance.IsExploreLibraryProduct(this);

                    Visible = bExploreProduct ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        public bool CheckTheme()
        {
            bool bContentTheme = false;
            try
            {
                DataSet ds = DatabaseManager.Instance.FetchReaderThemeInfo(ReaderThemeID);

                if (ds != null)
                {
                    // True only when a row exists and its version matches ReaderThemeVersion; an
                    // empty table, a missing table, or any exception gives false.
                    if (ds.Tables["ReaderThemeInfo"].Rows.Count > 0 && ds.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Equals(ReaderThemeVersion))
                    {
                        // Reader theme of the expected version exists
                        bContentTheme = true;
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: CheckTheme() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
            return bContentTheme;
        }

        public void UpdateThemeDownloadCompleteStatus()
        {
            // Marks the item "themed" in the database and on the view model; the download manager
            // entry is not updated here.
            DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");
            ProductPath = "themed";
        }

        public bool ConfirmValidity()
        {
            // Same check as ConfirmProductValidity, so it can show the expiry message and archive
            // the item.
            return ConfirmProductValidity();
        }

        #endregion PUBLIC_METHODS

        #endregion PUBLIC_INTERFACES

        #region PRIVATE_METHODS

        protected virtual void OnUnzipComplete()
        {
            // Called by the Unzip task when extraction ends. THEME and the cleared flags stop
            // ForceUpdateOnArchiveComplete from downloading again after a later archive.
            PopupViewModel.Instance.PopupOpacity = 0;
            PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");

            UpdateType = ContentUpdateType.THEME;
            OptionalUpdate = false;
            ForceUpdate = false;

            // "unzipped" on the view model and on the entry is the value that the polling timers
            // wait for.
            ProductPath = "unzipped";

            double downloadedSize = 0.0D;
            double totalSize = 0.0D;

            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).OptionalUpdate = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ForceUpdate = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath = "unzipped";
                downloadedSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize;
                totalSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize;
            }

            // The entry's sizes are used when present; when both are zero, or there is no entry,
            // the view model's own sizes are written instead.
            if (downloadedSize == 0.0D && totalSize == 0.0D)
            {
                downloadedSize = DownloadedSize;
                totalSize = TotalSize;
            }
            _objDatabaseManager.UpdateProductInfo(_objProduct, OptionalUpdate, ForceUpdate);
            _objDatabaseManager.UpdateIsProductDownloaded(ID, "YES", downloadedSize, totalSize, "unzipped");
        }

        protected virtual void OnReaderThemeUnzipComplete()
        {
            try
            {
                // Replaces any stored row for the theme with the version just extracted, so
                // CheckTheme reports it as current.
                DatabaseManager.Instance.DeleteReaderTheme(ReaderThemeID);
                _objDatabaseManager.InsertReaderThemeInfo(ReaderThemeID, ReaderThemeVersion);
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductsViewModel :: OnReaderThemeUnzipComplete() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }

            // Use Dispatcher.Invoke synchronously instead of BeginInvoke
            // So that unzip, zip delete, message popup displaying and product archive happens quickly
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Polls every 500 ms until the product's own extraction marks the entry "unzipped"
                // or "themed".
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(CheckForContentUnzipComplete);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                dispatcherTimer.Start();
            }));
        }

        public void AddUpdateFavorite(string productId, bool favourite)
        {
            try
            {
                // Offline, nothing changes, not even the local flag.
                if (Network.IsAvailable)
                {
                    Favourite = favourite;
                    // The Favourite setter already writes the record, so this second write leaves
                    // the same value.
                    _objProduct.Favourite = favourite;

                    // The last-modified time is sent as JSON text built from the current UTC time.
                    string lasmdt = CommonUtil.GetJSONFromUserDateTime(DateTime.Now.ToUniversalTime());

                    // A handler is added on each call and removed when a response arrives.
                    // productId must parse as an integer, or Convert.ToInt32 throws, and the catch
                    // logs it.
                    _objServiceManager.AddFavoriteResponseReceived += AddFavoriteResponseReceived;
                    _objServiceManager.AddUpdateFavoriteToProduct(Convert.ToInt32(productId), "FAVOURITE",favourite, lasmdt, LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.Token);
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: AddUpdateFavorite() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public bool IsProductExistInProductsInDB(string productId)
        {
            bool isproductexist = false;
            try
            {
                // A null or empty ID, a null DataSet, no tables, no rows, or an exception all give
                // false.
                if (!string.IsNullOrEmpty(productId))
                {
                    DataSet ds = DatabaseManager.Instance.FetchProductInfo(productId);

                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        isproductexist = true;
                    }
                }
            }
            catch (Exception exp)
            {
                isproductexist = false;
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: IsProductExistInProductsInDB() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }

            return isproductexist;
        }

        public void AddUpdateProductFavouriteInfoInProductsInDB(Product product)
        {
            try
            {
                if (product != null)
                {
                    // An existing row gets only its favourite flag updated; a missing product is
                    // inserted in full.
                    if (IsProductExistInProductsInDB(product.ID))
                    {
                        DatabaseManager.Instance.UpdateProductFavouriteInfo(product.ID, product.Favourite);
                    }
                    else
                    {
                        DatabaseManager.Instance.Add(product);
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: UpdateProductFavouriteInfo() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public void UpdateProductFavouriteInfo(string productId, bool favourite)
        {
            try
            {
                // Writes the flag straight to the database; the view model and its record are not
                // changed.
                DatabaseManager.Instance.UpdateProductFavouriteInfo(productId, favourite);
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: UpdateProductFavouriteInfo() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }


        public void AddUpdateExploreUserProductInfo(Product objProduct)
        {
            try
            {
                // Records are keyed by the user's LoginID together with the product ID; with no
                // LoginID nothing is written.
                string useName = LoginVM.Instance.UserInfo.LoginID;

                if (objProduct != null && !string.IsNullOrEmpty(useName))
                {
                    if (DatabaseManager.Instance.IsProductExistForUserInExploreProductInfo(useName, objProduct.ID))
                    {
                        // Online updates pass true as the fifth argument and use the normal
                        // update; offline updates pass false and use the offline update method.
                        if (Network.IsAvailable)
                        {
                            DatabaseManager.Instance.UpdateExploreProductInfo(new ExploreUserProductInfo(useName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, true, objProduct.Favourite, string.Empty));
                        }
                        else
                        {
                            DatabaseManager.Instance.UpdateExploreProductInfoOffline(new ExploreUserProductInfo(useName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, false, objProduct.Favourite, string.Empty));
                        }
                            
                    }
                    else
                    {
                        // New rows are always added with false in that position, whatever the
                        // network state.
                        DatabaseManager.Instance.AddExploreProductInfo(new ExploreUserProductInfo(useName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, false, objProduct.Favourite, string.Empty));
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddUpdateExploreUserProductInfo() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        public void AddExploreUserProductInfo(Product objProduct)
        {
            try
            {
                string useName = LoginVM.Instance.UserInfo.LoginID;

                if (objProduct != null && !string.IsNullOrEmpty(useName))
                {
                    // Insert-only: an existing row for this user and product is left as it is.
                    if (!DatabaseManager.Instance.IsProductExistForUserInExploreProductInfo(useName, objProduct.ID))
                    {
                        DatabaseManager.Instance.AddExploreProductInfo(new ExploreUserProductInfo(useName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, false, objProduct.Favourite, string.Empty));
                    }
                }
            }
            catch (Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddUpdateExploreUserProductInfo() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// To update the offline updated explore product when the network is back online
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Unhooks itself first, so each subscription triggers the offline-update sync only
            // once.
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            ProductsViewModel.Instance.UpdateOfflineUpdatedExploreProduct();
        }

        private int ConvertToTimestamp(DateTime value)
        {
            // Seconds since the Unix epoch, with the epoch moved into local time. ToLocalTime
            // treats the unspecified-kind epoch as UTC, so value is expected in local time.
            TimeSpan span = (value - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime());
            return (int)span.TotalSeconds;
        }

        private void AddFavoriteResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                // Hides the popup and its animation once the service answers, then removes this
                // handler so each request is handled once.
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
                PopupViewModel.Instance.ShowAnimation = false;
                _objServiceManager.AddFavoriteResponseReceived -= AddFavoriteResponseReceived;
            }
            catch(Exception exp)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductViewModel :: AddFavoriteResponseReceived() " + exp.Message, exp.StackTrace, Config.WriteLog);
            }
        }

        private void RemoveFavoriteFromProduct(object sender, RestServiceResponseEventArgs e)
        {
        }

        public void AddProductToDB(string productId)
        {
            if (!string.IsNullOrEmpty(productId) && CommonUtil._objExploreProductsList != null)
            {
                // SingleOrDefault throws InvalidOperationException when more than one product in
                // the list has this ID, and nothing here catches it.
                Product objProduct = CommonUtil._objExploreProductsList.SingleOrDefault(p => p.ID == productId);

                if(objProduct != null)
                {
                    DatabaseManager.Instance.Add(objProduct);
                }
            }
        }

        public void UpdateExploreProductInfo(ExploreUserProductInfo objEUPInfo)
        {
            // Passes the record straight to the database manager, with no network check or
            // existence check.
            DatabaseManager.Instance.UpdateExploreProductInfo(objEUPInfo);
        }

        #endregion PRIVATE_METHODS
    }
}
