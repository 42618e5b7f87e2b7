/*
 * Holds what the explore book-info panel shows for one selected product, and fetches and formats
 * that product's reading analytics. A caller hands a product to InitiateValues, which stores it as
 * ProductVM, copies its fields through the setters so bindings are notified, and raises style
 * events. When analytics or annotations are enabled, it then seeds placeholder values and sends
 * two server requests. The replies come back through the ServiceManager events hooked in the
 * constructor and fill the read-status and annotation-count properties. Most product-backed
 * getters read straight from ProductVM, so after Reset clears it they return "", "-", false or -1.
 */
using evranex.com.magic.commands;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Input;

namespace evranex.com.magic.vm
{
    public class ExploreBookInfoViewModel : ObservableObject
    {
        #region Event

        /// <summary>
        /// Raised by ApplyStyles when the product is not both extracted and downloaded and no
        /// forced update is pending.
        /// </summary>
        public event EventHandler ApplyDisabledStyle;

        /// <summary>
        /// Raised by ApplyStyles in the opposite case, and by the ShowAnimation setter when
        /// animation stops on a downloaded product.
        /// </summary>
        public event EventHandler ApplyEnabledtStyle;

        /// <summary>
        /// Raised by ApplyFavoriteStyles when ProductVM.Favourite is true; ApplyUnFavoritedStyle is
        /// raised when it is false.
        /// </summary>
        public event EventHandler ApplyFavoritedStyle;

        public event EventHandler ApplyUnFavoritedStyle;

        /// <summary>
        /// Raised from the ReadStatusPercent setter, through UpdateCircularProgressbar, with the
        /// percentage as a number.
        /// </summary>
        public event EventHandler<CpbPercentageEventArgs> UpdateCpbPercentage;

        /// <summary>
        /// Raised as the last step of InitiateValues, so handlers see every property already filled
        /// for the new product.
        /// </summary>
        public event EventHandler PopulateWrapPanelDynamically;

        #endregion Event 

        #region Member Variables

        private string _title;
        private string _source;
        private string _author;
        /// <summary>
        /// Cached by both the Downloaded getter and setter. The ShowAnimation setter reads this
        /// field rather than the property, so it sees whichever of those ran last.
        /// </summary>
        private bool _downloaded;
        private bool _downloading;
        private bool _paused;
        private bool _showAnimation;
        private string _discription;
        private bool _forceUpdate;
        private bool _optionalUpdate;
        /// <summary>
        /// Holds -1 when there is no product, which keeps it distinct from a real 0 percent.
        /// </summary>
        private int _downloadedPercentage;


        /// <summary>
        /// Kept with a trailing "%" by its setter, so any code that parses it must strip the sign
        /// first.
        /// </summary>
        private string _strReadStatusPercent;
        private string _strPagesReadStatus;
        private string _strReadStatusMessage;
        private bool _bBookReadGroupVisibility;
        private bool _bNoDataAvailableVisibility;

        private string _timeSpentOnBook;
        private string _timeSpentOnBookDetail; 
         
        private string _strHighlightsCreated;
        private string _strNotesCreated;
        private string _strBookmarksCreated;
        private bool _bAnalyticsSectionVisibility;
        private bool _bookInfoAnalyticsVisbility;
        private bool _bookInfoAnnotationVisbility;

        private string _PreProcessingMsg;
        private string _type;
        private bool _favourite;
        private string _favouriteText = string.Empty;
        private string _favouriteToolTip = string.Empty;
        private string _contentMetaAttributes = string.Empty;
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
        private string _drarovoReadingLevel;
        private string _ageFrom;
        private string _ageTo;
        private string _metaContentFilters;
        private string _thumbnailTitleTooltip = string.Empty;
        private string _downloadToolTip = string.Empty;

        private ExploreProductViewModel _productViewModel;

        #endregion

        #region Instance and Constructors

        /// <summary>
        /// Single shared instance, created on first read of Instance.
        /// </summary>
        private static ExploreBookInfoViewModel _instance;

        /// <summary>
        /// The null test is true for every construction reached through Instance, because _instance
        /// is assigned only after this constructor returns. The two analytics handlers are
        /// therefore attached once, by the one instance.
        /// </summary>
        private ExploreBookInfoViewModel()
        {   
            if (_instance == null)
            {
                ServiceManager.Instance.OnExploreAnalyticsDetailsReceived += new EventHandler<RestServiceResponseEventArgs>(OnExploreAnalyticsDetailsReceived);
                ServiceManager.Instance.OnExploreAnalyticsBookReadStatusReceived += new EventHandler<RestServiceResponseEventArgs>(OnExploreAnalyticsBookReadStatusReceived);
            }

            // Starts with no product, so the product-backed getters return their fallback values
            // until InitiateValues runs.
            ProductVM = null;
        }

        /// <summary>
        /// Creates the instance lazily on first read, and every later read returns that same
        /// object. ProductVM, the analytics handlers and all event subscribers are therefore shared
        /// by every user of this view model.
        /// </summary>
        public static ExploreBookInfoViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExploreBookInfoViewModel();
                }

