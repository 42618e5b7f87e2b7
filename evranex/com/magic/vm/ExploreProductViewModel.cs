/*
 * Wraps one Product for WPF binding. It exposes the product's fields as properties, copies some of
 * them onto the shared ExploreBookInfoViewModel, and drives the product's whole life cycle:
 * selecting, opening, downloading, pausing, resuming, extracting, fetching its reader theme and
 * archiving. A download registers a DownloadInfo entry keyed by ID in
 * ProductsDownloadManager.Products, then runs on a worker thread either as an HTTP transfer or as
 * a block copy from a LAN content folder. The completion handlers compare received bytes with
 * total bytes, record the result through DatabaseManager and hand a finished zip to Unzip.
 * Dispatcher timers then poll the ProductPath value until it reads "unzipped" or "themed" and
 * refresh the library view. State shared across instances lives in the static download count and
 * events, the download manager entries and several singletons, so most steps look up the entry for
 * this ID again each time instead of holding it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Ionic.Zip;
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
using MvvmFoundation.Wpf;
using Application = System.Windows.Application;

namespace evranex.com.magic.vm
{
    #region Class ExploreProductViewModel
    /// <summary>
    /// Class ExploreProductViewModel
    /// </summary>
    public class ExploreProductViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Backing fields for the four commands. Each one is built lazily the first time its
        /// command property is read and is reused after that.
        /// </summary>
        private ICommand _cmdInkPad;
        private ICommand _cmdSelectProduct;
        private ICommand _cmdUpgradeProduct;
        private ICommand _cmdPssUpdatePswd;

        /// <summary>
        /// Starts true; only the Load property reads or writes it in this class.
        /// </summary>
        private bool _bLoad = true;
        /// <summary>
        /// The wrapped model. Nearly every property reads and writes through it, so two view models
        /// built on the same Product see each other's changes.
        /// </summary>
        private readonly Product _objProduct;
        private readonly DatabaseManager _objDatabaseManager;
        private readonly ServiceManager _objServiceManager;

        /// <summary>
        /// Shared by every instance. It is written only through the static TotalProductsDownloading
        /// property, so TotalProductsDownloadingCountChanged fires on each write.
        /// </summary>
        private static int _iTotalProductsDownloading;

        /// <summary>
        /// Set while the low-disk-space message is on screen. DownloadCompleted reads it to decide
        /// whether to send an Enter key press.
        /// </summary>
        private bool _bLowDiskSpaceMessageAppearing;
        /// <summary>
        /// Copied from Config.ProductLocalFilePath once, in the constructor. Product zips are named
        /// root + ID + zip suffix, and personal resources get a folder of their own below it.
        /// </summary>
        private readonly string _strProductRootPath;

        /// <summary>
        /// Separate from DownloadClient so a theme transfer can run beside the product transfer.
        /// DownloadReaderTheme and DownloadReaderThemeInBackground create a new one for each theme
        /// download.
        /// </summary>
        private DownloadFileAsyncExtended _objReaderThemeDownloadClient;

        /// <summary>
        /// Disk-space bookkeeping for VerifyRequiredSpace, in megabytes. The verified flag is reset
        /// by each StartDownload. Current and previous hold the latest two estimates, and the total
        /// is the running requirement that CheckForLowDiskSpaceMsg reduces again when a download
        /// ends.
        /// </summary>
        private bool _bRequiredSpaceVerified = false;
        private bool _bShowLowDiskSpaceMessage = false;
        private double _dRequiredSpaceCurrent = 0;
        private double _dRequiredSpacePrevious = 0;
        private double _dTotalRequiredSpace = 0;
        #endregion

        #region Events

        /// <summary>
        /// Instance event raised by UpdateHeight with an empty string as sender.
        /// </summary>
        public event EventHandler UpdateProductHeight;
        /// <summary>
        /// Static events shared by every product view model and raised with a null sender.
        /// LaunchProduct comes from OpenProduct and carries the view model in
        /// ObjectDataEventArgs.Data.
        /// </summary>
        public static event EventHandler LaunchProduct;
        /// <summary>
        /// Raised from the DownloadedPercentage setter each time the value is set to 100.
        /// </summary>
        public static event EventHandler ForceUpdateValueChanged;
        /// <summary>
        /// Raised from the Selected setter on every assignment, including one that leaves the value
        /// unchanged.
        /// </summary>
        public static event EventHandler ProductSelectionChanged;
        public static event EventHandler TotalProductsDownloadingCountChanged;
        /// <summary>
        /// Unlike the static selection event, this one is per instance and passes this view model
        /// as sender.
        /// </summary>
        public event EventHandler ProductSelectionForCollectionMovementChanged;
        #endregion

        #region Properties

        /// <summary>
        /// When false, the Visible setter drops every write, so the product keeps its current
        /// visibility.
        /// </summary>
        public bool AllowVisibilityChange { get; set; } = true;

        /// <summary>
        /// TotalProductsDownloading
        /// </summary>
        /// <value></value>
        public static int TotalProductsDownloading
        {
            get
            {
                return _iTotalProductsDownloading;
            }
            set
            {
                _iTotalProductsDownloading = value;

                // Listeners get no instance; they must read TotalProductsDownloading again to
                // learn the new count.
                if (TotalProductsDownloadingCountChanged != null)
                {
                    TotalProductsDownloadingCountChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// DownloadClient :: Object of the FIleDownloader class defined in model.com.magic.model
        /// </summary>
        /// <value></value>
        public DownloadFileAsyncExtended DownloadClient { get; set; }
        #endregion

        #region Product Properties

        /// <summary>
        /// Product object wrapped by this ExploreProductViewModel
        /// </summary>
        /// <value></value>
        public Product Product { get { return _objProduct; } }

        /// <summary>
        /// Gets or sets Primary key in the Product Table
        /// </summary>
        /// <value></value>
        public string ID
        {
            // The ID is the key for every ProductsDownloadManager.Products lookup and every
            // DatabaseManager call in this class, so changing it detaches the view model from its
            // download entry.
            get { return _objProduct.ID; }
            set { _objProduct.ID = value; }
        }

        /// <summary>
        /// ShowAnimation :get or set the ShowAnimation
        /// </summary>
        /// <value></value>
        public bool ShowAnimation
        {
            get
            {
                return _objProduct.ShowAnimation;
            }
            set
            {
                // The value is also written to the ExploreBookInfoViewModel singleton. Every
                // instance writes to that same target, so the product set last decides what the
                // book info panel shows.
                _objProduct.ShowAnimation = value;
                ExploreBookInfoViewModel.Instance.ShowAnimation = value;
                this.RaisePropertyChanged("ShowAnimation");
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
                // ProductMenuVisibility is hidden while an upgrade starts and shown again by
                // ForceUpdateOnArchiveComplete when archiving fails.
                _objProduct.ProductMenuVisibility = value;
                this.RaisePropertyChanged("ProductMenuVisibility");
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
                this.RaisePropertyChanged("BookInfoAnalyticsVisbility");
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
                this.RaisePropertyChanged("BookInfoAnnotationVisbility");
            }
        }

        /// <summary>
        /// Gets or sets ProductPath - type of the product like original or unzipped
        /// </summary>
        /// <value></value>
        public string ProductPath
        {
            get { return _objProduct.ProductPath; }
            // The polling timers look for the values "unzipped" and "themed" here; any other value
            // keeps them ticking.
            set { _objProduct.ProductPath = value; this.RaisePropertyChanged("ProductPath"); }
        }

        /// <summary>
        /// Gets or sets Visiblity of product in UI
        /// </summary>
        /// <value></value>
        /// 
        public Visibility Visible
        {
            get
            {
                return _objProduct.Visible;
            }
            set
            {
                // Only writes are blocked; the getter still returns the product's stored value.
                if (AllowVisibilityChange)
                {
                    _objProduct.Visible = value; this.RaisePropertyChanged("Visible");
                }
            }
        }


        /// <summary>
        /// Gets or sets the name of the product
        /// </summary>
        /// <value></value>
        public string Name
        {
            get { return _objProduct.Name; }
            set { _objProduct.Name = value; }
        }

        /// <summary>
        /// Gets or sets the authors of the product
        /// </summary>
        /// <value></value>
        public string Author
        {
            get { return _objProduct.Author; }
            set { _objProduct.Author = value; }
        }

        /// <summary>
        /// Gets or sets the description of the product
        /// </summary>
        /// <value></value>
        public string Description
        {
            get
            {
                return _objProduct.Description;
            }
            set { _objProduct.Description = value; }
        }

        /// <summary>
        /// Gets or sets local path of the list image, which will be disaplyed in the
        /// files list view mode
        /// </summary>
        /// <value></value>
        public string ListImagePath
        {
            get { return _objProduct.ListImagePath; }
            set { _objProduct.ListImagePath = value; }
        }

        /// <summary>
        /// Gets or sets local path of the grid image, which will be disaplyed in the
        /// files grid view mode
        /// </summary>
        /// <value></value>
        public string GridImagePath
        {
            get { return _objProduct.GridImagePath; }
            set { _objProduct.GridImagePath = value; }
        }

        /// <summary>
        /// Gets or sets server path of the product
        /// </summary>
        /// <value></value>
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

        /// <summary>
        /// Gets reading level (maximum age) of the product
        /// </summary>
        /// 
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

        /// <summary>
        /// ISBN10 : get or set ISBN10
        /// </summary>
        /// <value></value>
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

        /// <summary>
        /// ISBN13 : get or set ISBN13
        /// </summary>
        /// <value></value>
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

        /// <summary>
        /// Gets or sets Product Type
        /// </summary>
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

        /// <summary>
        /// Gets or sets Launch Product Id
        /// </summary>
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

        /// <summary>
        /// Gets or sets Launch Product Type
        /// </summary>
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

        /// <summary>
        /// PssUpdatePswdVisibility : get or set PssUpdatePswdVisibility
        /// </summary>
        /// <value></value>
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

        /// <summary>
        /// UDID - Unique device Id
        /// </summary>
        public string UDID
        {
            get { return _objProduct.UDID; }
            set { _objProduct.UDID = value; }
        }

        /// <summary>
        /// Gets or sets the Root path where the Product will be downloaded
        /// </summary>
        public string ProductRootDirectory { get { return _strProductRootPath; } }

        /// <summary>
        /// Gets or sets the meta data
        /// </summary>
        public string RenderMetadata
        {
            get { return _objProduct.RenderMetadata; }
            set { _objProduct.RenderMetadata = value; }
        }


        /// <summary>
        /// Gets or sets the Height of the Thumbnail
        /// </summary>
        /// <value></value>
        public int ThumbnailHeight
        {
            get { return _objProduct.ThumbnailHeight; }
            set { _objProduct.ThumbnailHeight = value; }
        }

        /// <summary>
        /// Gets or sets the Width of the Thumbnail
        /// </summary>
        /// <value></value>
        public int ThumbnailWidth
        {
            get { return _objProduct.ThumbnailWidth; }
            set { _objProduct.ThumbnailWidth = value; }
        }

        /// <summary>
        /// Gets or sets the percentage of downloaded progress
        /// </summary>
        public int DownloadedPercentage
        {
            get { return _objProduct.DownloadedPercentage; }
            set
            {
                _objProduct.DownloadedPercentage = value;
                // Mirrored to the book info panel before the check below, so the panel shows 100
                // even in the pass that clears the update flags.
                ExploreBookInfoViewModel.Instance.DownloadedPercentage = _objProduct.DownloadedPercentage;
                // Reaching 100 means the current content is complete. Any pending optional or
                // forced update is therefore dropped, and listeners are told that ForceUpdate
                // changed. Code that needs an update flag to survive must set it after setting
                // 100, as ForceUpdateOnArchiveComplete does.
                if (DownloadedPercentage == 100)
                {
                    OptionalUpdate = false;
                    ForceUpdate = false;
                    if (ForceUpdateValueChanged != null)
                    {
                        ForceUpdateValueChanged(null, EventArgs.Empty);
                    }
                }
                this.RaisePropertyChanged("DownloadedPercentage");
            }
        }

        /// <summary>
        /// Gets product's age as integer
        /// </summary>
        /// 
        public int ReadingLevelAsInteger
        {
            get
            {
                return _objProduct.ReadingLevelAsInteger;
            }
        }

        /// <summary>
        /// Gets or sets the total downloaded size
        /// </summary>
        public double DownloadedSize
        {
            get { return _objProduct.DownloadedSize; }
            set { _objProduct.DownloadedSize = value; }
        }

        /// <summary>
        /// Gets or sets the total product size
        /// </summary>
        public double TotalSize
        {
            get { return _objProduct.TotalSize; }
            set
            {
                _objProduct.TotalSize = value;
                // Recomputes the percentage from the stored DownloadedSize. For example, 50
                // downloaded over a total of 200 gives 25. A non-positive total such as the -1
                // sentinel skips the calculation.
                if (TotalSize > 0)
                {
                    int downloadedPercentage = Convert.ToInt32((DownloadedSize / value) * 100);

                    // Convert.ToInt32 rounds to nearest with ties to even, so 99.6 becomes 100 and
                    // is skipped here. The value 100 is only applied by code paths that also treat
                    // the download as finished.
                    if (downloadedPercentage != 100)
                    {
                        DownloadedPercentage = downloadedPercentage;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the Product is downloaded or not
        /// Whenever we update the Product to DB takes place, this flag also
        /// would be set.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {

                return _objProduct.IsDownloaded;
            }
            set
            {
                // Mirrored to the book info panel's Downloaded flag so the panel follows whichever
                // product set it last.
                _objProduct.IsDownloaded = value;
                ExploreBookInfoViewModel.Instance.Downloaded = value;
                RaisePropertyChanged("IsDownloaded");
            }
        }

        /// <summary>
        /// IsArchivable : get or set the IsArchivable
        /// </summary>
        /// <value></value>
        public bool IsArchivable { get { return _objProduct.IsArchivable; } }

        /// <summary>
        /// Gets or sets whether the product is extracted after downloading
        /// </summary>
        public bool IsProductExtracted
        {
            get { return _objProduct.IsProductExtracted; }
            set { _objProduct.IsProductExtracted = value; RaisePropertyChanged("IsProductExtracted"); }
        }

        /// <summary>
        /// Gets or sets whether the Product is downloading or not, if it is true
        /// it won't be downloaded again as it is downloading
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                return _objProduct.IsDownloading;
            }
            set
            {
                // LaunchOrDownload reads this flag to choose between starting and pausing, and
                // Download counts the download manager entries that have it set.
                _objProduct.IsDownloading = value;
                ExploreBookInfoViewModel.Instance.Downloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// Gets or sets whether the Product is paused or not, if it is true
        /// it won't be start downloading again as it is paused
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return _objProduct.IsPaused;
            }
            set
            {
                // Mirrored to the book info panel; the ProductsDownloadManager entry keeps its own
                // IsPaused, which PauseDownload and ResumeDownload set.
                _objProduct.IsPaused = value;
                ExploreBookInfoViewModel.Instance.IsPaused = value;
                RaisePropertyChanged("IsPaused");
            }
        }

        /// <summary>
        /// Gets or sets whether the Product is being processed after download
        /// </summary>
        public bool IsPreProcessing
        {
            get
            {
                return _objProduct.IsPreProcessing;
            }
            set
            {
                // IsPreProcessing blocks OnClick while true, so a product that is being extracted
                // cannot be launched or downloaded again.
                _objProduct.IsPreProcessing = value;
                RaisePropertyChanged("IsPreProcessing");
            }
        }


        /// <summary>
        /// Gets or sets whether the reader theme of the Product is downloading
        /// </summary>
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
        /// Gets or sets the load flag , which will help to know whether the 
        /// ProductServerFilePath has to be populated or not
        /// if the flag is set to true, we have to populate,
        /// Otherwise we already have this information.
        /// </summary>
        public bool Load
        {
            get
            {
                return _bLoad;
            }
            set
            {
                // An unchanged value returns early, so no change notification is raised for it.
                if (_bLoad == value) return;
                _bLoad = value;
                RaisePropertyChanged("Load");
            }
        }

        /// <summary>
        /// Gets or sets the selected behavior of the Product
        /// </summary>
        public bool Selected
        {
            get
            {
                return _objProduct.Selected;
            }
            set
            {
                // Notifies bindings for this view model first, then every listener of the static
                // event.
                _objProduct.Selected = value;
                RaisePropertyChanged("Selected");
                if (ProductSelectionChanged != null)
                {
                    ProductSelectionChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// CollectionChangable: get or set the CollectionChangable
        /// </summary>
        public bool CollectionChangable
        {
            get { return _objProduct.CollectionChangable; }
            set { _objProduct.CollectionChangable = value; }
        }



        public bool ShowReadingLevelInfo
        {
            get { return _objProduct.ShowReadingLevelInfo; }
        }

        public bool ManageSessionData
        {
            get { return _objProduct.ManageSessionData; }
        }

        public string ModifiedDate
        {
            get { return _objProduct.ModifiedDate; }
            set { _objProduct.ModifiedDate = value; }
        }

        public string SysDate
        {
            get { return _objProduct.SysDate; }
            set { _objProduct.SysDate = value; }
        }

        public string SubStartDate
        {
            get { return _objProduct.SubStartDate; }
            set { _objProduct.SubStartDate = value; }
        }

        public string SubExpiryDate
        {
            get { return _objProduct.SubExpiryDate; }
            set { _objProduct.SubExpiryDate = value; }
        }

        public string ExpiryPeriod
        {
            // The binding name ExpiryPeriod maps to the product member spelled differently;
            // GetExpiryPeriod returns the text but sets only the visibility flag.
            get { return _objProduct.ExpirtyPeriod; }
            set { _objProduct.ExpirtyPeriod = value; this.RaisePropertyChanged("ExpiryPeriod"); }
        }

        public bool ExpiryPeriodVisibility
        {
            get { return _objProduct.ExpirtyPeriodVisibility; }
            set { _objProduct.ExpirtyPeriodVisibility = value; this.RaisePropertyChanged("ExpiryPeriodVisibility"); }
        }
        #endregion

        #region ICommand Implementations
        /// <summary>
        /// SELECT PRODUCT,Function  which launches the respective Product when clicked, if it is downloaded
        /// it starts downloading, if it is not downloaded.
        /// </summary>
        public ICommand SelectProduct
        {
            // Created on first read and always executable. Its action, OnClick, decides between
            // toggling selection and launching or downloading.
            get
            {
                if (_cmdSelectProduct == null)
                {
                    _cmdSelectProduct = new DelegateCommand(OnClick, () => true);
                }

                return _cmdSelectProduct;
            }
        }

        /// <summary>
        /// UPGRADE PRODUCT,Function which upgrades the product by coping the upgraded zip file
        /// and unziping it. 
        /// </summary>
        public ICommand UpgradeProduct
        {
            // Runs OnUpgradeClick, which archives an installed copy before it downloads again.
            get
            {
                if (_cmdUpgradeProduct == null)
                {
                    _cmdUpgradeProduct = new DelegateCommand(OnUpgradeClick, () => true);
                }

                return _cmdUpgradeProduct;
            }
        }
        /// <summary>
        /// Gets or sets the key which has to be sent to the server to retrieve the content downloading
        /// URL for pausing and re starting purpose
        /// </summary>
        public string Key
        {
            get { return _objProduct.Key; }
            set { _objProduct.Key = value; }
        }

        public ICommand InkPadClick
        {
            // Opens the product's launchpad page in the internal browser through OnInkPadClick.
            get
            {
                if (_cmdInkPad == null)
                {
                    _cmdInkPad = new DelegateCommand(OnInkPadClick, () => true);
                }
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
                // Mirrored to the book info panel so its update prompt follows this value.
                _objProduct.OptionalUpdate = value;
                ExploreBookInfoViewModel.Instance.OptionalUpdate = _objProduct.OptionalUpdate;
                this.RaisePropertyChanged("OptionalUpdate");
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
                // Mirrored to the book info panel. LaunchOrDownload reads it to decide between
                // opening the product and archiving it before a new download.
                _objProduct.ForceUpdate = value;
                ExploreBookInfoViewModel.Instance.ForceUpdate = _objProduct.ForceUpdate;
                this.RaisePropertyChanged("ForceUpdate");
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
                this.RaisePropertyChanged("Version");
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
                // While true, OnClick and OnUpgradeClick return at once, so the product cannot be
                // opened or upgraded in the middle of archiving.
                _objProduct.Archiving = value;
                this.RaisePropertyChanged("Archiving");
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
                // ForceUpdateOnArchiveComplete reads it to decide whether a finished archive
                // starts a new download (any type but THEME) and which update flag to restore on
                // failure.
                _objProduct.UpdateType = value;
                this.RaisePropertyChanged("UpdateType");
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

        /// <summary>
        /// PssUpdatePswdClick : function for PssUpdatePswdClick
        /// </summary>
        public ICommand PssUpdatePswdClick
        {
            get
            {
                // Runs OnPssUpdatePswdClick, which hands the ID, launch tool ID and name to
                // PssViewModel.
                if (_cmdPssUpdatePswd == null)
                {
                    _cmdPssUpdatePswd = new DelegateCommand(OnPssUpdatePswdClick, () => true);
                }
                return _cmdPssUpdatePswd;
            }            
        }
        #endregion

        

        public bool CancelLocalFileDownload
        {
            get
            {
                return _objProduct.CancelLocalFileDownload;
            }
            set
            {
                // Read by WriteContentInBuildPath after every block it copies. PauseDownload sets
                // it to true to stop a LAN copy, and CopyContentFromLocalServer clears it before
                // each copy.
                _objProduct.CancelLocalFileDownload = value;
                RaisePropertyChanged("CancelLocalFileDownload");
            }
        }

        /// <summary>
        /// Per-block progress from the LAN copy: percentage is bytes copied over file size times
        /// 100, and cancel repeats the current CancelLocalFileDownload value.
        /// </summary>
        public delegate void ProgressChangeDelegate(double percentage, bool cancel);
        public event ProgressChangeDelegate ProgressChanged;
        
        public string PreProcessingMsg
        {
            get
            {
                return _objProduct.PreProcessingMsg;
            }
            set
            {
                _objProduct.PreProcessingMsg = value;
                // Mirrored to the book info panel so its status line matches this product's
                // processing text.
                ExploreBookInfoViewModel.Instance.PreProcessingMsg = value;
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
                // Copied to the book info panel after it is stored, so the panel reads the value
                // the product actually holds.
                _objProduct.Favourite = value;
                ExploreBookInfoViewModel.Instance.Favourite = _objProduct.Favourite;

                this.RaisePropertyChanged("Favourite");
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
        #region Constructor
        /// <summary>
        /// Constructor : which sets the product and server file path
        /// </summary>
        /// <param name="objProduct"></param>
        public ExploreProductViewModel(Product objProduct)
        {
            // The product is kept by reference. Each view model gets its own DownloadClient, which
            // StartDownload hands to the download manager entry, and captures the shared
            // DatabaseManager and ServiceManager instances.
            _objProduct = objProduct;
            DownloadClient = new DownloadFileAsyncExtended();
            _strProductRootPath = Config.ProductLocalFilePath;
            _objDatabaseManager = DatabaseManager.Instance;
            _objServiceManager = ServiceManager.Instance;
        }

        #endregion

        #region Functions
        private void OnPssUpdatePswdClick()
        {
            // Only passes identifiers on; PssViewModel does the rest.
            PssViewModel.Instance.GetPssDetails(ID, LaunchToolId, Name);
        }

        private DateTime GetFormatedDateTime(string strDateTime)
        {
            // Expects "MM-dd-yyyy HH:mm:ss". For example, "03-15-2024 08:30:05" splits into date
            // parts [03, 15, 2024] and time parts [08, 30, 05], which build 15 March 2024 08:30:05
            // as Utc. Input with no space, fewer parts or non-numeric parts throws.
            var temp = strDateTime.Split(' ');

            string strDate = temp[0];
            string strTime = temp[1];

            var date = strDate.Split('-');
            var time = strTime.Split(':');

            return new DateTime(int.Parse(date[2]), int.Parse(date[0]), int.Parse(date[1]), int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]), DateTimeKind.Utc);
        }

        private bool ConfirmProductValidity()
        {
            // Read-only mode skips the licence check and always lets the product open.
            bool canOpen = true;

            if (Config.ReadOnlyMode)
            {
                return canOpen;
            }

            DateTime sysDate = GetFormatedDateTime(SysDate);
            DateTime expDate = GetFormatedDateTime(SubExpiryDate);
            DateTime currentDateTime;

            // "GMT Standard Time" is the Windows id for UK time, which includes daylight saving.
            // Formatting and parsing the converted time again gives it the same Utc kind and
            // whole-second precision as the two server dates.
            TimeZoneInfo GMTZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
            currentDateTime = TimeZoneInfo.ConvertTime(DateTime.Now, GMTZone);

            string gmtCurrentTime = currentDateTime.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            currentDateTime = GetFormatedDateTime(gmtCurrentTime);

            TimeSpan temp = currentDateTime.Subtract(sysDate);
            // A local clock behind the server's system date is not trusted; the server date
            // replaces it. For example, a local clock two days behind the server date is replaced
            // by the server date.
            if (temp.Days < 0)
            {
                currentDateTime = sysDate;
            }

            temp = currentDateTime.Subtract(expDate);
            // Any positive component means the current time is past expiry. One second past gives
            // Seconds = 1, so the licence counts as expired. A time before expiry gives a span
            // whose components are all zero or negative.
            if (temp.Seconds > 0 || temp.Minutes > 0 || temp.Hours > 0 || temp.Days > 0)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_LICENCE_HAS_EXPIRED_TITLE_TEXT"));
                // Expired content is archived only when it is downloaded, extracted and
                // archivable, so half-downloaded products are left alone.
                if (IsDownloaded && IsArchivable && IsProductExtracted)
                {
                    ArchiveVM.Instance.ArchiveProduct(this);
                }

                canOpen = false;
            }

            return canOpen;
        }

        private void OnClick()
        {
            // Clicks are ignored while archiving or extracting. The licence check runs only when
            // both the system date and the expiry date are present, so products without those
            // dates skip validation.
            if(Archiving || IsPreProcessing || (!(string.IsNullOrEmpty(SysDate)) && !(string.IsNullOrEmpty(SubExpiryDate)) && !ConfirmProductValidity()))
            {
                return;
            }
            // Selection mode is read from ExploreProductsViewModel here; OnUpgradeClick reads it
            // from ProductsViewModel instead.
            if (ExploreProductsViewModel.Instance.Mode == ProductMode.SELECT)
            {
                ToggleSelection();
            }
            else
            {
                LaunchOrDownload(_objProduct.Type);
            }

        }

        /// <summary>
        /// LaunchOrDownload : To launch the product or download
        /// </summary>
        /// <param name="type"></param>
        private void LaunchOrDownload(ProductType type)
        {
            // Web content and folders open without a download. For every other type, a click
            // starts a download and a second click while downloading pauses it. A click on a
            // downloaded product opens it unless a forced update is pending.
            switch (type)
            {
                case ProductType.FOLDER:
                case ProductType.WEBCONTENT:
                    OpenProduct();
                    break;
                default:
                    {
                        // The branch decides whether a click on a product that is not downloaded
                        // starts the download or pauses the one already running.
                        if (!IsDownloaded)
                        {
                            if (!IsDownloading)
                            {
                                Download();
                            }
                            else
                            {
                                PauseDownload();
                            }
                        }
                        else
                        {
                            if (ForceUpdate)
                            {
                                // A forced update archives the installed copy first. Setting the
                                // percentage to 0 avoids the side effects of 100.
                                // ForceUpdateOnArchiveComplete starts the new download when called
                                // without an error, since UpdateType here is not THEME.
                                UpdateType = ContentUpdateType.OPTIONAL;
                                ForceUpdate = false;
                                IsDownloading = true;
                                DownloadedPercentage = 0;
                                ArchiveVM.Instance.ArchiveProduct(this);
                            }
                            else
                            {
                                OpenProduct();
                            }
                        }
                        break;
                    }
            }
        }

        private void OnUpgradeClick()
        {
            // Uses the same guards as OnClick, except that extraction in progress does not block
            // an upgrade click.
            if (Archiving || (!(string.IsNullOrEmpty(SysDate)) && !(string.IsNullOrEmpty(SubExpiryDate)) && !ConfirmProductValidity()))
            {
                return;
            }
            if (ProductsViewModel.Instance.Mode == ProductMode.SELECT)
            {
                ToggleSelection();
            }
            else
            {
                if (IsDownloaded)
                {
                    // Archiving is raised before the archive call, so further clicks on this
                    // product return at once until it is cleared. FORCE is what
                    // ForceUpdateOnArchiveComplete reads to restore OptionalUpdate if archiving
                    // fails.
                    Archiving = true;
                    UpdateType = ContentUpdateType.FORCE;
                    OptionalUpdate = false;
                    ProductMenuVisibility = false;
                    ArchiveVM.Instance.ArchiveProduct(this);
                }
                else
                {
                    Download();
                }
            }
        }

        /// <summary>
        /// RaiseProductSelectionForCollectionMovementChangedEvent :Raises event when Selection of any product is changed
        /// </summary>
        private void RaiseProductSelectionForCollectionMovementChangedEvent()
        {
            if (ProductSelectionForCollectionMovementChanged != null)
            {
                // The event is raised with a new EventArgs and this view model as sender.
                ProductSelectionForCollectionMovementChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Function downloads the Product from server and stores it into local computer.
        /// The download is refused when no network is available or the maximum number
        /// of parallel downloads is reached.
        /// </summary>
        private void Download()
        {
            // Network.IsAvailable is checked before anything else, so no state changes when the
            // machine is offline.
            if (!Network.IsAvailable)
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                return;
            }

            if ((ProductsDownloadManager.Products != null) && (ProductsDownloadManager.Products.Count > 0))
            {
                // Other products' entries that are marked downloading are counted. For example,
                // with a connection limit of 2 and two other entries downloading, this click is
                // refused. This product's own entry is left out so a resume is not counted against
                // itself.
                var lstdownloadingItems = ProductsDownloadManager.Products.Where(p => p.Id != ID && p.IsDownloading);

                if ((lstdownloadingItems != null ? lstdownloadingItems.Count() : 0) == ServicePointManager.DefaultConnectionLimit)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_MAX_DOWNLOAD_LIMIT_MSG"));
                    return;
                }
            }

            // Set before the branch so bindings show the downloading state before the file work
            // starts.
            IsDownloading = true;

            //if the product is not downloade, Downloaded Size would be -1,
            //if it is already downloaded then we should set the downdaded
            //size and percentage in the product so that we could resume 
            //downloading
            if (DownloadedSize == -1 && TotalSize == -1)
            {
                // The -1 pair is the not-downloaded state that SetToArchivedState writes. It
                // resets the database row with zero sizes and makes sure the product root folder
                // exists before a fresh download; anything else is treated as a resume.
                DownloadedPercentage = 0;
                _objDatabaseManager.UpdateIsProductDownloaded(ID, "NO", 0, 0, null/*not zipped or unzipped*/);
                CommonUtil.CreateDirectory(ProductRootDirectory);
                StartDownload(false);
            }
            else
            {
                StartDownload(true);
            }
        }

        private void StartDownload(bool bResume)
        {
            try
            {
                // A new transfer adds its space estimate to the running total on its first
                // progress report.
                _bRequiredSpaceVerified = false;

                // The handlers are added on every start and removed in DownloadCompleted. Each
                // start is therefore expected to end in a completion callback, or the handlers
                // pile up on the same client.
                DownloadClient.DownloadProgressChanged +=
                   new EventHandler<FileDownloadProgressChangedEventArgs>(DownloadProgressChanged);
                DownloadClient.DownloadCompleted +=
                    new EventHandler<FileDownloadCompletedEventArgs>(DownloadCompleted);

                DownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.NORMAL;

                string strFilePath = string.Empty;

                // Personal resources keep their server file name's extension in a folder of their
                // own. Every other product is stored as a zip named after its ID.
                if (_objProduct.ResourceType == ResourceType.MY_RESOURCE)
                {
                    strFilePath = GeMyResourceDownloadPath(bResume, strFilePath);

                }
                else
                {
                    strFilePath = _strProductRootPath + ID + CommonUtil.ConcatenateString(".", "zip");

                }
                DownloadParams param = new DownloadParams();
                param.Uri = new Uri(ProductServerPath);
                param.Path = strFilePath;
                param.ExtraInfo = ID;

                // The query suffix tells the server whether a partial file already exists locally.
                // It is only appended on the HTTP path in DownloadContent.
                string strArg = "&downloadStatus=START";
                if (File.Exists(strFilePath))
                {
                   strArg = "&downloadStatus=INPROGRESS";
                }

                if (_objProduct.ResourceType != ResourceType.MY_RESOURCE)
                {
                    // One-shot timer on the current thread's dispatcher. About 100 ms later,
                    // UpdateEncryption stops it and fetches the product's key data from the
                    // service.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Tick += new EventHandler(UpdateEncryption);
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    timer.Start();
                }
                string strURL = "";
                string localContentPath = LanConfigurationInfoViewModel.Instance.LocalContentPath;
                bool localContentExist = false;
                IsDownloading = true;

                //update the local sqlite db
                //update the column ModifiedDate by latest date time, this is used to sort
                //the products in Library
                if (ID != "help")
                {
                    ModifiedDate = CommonUtil.GetCurrentDateTime();
                    DatabaseManager.Instance.UpdateModifiedDate(ID, ModifiedDate);
                }
                // A product downloaded from outside the library list is added both to
                // ProductsViewModel and to the local database before its transfer begins.
                var product = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == ID);
                if (product == null)
                {   
                    ProductsViewModel.Instance.AddProduct(Product);
                    DatabaseManager.Instance.Add(Product);
                }
                // A fresh start zeroes the sizes and adds an entry only if none exists for this
                // ID. A resume copies the current sizes and this instance's client into the
                // existing entry, or adds one, so PauseDownload later cancels the right client.
                if (!bResume)
                {
                    DownloadedPercentage = 0;
                    DownloadedSize = 0;
                    TotalSize = 0;
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) == null)
                    {
                        ProductsDownloadManager.Products.Add(new DownloadInfo { Id = ID, DownloadClient = DownloadClient, DownLoadedPercentage = 0, DownloadedSize = 0, TotalSize = 0, SourceFilePath = strFilePath, IsDownloading = true });
                    }
                }
                else
                {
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
                        ProductsDownloadManager.Products.Add(new DownloadInfo { Id = ID, DownloadClient = DownloadClient, DownLoadedPercentage = DownloadedPercentage, DownloadedSize = DownloadedSize, TotalSize = TotalSize, SourceFilePath = strFilePath, IsDownloading = true });
                    }
                }
                // The theme check runs on its own thread, beside the product transfer, and does
                // not wait for it.
                ValidateAndDownloadThemeParallely();

                // The LAN check can make an HTTP HEAD request, so it runs off the calling thread
                // together with the transfer start. The URL it returns is kept only inside the
                // thread.
                Thread ds = new Thread(delegate ()
                {
                    localContentExist = ComponentVisibilityManager.Instance.LanPopupVisibility && IsLocalContentExist(ID);
                    strURL = DownloadContent(bResume, strFilePath, param, strArg, strURL, localContentPath, localContentExist);
                });
                ds.Start();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StartDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ValidateAndDownloadThemeParallely()
        {
            // Runs ValidateAndDownloadReaderThemeInBackGround on a new thread, which downloads the
            // theme only when its folder and zip are both absent.
            Thread dth = new Thread(() =>
            {
                ValidateAndDownloadReaderThemeInBackGround();
            });
            dth.Start();
        }

        private string GeMyResourceDownloadPath(bool bResume, string strFilePath)
        {
            // Returns the passed-in path unchanged when the server path is empty, not an absolute
            // URI or without an extension. For example, a server path that ends in a file named
            // doc.pdf followed by a query string yields root + ID + "\" + ID + ".pdf".
            if (!string.IsNullOrEmpty(_objProduct.ProductServerPath))
            {
                string strProductServerPath;
                // The query string is cut off first so that its characters cannot end up in the
                // extension.
                if (_objProduct.ProductServerPath.Contains("?"))
                {
                    strProductServerPath = _objProduct.ProductServerPath.Split('?')[0];
                }
                else
                {
                    strProductServerPath = _objProduct.ProductServerPath;
                }

                if (Uri.IsWellFormedUriString(strProductServerPath, UriKind.Absolute))
                {
                    Uri uri = new Uri(strProductServerPath);
                    if (Path.HasExtension(uri.AbsoluteUri))
                    {
                        var extension = Path.GetExtension(uri.AbsoluteUri);
                        // the file is kept in a folder of its own under the product root path,
                        // as deleting files on the root path would affect all the downloaded content
                        string localResponseItemContentDirPath = _strProductRootPath + ID;
                        if (!Directory.Exists(localResponseItemContentDirPath))
                        {
                            Directory.CreateDirectory(localResponseItemContentDirPath);
                        }
                        else if (!bResume) //Fresh download, so the existing folder can be deleted
                        {
                            Directory.Delete(localResponseItemContentDirPath, true);
                            Directory.CreateDirectory(localResponseItemContentDirPath);
                        }
                        strFilePath = localResponseItemContentDirPath + "\\" + ID + extension;
                    }
                }
            }

            return strFilePath;
        }

        private string DownloadContent(bool bResume, string strFilePath, DownloadParams param, string strArg, string strURL, string localContentPath, bool localContentExist)
        {
            // The LAN popup visibility is checked again here because the worker thread's check can
            // be outdated. Otherwise the [TOKEN] placeholder in the server path is replaced with
            // the login token and the START or INPROGRESS suffix is appended.
            if (localContentExist && ComponentVisibilityManager.Instance.LanPopupVisibility)
            {
                strURL = GetFileFromServerContentPath(bResume, strFilePath, param, strURL, localContentPath);
            }
            else
            {
                strURL = ProductServerPath.Replace("[TOKEN]", LoginVM.Instance.Token) + strArg;

                DownloadClient.DowloadFileAsync(strURL, strFilePath, param, bResume);
            }

            return strURL;
        }

        internal static bool IsLocalContentExist(string productId)
        {
            bool isLocalContentExist = false;
            string localContentPath = LanConfigurationInfoViewModel.Instance.LocalContentPath;
            if (!string.IsNullOrEmpty(localContentPath))
            {
                // A file share or folder path is tried first. When the zip is not there, the same
                // value is used as a host path for an HTTP HEAD request.
                if (Directory.Exists(localContentPath) && File.Exists(localContentPath + "\\" + productId + "." + "zip"))
                {
                    isLocalContentExist = true;
                }
                else
                {
                    isLocalContentExist = CheckIfIntranetContentExist("http://" + localContentPath + "/" + productId + "." + "zip");
                }

            }

            return isLocalContentExist;
        }

        private static bool CheckIfIntranetContentExist(string strURL)
        {
            bool isLocalContentExist;
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(strURL);

                // HEAD asks only for headers. Credentials are attached only when both the user
                // name and the password are set.
                request.Method = "HEAD";
                if (!string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.UserName) && !string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.Password))
                {
                    request.Credentials = new NetworkCredential(LanConfigurationInfoViewModel.Instance.UserName, LanConfigurationInfoViewModel.Instance.Password);
                }
                // HttpWebRequest throws for error status codes and network failures, so reaching
                // this line means the server answered with success; every exception means "not
                // present".
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    isLocalContentExist = true;
                }
            }
            catch (Exception)
            {
                isLocalContentExist = false;
            }

            return isLocalContentExist;
        }

        private string GetFileFromServerContentPath(bool bResume, string strFilePath, DownloadParams param, string strURL, string localContentPath)
        {
            if (File.Exists(localContentPath + "\\" + ID + "." + "zip"))
            {
                string strSourceFilePath = localContentPath + "\\" + ID + "." + "zip";
                // A LAN zip that exists locally is block-copied. The entry's TotalSize is set
                // first from the source file length.
                if (File.Exists(strSourceFilePath))
                {
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = new FileInfo(strSourceFilePath).Length;
                    }

                    // The copy opens its destination with FileMode.CreateNew, which throws when
                    // the file exists, so a leftover partial file is deleted first.
                    if (File.Exists(strFilePath))
                    {
                        File.Delete(strFilePath);
                    }
                    StartThread(strSourceFilePath, strFilePath, localContentPath);

                }
            }
            else if (!string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.LocalContentPath) || 
                (!string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.UserName) && !string.IsNullOrEmpty(LanConfigurationInfoViewModel.Instance.Password)))
            {
                strURL = "http://" + localContentPath + "/" + ID + "." + "zip";
                DownloadClient.DowloadFileAsync(strURL, strFilePath, param, bResume, false, 0, new NetworkCredential(LanConfigurationInfoViewModel.Instance.UserName, LanConfigurationInfoViewModel.Instance.Password));
            }

            return strURL;
        }

        private void StartThread(string localSourceFilePath, string strFilePath, string localContentPath)
        {
            // The copy runs on its own thread. Only a copy that ends at 100 percent goes on to
            // extraction and the LAN theme copy, which run on the thread pool through the
            // delegate's BeginInvoke.
            Thread t1 = new Thread(() =>
            {
                CopyContentFromLocalServer(localSourceFilePath, strFilePath);
                if (DownloadedPercentage==100)
                {
                    Action wrapperAction = () => { Unzip(); CopyThemeFromLocalContentServer(localContentPath); };
                    wrapperAction.BeginInvoke(wrapperAction.EndInvoke, null);
                }
            });
            t1.Start();
        }

        public void CopyContentFromLocalServer(string sourceFilePath, string destFilePath)
        {
            // 1 MiB copy buffer, reused for every block.
            byte[] ba = new byte[1048576];

            CancelLocalFileDownload = false;

            WriteContentInBuildPath(sourceFilePath, destFilePath, ba);

            // The downloading flags are cleared whether the copy finished or was cancelled, so the
            // product's UI leaves the downloading state either way.
            IsDownloading = false;
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
            }
            if (TotalSize > 0)
            {
                // Floored so that only an exact match counts as complete. For example, 52428799 of
                // 52428800 bytes is 99.99, which gives 99 and leaves IsDownloaded false.
                DownloadedPercentage = Convert.ToInt32(Math.Floor((DownloadedSize / TotalSize) * 100));
            }

            IsDownloaded = (DownloadedPercentage == 100);

            if (DownloadedPercentage == 100)
            {
                IsDownloaded = true;
                // The entry is marked downloaded only when an entry with the same source path
                // (compared case-insensitively) exists.
                var item = ProductsDownloadManager.Products.FirstOrDefault(dInfo => !string.IsNullOrEmpty(dInfo.SourceFilePath) && string.Compare(dInfo.SourceFilePath, sourceFilePath, true) == 0);
                if (item != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = IsDownloaded;
                    return;
                }
            }
            else
            {
                IsDownloaded = false;
            }
        }

        private void WriteContentInBuildPath(string sourceFilePath, string destFilePath, byte[] buffer)
        {
            using (FileStream fsSource = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
            {
                long fileSize = fsSource.Length;

                using (FileStream fsDest = new FileStream(destFilePath, FileMode.CreateNew, FileAccess.Write))
                {
                    long totalBytes = 0;
                    int currentBlockSize = 0;

                    // Each block updates the product's sizes and is written before progress is
                    // reported. For example, a 2.5 MiB file reads 1, 1 and 0.5 MiB, reporting 40,
                    // 80 and 100. The cancel flag is checked after the write, so the current block
                    // is always kept.
                    while ((currentBlockSize = fsSource.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        totalBytes += currentBlockSize;
                        double percentage = (totalBytes * 100.0) / fileSize;

                        DownloadedSize = totalBytes;
                        // Setting TotalSize on each block runs its setter, which recomputes
                        // DownloadedPercentage from DownloadedSize.
                        TotalSize = fileSize;

                        fsDest.Write(buffer, 0, currentBlockSize);
                        OnProgressChanged(percentage, CancelLocalFileDownload);

                        if (CancelLocalFileDownload)
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void OnProgressChanged(double percentage, bool cancel)
        {
            // Raised on the copying thread, not the UI thread.
            if (ProgressChanged != null)
                ProgressChanged(percentage, cancel);
        }

        private void CopyThemeFromLocalContentServer(string localContentPath)
        {
            try
            {
                // The LAN theme zip is expected in a Themes folder under the content path and is
                // copied only when no extracted folder for this theme exists yet.
                string strSourceFilePath = localContentPath + "/Themes/" + ReaderThemeID + "." + "zip";
                string destFilePath = Config.ReaderThemePath + ReaderThemeID + "." + "zip";
                if (!Directory.Exists(Config.ReaderThemePath))
                {
                    Directory.CreateDirectory(Config.ReaderThemePath);
                }

                if (!Directory.Exists(Config.ReaderThemePath + ReaderThemeID) && File.Exists(strSourceFilePath))
                {
                    File.Copy(strSourceFilePath, destFilePath);
                    // These assignments go through the product's own size properties, so the
                    // TotalSize setter recomputes DownloadedPercentage from the theme file sizes.
                    TotalSize = new FileInfo(strSourceFilePath).Length;
                    do
                    {
                        DownloadedSize = new FileInfo(destFilePath).Length;
                    }
                    while (TotalSize != DownloadedSize);
                    if (File.Exists(destFilePath))
                    {
                        // The theme is extracted only when the copied zip is present; missing
                        // files and all exceptions end in the log.
                        UnzipReaderTheme();
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CopyThemeFromLocalContentServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
        #region [UsedApis]
        private void UpdateEncryption(object sender, EventArgs e)
        {
            // Stops and detaches itself so the key refresh runs once for each StartDownload.
            DispatcherTimer dt = (DispatcherTimer)sender;
            dt.Stop();
            dt.Tick -= new EventHandler(UpdateEncryption);
            UpdateProductEncryptionKey();
        }
        private void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // The byte counts are stored in the DownloadParams user token, which
                // DownloadCompleted later compares to decide whether the file is complete.
                DownloadParams param = (DownloadParams)e.UserToken;
                param.TotalByte = e.TotalBytesToReceive;
                param.ReceivedByte = e.BytesReceived;

                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize = param.ReceivedByte;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = e.TotalBytesToReceive;
                }              
                // Checks the space estimate on each progress report and pauses the download when
                // the drive would run short.
                VerifyRequiredSpace();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void VerifyRequiredSpace()
        {
            // Sizes are in bytes and are converted to MiB. For example, a total of 209715200 bytes
            // with 52428800 received gives 150 MiB still to fetch plus 200 × 1.5 = 300, so 450 MiB
            // are required.
            double dProductDownloadableSize = (TotalSize - DownloadedSize) / 1024 / 1024;
            double dAlreadyUnzippedSize = (TotalSize / 1024 / 1024) * 1.5;

            _dRequiredSpaceCurrent = dProductDownloadableSize + dAlreadyUnzippedSize;

            if (_dRequiredSpacePrevious == 0)
            {
                _dRequiredSpacePrevious = _dRequiredSpaceCurrent;
            }

            // The first report of a transfer adds its estimate to the total. Later reports
            // subtract how much the estimate shrank: from 450 to 440 takes 10 off the total, so
            // the total follows this transfer's latest estimate.
            if (!_bRequiredSpaceVerified)
            {
                _dTotalRequiredSpace += _dRequiredSpaceCurrent;
            }
            else
            {
                _dTotalRequiredSpace -= (_dRequiredSpacePrevious - _dRequiredSpaceCurrent);
                _dRequiredSpacePrevious = _dRequiredSpaceCurrent;
            }

            // A shortfall pauses the transfer. The low-space message waits for DownloadCompleted,
            // which runs once the cancelled transfer ends.
            if (!IsEnoughDiskSpaceAvailable(_dTotalRequiredSpace))
            {
                //Pause the Download
                PauseDownload();
                _bShowLowDiskSpaceMessage = true;
            }

            _bRequiredSpaceVerified = true;
        }

        private void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams param = (DownloadParams)e.UserToken;
            try
            {
                // Runs first so this transfer's share of required space is released whatever the
                // outcome.
                CheckForLowDiskSpaceMsg();
                DownloadFileAsyncExtended client = (DownloadFileAsyncExtended)sender;
                Thread.Sleep(100);
                // Removes the handlers added in StartDownload so the next start does not deliver
                // events twice.
                DownloadClient.DownloadProgressChanged -= new EventHandler<FileDownloadProgressChangedEventArgs>(DownloadProgressChanged);
                DownloadClient.DownloadCompleted -= new EventHandler<FileDownloadCompletedEventArgs>(DownloadCompleted);

                // Complete only when received equals total and the total is non-zero. A zero total
                // (no response) writes nothing to the database, while a partial transfer stores
                // its sizes as not downloaded so it can resume.
                if (param.ReceivedByte == param.TotalByte && param.TotalByte != 0)
                {
                    _objDatabaseManager.UpdateIsProductDownloaded(ID, "YES", param.ReceivedByte, param.TotalByte, "zipped");

                    // A completed download of an archived product is flagged as a redownload.
                    if (IsArchived)
                    {
                        IsRedownloaded = true;
                    }

                    if(_bLowDiskSpaceMessageAppearing)
                    {
                        // Sends an Enter key press to the focused window when the low-space
                        // message flag is still set, then clears the flag.
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                        _bLowDiskSpaceMessageAppearing = false;
                    }
                }
                else if (param.TotalByte != 0)
                {
                    _objDatabaseManager.UpdateIsProductDownloaded(ID, "NO", param.ReceivedByte, param.TotalByte, null);
                }

                // Alerts appear only when the download was not cancelled by a pause, and only while
                // this is the single download running.
                if (!client.CancelDownload)
                {
                    if ((e.ErrorMessage != null) && (!Network.IsAvailable) && (TotalProductsDownloading == 1))
                    {
                        CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_INTERNET_UNAVAILABLE_MSG"));
                    }
                    else if ((e.ErrorMessage != null) && (Network.IsAvailable) && (TotalProductsDownloading == 1))
                    {
                        CommonUtil.ShowMessage(Errors.GetMessage(Errors.ERROR_500, "COD106: ", LoginVM.Instance.UserInfo.Type));
                        HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + e.ErrorMessage?.ToString(), string.Empty, Config.WriteLog);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            // Runs after the try block, so the download manager entry is updated and extraction
            // may start even when the code above threw.
            UpdateProductsDownloadManagerProperties();
        }

        private void UpdateProductsDownloadManagerProperties()
        {
            double dlSize = 0;
            double tSize = 0;
            bool isDownloadCompleted = false;
            if(ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                // The entry always leaves the downloading state here. Its sizes decide completion,
                // not the product's own sizes.
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
                dlSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize;
                tSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize;
            }

            if (tSize > 0)
            {
                // Floored so that a transfer short by even one byte stays below 100 and is not
                // extracted.
                var dpercentage = Convert.ToInt32(Math.Floor((dlSize / tSize) * 100));
                if (dpercentage == 100)
                {
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize = tSize;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize = dlSize;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownLoadedPercentage = dpercentage;
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = true;
                        isDownloadCompleted = true;
                    }

                    // Stores the product in the explore user table as soon as the bytes are
                    // complete, before extraction starts.
                    ExploreProductsViewModel.Instance.AddUpdateExploreUserProductInfo(Product);
                }
            }

            HandledDownloadCompletion(isDownloadCompleted);
        }

        private void HandledDownloadCompletion(bool downloaded)
        {
            if (downloaded)
            {
                //Here, we are downloading the product zip for the first time,
                //we have to copy it into the products directory and unzip it,
                //to override or upgrade the product, it is considered as upgrade
                //existing product will be overridden by new product
                //Whichever it is if the product downloaded is completed, 
                //we have to unzip the product,

                if (_objProduct.ResourceType == ResourceType.MY_RESOURCE)
                {
                    // A personal resource is not a zip. It is marked "themed" in the database at
                    // once, and setting UpdateType to THEME means a later archive completion does
                    // not download it again.
                    UpdateType = ContentUpdateType.THEME;
                    DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                    }
                    UpdateThumbnailView();
                }
                else
                {
                    Unzip();
                }
            }
        }
        #endregion [UsedApis]

        private void UpdateProductEncryptionKey()
        {
            // Asks the service for fresh product data. Only a non-null result is written, through
            // UpdateProductEncryptionKey; errors are logged, not raised.
            _objServiceManager.GetProductData(ID, LoginVM.Instance.Token, LoginVM.Instance.UserName, delegate (Product objProduct)
             {
                 try
                 {
                     if (objProduct != null)
                     {
                         _objDatabaseManager.UpdateProductEncryptionKey(objProduct);
                     }
                 }
                 catch (Exception ex)
                 {
                     HandleException.ExceptionLogging(Config.LogFile, "OnUnzipComplete(), OnResponseReceived Handler from _objServiceManager.GetProductData ::: " + ex.Message, ex.StackTrace, Config.WriteLog);
                 }
             });
        }
        private void UpdateDownloadStatus(Object state)
        {
            // Queued by Unzip on the thread pool. It refreshes the product from the service,
            // copies the fields onto this view model and reports the completed download to the
            // server.
            _objServiceManager.GetProductData(ID, LoginVM.Instance.Token, LoginVM.Instance.UserName, delegate (Product objProduct)
            {
                try
                {
                    if (objProduct != null)
                    {
                        //Update newly fetched Product to DB
                        if(objProduct.ResourceType != ResourceType.MY_RESOURCE)
                        {
                            _objDatabaseManager.UpdateProductEncryptionKey(objProduct);
                        }
                        UpdateExploreProductViewModelInstance(objProduct);
                        //Update to server after download complete//This API is for analytics calculation- as per 2.5 requirement
                        OnContentDownloadUpdateServer();
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "OnUnzipComplete(), OnResponseReceived Handler from _objServiceManager.GetProductData ::: " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            });
        }


        private void CheckForLowDiskSpaceMsg()
        {
            // Takes this transfer's latest estimate back out of the running total and resets both
            // estimates, so the next transfer starts counting from zero.
            _dTotalRequiredSpace = _dTotalRequiredSpace - _dRequiredSpacePrevious;
            _dRequiredSpacePrevious = 0;
            _dRequiredSpaceCurrent = 0;
            if (_bShowLowDiskSpaceMessage)
            {
                _bLowDiskSpaceMessageAppearing = true;
                // The flag is set around the message so DownloadCompleted can tell that it is on
                // screen.
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_NOT_ENOUGH_MEMORY_MSG"));
                _bLowDiskSpaceMessageAppearing = false;
                _bShowLowDiskSpaceMessage = false;
            }

        }

        private void StartReaderthemeDownload()
        {
            try
            {
                // The entry's status text switches to the finalizing message and its theme flag is
                // raised before the transfer starts.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsReaderThemeDownloading = true;
                }

                if (!Directory.Exists(Config.ReaderThemePath))
                {
                    Directory.CreateDirectory(Config.ReaderThemePath);
                }

                _objReaderThemeDownloadClient.DownloadProgressChanged +=
                   new EventHandler<FileDownloadProgressChangedEventArgs>(ReaderThemeDownloadProgressChanged);
                _objReaderThemeDownloadClient.DownloadCompleted +=
                    new EventHandler<FileDownloadCompletedEventArgs>(ReaderThemeDownloadCompleted);

                _objReaderThemeDownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.NORMAL;

                // The theme URL template's [READER_THEME_ID] and [TENANT] placeholders are filled
                // in. The file is saved as a zip named after the theme ID in the reader theme
                // folder, and the final true argument is passed as they stand.
                string sourceurl = Config.ReaderThemeDownloadURL.Replace("[READER_THEME_ID]", ReaderThemeID).Replace("[TENANT]", Config.Tenant);

                string strFilePath = Config.ReaderThemePath + ReaderThemeID + CommonUtil.ConcatenateString(".", "zip");

                DownloadParams param = new DownloadParams();
                param.Uri = new Uri(sourceurl);
                param.Path = strFilePath;
                param.ExtraInfo = ReaderThemeID;

                _objReaderThemeDownloadClient.DowloadFileAsync(sourceurl, strFilePath, param, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StartReaderthemeDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void StartReaderthemeDownloadInBackGround()
        {
            try
            {
                // Same transfer as StartReaderthemeDownload, but it leaves the entry's status text
                // and flags untouched and completes through
                // ReaderThemeDownloadCompletedInBackground.
                if (!Directory.Exists(Config.ReaderThemePath))
                {
                    Directory.CreateDirectory(Config.ReaderThemePath);
                }

                _objReaderThemeDownloadClient.DownloadProgressChanged +=
                   new EventHandler<FileDownloadProgressChangedEventArgs>(ReaderThemeDownloadProgressChanged);
                _objReaderThemeDownloadClient.DownloadCompleted +=
                    new EventHandler<FileDownloadCompletedEventArgs>(ReaderThemeDownloadCompletedInBackground);

                _objReaderThemeDownloadClient.ProgressUpdateFrequency = DownloadFileAsyncExtended.UpdateFrequency.NORMAL;

                string sourceurl = Config.ReaderThemeDownloadURL.Replace("[READER_THEME_ID]", ReaderThemeID ).Replace("[TENANT]",Config.Tenant);

                string strFilePath = Config.ReaderThemePath + ReaderThemeID + CommonUtil.ConcatenateString(".", "zip");

                DownloadParams param = new DownloadParams();
                param.Uri = new Uri(sourceurl);
                param.Path = strFilePath;
                param.ExtraInfo = ReaderThemeID;

                _objReaderThemeDownloadClient.DowloadFileAsync(sourceurl, strFilePath, param, true);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "StartReaderthemeDownloadInBackGround() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ReaderThemeDownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e)
        {
            try
            {
                // Records the byte counts on the DownloadParams user token; the completion
                // handlers read them from there.
                DownloadParams param = (DownloadParams)e.UserToken;
                param.TotalByte = e.TotalBytesToReceive;
                param.ReceivedByte = e.BytesReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ReaderThemeDownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams param = (DownloadParams)e.UserToken;
            try
            {
                // The entry's theme flag is cleared before the result is checked, so it is reset
                // on success and on failure alike.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsReaderThemeDownloading = false;
                }
                Thread.Sleep(100);
                _objReaderThemeDownloadClient.DownloadProgressChanged -= new EventHandler<FileDownloadProgressChangedEventArgs>(ReaderThemeDownloadProgressChanged);
                _objReaderThemeDownloadClient.DownloadCompleted -= new EventHandler<FileDownloadCompletedEventArgs>(ReaderThemeDownloadCompleted);

                // A complete theme zip is extracted. Any other result goes to
                // OnInvalidReaderThemeZip, which lets the product finish without a theme.
                if (param.ReceivedByte == param.TotalByte && param.TotalByte != 0)
                {
                   UnzipReaderTheme();
                }
                else
                {
                    OnInvalidReaderThemeZip();
                }
            }
            catch (Exception ex)
            {
                OnInvalidReaderThemeZip();
                HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void ReaderThemeDownloadCompletedInBackground(object sender, FileDownloadCompletedEventArgs e)
        {
            DownloadParams param = (DownloadParams)e.UserToken;
            try
            {
                Thread.Sleep(100);
                _objReaderThemeDownloadClient.DownloadProgressChanged -= new EventHandler<FileDownloadProgressChangedEventArgs>(ReaderThemeDownloadProgressChanged);
                _objReaderThemeDownloadClient.DownloadCompleted -= new EventHandler<FileDownloadCompletedEventArgs>(ReaderThemeDownloadCompleted);

                // Only a complete zip is extracted; an incomplete transfer does nothing further in
                // background mode.
                if (param.ReceivedByte == param.TotalByte && param.TotalByte != 0)
                {
                    UnzipReaderThemeInBackground();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreViewModel::ReaderThemeDownloadCompletedInBackground() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void UnzipReaderTheme()
        {
            string zipFilePath = Config.ReaderThemePath + ReaderThemeID + CommonUtil.ConcatenateString(".", "zip");
            FileInfo fileinfo = new FileInfo(zipFilePath);
           
            try
            {
                if (fileinfo.Exists)
                {
                    // Shows the busy animation while the theme is checked and extracted.
                    ShowAnimation = true;
                    // Ionic.Zip.ZipFile.CheckZip validates the archive before extraction. The zip
                    // is removed after extraction, and OnReaderThemeUnzipComplete runs when the
                    // task ends.
                    if (Ionic.Zip.ZipFile.CheckZip(zipFilePath))
                    {
                        UnzipTaskVO unzipTaskVO = new UnzipTaskVO()
                        {
                            ZipFilePath = zipFilePath,
                            UnzipPath = Config.ReaderThemePath + ReaderThemeID,
                            DeleteZipAfterExtraction = true
                        };

                        Unzip unzip = new Unzip();
                        unzip.StartTask(unzipTaskVO, OnReaderThemeUnzipComplete);
                    }
                    else
                    {
                        // Each failure path, whether a corrupt zip, a missing file or an
                        // exception, ends in OnInvalidReaderThemeZip, so the product's UI is still
                        // finalized.
                        OnInvalidReaderThemeZip();
                    }
                }
                else
                {
                    OnInvalidReaderThemeZip();
                }
            }
            catch (Exception ex)
            {
                OnInvalidReaderThemeZip();
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: UnzipReaderTheme() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void UnzipReaderThemeInBackground()
        {
           
            string zipFilePath = Config.ReaderThemePath + ReaderThemeID + CommonUtil.ConcatenateString(".", "zip");
            FileInfo fileinfo = new FileInfo(zipFilePath);
            try
            {
                if (fileinfo.Exists)
                {
                    // Background mode ignores invalid or missing zips without touching the UI.
                    if (Ionic.Zip.ZipFile.CheckZip(zipFilePath))
                    {
                        UnzipTaskVO unzipTaskVO = new UnzipTaskVO()
                        {
                            ZipFilePath = zipFilePath,
                            UnzipPath = Config.ReaderThemePath + ReaderThemeID,
                            DeleteZipAfterExtraction = true
                        };

                        Unzip unzip = new Unzip();
                        unzip.StartTask(unzipTaskVO, OnReaderThemeUnzipCompleteInBackground);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: UnzipReaderThemeInBackground() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnInvalidReaderThemeZip()
        {
            // Despite the name, this is how the product finishes without a theme. A 500 ms
            // dispatcher timer polls UpdateUIOnUnzipComplete until the product's own extraction is
            // recorded.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
             delegate ()
             {
                 DispatcherTimer timer = new DispatcherTimer();
                 timer.Tick += new EventHandler(UpdateUIOnUnzipComplete);
                 timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                 timer.Start();
             });

        }

        private void UpdateUIOnUnzipComplete(object sender, EventArgs e)
        {
            try
            {
                // An empty ProductPath returns without stopping the timer, so polling goes on.
                if (string.IsNullOrEmpty(ProductPath))
                {
                    return;
                }

                DispatcherTimer dt = (DispatcherTimer)sender;
                dt.Stop();
                // This poll reads the view model's ProductPath; CheckForContentUnzipComplete reads
                // the download manager entry's path. Once done, the database records "unzipped"
                // and the thumbnail view is refreshed.
                if (ProductPath.ToLower().Equals("unzipped") || ProductPath.ToLower().Equals("themed"))
                {
                    dt.Tick -= new EventHandler(CheckForContentUnzipComplete);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
                     delegate ()
                     {
                         DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "unzipped");
                         if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                         {
                             ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                         }

                         UpdateThumbnailView();
                     });
                }
                else
                {
                    // Not finished yet: the timer was stopped above and starts again here, so the
                    // next tick comes one full interval later.
                    dt.Start();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductsViewModel :: UpdateUIOnUnzipComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

        }

        /// <summary>
        /// This function get the available space in the HD
        /// Compare this space with the required space, if it is
        /// less than the required space then return false.
        /// </summary>
        /// <returns></returns>
        private bool IsEnoughDiskSpaceAvailable(double lRequiredSpace)
        {
            // Checks the drive that holds the application path and compares MiB to MiB. For
            // example, 400 MiB free against 450 MiB required returns false.
            DriveInfo ldInfo = new DriveInfo(Path.GetPathRoot(Config.ApplicationPath));

            if (ldInfo.AvailableFreeSpace / 1024d / 1024 < lRequiredSpace)
            {
                return false;
            }

            return true;
        }

        private void OnInvalidZip()
        {
            // With UpdateType set to THEME, ForceUpdateOnArchiveComplete does not start another
            // download after this archive finishes without error.
            UpdateType = ContentUpdateType.THEME;
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = "";
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = false;
            }

            // The zip error text is shown and the product archived, with the second argument
            // false. A 10-second timer then hides the popup through HideInvalidZipMessage.
            PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("ID_ZIP_ERROR_MSG");
            Archiving = true;
            ShowAnimation = true;
            PreProcessingMsg = CommonUtil.GetActualText("ID_APPLICATION_ARCHIVING_MSG");
            ArchiveVM.Instance.ArchiveProduct(this, false);
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 10);
            timer.Tick += new EventHandler(HideInvalidZipMessage);
            timer.Start();
        }

        private void HideInvalidZipMessage(object sender, EventArgs e)
        {
            // One-shot: the timer stops and detaches before the popup is hidden.
            DispatcherTimer dt = (DispatcherTimer)sender;
            dt.Stop();
            dt.Tick -= new EventHandler(HideInvalidZipMessage);
            PopupViewModel.Instance.DisplayMessagePopup = false;
        }

        /// <summary>
        /// Function toggles the selection of the Product
        /// </summary>
        private void ToggleSelection()
        {
            // Goes through the Selected setter, so the static ProductSelectionChanged event fires
            // on each toggle.
            Selected = !Selected;
        }

        /// <summary>
        /// Function raises LaunchProduct to open the product.
        /// </summary>
        private void OpenProduct()
        {
            // Book info and privacy views are closed before launch so the product opens over the
            // library.
            if (ComponentVisibilityManager.Instance.BookInfoVisibility)
            {
                ComponentVisibilityManager.Instance.BookInfoVisibility = false;
            }

            if (ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility)
            {
                ComponentVisibilityManager.Instance.PrivacyPolicyViewVisibility = false;
            }

            if (ID != "help")
            {
                ModifiedDate = CommonUtil.GetCurrentDateTime();
                DatabaseManager.Instance.UpdateModifiedDate(ID, ModifiedDate);
            }

            // Thumbnail, user info and filter rows are written on a separate thread, so launching
            // does not wait for them.
            AddProductDetailsForLibraryInDB(_objProduct);
            if (LaunchProduct != null)
            {
                // Listeners get the whole view model through the event data, not only the product.
                ObjectDataEventArgs eventArgs = new ObjectDataEventArgs();
                eventArgs.Data = this;
                LaunchProduct(null, eventArgs);
            }
        }

        private void OnInkPadClick()
        {
            try
            {
                string lang = MultiLanguageViewModel.Instance.GetLanguage();
                string code = "";
                // With no language chosen, no lang parameter is added.
                if (!string.IsNullOrEmpty(lang))
                {
                    code = MultiLanguageViewModel.Instance.GetLanguageCode(lang);
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("j_username=");
                sb.Append(CommonUtil.UrlEncode(LoginVM.Instance.UserName));
                sb.Append("&j_password=");
                sb.Append(CommonUtil.UrlEncode(LoginVM.Instance.Password));
                // The user name and password are URL-encoded into the form body. The landing page
                // parameters use '|' as separator, and the login URL gets its [TOKEN] placeholder
                // replaced before navigation.
                sb.Append("&hideHeaderFooter=true&landingPage=launchpad/index.html&landingPageParam=");
                sb.Append("productId=");
                sb.Append(ID);
                sb.Append("|isNative=true");
                sb.Append("|tenant=");
                sb.Append(Config.Tenant);
                sb.Append("#blog");
                if (!string.IsNullOrEmpty(code))
                {
                    sb.Append("&lang=");
                    // Only the part before the first dash of the language code is sent; for
                    // example, "en-US" becomes "en".
                    sb.Append(code.Split('-')[0]);
                }

                InternalBrowserManager.Instance.NavigateToURL(Config.PlatformLoginURL.Replace("[TOKEN]", LoginVM.Instance.Token), sb.ToString());
            }
            catch (Exception ex)
            {

                HandleException.ExceptionLogging(Config.LogFile, "MultiLanguageViewModel :: OnInkPadClick() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateExploreProductViewModelInstance(Product objProduct)
        {
            // Copies the service's fields onto this view model. Both update flags are cleared
            // because the content just downloaded is the latest version.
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
                StringBuilder objDownloadCompeteStatusInfo = new StringBuilder();
                // The JSON is built by string concatenation; productId is inserted without quotes,
                // while the other values are quoted.
                objDownloadCompeteStatusInfo.Append("{\"object\":{\"downloadStatus\":\"COMPLETED\", \"deviceType\":\"");
                objDownloadCompeteStatusInfo.Append(Config.DeviceType + "\", \"appId\": \"" + Config.AppID + "\", \"productId\": " + ID);
                objDownloadCompeteStatusInfo.Append(", \"token\": \"" + LoginVM.Instance.Token + "\", \"uuid\": \"" + UDID + "\", \"tenantName\": \"" + Config.Tenant + "\"}}");

                ServiceManager.Instance.UpdateServerOnDownloadComplete(Config.DownloadCompeteStatusURL, objDownloadCompeteStatusInfo.ToString());
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: OnContentDownloadUpdateServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void CheckForContentUnzipComplete(object sender, EventArgs e)
        {
            try
            {
                string productPath = string.Empty;
                // Polls the download manager entry's path, which OnUnzipComplete sets to
                // "unzipped". An empty path leaves the timer running.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    productPath = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath;
                }

                if (string.IsNullOrEmpty(productPath))
                {
                    return;
                }

                DispatcherTimer dt = (DispatcherTimer)sender;
                dt.Stop();
                if (productPath.ToLower().Equals("unzipped") || productPath.ToLower().Equals("themed"))
                {
                    dt.Tick -= new EventHandler(CheckForContentUnzipComplete);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
                     delegate ()
                     {
                         // Once extraction is seen, the entry becomes "themed", extracted and
                         // downloaded, the database row says "themed", and the thumbnail view is
                         // refreshed on the UI thread.
                         DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");
                         if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                         {
                             ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath = "themed";
                             ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                             ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloaded = true;
                         }
                         UpdateThumbnailView();
                     });
                }
                else
                {
                    dt.Start();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: CheckForContentUnzipComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void UpdateThumbnailView()
        {
            // Clears the busy state on the entry and shows the product menu again.
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = "";
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductMenuVisibility = true;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = false;
            }
            
            // A product inside a parent folder refreshes that folder's view while the back button
            // is visible. Otherwise the collections view is refreshed, unless a search filter is
            // active, so the filtered results are not replaced.
            if (!string.IsNullOrEmpty(_objProduct.Parent) && ComponentVisibilityManager.Instance.MyResourcesBackButtonVisibility)
            {
                ProductsViewModel.Instance.ShowChildProduct(_objProduct.Parent);
            }
            else
            {
                if (!ProductsViewModel.Instance.SearchFilterApplied)
                {
                    ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
                }
            }
        }

        private void UpdateThemeDownloaded(object sender, EventArgs e)
        {
          
            try
            {
                string productPath = string.Empty;
                // Started once a second by ValidateAndDownloadReaderTheme when no theme download
                // is needed. It does the same work as CheckForContentUnzipComplete, except that
                // IsDownloaded on the entry is not set.
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    productPath = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath;
                }

                if (string.IsNullOrEmpty(productPath))
                {
                    return;
                }

                DispatcherTimer dt = (DispatcherTimer)sender;
                dt.Stop();
                if (productPath.ToLower().Equals("unzipped") || productPath.ToLower().Equals("themed"))
                {
                    dt.Tick -= new EventHandler(UpdateThemeDownloaded);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
                     delegate ()
                     {
                         DatabaseManager.Instance.UpdateIsProductUpzipped(ID, "YES", "themed");
                         if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                         {
                             ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath = "themed";
                             ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = true;
                         }
                         UpdateThumbnailView();
                     });
                }
                else
                {
                    dt.Start();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: UpdateThemeDownloaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #region PublicFunctions

        public string GetExpiryPeriod()
        {
            string message = "";

            try
            {
                // No text is shown in read-only mode, when expiry text is hidden, or when either
                // date is missing.
                if (Config.ReadOnlyMode || !(ComponentVisibilityManager.Instance.ProductExpiryTextVisibility) || string.IsNullOrEmpty(SysDate) || string.IsNullOrEmpty(SubExpiryDate))
                {
                    ExpiryPeriodVisibility = false;
                    return message;
                }

                DateTime sysDate = GetFormatedDateTime(SysDate);
                DateTime expDate = GetFormatedDateTime(SubExpiryDate);
                DateTime currentDateTime;

                TimeZoneInfo GMTZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
                currentDateTime = TimeZoneInfo.ConvertTime(DateTime.Now, GMTZone);

                string gmtCurrentTime = currentDateTime.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                currentDateTime = GetFormatedDateTime(gmtCurrentTime);

                TimeSpan timeSpan = currentDateTime.Subtract(sysDate);

                // Unlike ConfirmProductValidity, a local clock less than a whole day past the
                // server date also falls back to the server date.
                if (timeSpan.Days <= 0)
                {
                    currentDateTime = sysDate;
                }

                timeSpan = expDate.Subtract(currentDateTime);
                int days = timeSpan.Days;

                // Partial days round away from zero by hours. Expiry 10 days and 5 hours ahead
                // gives Days 10, Hours 5, so 11 days. Expiry 3 hours in the past gives Days 0,
                // Hours -3, so -1, which shows the expired text.
                if (timeSpan.Hours > 0)
                {
                    days++;
                }
                else if (timeSpan.Hours < 0)
                {
                    days--;
                }

                // Only 1 to 30 days left shows a countdown. A later expiry hides the text, and
                // zero or fewer days show the expired message.
                if (days > 0 && days < 31)
                {
                    message = CommonUtil.GetActualText("LICENCE_EXPIRY_IN_DAYS_TEXT").Replace("%i", days.ToString());
                    ExpiryPeriodVisibility = true;
                }
                else if (days <= 0)
                {
                    message = CommonUtil.GetActualText("LICENCE_EXPIRED_TEXT");
                    ExpiryPeriodVisibility = true;
                }
                else
                {
                    ExpiryPeriodVisibility = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: GetExpiryPeriod() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return message;
        }

        /// <summary>
        /// ValidateAndDownloadReaderTheme for the product if required
        /// </summary>
        public void ValidateAndDownloadReaderTheme()
        {
            try
            {
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    // The entry is marked as preprocessing before the theme check, so the product
                    // stays busy until a theme handler or timer clears it.
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = true;
                }

                // The old theme record is deleted before downloading, so the record is only
                // written again after a successful extraction.
                if (CheckReaderThemeDownload())
                {
                    DatabaseManager.Instance.DeleteReaderTheme(ReaderThemeID);
                    DownloadReaderTheme();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
                     delegate ()
                     {
                         // When no theme download is needed, a one-second timer waits for
                         // extraction to finish and then marks the product "themed".
                         DispatcherTimer timer = new DispatcherTimer();
                         timer.Tick += new EventHandler(UpdateThemeDownloaded);
                         timer.Interval = new TimeSpan(0, 0, 1);
                         timer.Start();
                     });
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: ValidateAndDownloadReaderTheme() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ValidateAndDownloadReaderThemeInBackGround()
        {
            try
            {
                // Downloads only when the theme is missing, without any UI state or a failure
                // fallback.
                if (CheckReaderThemeDownload())
                {
                    DatabaseManager.Instance.DeleteReaderTheme(ReaderThemeID);
                    DownloadReaderThemeInBackground();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: ValidateAndDownloadReaderThemeInBackGround() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }


        private bool CheckReaderThemeDownload()
        {
            bool isDownload = false;
            try
            {
                // Decides whether the theme must be fetched. A database record plus a missing
                // folder, or no record at all, first means yes. The final check overrides both:
                // any existing extracted folder or theme zip means no. An exception also means no.
                string strThemeExtractPath = Config.ReaderThemePath + ReaderThemeID;
                DataSet set = DatabaseManager.Instance.FetchReaderThemeInfo(ReaderThemeID);
                if (set != null)
                {
                    if (set.Tables["ReaderThemeInfo"].Rows.Count > 0)
                    {
                        if (!Directory.Exists(strThemeExtractPath))
                        {
                            isDownload = true;
                        }
                    }
                    else
                    {
                        isDownload = true;
                    }
                }
                else
                {
                    isDownload = true;
                }

                if (string.IsNullOrEmpty(strThemeExtractPath) || Directory.Exists(strThemeExtractPath) || File.Exists(strThemeExtractPath + ".zip"))
                {
                    isDownload = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: CheckReaderThemeDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return isDownload;
        }


        public void DownloadReaderTheme()
        {
            try
            {
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    // The entry shows the busy state and counts as not extracted while the theme
                    // is fetched.
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = true;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductMenuVisibility = false;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsProductExtracted = false;
                }

                // A stale extracted folder is removed first. A failure to delete is logged and the
                // download goes on.
                if (Directory.Exists(Config.ReaderThemePath + ReaderThemeID))
                {
                    try
                    {
                        Directory.Delete(Config.ReaderThemePath + ReaderThemeID, true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: DownloadReaderTheme()1 " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                }

                if (Network.IsAvailable)
                {
                    _objReaderThemeDownloadClient = new DownloadFileAsyncExtended();
                    StartReaderthemeDownload();
                }
                else
                {
                    OnInvalidReaderThemeZip();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: DownloadReaderTheme()2 " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }


        public void DownloadReaderThemeInBackground()
        {
            try
            {
                if (Directory.Exists(Config.ReaderThemePath + ReaderThemeID))
                {
                    try
                    {
                        Directory.Delete(Config.ReaderThemePath + ReaderThemeID, true);
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: DownloadReaderThemeInBackground()1 " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                }

                if (Network.IsAvailable)
                {
                    _objReaderThemeDownloadClient = new DownloadFileAsyncExtended();
                    StartReaderthemeDownloadInBackGround();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: DownloadReaderThemeInBackground()2 " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void PauseReaderThemeDownload()
        {
            try
            {
                // Cancels the current theme client. Any exception is caught and logged.
                _objReaderThemeDownloadClient.CancelAsync();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PauseReaderThemeDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ResumeDownload()
        {
            try
            {
                // Resume goes through StartDownload with resume on, which keeps the existing sizes
                // and sends the INPROGRESS status when a partial file exists.
                StartDownload(true);
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = true;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPaused = false;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ResumeDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Function cancels the download operation if the downloading Product wants to stop midway.
        /// </summary>
        public void PauseDownload()
        {
            try
            {
                // Stops a running LAN copy at its next block.
                CancelLocalFileDownload = true;
                if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                {
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPaused = true;
                    ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsDownloading = false;
                    // The entry holds the client that is actually transferring, because
                    // StartDownload stores it there, so that client is the one cancelled.
                    DownloadClient = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadClient;
                }

                DownloadClient.CancelAsync();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "PauseDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void RemoveProductFromDownloadManager()
        {
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                DownloadInfo downloadInfo = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID);
                // The entry is removed only when the view model is paused; active downloads keep
                // theirs.
                if (IsPaused == true)
                {
                    ProductsDownloadManager.Products.Remove(downloadInfo);
                }
            }
        }

        public void SetToArchivedState()
        {
            // The -1 sizes are the sentinel Download checks to start from scratch. The -1
            // percentage does not trigger the completion logic, and the TotalSize setter skips the
            // calculation for -1.
            DownloadedSize = -1;
            DownloadedPercentage = -1;
            IsDownloaded = false;
            IsDownloading = false;
            IsProductExtracted = false;
            Selected = false;
            TotalSize = -1;
            ProductMenuVisibility = false;
            ForceUpdate = false;
            OptionalUpdate = false;
            // Only sales tools are flagged as archived.
            if (Type.Equals(ProductType.SALES_TOOL))
            {
                IsArchived = true;
            }
            // Refreshes the collections view so the archived state shows at once.
            ProductsViewModel.Instance.UpdateView(ViewUpdateBeginPoint.COLELCTIONS);
        }

        /// <summary>
        /// Extracts the downloaded product archive
        /// </summary>
        public void Unzip()
        {
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                // The entry shows the awaiting-extraction text and animation before any file work.
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).IsPreProcessing = true;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_AWAITING_EXTRACTION_TEXT");
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ShowAnimation = true;
            }
            string productFilePath = _strProductRootPath + ID + CommonUtil.ConcatenateString(".", "zip");

            // The service refresh and the completion report are queued before the zip is checked,
            // so they run even when the zip turns out invalid or missing.
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateDownloadStatus));
            if (new System.IO.FileInfo(productFilePath).Exists)
            {
                try
                {
                    if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                    {
                        double dDownloadedSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize;
                        double dTotalSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize;
                        // Records "unzipping" with the entry's sizes before extraction starts.
                        _objDatabaseManager.UpdateIsProductDownloaded(ID, "YES", dDownloadedSize, dTotalSize, "unzipping");
                    }

                    FileInfo fileinfo;
                    bool isZip = ZipFile.CheckZip(productFilePath);
                    fileinfo = new System.IO.FileInfo(productFilePath);

                    // The zip must pass Ionic's CheckZip and its length must equal the view
                    // model's TotalSize. Otherwise OnInvalidZip archives the product and nothing
                    // else runs here.
                    if (isZip && fileinfo.Length == TotalSize)
                    {
                        UnzipTaskVO unzipTaskVO = new UnzipTaskVO()
                        {
                            ZipFilePath = productFilePath,
                            UnzipPath = Config.ProductUnzipPath,
                            DeleteZipAfterExtraction = true
                        };

                        Unzip unzip = new Unzip();
                        // Extraction runs as a task into Config.ProductUnzipPath, deletes the zip
                        // afterwards and calls OnUnzipComplete when done.
                        unzip.StartTask(unzipTaskVO, OnUnzipComplete);
                        if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
                        {
                            ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_EXTRACTING_CONTENT_TEXT");
                        }
                    }
                    else
                    {
                        OnInvalidZip();
                        return;
                    }

                    // The theme check runs after the extraction has been started.
                    ValidateAndDownloadReaderTheme();
                }
                catch (Exception ex)
                {
                    OnInvalidZip();
                    HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: Launch() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Pause : To pause the Download
        /// </summary>
        public void Pause()
        {
            // Does nothing unless a download is running.
            if (IsDownloading)
            {
                PauseDownload();
            }
        }
        /// <summary>
        /// ForceUpdateOnArchiveComplete
        /// </summary>
        public void ForceUpdateOnArchiveComplete(bool bErrorOnArchive)
        {
            // On an archive error, the product returns to its downloaded state and the update is
            // offered again. Without an error, a new download starts unless the update type is
            // THEME.
            if (bErrorOnArchive)
            {
                IsDownloading = false;
                // Setting 100 first clears both update flags through the setter; the lines below
                // then restore the one to offer again. An OPTIONAL update (set by
                // LaunchOrDownload) comes back as forced, and a FORCE update (set by
                // OnUpgradeClick) comes back as optional.
                DownloadedPercentage = 100;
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
            }
            else
            {
                if (!UpdateType.Equals(ContentUpdateType.THEME))
                {
                    Download();
                }
            }
        }

        /// <summary>
        /// CheckTheme : To check the theme is same as in DB
        /// </summary>
        /// <returns></returns>
        public bool CheckTheme()
        {
            bool isSameThemeId = false;
            try
            {
                // True only when a database record exists for the theme ID and its first row's
                // version string equals ReaderThemeVersion exactly.
                DataSet dataSet = DatabaseManager.Instance.FetchReaderThemeInfo(ReaderThemeID);
                if ((dataSet != null) && (dataSet.Tables["ReaderThemeInfo"].Rows.Count > 0))
                {
                    if (dataSet.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Equals(ReaderThemeVersion))
                    {
                        isSameThemeId = true;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: CheckTheme() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            return isSameThemeId;
        }

        /// <summary>
        /// UpdateThemeDownloadCompleteStatus : Updates the theme downloaded status to db
        /// </summary>
        public void UpdateThemeDownloadCompleteStatus()
        {
            // Acts on the product shown in the book info panel, not on this instance.
            DatabaseManager.Instance.UpdateIsProductUpzipped(ExploreBookInfoViewModel.Instance.ProductVM.ID, "YES", "themed");
            ExploreBookInfoViewModel.Instance.ProductVM.ProductPath = "themed";
        }

        private string DecodeData(string strData)
        {
            csecure.com.security.SecurityManager objDCS = SecurityVM.Instance.ContentSecurer;
            // Without a content securer the input is returned unchanged.
            return (objDCS != null ? objDCS.DecryptString(strData) : strData);
        }
        #endregion

        public void UpdateHeight()
        {
            // Raised with an empty string as sender.
            if (UpdateProductHeight != null)
                UpdateProductHeight(string.Empty, EventArgs.Empty);
        }

        public bool ConfirmValidity()
        {
            // Public access to the licence check, which can show the expiry message and archive
            // the product.
            return ConfirmProductValidity();
        }

        protected virtual void OnUnzipComplete()
        {
            // Called by the unzip task when extraction ends. Setting UpdateType to THEME makes a
            // later archive completion skip a new download.
            PopupViewModel.Instance.PopupOpacity = 0;
            UpdateType = ContentUpdateType.THEME;
            double dlSize = 0;
            double tSize = 0;
            if (ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID) != null)
            {
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).PreProcessingMsg = CommonUtil.GetActualText("EPUB_PRODUCT_DOWNLOAD_FINALIZING_TEXT");
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).OptionalUpdate = false;
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ForceUpdate = false;
                // "unzipped" on the entry is what CheckForContentUnzipComplete waits for.
                ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).ProductPath = "unzipped";
                dlSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).DownloadedSize;
                tSize = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == ID).TotalSize;
            }

            // When both entry sizes are zero, including when there is no entry, the view model's
            // own sizes are recorded instead.
            if (dlSize == 0 && tSize == 0)
            {
                dlSize = DownloadedSize;
                tSize = TotalSize;
            }
            // Stores the product with its update flags before marking it downloaded and unzipped.
            _objDatabaseManager.UpdateProductInfo(_objProduct, OptionalUpdate, ForceUpdate);
            _objDatabaseManager.UpdateIsProductDownloaded(ID, "YES", dlSize, tSize, "unzipped");
        }

        protected virtual void OnReaderThemeUnzipComplete()
        {
            try
            {
                // Replaces any existing record for this theme with the version just extracted.
                DatabaseManager.Instance.DeleteReaderTheme(ReaderThemeID);
                _objDatabaseManager.InsertReaderThemeInfo(ReaderThemeID, ReaderThemeVersion);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductsViewModel :: OnReaderThemeUnzipComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            // The poll runs on the UI dispatcher every 500 ms until the entry's ProductPath shows
            // that product extraction finished.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)
             delegate ()
             {
                 DispatcherTimer timer = new DispatcherTimer();
                 timer.Tick += new EventHandler(CheckForContentUnzipComplete);
                 timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                 timer.Start();
             });
        }

        protected virtual void OnReaderThemeUnzipCompleteInBackground()
        {
            try
            {
                // Records the theme only; background theme downloads never touch the product's UI.
                DatabaseManager.Instance.DeleteReaderTheme(ReaderThemeID);
                _objDatabaseManager.InsertReaderThemeInfo(ReaderThemeID, ReaderThemeVersion);

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProductsViewModel :: OnReaderThemeUnzipCompleteInBackground() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #region Added on 2.7

        /// <summary>
        /// AddUpdateFavorite : To add content to the favorite list to display in the ctn store screen, Favorite list
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="favourite"></param>
        public void AddUpdateFavorite(string productId, bool favourite)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // The favourite flag changes only when the network is available.
                    // Convert.ToInt32 throws on a non-numeric ID; that exception is caught and
                    // logged after the flag has been set.
                    Favourite = favourite;
                    _objProduct.Favourite = favourite;
                    string strDateTime = CommonUtil.GetJSONFromUserDateTime(DateTime.Now.ToUniversalTime());
                    // The handler removes itself when the response arrives, so each call adds
                    // exactly one subscription.
                    _objServiceManager.AddFavoriteResponseReceived += AddFavoriteResponseReceived;
                    _objServiceManager.AddUpdateFavoriteToProduct(Convert.ToInt32(productId), "FAVOURITE", favourite, strDateTime, LoginVM.Instance.UserName, Config.Tenant, LoginVM.Instance.Token);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: AddUpdateFavorite() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// IsProductExistInProductsInDB : Checks product exist in local Db where all the fetctched products are stored
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public bool IsProductExistInProductsInDB(string productId)
        {
            bool productExist = false;
            try
            {
                // True only when the first table returned for the ID has at least one row; an
                // empty ID and any exception both give false.
                if (!string.IsNullOrEmpty(productId))
                {
                    DataSet dataSet = DatabaseManager.Instance.FetchProductInfo(productId);
                    if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                    {
                        productExist = true;
                    }
                }
            }
            catch (Exception ex)
            {
                productExist = false;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: IsProductExistInProductsInDB() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            return productExist;
        }

        /// <summary>
        /// AddUpdateProductFavouriteInfoInProductsInDB : Add or update product in local db where all the products are stored
        /// </summary>
        /// <param name="product"></param>
        public void AddUpdateProductFavouriteInfoInProductsInDB(Product product)
        {
            try
            {
                if (product != null)
                {
                    // An existing row only gets its favourite flag updated; a missing one is added
                    // as a full product row.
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
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: UpdateProductFavouriteInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// UpdateProductFavouriteInfo
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="favourite"></param>
        public void UpdateProductFavouriteInfo(string productId, bool favourite)
        {
            try
            {
                DatabaseManager.Instance.UpdateProductFavouriteInfo(productId, favourite);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: UpdateProductFavouriteInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// AddUpdateExploreUserProductInfo : Adding/ Update an product to Explore user product table in local db
        /// </summary>
        /// <param name="objProduct"></param>
        public void AddUpdateExploreUserProductInfo(Product objProduct)
        {
            try
            {
                // Keyed by the logged-in user's login ID; without a login ID nothing is written.
                string userName = LoginVM.Instance.UserInfo.LoginID;
                if (objProduct != null && !string.IsNullOrEmpty(userName))
                {
                    if (DatabaseManager.Instance.IsProductExistForUserInExploreProductInfo(userName, objProduct.ID))
                    {
                        // Existing rows go through the online or the offline update, depending on
                        // network availability. The fifth argument is true online and false
                        // offline, and new rows are always added with false.
                        if (Network.IsAvailable)
                        {
                            DatabaseManager.Instance.UpdateExploreProductInfo(new ExploreUserProductInfo(userName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, true, objProduct.Favourite, string.Empty));
                        }
                        else
                        {
                            DatabaseManager.Instance.UpdateExploreProductInfoOffline(new ExploreUserProductInfo(userName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, false, objProduct.Favourite, string.Empty));
                        }
                    }
                    else
                    {
                        DatabaseManager.Instance.AddExploreProductInfo(new ExploreUserProductInfo(userName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, false, objProduct.Favourite, string.Empty));
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddUpdateExploreUserProductInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// AddExploreUserProductInfo : Novel function is here to handle synchronously download data in the library
        /// </summary>
        /// <param name="objProduct"></param>
        public void AddExploreUserProductInfo(Product objProduct)
        {
            try
            {
                string userName = LoginVM.Instance.UserInfo.LoginID;
                if (objProduct != null && !string.IsNullOrEmpty(userName))
                {
                    // Only adds a missing row; an existing row is left as it is.
                    if (!DatabaseManager.Instance.IsProductExistForUserInExploreProductInfo(userName, objProduct.ID))
                    {
                        DatabaseManager.Instance.AddExploreProductInfo(new ExploreUserProductInfo(userName, objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, false, objProduct.Favourite, string.Empty));
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddUpdateExploreUserProductInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Detaches itself so it runs once, then pushes the explore products that were updated
            // offline.
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            ProductsViewModel.Instance.UpdateOfflineUpdatedExploreProduct();
        }

        private int ConvertToTimestamp(DateTime value)
        {
            //create Timespan by subtracting the value provided from
            //the Unix Epoch
            TimeSpan span = (value - (new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()));

            //return the total seconds (which is a UNIX timestamp)
            return (int)span.TotalSeconds;
        }

        private void AddFavoriteResponseReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                // Clears the popup state and detaches this handler, whatever the response says.
                PopupViewModel.Instance.DisplayMessagePopup = false;
                PopupViewModel.Instance.PopupMessage = string.Empty;
                PopupViewModel.Instance.ShowAnimation = false;
                _objServiceManager.AddFavoriteResponseReceived -= AddFavoriteResponseReceived;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel :: AddFavoriteResponseReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void RemoveFavoriteFromProduct(object sender, RestServiceResponseEventArgs e)
        {

        }

        /// <summary>
        /// DownloadProductThumbnail : Logic implemented to handle product details which comes from product content button
        /// </summary>
        /// <param name="product"></param>
        public void DownloadProductThumbnail(Product product)
        {
            if (product != null)
            {
                // The thumbnail is requested only when no png named after the ID exists in the
                // grid thumbnail folder.
                if (!File.Exists(Config.GridThumbnailPath + product.ID + CommonUtil.ConcatenateString(".", "png")))
                {
                    ServiceManager.Instance.DownloadExploreGridThumbnailImage(product.ID, product);
                }
            }
        }

        /// <summary>
        /// AddProductToDB : checking the product is exist in DB, if not adding it to db
        /// </summary>
        /// <param name="productId"></param>
        public void AddProductToDB(string productId)
        {
            if (!string.IsNullOrEmpty(productId))
            {
                if (CommonUtil._objExploreProductsList != null)
                {
                    // SingleOrDefault throws when more than one cached product has this ID; a
                    // missing ID adds nothing.
                    var product = CommonUtil._objExploreProductsList.SingleOrDefault(p => p.ID == productId);
                    if (product != null)
                    {
                        DatabaseManager.Instance.Add(product);
                    }
                }
            }
        }

        public void UpdateExploreProductInfo(ExploreUserProductInfo objEUPInfo)
        {
            DatabaseManager.Instance.UpdateExploreProductInfo(objEUPInfo);
        }
        #endregion

        #region Onsite v2.3v.2

        /// <summary>
        /// AddProductDetailsForLibraryInDB
        /// </summary>
        /// <param name="objProduct"></param>
        public void AddProductDetailsForLibraryInDB(Product objProduct)
        {
            // Runs the thumbnail, user-info and filter writes on a new thread so OpenProduct
            // returns at once.
            Thread dth = new Thread(() =>
            {
                AddProductLibraryInDB(objProduct);
            });
            dth.Start();
        }

        private void AddProductLibraryInDB(Product objProduct)
        {
            /*Settling Thumbnail*/
            DownloadProductThumbnail(objProduct);

            /*Product Favourite Info To Explore User Product table*/
            AddUpdateExploreUserProductInfo(objProduct);

            /*Product Filter Info TO Product Filter table*/
            AddProductFiltersInDB(objProduct.ID);
        }

        /// <summary>
        /// AddProductFiltersInDB
        /// </summary>
        /// <param name="productId"></param>
        public void AddProductFiltersInDB(string productId)
        {
            try
            {
                string query = string.Empty;
                StringBuilder sb = new StringBuilder();
                // Filters come from this view model's product, while productId keys the rows.
                // Existing rows are compared and updated one by one, and new ones are gathered
                // into one multi-row insert.
                if (Product.ListProductFilters != null)
                {
                    foreach (ProductFilters tag in Product.ListProductFilters)
                    {
                        DataSet dsProdutFilterInfo = DatabaseManager.Instance.FetchProductFilterInfo(productId, tag.Name);
                        if (dsProdutFilterInfo != null)
                        {
                            if (dsProdutFilterInfo.Tables["ProductFilters"].Rows.Count > 0)
                            {
                                VerifyAndUpdate(tag, dsProdutFilterInfo, productId);
                            }
                            else
                            {
                                AppendNameAndRangeToStringBuilder(tag, productId, sb);
                            }
                        }
                        else
                        {
                            AppendNameAndRangeToStringBuilder(tag, productId, sb);
                        }
                    }
                }

                // Each new filter adds "(id, name, range)," to the builder. For two new filters
                // the text ends in "...),(...)," and the trailing comma is cut off before the
                // insert.
                query = sb.ToString();
                if (!string.IsNullOrEmpty(query))
                {
                    DatabaseManager.Instance.InsertProductFilterInfo(query.Substring(0, query.Length - 1));
                }
            }
            catch (Exception ex)
            {

                HandleException.ExceptionLogging(Config.LogFile, "ExploreProductViewModel::AddProductFiltersInDB() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void AppendNameAndRangeToStringBuilder(ProductFilters objProductFilters, string productId, StringBuilder sb)
        {
            // Filters with an empty range are skipped and never inserted.
            if (!string.IsNullOrEmpty(objProductFilters.Range))
            {
                sb.Append("('" + EscapeSqlLiteral(productId) + "', '" + EscapeSqlLiteral(objProductFilters.Name) + "', '" + EscapeSqlLiteral(objProductFilters.Range) + "'),");
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles single quotes so the value fits inside a quoted SQL literal; null stays
            // null.
            return value?.Replace("'", "''");
        }

        private void VerifyAndUpdate(ProductFilters objProductFilters, DataSet objDataSetFilter, string productId)
        {
            // Compares the range with the cell object, so a DBNull or non-string cell, or a null
            // range, never matches and triggers an update.
            if (!object.Equals(objProductFilters.Range, objDataSetFilter.Tables["ProductFilters"].Rows[0]["FilterRange"]))
            {
                DatabaseManager.Instance.UpdateProductFilterInfo(productId, objProductFilters);
            }
        }

        #endregion Onsite v2.3v.2
        #endregion
    }
    #endregion //class ExploreProductViewModel
}
