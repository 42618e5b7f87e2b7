/*
 * Backs the book detail panel as one shared view model. InitiateValues takes a ProductViewModel,
 * copies its metadata into bindable properties and raises style events for the view. When
 * analytics or annotations are enabled for the product, it also asks ServiceManager for reading
 * progress and annotation counts. Most getters read straight from ProductVM and overwrite their
 * backing field, so their setters mainly raise change notifications. Server replies arrive through
 * the two ServiceManager events subscribed in the constructor; their handlers fill the read
 * status, time spent and annotation counts, then reveal the matching sections. Reset drops the
 * product, so the getters fall back to their empty or dash defaults.
 */
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using static evranex.com.utils.CommonUtil;
using static evranex.com.utils.HandleException;
using static evranex.com.utils.Network;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Shared state for the detail panel: all callers reach the same object through Instance, so
    /// showing another book means calling InitiateValues again, which overwrites every value from
    /// the previous book.
    /// </summary>
    public class BookInfoViewModel : ObservableObject
    {
        /// <summary>
        /// Raised by ApplyStyles when the product cannot be opened yet (not extracted or not
        /// downloaded, and no forced update), after ReadBtnText has been set to a download or
        /// cancel label.
        /// </summary>
        public event EventHandler ApplyDisabledStyle;
        /// <summary>
        /// Raised by ApplyStyles when the product is ready or force-updated, and by
        /// ApplyEnabledStyle when an animation ends on a downloaded book.
        /// </summary>
        public event EventHandler ApplyEnabledtStyle;
        /// <summary>
        /// Raised by ApplyFavoriteStyles when ProductVM.Favourite is true; ApplyUnFavoritedStyle
        /// below is raised in the opposite case, so exactly one of the two fires per call.
        /// </summary>
        public event EventHandler ApplyFavoritedStyle;
        public event EventHandler ApplyUnFavoritedStyle;
        /// <summary>
        /// Raised from UpdateCircularProgressbar each time ReadStatusPercent is assigned, carrying
        /// the number without its percent sign.
        /// </summary>
        public event EventHandler<CpbPercentageEventArgs> UpdateCpbPercentage;
        /// <summary>
        /// Raised as the last step of InitiateValues, once every property for the new product has
        /// been set, so handlers can build content from the finished values.
        /// </summary>
        public event EventHandler PopulateWrapPanelDynamically;

        #region Variables
        private string _title;
        private string _source;
        private string _author;
        private bool _downloaded;
        private bool _downloading;
        private bool _paused;
        private bool _showAnimation;
        private string _discription;
        private string _favouriteText = string.Empty;
        private string _favouriteToolTip = string.Empty;
        private bool _forceUpdate;
        private bool _optionalUpdate;
        private int _downloadedPercentage;
        private string _contentMetaAttributes = string.Empty;
        private string _strReadStatusPercent;
        private string _strPagesReadStatus;
        private string _strReadStatusMessage;
        private string _strReadBtnText;
        private bool _bBookReadGroupVisibility;
        private bool _bNoDataAvailableVisibility;
        private string _timeSpentOnBook;
        private string _timeSpentOnBookDetail;
        private string _thumbnailTitleTooltip = string.Empty;
        private string _downloadToolTip = string.Empty;
        private string _strHighlightsCreated;
        private string _strNotesCreated;
        private string _strBookmarksCreated;
        private bool _bAnalyticsSectionVisibility;
        private bool _bookInfoAnalyticsVisbility;
        private bool _bookInfoAnnotationVisbility;
        private string _PreProcessingMsg;
        private ProductType _type;
        private bool _favourite;
        private bool _assigned;
        private string _genre;
        private string _lexileLevel;
        private string _guidedReadignLevel;
        private string _language;
        private string _gradeFrom;
        private string _gradeTo;
        private string _gradeLevel;
        private string _bookType;
        private string _publisher;
        private string _subject;
        private string _subject2;
        private string _readingEarly;
        private string _tcmReadingLevel;
        private string _ageFrom;
        private string _ageTo;
        private string _courseId;
        private string _metaContentFilters;
        /// <summary>
        /// WPF pack URI to a bundled image, used as Source when no thumbnail file exists for the
        /// product.
        /// </summary>
        private readonly string DefaultThumbnailImagePath = "pack://application:,,,/resources/images/book_default.png";
        /// <summary>
        /// Product currently shown; null before the first InitiateValues and after Reset. Most
        /// getters test it and return a default when it is null.
        /// </summary>
        private ProductViewModel _productViewModel;
        #endregion

        /// <summary>
        /// Private, so the only way to create the object is through Instance, which calls this at
        /// most once.
        /// </summary>
        private BookInfoViewModel()
        {
            //Because this is a singleton, we don't won't added it multiple times as an EVENT_LISTENER
            if (_instance == null)
            {
                // These handlers receive the replies to the requests made in
                // GetAnalyticsBookReadStatusFromServer and GetAnalyticsDetailsFromServer.
                // Subscribing here, inside the one-time construction, keeps each reply from being
                // handled twice.
                ServiceManager.Instance.OnAnalyticsDetailsReceived += OnAnalyticsDetailsReceived;
                ServiceManager.Instance.OnAnalyticsBookReadStatusReceived += OnAnalyticsBookReadStatusReceived;
            }
            // Starts with no product, so every derived getter returns its empty, false, dash or -1
            // default until InitiateValues runs.
            this.ProductVM = null;
        }

        private static BookInfoViewModel _instance;
        /// <summary>
        /// Lazily creates the single instance on first access. There is no lock, so first access is
        /// expected from one thread.
        /// </summary>
        public static BookInfoViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BookInfoViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Assigning the product does not by itself refresh the bindings of the derived properties;
        /// InitiateValues reassigns each one afterwards so their setters raise notifications.
        /// </summary>
        public ProductViewModel ProductVM
        {
            get => _productViewModel;
            set
            {
                _productViewModel = value;
                RaisePropertyChanged("ProductViewModel");
            }
        }

        #region Commands
        private ICommand _archive;
        /// <summary>
        /// Created on first access and always executable; the checks that decide whether anything
        /// is archived live in OnArchive.
        /// </summary>
        public ICommand Archive
        {
            get
            {
                if (this._archive == null)
                {
                    this._archive = new DelegateCommand(this.OnArchive, () => true);
                }
                return this._archive;
            }
        }
        #endregion

        //Book Information
        public string Title
        {
            get
            {
                // Always rebuilt from ProductVM.Name, so a value passed to the setter only
                // triggers the notification and is replaced on the next read.
                _title = (ProductVM == null ? "" : ProductVM.Name);
                return _title;
            }
            set
            {
                this._title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Author
        {
            get
            {
                // Prefixes the author with the localized "AUTHOR_BY" text; the setter's argument
                // is ignored on read, just as in Title.
                _author = (ProductVM == null ? "" : GetActualText("AUTHOR_BY") + ProductVM.Author);
                return _author;
            }
            set
            {
                this._author = value;
                RaisePropertyChanged("Author");
            }
        }

        public string Source
        {
            // Unlike the derived properties, Source keeps whatever was assigned: a thumbnail path
            // or the default image from InitiateValues, or an empty string after Reset.
            get => _source;
            set
            {
                this._source = value;
                RaisePropertyChanged("Source");
            }
        }

        public string Discription
        {
            get
            {
                _discription = (ProductVM == null ? "" : ProductVM.Description);
                return _discription;
            }
            set
            {
                this._discription = value;
                RaisePropertyChanged("Discription");
            }
        }

        public bool Downloaded
        {
            get
            {
                // False whenever there is no product. OnArchive, ApplyEnabledStyle and the read
                // button helpers all branch on this value.
                _downloaded = (ProductVM != null && ProductVM.IsDownloaded);
                return _downloaded;
            }
            set
            {
                this._downloaded = value;
                RaisePropertyChanged("Downloaded");
            }
        }

        public bool Downloading
        {
            get
            {
                _downloading = (ProductVM != null && ProductVM.IsDownloading);
                return _downloading;
            }
            set
            {
                this._downloading = value;
                RaisePropertyChanged("Downloading");
            }
        }

        public bool IsPaused
        {
            get
            {
                _paused = (ProductVM != null && ProductVM.IsPaused);
                return _paused;
            }
            set
            {
                this._paused = value;
                RaisePropertyChanged("IsPaused");
            }
        }

        public bool ShowAnimation
        {
            get
            {
                // Reads the product's flag; the setter below is what reacts to the animation
                // ending.
                _showAnimation = (ProductVM != null && ProductVM.ShowAnimation);
                return _showAnimation;
            }
            set
            {
                this._showAnimation = value;
                // Tests the cached _downloaded field rather than the Downloaded getter, so it uses
                // the value stored by the last read or write of Downloaded. When an animation
                // stops on a downloaded book, this switches the view to the enabled style and
                // refreshes the read status.
                if (!this._showAnimation && this._downloaded)
                {
                    ApplyEnabledStyle();
                }
                RaisePropertyChanged("ShowAnimation");
            }
        }

        public bool OptionalUpdate
        {
            get
            {
                _optionalUpdate = (ProductVM != null && ProductVM.OptionalUpdate);
                return _optionalUpdate;
            }
            set
            {
                this._optionalUpdate = value;
                RaisePropertyChanged("OptionalUpdate");
            }
        }

        public bool ForceUpdate
        {
            get
            {
                _forceUpdate = (ProductVM != null && ProductVM.ForceUpdate);
                return _forceUpdate;
            }
            set
            {
                this._forceUpdate = value;
                RaisePropertyChanged("ForceUpdate");
            }
        }

        public int DownloadedPercentage
        {
            get
            {
                // Returns -1 when no product is loaded, so bindings can tell "no product" apart
                // from "0% downloaded".
                _downloadedPercentage = (ProductVM == null ? -1 : ProductVM.DownloadedPercentage);
                return _downloadedPercentage;
            }
            set
            {
                this._downloadedPercentage = value;
                RaisePropertyChanged("DownloadedPercentage");
            }
        }

        public bool BookInfoAnalyticsVisbility
        {
            get => _bookInfoAnalyticsVisbility;
            set
            {
                _bookInfoAnalyticsVisbility = value;
                RaisePropertyChanged("BookInfoAnalyticsVisbility");
            }
        }

        public bool BookInfoAnnotationVisbility
        {
            get => _bookInfoAnnotationVisbility;
            set
            {
                _bookInfoAnnotationVisbility = value;
                RaisePropertyChanged("BookInfoAnnotationVisbility");
            }
        }
        public string PreProcessingMsg
        {
            get => this._PreProcessingMsg;
            set
            {
                this._PreProcessingMsg = value;
                RaisePropertyChanged("PreProcessingMsg");
            }
        }

        public ProductType Type
        {
            get => _type;
            set
            {
                this._type = value;
                RaisePropertyChanged("Type");
            }
        }

        public bool Favourite
        {
            get
            {
                _favourite = (ProductVM != null && ProductVM.Favourite);
                return _favourite;
            }
            set
            {
                this._favourite = value;
                RaisePropertyChanged("Favourite");
            }
        }

        public bool Assigned
        {
            get => _assigned;
            set
            {
                this._assigned = value;
                RaisePropertyChanged("Assigned");
            }
        }

        public string TimeSpentOnBook
        {
            get => _timeSpentOnBook;
            set
            {
                _timeSpentOnBook = value;
                RaisePropertyChanged("TimeSpentOnBook");
            }
        }

        public string TimeSpentOnBookDetail
        {
            get => _timeSpentOnBookDetail;
            set
            {
                _timeSpentOnBookDetail = value;
                RaisePropertyChanged("TimeSpentOnBookDetail");
            }
        }

        public string Genre
        {
            get
            {
                // This and the other metadata getters down to CourseId return "-" without a
                // product, so the panel shows a dash instead of blank text.
                _genre = (ProductVM == null ? "-" : ProductVM.Genre);
                return _genre;
            }
            set
            {
                this._genre = value;
                RaisePropertyChanged("Genre");
            }
        }

        public string LexileLevel
        {
            get
            {
                _lexileLevel = (ProductVM == null ? "-" : ProductVM.LexileLevel);
                return _lexileLevel;
            }
            set
            {
                this._lexileLevel = value;
                RaisePropertyChanged("LexileLevel");
            }
        }

        public string GuidedReadingLevel
        {
            get
            {
                _guidedReadignLevel = (ProductVM == null ? "-" : ProductVM.GuidedReadingLevel);
                return _guidedReadignLevel;
            }
            set
            {
                this._guidedReadignLevel = value;
                RaisePropertyChanged("GuidedReadingLevel");
            }
        }

        public string Language
        {
            get
            {
                _language = (ProductVM == null ? "-" : ProductVM.Language);
                return _language;
            }
            set
            {
                this._language = value;
                RaisePropertyChanged("Language");
            }
        }

        public string GradeFrom
        {
            get
            {
                _gradeFrom = (ProductVM == null ? "-" : ProductVM.GradeFrom);
                return _gradeFrom;
            }
            set
            {
                this._gradeFrom = value;
                RaisePropertyChanged("GradeFrom");
            }
        }

        public string GradeTo
        {
            get
            {
                _gradeTo = (ProductVM == null ? "-" : ProductVM.GradeTo);
                return _gradeTo;
            }
            set
            {
                this._gradeTo = value;
                RaisePropertyChanged("GradeTo");
            }
        }

        public string GradeLevel
        {
            get
            {
                _gradeLevel = (ProductVM == null ? "-" : ProductVM.GradeLevel);
                return _gradeLevel;
            }
            set
            {
                this._gradeLevel = value;
                RaisePropertyChanged("GradeLevel");
            }
        }

        public string BookType
        {
            get
            {
                _bookType = (ProductVM == null ? "-" : ProductVM.BookType);
                return _bookType;
            }
            set
            {
                this._bookType = value;
                RaisePropertyChanged("BookType");
            }
        }

        public string Publisher
        {
            get
            {
                _publisher = (ProductVM == null ? "-" : ProductVM.Publisher);
                return _publisher;
            }
            set
            {
                this._publisher = value;
                RaisePropertyChanged("Publisher");
            }
        }

        public string Subject
        {
            get
            {
                _subject = (ProductVM == null ? "-" : ProductVM.Subject);
                return _subject;
            }
            set
            {
                this._subject = value;
                RaisePropertyChanged("Subject");
            }
        }

        public string Subject2
        {
            get
            {
                _subject2 = (ProductVM == null ? "-" : ProductVM.Subject2);
                return _subject2;
            }
            set
            {
                this._subject2 = value;
                RaisePropertyChanged("Subject2");
            }
        }

        public string ReadingEarly
        {
            get
            {
                _readingEarly = (ProductVM == null ? "-" : ProductVM.ReadingEarly);
                return _readingEarly;
            }
            set
            {
                this._readingEarly = value;
                RaisePropertyChanged("ReadingEarly");
            }
        }

        public string TCMReadingLevel
        {
            get
            {
                _tcmReadingLevel = (ProductVM == null ? "-" : ProductVM.TCMReadingLevel);
                return _tcmReadingLevel;
            }
            set
            {
                this._tcmReadingLevel = value;
                RaisePropertyChanged("TCMReadingLevel");
            }
        }

        public string AgeFrom
        {
            get
            {
                _ageFrom = (ProductVM == null ? "-" : ProductVM.AgeFrom);
                return _ageFrom;
            }
            set
            {
                this._ageFrom = value;
                RaisePropertyChanged("AgeFrom");
            }
        }

        public string AgeTo
        {
            get
            {
                _ageTo = (ProductVM == null ? "-" : ProductVM.AgeTo);
                return _ageTo;
            }
            set
            {
                this._ageTo = value;
                RaisePropertyChanged("AgeTo");
            }
        }

        public string CourseId
        {
            get
            {
                _courseId = (ProductVM == null ? "-" : ProductVM.CourseId);
                return _courseId;
            }
            set
            {
                this._courseId = value;
                RaisePropertyChanged("CourseId");
            }
        }

        /// <summary>
        /// Plain stored value; nothing in this class assigns it.
        /// </summary>
        public string MetaContentFilters
        {
            get => _metaContentFilters;
            set
            {
                _metaContentFilters = value;
                RaisePropertyChanged("MetaContentFilters");
            }
        }

        /// <summary>
        /// Asks the user to confirm archiving the current book. It runs only for downloaded
        /// products that are not containers, courses or modules, and not while ProductVM is already
        /// archiving.
        /// </summary>
        private void OnArchive()
        {
            if (Downloaded)
            {
                if (Type != ProductType.DIGITAL_CONTENT_CONTAINER && Type != ProductType.COURSE && Type != ProductType.MODULE)
                {
                    // Returns early so a second click during an archive in progress does not show
                    // another prompt.
                    if (ProductVM.Archiving)
                    {
                        return;
                    }

                    // Sets the captions for the OK and Cancel buttons before the prompt is shown.
                    SetOkCancelButtonText(GetActualText("ALERT_OK_BUTTON_TEXT"), GetActualText("CANCEL_BUTTON_TEXT"));
                    // Register and Unregister enclose the ShowMessage call; keep the prompt
                    // between them.
                    System.Windows.Forms.MessageBoxManager.Register();
                    // Passed to ShowMessage as its yes action. It archives the product, then
                    // clears IsDownloaded and Selected on the product so the library no longer
                    // treats it as downloaded or selected.
                    Action yesAction = new Action(() =>
                    {
                        ArchiveVM.Instance.ArchiveProduct(ProductVM);
                        ProductVM.IsDownloaded = false;
                        ProductVM.Selected = false;
                    });
                    ShowMessage(GetActualText("ALERT_ARCHIVE_CONTENT_MSG"), MessageBoxButton.OKCancel, yesAction);
                    System.Windows.Forms.MessageBoxManager.Unregister();
                }
            }
        }

        public string HighlightsCreated
        {
            get => _strHighlightsCreated;
            private set
            {
                this._strHighlightsCreated = value;
                RaisePropertyChanged("HighlightsCreated");
            }
        }

        public string NotesCreated
        {
            get => _strNotesCreated;
            private set
            {
                _strNotesCreated = value;
                RaisePropertyChanged("NotesCreated");
            }
        }

        public string BookmarksCreated
        {
            get => _strBookmarksCreated;
            private set
            {
                _strBookmarksCreated = value;
                RaisePropertyChanged("BookmarksCreated");
            }
        }

        public bool AnalyticsSectionVisibility
        {
            get => _bAnalyticsSectionVisibility;
            private set
            {
                _bAnalyticsSectionVisibility = value;
                RaisePropertyChanged("AnalyticsSectionVisibility");
            }
        }

        public string ReadStatusPercent
        {
            get => _strReadStatusPercent;
            private set
            {
                // Stores the value with a percent sign appended, e.g. "42" becomes "42%".
                // UpdateCircularProgressbar strips the sign again to get 42.0 for the circular
                // bar.
                _strReadStatusPercent = value + "%";
                RaisePropertyChanged("ReadStatusPercent");
                // Runs after the notification, so every assignment, including the "0" from
                // InitializeAnalyticsData, also pushes a value to the progress bar.
                UpdateCircularProgressbar();
            }
        }

        public string PagesReadStatus
        {
            get => _strPagesReadStatus;
            private set
            {
                // Appends " Pages", so "12/40" is shown as "12/40 Pages"; the empty string set
                // during initialization becomes " Pages".
                _strPagesReadStatus = value + " Pages";
                RaisePropertyChanged("PagesReadStatus");
            }
        }

        public string ReadStatusMessage
        {
            get => _strReadStatusMessage;
            set
            {
                _strReadStatusMessage = value;
                RaisePropertyChanged("ReadStatusMessage");
            }
        }

        public string ReadBtnText
        {
            get => _strReadBtnText;
            set
            {
                _strReadBtnText = value;
                RaisePropertyChanged("ReadBtnText");
            }
        }

        public bool BookReadGroupVisibility
        {
            get => _bBookReadGroupVisibility;
            private set
            {
                _bBookReadGroupVisibility = value;
                RaisePropertyChanged("BookReadGroupVisibility");
            }
        }

        public bool NoDataAvailableVisibility
        {
            get => _bNoDataAvailableVisibility;
            private set
            {
                _bNoDataAvailableVisibility = value;
                RaisePropertyChanged("NoDataAvailableVisibility");
            }
        }

        public string FavouriteText
        {
            get => _favouriteText;
            set
            {
                _favouriteText = value;
                RaisePropertyChanged("FavouriteText");
            }
        }

        public string FavouriteToolTip
        {
            get => _favouriteToolTip;
            set
            {
                _favouriteToolTip = value;
                RaisePropertyChanged("FavouriteToolTip");
            }
        }

        public string ContentMetaAttributes
        {
            get => _contentMetaAttributes;
            set
            {
                _contentMetaAttributes = value;
                RaisePropertyChanged("ContentMetaAttributes");
            }
        }

        public string ThumbnailTitleTooltip
        {
            get => _thumbnailTitleTooltip;
            set
            {
                this._thumbnailTitleTooltip = value;
                RaisePropertyChanged("ThumbnailTitleTooltip");
            }
        }

        public string DownloadToolTip
        {
            get => _downloadToolTip;
            set
            {
                this._downloadToolTip = value;
                RaisePropertyChanged("DownloadToolTip");
            }
        }

        /// <summary>
        /// Reached only from the ShowAnimation setter once an animation finishes on a downloaded
        /// book.
        /// </summary>
        private void ApplyEnabledStyle()
        {
            if (this.Downloaded && (ProductVM != null))
            {
                // Re-requests read status so the progress shown is current once the book is
                // usable; the reply lands in OnAnalyticsBookReadStatusReceived.
                GetAnalyticsBookReadStatusFromServer(ProductVM.ID.ToString());
            }

            // Skipped when the view has no subscriber.
            if (ApplyEnabledtStyle != null)
            {
                ApplyEnabledtStyle(this, System.EventArgs.Empty);
            }
        }

        private void GetAnalyticsInfo()
        {
            // Makes no request when IsAvailable is false; InitializeAnalyticsData has already put
            // dashes in place for that case.
            if (!IsAvailable)
            {
                return;
            }

            if (ProductVM != null)
            {
                // Sends two independent requests, one for read progress and one for annotation
                // counts. Each reply is handled by its own ServiceManager event handler.
                GetAnalyticsBookReadStatusFromServer(ProductVM.ID.ToString());
                GetAnalyticsDetailsFromServer(ProductVM.ID);
            }
        }

        private void GetAnalyticsBookReadStatusFromServer(string strID)
        {
            // Fills the placeholders of the configured URL template with the user name, product
            // ID, consumer key and token. A placeholder absent from the template is simply left
            // unchanged by Replace.
            string strUrl = Config.AnalyticsBookReadStatusURL.Replace("[USER_NAME]", LoginVM.Instance.UserName).Replace("[PRODUCT_ID]", strID).Replace("[CONSUMER_KEY]", Config.ConsumerKey).Replace("[TOKEN]", LoginVM.Instance.Token);
            // The reply is handled by OnAnalyticsBookReadStatusReceived, which the constructor
            // subscribed to ServiceManager.
            ServiceManager.Instance.GetAnalyticsBookReadStatusFromServer(strUrl);
        }

        private void GetAnalyticsDetailsFromServer(string strID)
        {
            // Same placeholder substitution as above, applied to the details URL; the reply goes
            // to OnAnalyticsDetailsReceived.
            string strUrl = Config.AnalyticsDetailsURL.Replace("[USER_NAME]", LoginVM.Instance.UserName).Replace("[PRODUCT_ID]", strID).Replace("[CONSUMER_KEY]", Config.ConsumerKey).Replace("[TOKEN]", LoginVM.Instance.Token);
            ServiceManager.Instance.GetAnalyticsDetailsFromServer(strUrl);
        }

        /// <summary>
        /// Resets the analytics panel before new requests go out: all three sections are hidden,
        /// then filled with zeros when IsAvailable is true, or dashes when it is false.
        /// </summary>
        private void InitializeAnalyticsData()
        {
            BookReadGroupVisibility = false;
            AnalyticsSectionVisibility = false;
            NoDataAvailableVisibility = false;

            // With IsAvailable true, the values show zero progress until the server replies.
            if (IsAvailable)
            {
                ReadStatusPercent = "0";
                PagesReadStatus = "";
                // The message starts at "0% " followed by the localized completed text, matching
                // the format UpdateBookReadStatus produces later.
                ReadStatusMessage = "0% " + GetActualText("COMPLETED_TEXT");
                HighlightsCreated = "0";
                NotesCreated = "0";
                BookmarksCreated = "0";
            }
            else
            {
                int iNoDataAvailable = 0;
                ReadStatusPercent = "0";
                PagesReadStatus = "";
                ReadStatusMessage = "";
                // The format string has no placeholders, so iNoDataAvailable is ignored and each
                // of these four values is exactly "-".
                TimeSpentOnBook = string.Format("-", iNoDataAvailable);
                HighlightsCreated = string.Format("-", iNoDataAvailable);
                NotesCreated = string.Format("-", iNoDataAvailable);
                BookmarksCreated = string.Format("-", iNoDataAvailable);
            }
        }

        /// <summary>
        /// Fills reading progress from the first productInfo entry of a successful read-status
        /// reply, reads the time spent, decides whether the page data can be shown, and then
        /// updates the read button.
        /// </summary>
        private void UpdateBookReadStatus(dynamic objDynamic)
        {
            int iTotalPages = 0;
            int iTotalPagesRead = 0;
            decimal dPercentCompletion = 0;
            int firstDigit = 0, secondDigit = 0, thirdDigit = 0;

            // The entry is serialized back to JSON only to check which fields are present. Any
            // field whose quoted name is not found keeps its default of 0.
            string strResult = JsonConvert.SerializeObject(objDynamic.data.productInfo[0]);

            if (strResult.Contains("\"totalpagesread\""))
            {
                iTotalPagesRead = (int)objDynamic.data.productInfo[0].totalpagesread;
            }

            if (strResult.Contains("\"totalpages\""))
            {
                iTotalPages = (int)objDynamic.data.productInfo[0].totalpages;
            }

            if (strResult.Contains("\"percentcompletion\""))
            {
                dPercentCompletion = (decimal)objDynamic.data.productInfo[0].percentcompletion;
            }

            if (strResult.Contains("\"timespentonpages\""))
            {
                TimeSpentOnBookDetail = GetActualText("PRODUCT_DETAIL_TIME_SPENT_ON_BOOK_TITLE_TEXT");

                // Time spent is in seconds. For example, 3725 gives 3725/3600 = 1 hour,
                // (3725%3600)/60 = 2 minutes and 3725%60 = 5 seconds, shown as "1h 2m 5s".
                int iTimeSpentOnBook = (int)objDynamic.data.productInfo[0].timespentonpages;

                firstDigit = iTimeSpentOnBook / 3600;
                secondDigit = (iTimeSpentOnBook % 3600) / 60;
                thirdDigit = (iTimeSpentOnBook % 3600) % 60;
                TimeSpentOnBook = firstDigit + "h " + secondDigit + "m " + thirdDigit + "s";

                // A unit name is plural only when its count is above 1, so the example above reads
                // "1 Hour 2 Minutes 5 Seconds" and a zero count reads "0 Minute".
                string strFirst = firstDigit > 1 ? " Hours " : " Hour ";
                string strSecond = secondDigit > 1 ? " Minutes " : " Minute ";
                string strThird = thirdDigit > 1 ? " Seconds" : " Second";

                TimeSpentOnBookDetail = firstDigit + strFirst + secondDigit + strSecond + thirdDigit + strThird;
            }
            else
            {
                // Without the field all three counts are still 0, so the detail line reads "0 Hour
                // 0 Minute 0 Second".
                TimeSpentOnBook = "00h 00m 00s";
                TimeSpentOnBookDetail = firstDigit + " Hour " + secondDigit + " Minute " + thirdDigit + " Second";
            }

            // No page total, or more pages read than exist, is treated as unusable data; the page
            // and percent values then keep what InitializeAnalyticsData set.
            if (iTotalPages == 0 || iTotalPagesRead > iTotalPages)
            {
                NoDataAvailableVisibility = true;
            }
            else
            {
                PagesReadStatus = iTotalPagesRead.ToString() + "/" + iTotalPages.ToString();
                // The percentage is floored before display: 37.8 becomes "37", which the setter
                // turns into "37%".
                ReadStatusPercent = Math.Floor(dPercentCompletion).ToString();
                // Reads back the setter's result, so the message is, for example, "37% " followed
                // by the localized completed text.
                ReadStatusMessage = ReadStatusPercent + " " + GetActualText("COMPLETED_TEXT");
                NoDataAvailableVisibility = false;
            }

            // Always runs, even when the data was rejected, so the button label matches the
            // outcome.
            UpdateReadButton(dPercentCompletion);
        }

        private void UpdateReadButton(decimal dPercentCompletion)
        {
            // Shows a resume label only when page data was accepted and at least one full percent
            // is complete. A completion of 0.9 floors to 0, so it still shows the start label.
            if (NoDataAvailableVisibility == false && Math.Floor(dPercentCompletion) > 0)
            {
                UpdateReadButtonText(Type, true);
            }
            else
            {
                UpdateReadButtonText(Type, false);
            }
        }

        /// <summary>
        /// Reacts to the reply requested in GetAnalyticsBookReadStatusFromServer. A missing reply,
        /// any status other than 200, or any error while reading the reply shows the no-data
        /// message instead of progress.
        /// </summary>
        void OnAnalyticsBookReadStatusReceived(object sender, RestServiceResponseEventArgs e)
        {
            dynamic objDynamic = null;

            try
            {
                objDynamic = e.Response;
                // The status code is read dynamically from the reply. A reply without these
                // members throws and is handled in the catch below.
                if ((objDynamic != null) && (objDynamic.status.code == 200))
                {
                    UpdateBookReadStatus(objDynamic);
                }
                else
                {
                    NoDataAvailableVisibility = true;
                }
            }
            catch (Exception exception)
            {
                // Also covers a failure partway through UpdateBookReadStatus, so some values may
                // already be updated when the no-data message appears.
                NoDataAvailableVisibility = true;

                string strLogMessage = exception.Message;
                string strLogStackTrack = exception.StackTrace;
                ExceptionLogging(Config.LogFile, "BookInfoViewModel ==> OnAnalyticsBookReadStatusReceived() " + strLogMessage, strLogStackTrack, Config.WriteLog);
            }

            // Shows the read-status group whether or not the reply was usable, so the user sees
            // either progress or the no-data message.
            BookReadGroupVisibility = true;
        }

        /// <summary>
        /// Reacts to the reply requested in GetAnalyticsDetailsFromServer. It fills the highlight,
        /// note and bookmark counts from the first data entry, and uses "0" for any count that is
        /// missing or unreadable.
        /// </summary>
        void OnAnalyticsDetailsReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic objDynamic = e.Response;

                // Requires a non-empty reply with status 200 and at least one data entry before
                // indexing data[0]. Any failed check shows zeros for all three counts.
                if ((objDynamic != null) && (Convert.ToString(objDynamic) != "") && (objDynamic.status.code == 200)
                    && (objDynamic.data != null) && (Convert.ToString(objDynamic.data) != "") && (objDynamic.data.Count > 0))
                {
                    // Serialized only so field presence can be tested by searching for each quoted
                    // field name, as UpdateBookReadStatus does.
                    string jsonString = JsonConvert.SerializeObject(objDynamic.data[0].productInfo);
                    int iNotesCount = 0;

                    if(jsonString.Contains("\"highlightcount\""))
                    {
                        // Converts whatever value the reply holds to text without checking its
                        // type.
                        HighlightsCreated = (objDynamic.data[0].productInfo.highlightcount).ToString();
                    }
                    else
                    {
                        HighlightsCreated = "0";
                    }

                    // Notes combine two counts. For example, tabnotecount 3 and stickynotecount 2
                    // show "5", and a missing count adds nothing.
                    if(jsonString.Contains("\"tabnotecount\""))
                    {
                        iNotesCount = Convert.ToInt32(objDynamic.data[0].productInfo.tabnotecount.Value);
                    }

                    if(jsonString.Contains("\"stickynotecount\""))
                    {
                        iNotesCount += Convert.ToInt32(objDynamic.data[0].productInfo.stickynotecount.Value);
                    }

                    NotesCreated = iNotesCount.ToString();

                    // bookmarkcount wins when present. reflowablebookmarkcount is used only when
                    // bookmarkcount is absent, and the two are never added together.
                    if (jsonString.Contains("\"bookmarkcount\""))
                    {
                        BookmarksCreated = (objDynamic.data[0].productInfo.bookmarkcount).ToString();
                    }
                    else if (jsonString.Contains("\"reflowablebookmarkcount\""))
                    {
                        BookmarksCreated = (objDynamic.data[0].productInfo.reflowablebookmarkcount).ToString();
                    }
                    else
                    {
                        BookmarksCreated = "0";
                    }
                }
                else
                {
                    HighlightsCreated = "0";
                    NotesCreated = "0";
                    BookmarksCreated = "0";
                }
            }
            catch (Exception exception)
            {
                // Any error while reading the reply resets all three counts, including ones
                // already filled from this reply, before the error is logged.
                HighlightsCreated = "0";
                NotesCreated = "0";
                BookmarksCreated = "0";

                string strLogMessage = exception.Message;
                string strLogStackTrack = exception.StackTrace;
                ExceptionLogging(Config.LogFile, "BookInfoViewModel ==> OnAnalyticsDetailsReceived() " + strLogMessage, strLogStackTrack, Config.WriteLog);
            }

            // Reveals the section in every outcome, showing either real counts or zeros.
            AnalyticsSectionVisibility = true;
        }

        /// <summary>
        /// Sends the current read percentage to the view's circular progress bar.
        /// </summary>
        private void UpdateCircularProgressbar()
        {
            // Copies the handler to a local so the null check and the call see the same delegate.
            EventHandler<CpbPercentageEventArgs> temp = UpdateCpbPercentage;
            if (temp != null)
            {
                // Strips the sign that the ReadStatusPercent setter appended before parsing; a
                // value that is not a number would throw here.
                CpbPercentageEventArgs e = new CpbPercentageEventArgs()
                {
                    CpbPercentageValue = Convert.ToDouble(ReadStatusPercent.Replace("%", ""))
                };
                temp(this, e);
            }
        }

        /// <summary>
        /// Loads a product into the panel. The steps run in a fixed order: set ProductVM, apply
        /// styles, pick the thumbnail, reassign each property to raise its notification, apply
        /// favorite styles and visibility, set the read button, start analytics, then signal the
        /// view. Any exception is logged and swallowed, and the remaining steps are skipped.
        /// </summary>
        public void InitiateValues(ProductViewModel productViewModel)
        {
            try
            {
                // Must come first: ApplyStyles and every derived getter below read from ProductVM.
                ProductVM = productViewModel;
                ApplyStyles();

                // While the course table of contents is open, Source is left as it was.
                if (!Config.IsCourseTocOpen)
                {
                    // Uses the product's thumbnail file in the grid thumbnail folder when it
                    // exists, and the bundled default image otherwise.
                    if (File.Exists(Config.GridThumbnailPath + ProductVM.ID + ConcatenateString(".", "png")))
                    {
                        this.Source = Config.GridThumbnailPath + ProductVM.ID + ConcatenateString(".", "png");
                    }
                    else
                    {
                        this.Source = DefaultThumbnailImagePath;
                    }
                }

                // For derived properties these assignments only raise notifications; their getters
                // read the same values back from ProductVM.
                this.Title = ProductVM.Name;
                this.Author = ProductVM.Author;
                this.Discription = ProductVM.Description;
                this.Downloaded = ProductVM.IsDownloaded;
                this.Downloading = ProductVM.IsDownloading;
                this.ShowAnimation = ProductVM.ShowAnimation;
                this.ForceUpdate = ProductVM.ForceUpdate;
                this.OptionalUpdate = ProductVM.OptionalUpdate;
                this.DownloadedPercentage = ProductVM.DownloadedPercentage;
                this.BookInfoAnalyticsVisbility = ProductVM.BookInfoAnalyticsVisbility;
                this.BookInfoAnnotationVisbility = ProductVM.BookInfoAnnotationVisbility;
                this.PreProcessingMsg = productViewModel.PreProcessingMsg;
                this.Type = ProductVM.Type;
                this.Favourite = ProductVM.Favourite;
                // Label and tooltip are chosen from the favorite flag: a favorited book offers
                // unmarking, any other book offers marking.
                FavouriteText = this.Favourite ? GetActualText("OPTION_FAVORITE_LABEL") : GetActualText("PRODUCT_DETAIL_MARK_AS_FAVORITE_TEXT");
                FavouriteToolTip = this.Favourite ? GetActualText("SELECT_TO_UNMARK_AS_FAVORITE_TOOLTIP") : GetActualText("SELECT_TO_MARK_AS_FAVORITE_TOOLTIP");
                this.Assigned = ProductVM.Assigned;
                this.Genre = ProductVM.Genre;
                this.LexileLevel = ProductVM.LexileLevel;
                this.GuidedReadingLevel = ProductVM.GuidedReadingLevel;
                this.Language = ProductVM.Language;
                this.GradeLevel = ProductVM.GradeLevel;
                this.BookType = ProductVM.BookType;
                this.GradeFrom = ProductVM.GradeFrom;
                this.GradeTo = ProductVM.GradeTo;
                this.Publisher = ProductVM.Publisher;
                this.Subject = ProductVM.Subject;
                this.Subject2 = ProductVM.Subject2;
                this.ReadingEarly = ProductVM.ReadingEarly;
                this.TCMReadingLevel = ProductVM.TCMReadingLevel;
                this.AgeFrom = ProductVM.AgeFrom;
                this.AgeTo = ProductVM.AgeTo;
                this.CourseId = ProductVM.CourseId;
                // Runs after Favourite is set so the favorited and unfavorited style events match
                // the label chosen above.
                ApplyFavoriteStyles();
                Handle_visibility();

                // Starts with the non-resume label. If read status arrives later, UpdateReadButton
                // may switch it to a resume label.
                UpdateReadButtonText(ProductVM.Type, false);

                //ReadStatus Analytics Detail
                if (BookInfoAnalyticsVisbility || BookInfoAnnotationVisbility)
                {
                    // Resets the panel to zeros or dashes before the requests go out, so values
                    // from the previous book are not shown while waiting.
                    InitializeAnalyticsData();
                    // InitializeAnalyticsData has already set this to false;
                    // OnAnalyticsDetailsReceived sets it back to true once counts arrive.
                    this.AnalyticsSectionVisibility = false;
                    GetAnalyticsInfo();
                }
                else
                {
                    // Only the read-status message is cleared here; the other analytics values
                    // keep their previous contents.
                    ResetAnalyticsData();
                }

                // Signals the view last, so its handler sees the complete set of values for this
                // product.
                PopulateWrapPanelDynamically?.Invoke(this, new EventArgs());
            }
            catch (Exception ee)
            {
                ExceptionLogging(Config.LogFile, "BookInfoViewModel :: InitiateValues() " + ee.Message, ee.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// While a download runs, the button offers cancelling for every type. Otherwise the label
        /// depends on the product type, and types not listed leave ReadBtnText unchanged.
        /// </summary>
        private void UpdateReadButtonText(ProductType type, bool resume)
        {
            if (this.Downloading)
            {
                ReadBtnText = GetActualText("PRODUCT_DOWNLOAD_CANCEL_TEXT");
            }
            else
            {
                // Assessments get their own start or resume labels. Web links, ebook websites,
                // containers and courses get a launch label without a resume variant.
                switch (type)
                {
                    case ProductType.ASSESSMENT:
                        ReadBtnText = resume ? GetActualText("READER_RESUME_READING_ASSESSMENT_TEXT") : GetActualText("START_ASSESSMENT");
                        break;
                    case ProductType.AUDIO:
                        ReadBtnText = GetTextForAudio(resume);
                        break;
                    case ProductType.VIDEO:
                        ReadBtnText = GetTextForVideo(resume);
                        break;
                    case ProductType.WEB_LINK:
                    case ProductType.EBOOK_WEBSITE:
                    case ProductType.DIGITAL_CONTENT_CONTAINER:
                    case ProductType.COURSE:
                        ReadBtnText = GetTextForWeblink();
                        break;
                    case ProductType.WORD:
                    case ProductType.EPUB3:
                    case ProductType.BOOK:
                    case ProductType.PDF:
                    case ProductType.FLIPBOOK:
                    case ProductType.PPT:
                    case ProductType.MODULE:
                    case ProductType.HANDWRITING:
                    case ProductType.EXCEL:
                        ReadBtnText = GetTextForOtherTypes(resume);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the download label until the audio is downloaded; after that, the resume or
        /// start label chosen by the resume flag.
        /// </summary>
        private string GetTextForAudio(bool resume)
        {
            string text;

            if (!this.Downloaded)
            {
                text = GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            }
            else
            {
                text = resume ? GetActualText("READER_RESUME_READING_AUDIO_TEXT") : GetActualText("READER_START_READING_AUDIO_TEXT");
            }
            return text;
        }

        /// <summary>
        /// Same rule as for audio, with video labels; the non-resume label is the watch text.
        /// </summary>
        private string GetTextForVideo(bool resume)
        {
            string text;

            if (!this.Downloaded)
            {
                text = GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            }
            else
            {
                text = resume ? GetActualText("READER_RESUME_READING_VIDEO_TEXT") : GetActualText("PRODUCT_DETAIL_READER_VIDEO_WATCH_TITLE_TEXT");
            }
            return text;
        }

        /// <summary>
        /// Covers the document-like types listed in UpdateReadButtonText, all of which share the
        /// same resume and start label keys.
        /// </summary>
        private string GetTextForOtherTypes(bool resume)
        {
            string text;

            if (!this.Downloaded)
            {
                text = GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            }
            else
            {
                text = resume ? GetActualText("READER_RESUME_READING_EXCEL_TEXT") : GetActualText("READER_START_READING_EXCEL_TEXT");
            }
            return text;
        }

        /// <summary>
        /// Web-style products have no resume state, so a downloaded one always gets the launch
        /// label.
        /// </summary>
        private string GetTextForWeblink()
        {
            string text;

            if (!this.Downloaded)
            {
                text = GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
            }
            else
            {
                text = GetActualText("PRODUCT_DETAIL_LAUNCH_TITLE_TEXT");
            }
            return text;
        }

        private void ResetAnalyticsData()
        {
            ReadStatusMessage = "";
        }

        /// <summary>
        /// Clears the thumbnail and drops the product. Derived getters then return their empty,
        /// dash or -1 defaults; the other stored values stay until the next InitiateValues.
        /// </summary>
        public void Reset()
        {
            this.Source = "";
            // Writes the field directly, bypassing the ProductVM setter, so no change notification
            // is raised.
            this._productViewModel = null;
        }

        /// <summary>
        /// Requires a loaded product. A click while the product's animation is showing is ignored;
        /// otherwise the product's own SelectProduct command runs.
        /// </summary>
        public void ThumnnailClicked()
        {
            if(!this.ProductVM.ShowAnimation)
            {
                this.ProductVM.SelectProduct.Execute(null);
            }
        }

        /// <summary>
        /// Chooses between the enabled and disabled view styles. It is also public, so a caller can
        /// refresh the styles after the product's download state changes.
        /// </summary>
        public void ApplyStyles()
        {
            try
            {
                if (ProductVM != null)
                {
                    // Enabled means extracted and downloaded, or flagged as a forced update; a
                    // forced update is enabled even if not yet extracted.
                    if ((ProductVM.IsProductExtracted && Downloaded) || ForceUpdate)
                    {
                        if (ApplyEnabledtStyle != null)
                        {
                            this.ApplyEnabledtStyle(this, System.EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // Any update type other than Download means a transfer is under way, so
                        // the button offers cancelling.
                        if (this.ProductVM.UpdateType != ContentUpdateType.Download)
                        {
                            this.ReadBtnText = GetActualText("PRODUCT_DOWNLOAD_CANCEL_TEXT");
                        }
                        else
                        {
                            this.ReadBtnText = GetActualText("PRODUCT_DOWNLOAD_TITLE_TEXT");
                        }

                        if (ApplyDisabledStyle != null)
                        {
                            this.ApplyDisabledStyle(this, System.EventArgs.Empty);
                        }
                    }

                    // Runs in both branches; reassigning raises the percentage notification, while
                    // the getter still reads the value from ProductVM.
                    this.DownloadedPercentage = ProductVM.DownloadedPercentage;
                }
            }
            catch (Exception ee)
            {
                ExceptionLogging(Config.LogFile, "BookInfoViewModel :: ApplyStyles() " + ee.Message, ee.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Raises exactly one of the two favorite style events to match ProductVM.Favourite, and
        /// nothing when no product is loaded.
        /// </summary>
        private void ApplyFavoriteStyles()
        {
            try
            {
                if (ProductVM != null)
                {
                    if (ProductVM.Favourite)
                    {
                        if (ApplyFavoritedStyle != null)
                        {
                            this.ApplyFavoritedStyle(this, System.EventArgs.Empty);
                        }
                    }
                    else
                    {
                        if (ApplyUnFavoritedStyle != null)
                        {
                            this.ApplyUnFavoritedStyle(this, System.EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                ExceptionLogging(Config.LogFile, "BookInfoViewModel :: ApplyFavoriteStyles() " + ee.Message, ee.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Adjusts the shared ComponentVisibilityManager when the detail panel opens. UserInfo and
        /// Library are always hidden, and admin, teacher notification, sync and assessment are
        /// hidden whenever they are showing. Nothing here turns a flag back on.
        /// </summary>
        public void Handle_visibility()
        {
            //Hiding based on configurations
            ComponentVisibilityManager.Instance.UserInfoVisibility = false;

            // Notifications and assignments stay visible only for users whose UserTypeInJSON is
            // "IND_TEACHER"; for everyone else they are hidden.
            if (ComponentVisibilityManager.Instance.NotificationVisibility && !LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER"))
            {
                ComponentVisibilityManager.Instance.NotificationVisibility = false;
            }

            if (ComponentVisibilityManager.Instance.AdminButtonVisible)
            {
                ComponentVisibilityManager.Instance.AdminButtonVisible = false;
            }

            if (ComponentVisibilityManager.Instance.TeacherNotificationVisibility)
            {
                ComponentVisibilityManager.Instance.TeacherNotificationVisibility = false;
            }

            if (ComponentVisibilityManager.Instance.SyncVisibility)
            {
                ComponentVisibilityManager.Instance.SyncVisibility = false;
            }

            if (ComponentVisibilityManager.Instance.AssessmentButtonVisibility)
            {
                ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
            }

            if (ComponentVisibilityManager.Instance.AssignmentButtonVisibility && !LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER"))
            {
                ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
            }

            ComponentVisibilityManager.Instance.LibraryVisibility = false;
        }

        /// <summary>
        /// Maps a metadata key to the displayed value of the loaded product. A null or empty key,
        /// or a key not listed, yields an empty string. Any listed key requires ProductVM to be
        /// set.
        /// </summary>
        public string GetDataForMeta(string meta)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(meta))
            {
                // Matching is done on the lowercased key, so "Genre" and "GENRE" both select the
                // genre case. Several aliases share a case, such as "language", "languagetitle"
                // and "productmetalanguage".
                switch (meta.ToLower())
                {
                    case "genre":
                        result = ProductVM.Genre;
                        break;
                    case "readingearly":
                        result = ProductVM.ReadingEarly;
                        break;
                    case "readinglevel":
                        result = ProductVM.LexileLevel;
                        break;
                    case "dralevel":
                    case "drareadinglevel":
                        result = ProductVM.DraReadingLevel;
                        break;
                    case "guidedreadinglevel":
                    case "readingguided":
                        result = ProductVM.GuidedReadingLevel;
                        break;
                    case "language":
                    case "languagetitle":
                    case "productmetalanguage":
                        result = ProductVM.Language;
                        break;
                    case "grade":
                        // Range-style keys are merged from two fields by GetFromToDisplayData,
                        // e.g. grades 3 and 5 display as "3  - 5".
                        result = GetFromToDisplayData("grade", ProductVM.GradeFrom, ProductVM.GradeTo);
                        break;
                    case "subjects":
                        result = GetFromToDisplayData("subjects", ProductVM.Subject, ProductVM.Subject2);
                        break;
                    case "booktype":
                        result = ProductVM.BookType;
                        break;
                    case "popularcat":
                        // Returns the enum member name of the product type as text.
                        result = Convert.ToString(ProductVM.Type);
                        break;
                    case "publisher":
                    case "productmetapublisher":
                        result = ProductVM.Publisher;
                        break;
                    case "age":
                        result = GetFromToDisplayData("age", ProductVM.AgeFrom, ProductVM.AgeTo);
                        break;
                    case "isbn13":
                        result = ProductVM.ISBN13;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a range string from two optional bounds. An empty bound or "0" counts as absent.
        /// The filter name is only checked for being non-empty; the three callers pass literals, so
        /// the check always passes there.
        /// </summary>
        private string GetFromToDisplayData(string filterType, string fromValue, string toValue)
        {
            string displayData = string.Empty;
            if (!string.IsNullOrEmpty(filterType))
            {
                // For example, GradeFrom "0" and GradeTo "5" become "" and "5", so the result is
                // just "5".
                var from = (!string.IsNullOrEmpty(fromValue) && fromValue != "0") ? fromValue : string.Empty;
                var to = (!string.IsNullOrEmpty(toValue) && toValue != "0") ? toValue : string.Empty;
                displayData = GetDate(from, to);
            }
            return displayData;
        }

        /// <summary>
        /// Returns the single bound when only one is present, both joined with two spaces and a
        /// dash when both are present, and an empty string when neither is.
        /// </summary>
        private string GetDate(string fromData, string toData)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(fromData) && string.IsNullOrEmpty(toData))
            {
                result = fromData;
            }
            else if (!string.IsNullOrEmpty(toData) && string.IsNullOrEmpty(fromData))
            {
                result = toData;
            }
            else if (!string.IsNullOrEmpty(fromData))
            {
                // Reached only when both values are non-empty, e.g. "3" and "5" give "3  - 5".
                result = fromData + "  - " + toData;
            }

            return result;
        }
    }
}