                return _instance;
            }

        }

        #endregion

        #region Properties  

        public ExploreProductViewModel ProductVM
        {
            get
            {
                return _productViewModel;
            }

            set
            {
                _productViewModel = value;
                RaisePropertyChanged("ExploreProductViewModel"); 
            }
        }

        /// <summary>
        /// The getter ignores the stored field and reads ProductVM.Name on every call. A value
        /// passed to the setter therefore only raises the change notification, and bindings read
        /// back the product's name, or "" without a product. Most product-backed properties below
        /// follow this pattern.
        /// </summary>
        public string Title
        {
            get
            {
                _title = ProductVM == null ? "" : ProductVM.Name;
                return _title;
            }

            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Author
        {
            get
            {
                // The localized AUTHOR_BY text is prefixed here. InitiateValues passes the bare
                // ProductVM.Author to the setter, but bindings read back the prefixed string.
                _author = ProductVM == null ? "" : CommonUtil.GetActualText("AUTHOR_BY") + ProductVM.Author;
                return _author;
            }

            set
            {
                _author = value;
                RaisePropertyChanged("Author");
            }
        }

        public string Source
        {
            get
            {
                return _source;
            }

            set
            {
                _source = value;
                RaisePropertyChanged("Source");
            }
        }

        public string Discription
        {
            get
            {
                _discription = ProductVM == null ? "" : ProductVM.Description;
                return _discription;
            }

            set
            {
                _discription = value;
                RaisePropertyChanged("Discription");
            }
        }

        public bool Downloaded
        {
            get
            {
                // Without a product this is false. OnArchive relies on that to stop before it
                // touches Type or ProductVM.
                _downloaded = (ProductVM == null) ? false : ProductVM.IsDownloaded;
                return _downloaded;
            }

            set
            {
                _downloaded = value;
                RaisePropertyChanged("Downloaded");
            }
        }

        public bool Downloading
        {
            get
            {
                _downloading = (ProductVM == null) ? false : ProductVM.IsDownloading;
                return _downloading;
            }

            set
            {
                _downloading = value;
                RaisePropertyChanged("Downloading");
            }
        }

        public bool IsPaused
        {
            get
            {
                _paused = (ProductVM == null) ? false : ProductVM.IsPaused;
                return _paused;
            }

            set
            {
                _paused = value;
                RaisePropertyChanged("IsPaused");
            }
        }

        public bool ShowAnimation
        {
            get
            {
                _showAnimation = (ProductVM == null) ? false : ProductVM.ShowAnimation;
                return _showAnimation;
            }

            // When animation turns off while the cached _downloaded is true, the enabled style is
            // applied again. InitiateValues sets Downloaded just before this, so the cache matches
            // the current product.
            set
            {
                _showAnimation = value;

                if (!_showAnimation && _downloaded)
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
                _optionalUpdate = (ProductVM == null) ? false : ProductVM.OptionalUpdate;
                return _optionalUpdate;
            }

            set
            {
                _optionalUpdate = value;
                RaisePropertyChanged("OptionalUpdate");
            }
        }

        public bool ForceUpdate
        {
            get
            {
                _forceUpdate = (ProductVM == null) ? false : ProductVM.ForceUpdate;
                return _forceUpdate;
            }

            set
            {
                _forceUpdate = value;
                RaisePropertyChanged("ForceUpdate");
            }
        }

        public int DownloadedPercentage
        {
            get
            {
                // Falls back to -1 rather than 0 when there is no product.
                _downloadedPercentage = ProductVM == null ? -1 : ProductVM.DownloadedPercentage;
                return _downloadedPercentage;
            }

            set
            {
                _downloadedPercentage = value;
                RaisePropertyChanged("DownloadedPercentage");
            }
        }

        /// <summary>
        /// Set from the product in InitiateValues. Together with BookInfoAnnotationVisbility it
        /// decides whether analytics are requested there.
        /// </summary>
        public bool BookInfoAnalyticsVisbility
        {
            get
            {
                return _bookInfoAnalyticsVisbility;
            }

            set
            {
                _bookInfoAnalyticsVisbility = value;
                RaisePropertyChanged("BookInfoAnalyticsVisbility");
            }
        }

        public bool BookInfoAnnotationVisbility
        {
            get
            {
                return _bookInfoAnnotationVisbility;
            }

            set
            {
                _bookInfoAnnotationVisbility = value;
                RaisePropertyChanged("BookInfoAnnotationVisbility");
            }
        }

        public string PreProcessingMsg
        {
            get
            {
                return _PreProcessingMsg;
            }

            set
            {
                _PreProcessingMsg = value;
                RaisePropertyChanged("PreProcessingMsg");
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        public bool Favourite
        {
            get
            {
                _favourite = (ProductVM == null) ? false : ProductVM.Favourite;
                return _favourite;
            }

            set
            {
                _favourite = value;
                RaisePropertyChanged("Favourite");
            }
        }

        public bool Assigned
        {
            get
            {
                return _assigned;
            }

            set
            {
                _assigned = value;
                RaisePropertyChanged("Assigned");
            }
        }

        public string TimeSpentOnBook
        {
            get
            {
                return _timeSpentOnBook;
            }
            set
            {
                _timeSpentOnBook = value;
                RaisePropertyChanged("TimeSpentOnBook");
            }
        }

        public string TimeSpentOnBookDetail
        {
            get
            {
                return _timeSpentOnBookDetail;
            }
            set
            {
                _timeSpentOnBookDetail = value;
                RaisePropertyChanged("TimeSpentOnBookDetail");
            }
        }

        /// <summary>
        /// This and the other metadata getters down to AgeTo fall back to "-" rather than "" when
        /// no product is set.
        /// </summary>
        public string Genre
        {
            get
            {
                _genre = ProductVM == null ? "-" : ProductVM.Genre;
                return _genre;
            }
            set
            {
                _genre = value;
                RaisePropertyChanged("Genre");
            }
        }

        public string LexileLevel
        {
            get
            {
                _lexileLevel = ProductVM == null ? "-" : ProductVM.LexileLevel;
                return _lexileLevel;
            }
            set
            {
                _lexileLevel = value;
                RaisePropertyChanged("LexileLevel");
            }
        }

        public string GuidedReadingLevel
        {
            get
            {
                _guidedReadignLevel = ProductVM == null ? "-" : ProductVM.GuidedReadingLevel;
                return _guidedReadignLevel;
            }
            set
            {
                _guidedReadignLevel = value;
                RaisePropertyChanged("GuidedReadingLevel");
            }
        }

        public string Language
        {
            get
            {
                _language = ProductVM == null ? "-" : ProductVM.Language;
                return _language;
            }
            set
            {
                _language = value;
                RaisePropertyChanged("Language");
            }
        }

        public string GradeFrom
        {
            get
            {
                _gradeFrom = ProductVM == null ? "-" : ProductVM.GradeFrom;
                return _gradeFrom;
            }
            set
            {
                _gradeFrom = value;
                RaisePropertyChanged("GradeFrom");
            }
        }

        public string GradeTo
        {
            get
            {
                _gradeTo = ProductVM == null ? "-" : ProductVM.GradeTo;
                return _gradeTo;
            }
            set
            {
                _gradeTo = value;
                RaisePropertyChanged("GradeTo");
            }
        }

        public string GradeLevel
        {
            get
            {
                _gradeLevel = ProductVM == null ? "-" : ProductVM.GradeLevel;
                return _gradeLevel;
            }
            set
            {
                _gradeLevel = value;
                RaisePropertyChanged("GradeLevel");
            }
        }

        public string BookType
        {
            get
            {
                _bookType = ProductVM == null ? "-" : ProductVM.BookType;
                return _bookType;
            }

            set
            {
                _bookType = value;
                RaisePropertyChanged("BookType");
            }
        }

        public string Publisher
        {
            get
            {
                _publisher = ProductVM == null ? "-" : ProductVM.Publisher;
                return _publisher;
            }
            set
            {
                _publisher = value;
                RaisePropertyChanged("Publisher");
            }
        }

        public string Subject
        {
            get
            {
                _subject = ProductVM == null ? "-" : ProductVM.Subject;
                return _subject;
            }
            set
            {
                _subject = value;
                RaisePropertyChanged("Subject");
            }
        }

        public string Subject2
        {
            get
            {
                _subject2 = ProductVM == null ? "-" : ProductVM.Subject2;
                return _subject2;
            }
            set
            {
                _subject2 = value;
                RaisePropertyChanged("Subject2");
            }
        }

        public string ReadingEarly
        {
            get
            {
                _readingEarly = ProductVM == null ? "-" : ProductVM.ReadingEarly;
                return _readingEarly;
            }
            set
            {
                _readingEarly = value;
                RaisePropertyChanged("ReadingEarly");
            }
        }

        public string DRAROVOReadingLevel
        {
            get
            {
                _drarovoReadingLevel = ProductVM == null ? "-" : ProductVM.DraReadingLevel;
                return _drarovoReadingLevel;
            }
            set
            {
                _drarovoReadingLevel = value;
                RaisePropertyChanged("DRAROVOReadingLevel");
            }
        }

        public string AgeFrom
        {
            get
            {
                _ageFrom = ProductVM == null ? "-" : ProductVM.AgeFrom;
                return _ageFrom;
            }
            set
            {
                _ageFrom = value;
                RaisePropertyChanged("AgeFrom");
            }
        }

        public string AgeTo
        {
            get
            {
                _ageTo = ProductVM == null ? "-" : ProductVM.AgeTo;
                return _ageTo;
            }
            set
            {
                _ageTo = value;
                RaisePropertyChanged("AgeTo");
            }
        }

        public string MetaContentFilters
        {
            get
            {
                return _metaContentFilters;
            }
            set
            {
                _metaContentFilters = value;
                RaisePropertyChanged("MetaContentFilters");
            }
        }

        #region Command

        private ICommand _archive;
        /// <summary>
        /// The command is created once, on first read, and can always execute. OnArchive alone
        /// decides whether anything happens.
        /// </summary>
        public ICommand Archive
        {
            get
            {
                if (_archive == null)
                {
                    _archive = new DelegateCommand(OnArchive, () =>
                    {
                        return true;
                    });
                }

                return _archive;
            }
        }

        #endregion
         
        /// <summary>
        /// The annotation counts are strings so they can also hold "N/A" when offline. Their
        /// setters are private, so only the analytics code in this class fills them.
        /// </summary>
        public string HighlightsCreated
        {
            get
            {
                return _strHighlightsCreated;
            }
            private set
            {
                _strHighlightsCreated = value;
                RaisePropertyChanged("HighlightsCreated");
            }
        }

        public string NotesCreated
        {
            get
            {
                return _strNotesCreated;
            }
            private set
            {
                _strNotesCreated = value;
                RaisePropertyChanged("NotesCreated");
            }
        }

        public string BookmarksCreated
        {
            get
            {
                return _strBookmarksCreated;
            }
            private set
            {
                _strBookmarksCreated = value;
                RaisePropertyChanged("BookmarksCreated");
            }
        }

        public bool AnalyticsSectionVisibility
        {
            get
            {
                return _bAnalyticsSectionVisibility;
            }
            private set
            {
                _bAnalyticsSectionVisibility = value;
                RaisePropertyChanged("AnalyticsSectionVisibility");
            }
        }

        /// <summary>
        /// The setter appends "%", so "67" is stored as "67%". It then pushes the number to the
        /// progress bar. Callers must pass a bare number, because UpdateCircularProgressbar strips
        /// the "%" and parses the rest as a double.
        /// </summary>
        public string ReadStatusPercent
        {
            get
            {
                return _strReadStatusPercent;
            }
            private set
            {
                _strReadStatusPercent = value + "%";
                RaisePropertyChanged("ReadStatusPercent");
                UpdateCircularProgressbar();
            }
        }

        public string PagesReadStatus
        {
            get
            {
                return _strPagesReadStatus;
            }
            private set
            {
                // " Pages" is appended here: "12/40" becomes "12/40 Pages", and the empty
                // placeholder from InitializeAnalyticsData becomes " Pages".
                _strPagesReadStatus = value + " Pages";
                RaisePropertyChanged("PagesReadStatus");
            }
        }

        public string ReadStatusMessage
        {
            get
            {
                return _strReadStatusMessage;
            }
            set
            {
                _strReadStatusMessage = value;
                RaisePropertyChanged("ReadStatusMessage");
            }
        }

        /// <summary>
        /// Turned on by the read-status reply handler whatever the outcome. It then shows either
        /// the figures or the no-data message.
        /// </summary>
        public bool BookReadGroupVisibility
        {
            get
            {
                return _bBookReadGroupVisibility;
            }
            private set
            {
                _bBookReadGroupVisibility = value;
                RaisePropertyChanged("BookReadGroupVisibility");
            }
        }
         
        public bool NoDataAvailableVisibility
        {
            get
            {
                return _bNoDataAvailableVisibility;
            }
            private set
            {
                _bNoDataAvailableVisibility = value;
                RaisePropertyChanged("NoDataAvailableVisibility");
            }
        }

        /// <summary>
        /// Set in InitiateValues to one of two localized labels, chosen by whether the product is a
        /// favourite.
        /// </summary>
        public string FavouriteText
        {
            get
            {
                return _favouriteText;
            }

            set
            {
                _favouriteText = value;
                RaisePropertyChanged("FavouriteText");
            }
        }

        public string FavouriteToolTip
        {
            get
            {
                return _favouriteToolTip;
            }

            set
            {
                _favouriteToolTip = value;
                RaisePropertyChanged("FavouriteToolTip");
            }
        }

        public string ContentMetaAttributes
        {
            get
            {
                return _contentMetaAttributes;
            }

            set
            {
                _contentMetaAttributes = value;
                RaisePropertyChanged("ContentMetaAttributes");
            }
        }

        public string ThumbnailTitleTooltip
        {
            get
            {
                return _thumbnailTitleTooltip;
            }

            set
            {
                _thumbnailTitleTooltip = value;
                RaisePropertyChanged("ThumbnailTitleTooltip");
            }
        }

        public string DownloadToolTip
        {
            get
            {
                return _downloadToolTip;
            }

            set
            {
                _downloadToolTip = value;
                RaisePropertyChanged("DownloadToolTip");
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Used by the ShowAnimation setter. The event is raised only when it has subscribers.
        /// </summary>
        private void ApplyEnabledStyle()
        {
            if (ApplyEnabledtStyle != null)
                ApplyEnabledtStyle(this, EventArgs.Empty);
        }

        /// <summary>
        /// Archives only downloaded items whose upper-cased type text differs from the three
        /// excluded ProductType names. Without a product, Downloaded is false, so the condition
        /// stops before Type and ProductVM are read. A product whose archiving is already under way
        /// is left alone.
        /// </summary>
        private void OnArchive()
        {
            if (Downloaded && Type.ToUpper() != Convert.ToString(ProductType.ECHO_BOOK) && Type.ToUpper() != Convert.ToString(ProductType.VIDEO_BOOK) && Type.ToUpper() != Convert.ToString(ProductType.AUDIO_BOOK))
            {
                if (ProductVM.Archiving)
                {
                    return;
                }

                // Runs only if the user confirms the OK/Cancel prompt. It hands the product to
                // ArchiveVM, then clears its downloaded and selected flags.
                Action OKNotification = () =>
                {
                    ArchiveVM.Instance.ArchiveProduct(ProductVM);
                    ProductVM.IsDownloaded = false;
                    ProductVM.Selected = false;
                };
                 
                CommonUtil.ShowMessage(CommonUtil.GetActualText("ALERT_ARCHIVE_CONTENT_MSG"), MessageBoxButton.OKCancel, OKNotification);
            }
        }
         
        /// <summary>
        /// When offline, no request is sent. The placeholders from InitializeAnalyticsData stay,
        /// and both group visibility flags stay false because neither reply handler runs.
        /// </summary>
        private void GetAnalyticsInfo()
        {
            if (!Network.IsAvailable)
            {
                return;
            }
            
            if (ProductVM != null)
            {
                // Both requests go out together and their replies are handled independently.
                // Either reply may arrive first.
                GetAnalyticsBookReadStatusFromServer(ProductVM.ID.ToString());
                GetAnalyticsDetailsFromServer(ProductVM.ID);
            } 
        } 

        /// <summary>
        /// Fills the [USER_NAME], [PRODUCT_ID], [CONSUMER_KEY] and [TOKEN] placeholders of the
        /// configured template from the login and config singletons. The reply arrives through
        /// OnExploreAnalyticsBookReadStatusReceived.
        /// </summary>
        private void GetAnalyticsBookReadStatusFromServer(string strID)
        {
            string strAnalyticsBookReadStatusURL = Config.AnalyticsBookReadStatusURL
                .Replace("[USER_NAME]", LoginVM.Instance.UserName)
                .Replace("[PRODUCT_ID]", strID)
                .Replace("[CONSUMER_KEY]", Config.ConsumerKey)
                .Replace("[TOKEN]", LoginVM.Instance.Token);

            ServiceManager.Instance.GetExploreAnalyticsBookReadStatusFromServer(strAnalyticsBookReadStatusURL);
        }

        /// <summary>
        /// Builds the details request the same way from its own template. The reply arrives through
        /// OnExploreAnalyticsDetailsReceived.
        /// </summary>
        private void GetAnalyticsDetailsFromServer(string strID)
        {
            string strAnalyticsDetailsURL = Config.AnalyticsDetailsURL
                .Replace("[USER_NAME]", LoginVM.Instance.UserName)
                .Replace("[PRODUCT_ID]", strID)
                .Replace("[CONSUMER_KEY]", Config.ConsumerKey)
                .Replace("[TOKEN]", LoginVM.Instance.Token); 
            ServiceManager.Instance.GetExploreAnalyticsDetailsFromServer(strAnalyticsDetailsURL);
        }
         
        /// <summary>
        /// Hides all three groups first, so nothing from a previous product shows before the
        /// replies arrive. Online, the counts are seeded with zeros; offline they show "N/A" and
        /// the time shows "-:-". The online branch leaves TimeSpentOnBook untouched until the
        /// read-status reply overwrites it.
        /// </summary>
        private void InitializeAnalyticsData()
        {
            BookReadGroupVisibility = false;
            AnalyticsSectionVisibility = false;
            NoDataAvailableVisibility = false;

            if (Network.IsAvailable)
            {
                // Going through the ReadStatusPercent setter also raises UpdateCpbPercentage with
                // 0. This resets the progress bar for the new product.
                ReadStatusPercent = "0";
                PagesReadStatus = "";
                ReadStatusMessage = "0% " + CommonUtil.GetActualText("COMPLETED_TEXT");
                HighlightsCreated = "0";
                NotesCreated = "0";
                BookmarksCreated = "0";
            }
            else
            {
                string strNA = "N/A";
                ReadStatusPercent = "0";
                PagesReadStatus = "";
                ReadStatusMessage = strNA;
                TimeSpentOnBook = "-:-";
                HighlightsCreated = strNA;
                NotesCreated = strNA;
                BookmarksCreated = strNA;
            }
        }

        /// <summary>
        /// Reads the first entry of data.productInfo from a successful read-status reply. It fills
        /// the time-spent, pages and percentage properties, or switches to the no-data view.
        /// </summary>
        private void UpdateBookReadStatus(dynamic objDynamic)
        {
            int iTotalPages = 0;
            int iTotalPagesRead = 0;
            decimal fPercentCompletion = 0;

            //Time spent on Book
            int iTotalSeconds = 0;
            int iTotalHours = 0;
            int iTotalMinutes = 0;
            int iReaminingSeconds = 0;

            // Serializing the entry to JSON text lets each field be tested by its quoted key
            // before it is read. A field that is absent leaves its local at zero.
            string jsonString = JsonConvert.SerializeObject(objDynamic.data.productInfo[0]);

            if (jsonString.Contains("\"totalpagesread\""))
            {
                iTotalPagesRead = objDynamic.data.productInfo[0].totalpagesread;
            }

            if (jsonString.Contains("\"totalpages\""))
            {
                iTotalPages = objDynamic.data.productInfo[0].totalpages;
            }

            if (jsonString.Contains("\"percentcompletion\""))
            {
                fPercentCompletion = objDynamic.data.productInfo[0].percentcompletion;
            }

            if (jsonString.Contains("\"timespentonpages\""))
            {
                TimeSpentOnBookDetail = CommonUtil.GetActualText("PRODUCT_DETAIL_TIME_SPENT_ON_BOOK_TITLE_TEXT");
                iTotalSeconds = objDynamic.data.productInfo[0].timespentonpages;

                // Example: 3725 seconds gives 3725 / 3600 = 1 hour. The remainder of 125 seconds
                // gives 125 / 60 = 2 minutes and 125 % 60 = 5 seconds, so the short form is "1h 2m
                // 5s".
                iTotalHours = iTotalSeconds / 3600;
                iTotalMinutes = (iTotalSeconds % 3600) / 60;
                iReaminingSeconds = (iTotalSeconds % 3600) % 60;

                TimeSpentOnBook = iTotalHours + "h " + iTotalMinutes + "m " + iReaminingSeconds + "s";

                // Plural words are used only for values above one, so 0 and 1 both stay singular.
                // The 3725-second example reads "1 Hour 2 Minutes 5 Seconds".
                var strHour = iTotalHours > 1 ? " Hours " : " Hour ";
                var strMinute = iTotalMinutes > 1 ? " Minutes " : " Minute ";
                var strSecond = iReaminingSeconds > 1 ? " Seconds" : " Second";

                TimeSpentOnBookDetail = iTotalHours + strHour + iTotalMinutes + strMinute + iReaminingSeconds + strSecond;
            }
            else
            {
                // All time locals are still zero here, so the detail text is "0 Hour 0 Minute 0
                // Second".
                TimeSpentOnBook = "00h 00m 00s";
                TimeSpentOnBookDetail = iTotalHours + " Hour " + iTotalMinutes + " Minute " + iReaminingSeconds + " Second";
            }

            // Zero total pages, or more pages read than the book has (for example 50 of 40), shows
            // the no-data view. The pages and percentage fields then keep their placeholders.
            if (iTotalPages == 0 || iTotalPagesRead > iTotalPages)
            {
                NoDataAvailableVisibility = true;
            }
            else
            {
                PagesReadStatus = iTotalPagesRead.ToString() + "/" + iTotalPages.ToString();
                // Math.Floor drops the fraction: 67.8 becomes "67", which the setter stores as
                // "67%". Because the message reads ReadStatusPercent back, it becomes "67% "
                // followed by the localized completed text.
                ReadStatusPercent = Math.Floor(fPercentCompletion).ToString();
                ReadStatusMessage = ReadStatusPercent + " " + CommonUtil.GetActualText("COMPLETED_TEXT");
                NoDataAvailableVisibility = false;
            }
        }
        #endregion

        #region Business Logic function

        /// <summary>
        /// A null response, a status other than 200, or any exception while reading shows the
        /// no-data view. The exception is logged.
        /// </summary>
        private void OnExploreAnalyticsBookReadStatusReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic objDynamic = e.Response;

                if (objDynamic != null && objDynamic.status.code == 200)
                {
                    UpdateBookReadStatus(objDynamic);
                }
                else
                {
                    NoDataAvailableVisibility = true;
                }
            }
            catch (Exception ex)
            {
                NoDataAvailableVisibility = true;
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfoViewModel ==> OnExploreAnalyticsBookReadStatusReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            // Runs on every path, so the read-status group always appears once a reply has been
            // handled.
            BookReadGroupVisibility = true;
        }
         
        private void OnExploreAnalyticsDetailsReceived(object sender, RestServiceResponseEventArgs e)
        {
            try
            {
                dynamic objDynamic = e.Response;
                 
                // The checks run left to right and stop at the first failure. Status and data are
                // therefore read only from a non-null, non-empty response, and data[0] only when
                // data holds at least one item.
                if (objDynamic != null && Convert.ToString(objDynamic) != "" && objDynamic.status.code == 200 && objDynamic.data != null && Convert.ToString(objDynamic.data) != "" && objDynamic.data.Count > 0)
                {
                    // As with the read status, the first item's productInfo is serialized so that
                    // each count can be tested by its key before it is read.
                    string jsonString = JsonConvert.SerializeObject(objDynamic.data[0].productInfo);

                    if (jsonString.Contains("\"highlightcount\""))
                    {
                        HighlightsCreated = objDynamic.data[0].productInfo.highlightcount.ToString();
                    }
                    else
                    {
                        HighlightsCreated = "0";
                    }

                    // Notes combine the tab-note and sticky-note counts. For example, 3 and 2 give
                    // "5", and a missing key adds nothing.
                    int iCount = 0;

                    if (jsonString.Contains("\"tabnotecount\""))
                    {
                        iCount = Convert.ToInt32(objDynamic.data[0].productInfo.tabnotecount.Value);
                    }

                    if (jsonString.Contains("\"stickynotecount\""))
                    {
                        iCount += Convert.ToInt32(objDynamic.data[0].productInfo.stickynotecount.Value);
                    }

                    NotesCreated = iCount.ToString();

                    // bookmarkcount wins when it is present. reflowablebookmarkcount is used only
                    // when bookmarkcount is absent, and "0" only when both are absent.
                    if (jsonString.Contains("\"bookmarkcount\""))
                    {
                        BookmarksCreated = objDynamic.data[0].productInfo.bookmarkcount.ToString();
                    }
                    else if (jsonString.Contains("\"reflowablebookmarkcount\""))
                    {
                        BookmarksCreated = objDynamic.data[0].productInfo.reflowablebookmarkcount.ToString();
                    }
                    else
                    {
                        BookmarksCreated = "0";
                    }
                }
                else
                {
                    // A failed or empty reply shows zeros rather than the offline "N/A", because
                    // this handler runs only after a request was sent while online.
                    HighlightsCreated = "0";
                    NotesCreated = "0";
                    BookmarksCreated = "0";
                }
            }
            catch (Exception ex)
            {
                HighlightsCreated = "0";
                NotesCreated = "0";
                BookmarksCreated = "0";
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfoViewModel ==> OnExploreAnalyticsDetailsReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            // Runs on every path, so the annotation section appears whether the counts came from
            // the server or from the zero fallbacks.
            AnalyticsSectionVisibility = true;
        }
         
        #endregion

        /// <summary>
        /// Reverses the setter's formatting: "67%" becomes 67.0. No arguments are built when
        /// nothing is subscribed.
        /// </summary>
        private void UpdateCircularProgressbar()
        {
            if (UpdateCpbPercentage != null)
            {
                CpbPercentageEventArgs args = new CpbPercentageEventArgs();

                args.CpbPercentageValue = Convert.ToDouble(ReadStatusPercent.Replace("%", String.Empty));
                UpdateCpbPercentage(this, args);
            }
        }

        /// <summary>
        /// Loads a product into the panel. Any exception is logged and ends the method, so later
        /// steps, including analytics and the wrap-panel event, do not run.
        /// </summary>
        public void InitiateValues(ExploreProductViewModel productViewModel)
        {
            try
            {
                // ProductVM is assigned first because ApplyStyles and the getters below all read
                // it. If productViewModel is null, ApplyStyles does nothing and the next ProductVM
                // access throws, which the catch logs.
                ProductVM = productViewModel;
                ApplyStyles();

                // The explore view uses the product's own grid image path. Otherwise the path is
                // built from Config.GridThumbnailPath, the product ID and the pieces passed to
                // CommonUtil.ConcatenateString.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
                {
                    Source = ProductVM.GridImagePath;
                }
                else
                {
                    Source = Config.GridThumbnailPath + ProductVM.ID + CommonUtil.ConcatenateString(".", "png");
                }

                // Each assignment raises a change notification for its property. For the
                // product-backed properties, the value bindings read back still comes from
                // ProductVM.
                Title = ProductVM.Name;
                Author = ProductVM.Author;
                Discription = ProductVM.Description;
                Downloaded = ProductVM.IsDownloaded;
                Downloading = ProductVM.IsDownloading;
                // This must stay after the Downloaded assignment, because the ShowAnimation setter
                // reads the cached _downloaded field.
                ShowAnimation = ProductVM.ShowAnimation;
                ForceUpdate = ProductVM.ForceUpdate;
                OptionalUpdate = ProductVM.OptionalUpdate;
                DownloadedPercentage = ProductVM.DownloadedPercentage;
                BookInfoAnalyticsVisbility = ProductVM.BookInfoAnalyticsVisbility;
                BookInfoAnnotationVisbility = ProductVM.BookInfoAnnotationVisbility;
                PreProcessingMsg = productViewModel.PreProcessingMsg;
                // Stored as text, because OnArchive compares the upper-cased string with the
                // ProductType names.
                Type = Convert.ToString(ProductVM.Type);
                Favourite = ProductVM.Favourite;
                // The label and tooltip are both chosen from the favourite flag read just above.
                // ApplyFavoriteStyles then raises the matching style event.
                FavouriteText = (Favourite) ? CommonUtil.GetActualText("OPTION_FAVORITE_LABEL") : CommonUtil.GetActualText("PRODUCT_DETAIL_MARK_AS_FAVORITE_TEXT");
                FavouriteToolTip = (Favourite) ? CommonUtil.GetActualText("SELECT_TO_UNMARK_AS_FAVORITE_TOOLTIP") : CommonUtil.GetActualText("SELECT_TO_MARK_AS_FAVORITE_TOOLTIP");
                Assigned = ProductVM.Assigned;
                Genre = ProductVM.Genre;
                LexileLevel = ProductVM.LexileLevel;
                GuidedReadingLevel = ProductVM.GuidedReadingLevel;
                Language = ProductVM.Language;
                GradeLevel = ProductVM.GradeLevel;
                BookType = ProductVM.BookType;
                GradeFrom = ProductVM.GradeFrom;
                GradeTo = ProductVM.GradeTo;
                Publisher = ProductVM.Publisher;
                Subject = ProductVM.Subject;
                Subject2 = ProductVM.Subject2;
                ReadingEarly = ProductVM.ReadingEarly;
                DRAROVOReadingLevel = ProductVM.DraReadingLevel;
                AgeFrom = ProductVM.AgeFrom;
                AgeTo = ProductVM.AgeTo;

                ApplyFavoriteStyles();

                // Analytics run only when the product enables either section. Placeholders are
                // seeded before the requests, so the replies overwrite them rather than the
                // reverse.
                if (BookInfoAnalyticsVisbility || BookInfoAnnotationVisbility)
                {
                    InitializeAnalyticsData();
                    AnalyticsSectionVisibility = false;
                    GetAnalyticsInfo();
                }

                // Raised last, after every property has been filled for the new product.
                if (PopulateWrapPanelDynamically != null)
                {
                    PopulateWrapPanelDynamically(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfoViewModel :: InitiateValues() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Clears the field directly, which bypasses the ProductVM setter, so no notification for
        /// it is raised. Afterwards the product-backed getters return their fallback values.
        /// </summary>
        public void Reset()
        {
            Source = "";
            _productViewModel = null;
        }

        /// <summary>
        /// Selects the product only while it is not animating. ProductVM must be set before this is
        /// called.
        /// </summary>
        public void ThumnnailClicked()
        {
            if (!ProductVM.ShowAnimation)
            {
                ProductVM.SelectProduct.Execute(null);
            }
        }

        /// <summary>
        /// The enabled style applies when the product is both extracted and downloaded, or whenever
        /// a forced update is pending. Every other case gets the disabled style. This method is
        /// public, so it can also refresh the styles after InitiateValues.
        /// </summary>
        public void ApplyStyles()
        {
            try
            {
                if (ProductVM != null)
                {
                    if ((ProductVM.IsProductExtracted && Downloaded) || ForceUpdate)
                    {
                        if (ApplyEnabledtStyle != null)
                            ApplyEnabledtStyle(this, EventArgs.Empty);
                    }
                    else
                    {
                        if (ApplyDisabledStyle != null)
                            ApplyDisabledStyle(this, EventArgs.Empty);
                    }

                    // Reassigned so that its change notification is raised along with the style
                    // change.
                    DownloadedPercentage = ProductVM.DownloadedPercentage;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfoViewModel :: ApplyStyles() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Raises the favourited or unfavourited style event to match ProductVM.Favourite. Nothing
        /// is raised without a product or without subscribers.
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
                            ApplyFavoritedStyle(this, EventArgs.Empty);
                    }
                    else
                    {
                        if (ApplyUnFavoritedStyle != null)
                            ApplyUnFavoritedStyle(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreBookInfoViewModel :: ApplyFavoriteStyles() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Always hides user info, admin, teacher-notification, sync and assessment items.
        /// Notification and assignment items stay visible only for the "IND_TEACHER" user type.
        /// Each flag is written only when it is currently true.
        /// </summary>
        public void Handle_visibility()
        {
            ComponentVisibilityManager.Instance.UserInfoVisibility = false;

            if (ComponentVisibilityManager.Instance.NotificationVisibility)
            {
                if (!(LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER")))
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

            if (ComponentVisibilityManager.Instance.AssignmentButtonVisibility)
            {
                if (!(LoginVM.Instance.UserTypeInJSON.Equals("IND_TEACHER")))
                    ComponentVisibilityManager.Instance.AssignmentButtonVisibility = false;
            }
        }

        /// <summary>
        /// Matches meta case-insensitively, and several keys are aliases for the same field. A
        /// null, empty or unknown key gives "". Any known key requires ProductVM to be set.
        /// </summary>
        public string GetDataForMeta(string meta)
        {
            string fromToDisplayData = string.Empty;

            if (!String.IsNullOrEmpty(meta))
            {
                switch (meta.ToLower())
                {
                    case "genre":
                        fromToDisplayData = ProductVM.Genre;
                        break;

                    case "readingearly":
                        fromToDisplayData = ProductVM.ReadingEarly;
                        break;

                    // "readinglevel" maps to the Lexile level.
                    case "readinglevel":
                        fromToDisplayData = ProductVM.LexileLevel;
                        break;

                    case "dralevel":
                    case "drareadinglevel":
                        fromToDisplayData = ProductVM.DraReadingLevel;
                        break;

                    case "guidedreadinglevel":
                    case "readingguided":
                        fromToDisplayData = ProductVM.GuidedReadingLevel;
                        break;

                    case "language":
                    case "languagetitle":
                    case "productmetalanguage":
                        fromToDisplayData = ProductVM.Language;
                        break;

                    // Grade, subjects and age combine two values into one display string through
                    // GetFromToDisplayData.
                    case "grade":
                        fromToDisplayData = GetFromToDisplayData("grade", ProductVM.GradeFrom, ProductVM.GradeTo);
                        break;

                    case "subjects":
                        fromToDisplayData = GetFromToDisplayData("subjects", ProductVM.Subject, ProductVM.Subject2);
                        break;

                    case "booktype":
                        fromToDisplayData = ProductVM.BookType;
                        break;

                    // Returns the product type as text, the same form InitiateValues stores in
                    // Type.
                    case "popularcat":
                        fromToDisplayData = Convert.ToString(ProductVM.Type);
                        break;

                    case "publisher":
                    case "productmetapublisher":
                        fromToDisplayData = ProductVM.Publisher;
                        break;

                    case "age":
                        fromToDisplayData = GetFromToDisplayData("age", ProductVM.AgeFrom, ProductVM.AgeTo);
                        break;

                    case "isbn13":
                        fromToDisplayData = ProductVM.ISBN13;
                        break;
                }
            }

            return fromToDisplayData;
        }

        /// <summary>
        /// Treats null, empty and "0" as missing for both ends of the range. filterType is only
        /// tested for being non-empty and does not change the result.
        /// </summary>
        private string GetFromToDisplayData(string filterType, string fromValue, string toValue)
        {
            string dataValue = string.Empty;

            if (!String.IsNullOrEmpty(filterType))
            {
                // Example: a range of "0" to "5" becomes "" and "5" here, so only "5" is shown.
                string fromData = (!String.IsNullOrEmpty(fromValue) && fromValue != "0") ? fromValue : string.Empty;
                string toData = (!String.IsNullOrEmpty(toValue) && toValue != "0") ? toValue : string.Empty;

                dataValue = GetDate(fromData, toData);
            }

            return dataValue;
        }

        /// <summary>
        /// Joins the two ends of a range: "3" and "" give "3", "" and "5" give "5", "3" and "5"
        /// give "3  - 5" with two spaces before the dash, and two empty ends give "".
        /// </summary>
        private string GetDate(string fromData, string toData)
        {
            string dataToShow = string.Empty;

            if (!string.IsNullOrEmpty(fromData) && string.IsNullOrEmpty(toData))
            {
                dataToShow = fromData;
            }
            else if (string.IsNullOrEmpty(fromData) && !string.IsNullOrEmpty(toData))
            {
                dataToShow = toData;
            }
            else if (!string.IsNullOrEmpty(fromData))
            {
                dataToShow = fromData + "  - " + toData;
            }

            return dataToShow;
        }
    }
}
