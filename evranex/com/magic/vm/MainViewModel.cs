/*
 * Acts as the application's root view model: one instance, created on first read of Instance, runs
 * start-up work and exposes the feature view models for data binding. Construction runs Init,
 * which moves per-user files out of an older folder layout, restores a database backup, opens the
 * database, loads configuration and applies the saved culture. Outside read-only mode, Init also
 * starts analytics and annotation sync and hooks two service events. CheckPersistentLogIn is
 * called separately: it decrypts the saved login file, parses its XML into login, config and
 * shared state, then hands off to LoginVM; without that file it requests tenant domain
 * configuration instead. InitTimer schedules one delayed push of filters and offline
 * explore-product updates, which runs only when a usable network interface exists.
 */
using System;
using System.ComponentModel;
using System.IO;
using MvvmFoundation.Wpf;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Data;
using System.Speech.Synthesis;

using evranex.com.magic.vm.externalComponents;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
using evranex.com.magic.constants;
using evranex.com.magic.model;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.events;

using System.Text;

using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

using evranex.com.magic.vm.Analytics;
using Newtonsoft.Json;

using evranex.com.utils;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Web;
using System.Net;

namespace evranex.com.magic.vm
{
    /// <summary>
    /// Most feature properties below return another view model's own Instance on every read, so
    /// bindings reach shared singletons through this object. ProductsVM and ExploreProductsVM
    /// return fields cached during Init. BaseUserManager returns a field that its setter fills.
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        #region Variables

        /// <summary>
        /// Holds the single instance. Nothing here clears it, so both the Instance getter and the
        /// constructor's guard rely on it staying non-null once set.
        /// </summary>
        private static MainViewModel _objInstance;
        /// <summary>
        /// Cached from ProductsViewModel.Instance in Init and null until then; LoadHelpBook adds
        /// its tile through this field.
        /// </summary>
        private ProductsViewModel _objProductsVM;
        /// <summary>
        /// Cached from ExploreProductsViewModel.Instance in Init and null until then.
        /// </summary>
        private ExploreProductsViewModel _objExploreProductsVM;
        /// <summary>
        /// Filled through BaseUserManager. Init puts an AnonymousUserVM here in read-only mode;
        /// otherwise it stays null until a caller assigns it.
        /// </summary>
        private BaseUserVM _objBaseUserVM;
        private bool _bBrowserNavigating;
        private string _strHeaderTitle;
        private string _strAssessmentTitleOnWebPage;
        /// <summary>
        /// Starts as Collapsed, so the lock screen stays hidden until LockScreen is set.
        /// </summary>
        private Visibility _vsbltLockScreen = Visibility.Collapsed;
        #endregion

        #region Constructors
        /// <summary>
        /// Private, so the Instance getter is the only way to create the object.
        /// </summary>
        private MainViewModel()
        {
            // A second construction throws instead of replacing the stored instance.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("MainViewModel can only be instantiated once");
            }
            // Init reaches Instance (read-only mode's sign-in skip), which must find this one.
            _objInstance = this;
            Init();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Creates the instance on first read. The constructor already stores itself in
        /// _objInstance, so the assignment here sets the same object again.
        /// ProductsDownloadManager.Products is reset to an empty list only on this first creation,
        /// after Init has finished.
        /// </summary>
        public static MainViewModel Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new MainViewModel();
                    ProductsDownloadManager.Products = new List<DownloadInfo>();
                }
                return _objInstance;
            }
        }

        /// <summary>
        /// Set to true by SetIsOldVersioned when the saved login text carries the older format's
        /// marker, and read by DisplayPopup. Nothing here sets it back to false.
        /// </summary>
        public bool IsOldVersioned { get; set; }

        public AppUpgrade AppUpgradeVM
        {
            get { return AppUpgrade.Instance; }
        }

        //Manages the configuration settings for UI items like header-menubar
        //settings comming from Branding tool
        public config.ComponentVisibilityManager ComponentVisibilityVM
        {
            get { return config.ComponentVisibilityManager.Instance; }
        }
        
        //Instance of RecordAudioVM
        public RecordAudioVM RecordAudioVM
        {
            get { return RecordAudioVM.Instance; }
        }
        
        //Instance of ProductsViewModel
        public ProductsViewModel ProductsVM
        {
            get
            {
                return _objProductsVM;
            }
        }

        //Instance of ExploreProductsViewModel
        public ExploreProductsViewModel ExploreProductsVM
        {
            get
            {
                return _objExploreProductsVM;
            }
        }

        /// <summary>
        /// Passes through the archive singleton so bindings can reach it from this object.
        /// </summary>
        public ArchiveVM ArchiveManager
        {
            get { return ArchiveVM.Instance; }
        }

        //Instance of PopupViewModel
        public PopupViewModel PopupManager
        {
            get
            {
                return PopupViewModel.Instance;
            }
        }
        
        //Instance of LoginVM
        public LoginVM LoginManager
        {
            get
            {
                return LoginVM.Instance;
            }
        }

        //Instance of CollectionsVM
        public CollectionsViewModel CollectionsVM
        {
            get
            {
                return CollectionsViewModel.Instance;
            }
        }

        //Instance of AssignmentsVM
        public AssignmentsVM AssignmentsManager
        {
            get
            {
                return AssignmentsVM.Instance;
            }
        }

        //Instance of AssessmentManager
        public AssessmentManager AssessmentManager
        {
            get
            {
                return AssessmentManager.Instance;
            }
        }

        //Instance of SortingVM
        public SortingVM SortManager
        {
            get
            {
                return SortingVM.Instance;
            }
        }

        //Instance of MultiLanguageViewModel
        public MultiLanguageViewModel MultiLanguageVM
        {
            get
            {
                return MultiLanguageViewModel.Instance;
            }
        }

        //Instance of BaseUserVM
        //Base user is the user loggedin on the system "Student" or "Teacher" or "Anonymous" etc
        public BaseUserVM BaseUserManager
        {
            get
            {
                return _objBaseUserVM;
            }
            set
            {
                // The change is raised on every set, even when the same object is assigned again.
                _objBaseUserVM = value;
                RaisePropertyChanged("BaseUserManager");
            }
        }
       
        //Used to display the loader on browser
        public bool ShowBrowerNavigatingLoader
        {
            get
            {
                return _bBrowserNavigating;
            }
            set
            {
                // Raised on every set so the bound loader shows or hides immediately.
                _bBrowserNavigating = value;
                RaisePropertyChanged("ShowBrowerNavigatingLoader");
            }
        }

        //Instance of Internal browser
        //The internal browser to be used to show the link to user
        public InternalBrowserManager InternalBrowserManager
        {
            get
            {
                return InternalBrowserManager.Instance;
            }
        }

        //Instance of PDFManager
        public PDFManager PDFManager
        {
            get
            {
                return PDFManager.Instance;
            }
        }

        //Instance of VideoManager
        public VideoManager VideoManager
        {
            get
            {
                return VideoManager.Instance;
            }
        }

        //Instance of MReadManager
        public MReadManager mReadManager
        {
            get
            {
                return MReadManager.Instance;
            }
        }

        //Instance of AccountPanelManager
        public AccountPanelManager AccountPanelVM
        {
            get
            {
                return AccountPanelManager.Instance;
            }
        }

        //Instance of SyncVM
        public SyncVM SyncViewModel
        {
            get
            {
                return SyncVM.Instance;
            }
        }

        //Instance of FiltersViewModel
        public FiltersViewModel FiltersVM
        {
            get
            {
                return FiltersViewModel.Instance;
            }
        }

        //Instance of ResourceVM
        public ResourceVM ResourceViewModel
        {
            get
            {
                return ResourceVM.Instance;
            }
        }

        public Visibility LockScreen
        {
            get
            {
                return _vsbltLockScreen;
            }
            set
            {
                // Collapsed hides the overlay; the change is raised on every set so the bound view
                // follows.
                _vsbltLockScreen = value;
                RaisePropertyChanged("LockScreen");
            }
        }

        //Instance of PssViewModel
        public PssViewModel PssVM
        {
            get
            {
                return PssViewModel.Instance;
            }
        }

        //Instance of BookInfoViewModel
        public BookInfoViewModel BookInfoVM
        {
            get
            {
                return BookInfoViewModel.Instance;
            }
        }

        //Instance of ExploreBookInfoViewModel
        public ExploreBookInfoViewModel ExploreBookInfoVM
        {
            get
            {
                return ExploreBookInfoViewModel.Instance;
            }
        }

        //Instance of RedeemCodeVM
        public RedeemCodeVM RedeemCodeViewModel
        {
            get
            {
                return RedeemCodeVM.Instance;
            }
        }

        //Instance of CourseTocVM
        //Manages the Course TOC functionalities like assign etc
        public CourseTocVM CourseTocViewModel
        {
            get
            {
                return CourseTocVM.Instance;
            }
        }

        //Instance of LanConfigurationInfoViewModel
        public LanConfigurationInfoViewModel LanConfigurationInfoViewModel
        {
            get
            {
                return LanConfigurationInfoViewModel.Instance;
            }
        }
        //Instance of StudentResourceTabVM
        public StudentResourceTabVM StudentResourceVM
        {
            get
            {
                return StudentResourceTabVM.Instance;
            }
        }

        public string HeaderTitle
        {
            get { return _strHeaderTitle; }
            set
            {
                // Raises the change on every set so the bound header text refreshes.
                _strHeaderTitle = value;
                RaisePropertyChanged("HeaderTitle");
            }
        }

        public string AssessmentTitleOnWebPage
        {
            get { return _strAssessmentTitleOnWebPage; }
            set
            {
                // Raises the change on every set so the bound title refreshes.
                _strAssessmentTitleOnWebPage = value;
                RaisePropertyChanged("AssessmentTitleOnWebPage");
            }
        }
       #endregion


        #region Methods

        //Initializes
        private void Init()
        {
            // Files and the database are moved into place before the design-mode check, so this
            // work also runs when the designer creates the view model.
            CopyPersistentFiles();

            CheckDbBackUp();

            // In the designer, the rest of start-up (database, configuration, network services) is
            // skipped.
            CommonUtil.DesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            if (CommonUtil.DesignMode) return;           

            // Records the creating thread's id so other code can compare against it.
            CommonUtil.mainThreadId = Thread.CurrentThread.ManagedThreadId;

            // The database opens before Config.Load. CheckDbBackUp has already swapped any backup
            // file in, so the connection sees the restored file.
            DatabaseManager.Instance.OpenConnection();
            config.Config.Load();

            // The flag is set only when the login file exists: text in the file sets it true and
            // an empty file sets it false. A missing file leaves whatever value CommonUtil already
            // held.
            if (File.Exists(config.Config.PersistentLogIn))
            {
                if (!string.IsNullOrEmpty(File.ReadAllText(config.Config.PersistentLogIn)))
                    CommonUtil._bPersistentLogIn = true;
                else
                    CommonUtil._bPersistentLogIn = false;
            }

            // Read-only mode hides the sign-in screen and signs in an anonymous user; otherwise
            // the master key is fetched. Instance works here because the constructor stored this
            // object before calling Init.
            if (Config.ReadOnlyMode)
            {
                LoginVM.Instance.HideLoginScreen();
                Instance.BaseUserManager = new AnonymousUserVM();
            }
            else
                SecurityVM.Instance.GetMasterKey();

            // Old content is cleared before ProductsViewModel.Instance and
            // ExploreProductsViewModel.Instance are first read here.
            this.ClearOldContentData();
            _objProductsVM = ProductsViewModel.Instance;
            _objExploreProductsVM = ExploreProductsViewModel.Instance;

            // Culture is applied after the database connection is open, because ApplyCulture reads
            // the saved language from it.
            this.ApplyCulture();

            // Caps concurrent connections per host for ServicePointManager-based HTTP requests at
            // five.
            ServicePointManager.DefaultConnectionLimit = 5;
            // Background sync and the two service event handlers are hooked up only outside
            // read-only mode. Each += adds another handler, and Init runs once per instance, so
            // each handler is attached once.
            if (!Config.ReadOnlyMode)
            {
                evranex.com.magic.vm.Analytics.AnalyticsManager.Instance.StartSynchronizationProcess();
                AnnotationsManager.Instance.StartAutoSyncAnnotations();
                ServiceManager.Instance.DeleteExpiredProducts += DeleteExpiredProductsFromSystem;
                ServiceManager.Instance.OnSynchronizeError += OnSynchronizeError;
            }
        }


        //Applies current culture using data saved in db
        private void ApplyCulture()
        {
            // If the dataset, its tables or its rows are missing, lang stays empty and the thread
            // culture is left unchanged.
            string lang = string.Empty;
            DataSet objAppliedLanguage = DatabaseManager.Instance.FetchAppliedLanguage();
            if (objAppliedLanguage != null)
            {
                if (objAppliedLanguage.Tables.Count > 0)
                {
                    // Each row overwrites lang, so with several rows the last one wins.
                    foreach (DataRow row in objAppliedLanguage.Tables["LanguageApplied"].Rows)
                    {
                        lang = row["Name"].ToString();
                    }
                }
            }
            if (!string.IsNullOrEmpty(lang))
            {
                // Example: a saved name of "en-US" gives Locale "en" and sets both cultures from
                // "en-us"; culture names are matched without regard to case. Only the current
                // thread's cultures change, and in Init that is the thread recorded as main.
                config.Config.Locale = lang.Split('-')[0];
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang.ToLower());
                Thread.CurrentThread.CurrentCulture = new CultureInfo(lang.ToLower());
            }
        }
        /// <summary>
        /// Check's what to copy of existng files and move it to new folders
        /// a new folder will be created in AppData > Roaming for all-user support 
        /// </summary>
        private void CopyPersistentFiles()
        {
            // Each block derives the older location by cutting the user-name folder out of the
            // current path. Dots in the user name become underscores, so for user a.b the segment
            // "a_b\" is removed. If a file exists at that older location, it is moved to the
            // current path.
            if (File.Exists(Config.FilterInfo.Replace(Environment.UserName.Replace(".", "_") + "\\", "")))
            {
                try
                {
                    // A failed move, such as when the destination already exists, is only logged,
                    // and the next file is still tried.
                    File.Move(Config.FilterInfo.Replace(Environment.UserName.Replace(".", "_") + "\\", ""), Config.FilterInfo);
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CopyPersistentFiles() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }

            // Same move for the sync time file.
            if (File.Exists(Config.SyncTimeFilePath.Replace(Environment.UserName.Replace(".", "_") + "\\", "")))
            {
                try
                {
                    File.Move(Config.SyncTimeFilePath.Replace(Environment.UserName.Replace(".", "_") + "\\", ""), Config.SyncTimeFilePath);
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CopyPersistentFiles() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }

            // Same move for the profile image.
            if (File.Exists(Config.ProfileImagePath.Replace(Environment.UserName.Replace(".", "_") + "\\", "")))
            {
                try
                {
                    File.Move(Config.ProfileImagePath.Replace(Environment.UserName.Replace(".", "_") + "\\", ""), Config.ProfileImagePath);
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CopyPersistentFiles() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }

            // Same move for the teacher profile image.
            if (File.Exists(Config.TeacherProfileImagePath.Replace(Environment.UserName.Replace(".", "_") + "\\", "")))
            {
                try
                {
                    File.Move(Config.TeacherProfileImagePath.Replace(Environment.UserName.Replace(".", "_") + "\\", ""), Config.TeacherProfileImagePath);
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CopyPersistentFiles() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Check if the db-bak file is present then delete teh original file 
        /// and restore the db-bak file
        /// </summary>
        private void CheckDbBackUp()
        {
            try
            {
                // When a backup file is present, it replaces the database file: the old file is
                // deleted and the backup is renamed into its place.
                if (File.Exists(Config.DatabaseBackupPath))
                {
                    if (File.Exists(Config.DatabasePath))
                    {
                        try
                        {
                            // If the delete fails it is only logged. The following File.Move then
                            // throws because the destination still exists, and the outer catch
                            // logs that and skips the installer folder removal.
                            File.Delete(Config.DatabasePath);
                        }
                        catch (Exception ex)
                        {
                            HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CheckDbBackUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
                        }
                    }
                    File.Move(Config.DatabaseBackupPath, Config.DatabasePath);
                }
                // After the restore, an installer folder under the common documents folder is
                // removed with its contents, if it exists.
                String sourceDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) +"\\CalvivikInstaller";
                {
                    if (Directory.Exists(sourceDir))
                    {
                        Directory.Delete(sourceDir, true);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CheckDbBackUp() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

        }

        /// <summary>
        /// Checks the date of file creation and Renames the existing and creates new log file
        /// saves log of last month in LogBackUp.txt
        /// </summary>
        private void ManageLogFiles()
        {
            // The folder is found by removing the file name from the full path, e.g.
            // C:\logs\app.log gives C:\logs\. Both backup names are built in that folder.
            string path = Path.GetFullPath(Config.LogFile).Replace(Path.GetFileName(Config.LogFile), "");
            string strLogBackUpFile = path + "LogBackUp.txt";
            string strSapphireLogBackUpFile = path + "SapphireLogBackUp.txt";

            //Log file
            if (File.Exists(Config.LogFile))
            {
                DateTime obj = System.IO.File.GetCreationTime(Config.LogFile);
                TimeSpan objTimeDifference = DateTime.Now.Subtract(obj);
                // Rotation depends on the log file's creation time. Once the file is over 30 days
                // old, each backup is deleted before the current file is moved onto its name,
                // since File.Move fails when the destination exists.
                if (objTimeDifference.TotalDays > 30)
                {
                    if (File.Exists(strSapphireLogBackUpFile))
                    {
                        File.Delete(strSapphireLogBackUpFile);
                    }
                    // The second log file rotates together with the main log, and only when the
                    // main log exists and is old enough.
                    if (File.Exists(Config.SapphireLogFilePath))
                    {
                        File.Move(Config.SapphireLogFilePath, strSapphireLogBackUpFile);
                    }
                    if (File.Exists(strLogBackUpFile))
                    {
                        File.Delete(strLogBackUpFile);
                    }

                    File.Move(Config.LogFile, strLogBackUpFile);
                  
                }
            }
        }

        //Reads and populates lan-configuration file only not forcefully write.
        private void GetLocalServerContentDetail()
        {
            //It deserializes LanConfigurationInfo file and populates related fields in ViewModel
            LanConfigurationInfoViewModel.Instance.ReadLanConfigurationFile(LanConfigurationInfoViewModel.Instance);
        }

        //Initializes the persistent login
        public void CheckPersistentLogIn()
        {
            // With a saved login file, the LAN configuration is read first, then the file text is
            // decrypted and parsed. ParsePersistText handles both the restored case and the
            // empty-text case.
            string persistenLogInFilePath = Config.PersistentLogIn;
            if (File.Exists(persistenLogInFilePath))
            {
                ////Get contentserverlan dragstatus as true from LanConfiguationInfo file
                ////To drag the production/test LanConfigurationserver
                GetLocalServerContentDetail();
                ////Read persistlogin file and get xml as string
                string persist_selected_info = File.ReadAllText(persistenLogInFilePath);
                //// Decrypt the string and get the data
                string persist_text = GetPersistText(persist_selected_info);

                ParsePersistText(persist_text, persistenLogInFilePath);
            }
            else
            {
                // Without the file there is no saved session: the LAN configuration is hidden, the
                // sync file is marked to be saved, and the user LAN configuration file is written.
                LanConfigurationInfoViewModel.Instance.Visibility = false;
                SyncVM.Instance.SaveSyncFile = true;
                LanConfigurationInfoViewModel.Instance.CreateUpdatedUserLanConfigurationFile(LanConfigurationInfoViewModel.Instance);

                // Tenant domain configuration is requested only when the network is up; offline,
                // DisplayMessagePopup is turned off instead.
                if (Network.IsAvailable)
                {
                    LoginVM.Instance.LogingInText = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                    ServiceManager.Instance.GetTenantDomainConfigInfo("");
                }
                else
                {
                    PopupManager.DisplayMessagePopup = false;
                }
            }
        }

        /// <summary>
        /// To read the decrypted studentapp.plst values
        /// </summary>
        /// <param name="persist_text"></param>
        /// <param name="strPersistenLogInFilePath"></param>
        private void ParsePersistText(string persist_text, string strPersistenLogInFilePath)
        {
            // Empty text means the file was empty or decryption failed, since GetPersistText
            // returns empty in both cases; that case goes to the else branch.
            if (!string.IsNullOrEmpty(persist_text))
            {
                SetIsOldVersioned(persist_text);

                // A restored session marks the sync file as not to be saved and the bundle
                // download as complete before any element is read.
                SyncVM.Instance.SaveSyncFile = false;
                NucleiBundleVM.Instance.NucleiBundleDownloadProcessComplete = true;


                CommonUtil._bPersistentLogIn = true;
                // Whitespace nodes are skipped, so each Read lands on an element or an end tag.
                // With XmlResolver set to null, the reader resolves no external resources.
                XmlTextReader xmlr = new XmlTextReader(new StringReader(persist_text));
                xmlr.WhitespaceHandling = WhitespaceHandling.None;
                xmlr.XmlResolver = null;

                // The first Read moves onto the root element; the outer loop then steps into its
                // children.
                xmlr.Read();
                while (!xmlr.EOF)
                {
                    try
                    {
                        if (!xmlr.IsStartElement())
                            break;

                        // Moves from the root start tag to its first child.
                        xmlr.Read();

                        // Each pass reads one child element. ReadElementString returns the
                        // element's text and advances past its end tag, so the loop stops at the
                        // root's end tag or at any node that is not an element.
                        while (CheckNodeType(xmlr))
                        {
                            try
                            {
                                string strElementName = xmlr.Name;
                                string elementValue = xmlr.ReadElementString(strElementName);

                                // Names are lowercased before matching, so <UserName> and
                                // <username> are handled alike. Any name not listed is read and
                                // ignored.
                                switch (strElementName.ToLower())
                                {
                                    case "username":
                                        LoginManager.UserName = elementValue;
                                        break;

                                    case "password":
                                        LoginManager.Password = elementValue;
                                        break;

                                    case "jwttoken":
                                        LoginManager.JWTToken = elementValue;
                                        break;

                                    case "accessibility":
                                        // Only a value containing "True" with that exact case
                                        // turns accessibility on; "true" gives false.
                                        ComponentVisibilityManager.Instance.Accessibility = elementValue.Contains("True");
                                        break;

                                    case "deviceconfiginfo":
                                        CommonUtil._strDeviceConfigInfo = elementValue;
                                        break;

                                    case "tenantconfiginfo":
                                        CommonUtil._strTenantConfigInfo = elementValue;
                                        break;

                                    case "userdetails":
                                        CommonUtil._strUserDetails = elementValue;
                                        break;

                                    case "validationserviceresponse":
                                        CommonUtil._strValidationServiceResponse = elementValue;
                                        break;
                                    case "externallinkinfo":
                                        CommonUtil._strExternalLinkInfo = elementValue;
                                        break;
                                    case "productlist":
                                        CommonUtil._strProducts = elementValue;
                                        break;
                                    case "notifications":
                                        CommonUtil._strNotificationsResponse = elementValue;
                                        break;
                                    case "assessmentassignmentcount":
                                        CommonUtil._strAssessmentAssignmentCountResponse = elementValue;
                                        break;
                                    case "assignmentv2count":
                                        CommonUtil._strAssignmentV2CountResponse = elementValue;
                                        break;
                                    case "assessmentv2count":
                                        CommonUtil._strAssessmentV2CountResponse = elementValue;
                                        break;
                                    case "userselectedfilters":
                                        // Deserialized from JSON into a list of filters. Malformed
                                        // JSON throws before the assignment, so the catch below
                                        // logs it and the previous filters stay.
                                        CommonUtil.UserSelectedFilters = JsonConvert.DeserializeObject<List<UserFilter>>(elementValue);
                                        break;
                                    case "cleverdata":
                                        CommonUtil._strCleverResponseData = elementValue;
                                        break;
                                    case "classlinkdata":
                                        CommonUtil._strClassLinkResponseData = elementValue;
                                        break;
                                    case "gg4ldata":
                                        CommonUtil._strGG4LResponseData = elementValue;
                                        break;
                                    case "pluraldata":
                                        CommonUtil._strPluralResponseData = elementValue;
                                        break;
                                    case "tcmcleverdata":
                                        CommonUtil._strTCMCleverResponseData = elementValue;
                                        break;
                                    case "salesforcedata":
                                        CommonUtil._strSalesForceSSOResponseData = elementValue;
                                        break;
                                    case "googledata":
                                        CommonUtil._strGoogleResponseData = elementValue;
                                        break;
                                    case "samldata":
                                        CommonUtil._strSAMLResponseData = elementValue;
                                        break;
                                    case "ltidata":
                                        CommonUtil._strLTIResponseData = elementValue;
                                        break;
                                    case "campiondata":
                                        CommonUtil._strGarletixResponseData = elementValue;
                                        break;
                                    case "tallydata":
                                        CommonUtil._strTallySSOResponseData = elementValue;
                                        break;
                                    case "ltfliptoshare":
                                        // Boolean flags go through GetValue: empty text means
                                        // false, and text that is not a boolean throws and leaves
                                        // the flag unchanged.
                                        Config.LTFlipToShareEnable = GetValue(elementValue);
                                        break;
                                    case "ltselfassessment":
                                        Config.LTSelfAssessmentEnable = GetValue(elementValue);
                                        break;
                                    case "ltglossary":
                                        Config.LTGlossaryEnable = GetValue(elementValue);
                                        break;
                                    case "ltexploration":
                                        Config.LTExplorationEnable = GetValue(elementValue);
                                        break;
                                    case "ltassessment":
                                        Config.LTAssessmentEnable = GetValue(elementValue);
                                        break;
                                    case "ltimagelibrary":
                                        Config.LTImageLibrary = GetValue(elementValue);
                                        break;
                                    case "gdprpopupaccepted":
                                        Config.GdprPopupAccepted = GetValue(elementValue);
                                        break;
                                    case "gdprenabled":
                                        Config.GdprEnabled = GetValue(elementValue);
                                        break;
                                    case "striv":
                                        Config.strIV = elementValue;
                                        break;
                                    case "strkey":
                                        Config.strKey = elementValue;
                                        break;
                                    case "pdftronfeatureinfo":
                                        CommonUtil._strPdfTronFeatureInfo = elementValue;
                                        break;
                                    case "pdftronlayoutmode":
                                        Config.PDFTronLayoutMode = elementValue;
                                        break;
                                    case "pdftronlicensekey":
                                        Config.PDFTronLicenseKey = elementValue;
                                        break;
                                    case "offlinestoredcontentlist":
                                        // Stored as comma-separated text; GetOfflineContentList
                                        // turns it into the list.
                                        ServiceManager.Instance.OfflineContentList = GetOfflineContentList(elementValue);
                                        break;
                                    case "processingnormallogin":
                                        LoginManager.ProcessingNormalLogIn = GetValue(elementValue);
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in one element is logged, and the loop goes on with
                                // the next element.
                                HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CheckPersistentLogIn1() " + ex.Message, ex.StackTrace, Config.WriteLog);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches errors from the start-element check and from the step into the
                        // children, which the inner catch does not cover.
                        HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: CheckPersistentLogIn2() " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                    // Once the elements are read, the reader is closed. The popup, tenant
                    // configuration and login steps then run in this order, with AllowLogin
                    // cleared before PersistentLogIn is called.
                    xmlr.Close();

                    DisplayPopup();
                    LoginVM.Instance.PopulateTenantDomainConfigInfo();
                    LoginVM.Instance.PopulateTenantModuleConfigInfo();
                    LoginVM.Instance.AllowLogin = false;
                    LoginVM.Instance.PersistentLogIn();

                    //Read Reader Config
                    ReaderConfig.Instance.ReadReaderConfig();
               }
            }
            else
            {
                // Follows the no-file path of CheckPersistentLogIn, with two differences. It
                // requests tenant domain configuration without checking the network, and it writes
                // the LAN configuration file after that request instead of before it.
                CommonUtil._bPersistentLogIn = false;
                LanConfigurationInfoViewModel.Instance.Visibility = false;
                SyncVM.Instance.SaveSyncFile = true;

                LoginVM.Instance.LogingInText = CommonUtil.GetActualText("PLEASE_WAIT_MSG");
                ServiceManager.Instance.GetTenantDomainConfigInfo("");
                
                LanConfigurationInfoViewModel.Instance.CreateUpdatedUserLanConfigurationFile(LanConfigurationInfoViewModel.Instance);
            }
        }

        private void DisplayPopup()
        {
            // Runs only for old-format files. The message is set through the application
            // dispatcher with Invoke, which waits until the UI thread has set it.
            if (IsOldVersioned)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    PopupViewModel.Instance.PopupMessage = "app is upgrading on window activated";
                }));
            }
        }

        /// <summary>
        /// Example: "a,b" gives ["a","b"] and empty or null text gives an empty list. "a,,b" keeps
        /// an empty middle entry, because no split option removes it.
        /// </summary>
        private List<string> GetOfflineContentList(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                return new List<string>();
            else
                return strValue.Split(',').ToList();
        }

        /// <summary>
        /// True only when the reader is on a start element; this includes empty elements such as
        /// &lt;x/&gt;.
        /// </summary>
        private bool CheckNodeType(XmlTextReader m_xmlr)
        {
            return m_xmlr.NodeType == XmlNodeType.Element && !(m_xmlr.NodeType == XmlNodeType.EndElement);
        }

        /// <summary>
        /// Determines if the studentapp.plst file is formed by V1 or not
        /// </summary>
        /// <param name="persist_text"></param>
        private void SetIsOldVersioned(string persist_text)
        {
            // <PollData> this tag belongs to v1 
            if (persist_text.Contains("<PollData>"))
            {
                // Once set, the flag stays true for the life of the instance.
                IsOldVersioned = true;
            }
        }

        /// <summary>
        /// Example: "True" or "false" are parsed by Convert.ToBoolean regardless of case, and "" or
        /// null give false without parsing. "yes" throws a FormatException, which the caller's
        /// catch logs.
        /// </summary>
        private bool GetValue(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Convert.ToBoolean(strValue);
        }

        /// <summary>
        /// Decrypts the studentapp.plst values
        /// </summary>
        /// <param name="decrypt_text"></param>
        /// <returns></returns>
        private String GetPersistText(String decrypt_text)
        {
            // Returns empty for empty input and when decryption throws. The error is logged, and
            // ParsePersistText treats empty text as no saved session.
            string persistText = string.Empty;
            if (!string.IsNullOrEmpty(decrypt_text))
            {
                try
                {
                    // Decrypts with the persistent-login key and IV held by LoginVM.
                    persistText = CommonUtil.DecryptString(decrypt_text, LoginVM.PERSISTENT_LOGIN_KEY, LoginVM.PERSISTENT_LOGIN_IV);
                }
                catch (Exception objIOException)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "CheckPersistentLogIn() " + objIOException.Message, objIOException.StackTrace, Config.WriteLog);
                }
            }
            return persistText;
        }

        private void OnSynchronizeError(object sender, SynchronizeErrorEventArgs e)
        {
            // Subscribed in Init outside read-only mode; shows the sync event's message to the
            // user.
            CommonUtil.ShowMessage(e.Message);
        }

        //event on delete expired products.
        private void DeleteExpiredProductsFromSystem(object sender, EventArgs e)
        {
            // Subscribed in Init outside read-only mode. It packs a date and the product and
            // thumbnail folders into a task and starts it on DeleteExpiredProducts with no second
            // argument.
            DeleteExpiredProductsTaskVO objTask = new DeleteExpiredProductsTaskVO();
            // Takes the date from ServiceManager.GetServerDate instead of the local clock.
            objTask.SystemDate = ServiceManager.Instance.GetServerDate();
            objTask.ProductPath = Config.ProductLocalFilePath;
            objTask.ThumbnailPath = Config.GridThumbnailPath;

            DeleteExpiredProducts.Instance.StartTask(objTask, null);
        }

        //Clear old data of Student app.webdata folder
        //new data is popoulated in My-Products folder
        private void ClearOldContentData()
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(Config.EvraNexContent);

                if (directory.Exists)
                {
                    // Top-level files are deleted one by one so each failure is logged separately.
                    // The recursive directory delete then removes subfolders; if a file is still
                    // there, it throws and the outer catch logs it.
                    FileInfo[] files = directory.GetFiles();

                    foreach (FileInfo file in files)
                    {
                        try
                        {
                            File.Delete(file.FullName);
                        }
                        catch (Exception ex)
                        {
                            HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: ClearOldContentDataInnerCatch() " + ex.Message, ex.StackTrace, Config.WriteLog);
                        }
                    }
                    directory.Delete(true);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "MainViewModel :: ClearOldContentData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Displays the message with all the products whose resources are locked.
        /// </summary>
        /// <param name="lstAppNames">List of products whose resources are locked.</param>
        public void ShowProductResourcesLockedMessage(List<string> lstAppNames)
        {
            // Example: for ["A","B"] the text is the localized heading, a blank line, then "1. A"
            // and "2. B" on their own lines. An empty list shows only the heading.
            StringBuilder msgBuilder = new StringBuilder();
            msgBuilder.Append(CommonUtil.GetActualText("PRODUCTS_RESOURCES_LOCKED"));
            msgBuilder.Append(Environment.NewLine);
            int count = 0;
            foreach (string name in lstAppNames)
            {
                count++;
                msgBuilder.Append(Environment.NewLine);
                msgBuilder.Append(count);
                msgBuilder.Append(". ");
                msgBuilder.Append(name);
            }
            CommonUtil.ShowMessage(msgBuilder.ToString());
        }

        public void LoadHelpBook()
        {
            try
            {
                //add help book in home screen
                Product objElement = new Product
                {
                    ID = "help",
                    Name = " Help",
                    // The library's search reads these, the card its launch tool type, and its
                    // resource filter this; the tile stays among the class resources (the
                    // library's tab).
                    Author = string.Empty,
                    Description = string.Empty,
                    ISBN10 = string.Empty,
                    ISBN13 = string.Empty,
                    KeyWords = string.Empty,
                    LaunchToolType = string.Empty,
                    ResourceType = ResourceType.CLASS_RESOURCE,
                    ThumbnailHeight = 170,
                    ThumbnailWidth = 136,
                    IsArchivable = false,
                    IsProductExtracted = false,
                    IsDownloaded = true,
                    Type = ProductType.Help,
                    ShowReadingLevelInfo = false,
                    CollectionChangable = false

                };
                // The modified date is set 100 years after now and written in invariant culture as
                // yyyy/MM/dd HH:mm:ss.fff, so it is later than any real modification date.
                System.DateTime dateTime = System.DateTime.Now;
                dateTime = dateTime.AddYears(100);
                objElement.ModifiedDate = dateTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

                Product _objProductToAdd = objElement;

                // If Init has not set _objProductsVM, the resulting exception is caught and
                // logged, and no help tile is added.
                _objProductsVM.AddProduct(_objProductToAdd);
            }
            catch (Exception objIOException)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoadHelpBook() " + objIOException.Message, objIOException.StackTrace, Config.WriteLog);
            }
        }

        public void InitTimer()
        {
            // The timer is built on the UI thread, so its Tick also runs there. Each call creates
            // a separate one-shot timer that fires once after 40 seconds.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(TimerEvent);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 40);
                dispatcherTimer.Start();

            }));
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            // Stopping the timer and detaching the handler make it fire only once. Removing a new
            // delegate for the same method detaches the one added in InitTimer.
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= new EventHandler(TimerEvent);

            DoSomeThingWithInternet();
        }

        private void DoSomeThingWithInternet()
        {
            // Both updates run only when IsNetworkAvailable finds a usable interface; otherwise
            // nothing is retried here.
            if (IsNetworkAvailable())
            {
                FiltersViewModel.Instance.UpdateFiltersToServerFromLibraryView();
                ProductsViewModel.Instance.UpdateOfflineUpdatedExploreProduct();
            }
        }
		
		/// <summary>
		/// Passing 0 accepts any interface speed.
		/// </summary>
		public static bool IsNetworkAvailable() { return IsNetworkAvailable(0); }

        /// <summary>
        /// Returns true at the first interface that passes every filter below. The system-wide
        /// check first returns false when no network connection exists at all.
        /// </summary>
        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // discard because of standard reasons
                if ((ni.OperationalStatus != OperationalStatus.Up) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel))
                    continue;

                // this allow to filter modems, serial, etc.
                if (ni.Speed < minimumSpeed)
                    continue;

                // discard virtual cards (virtual box, virtual pc, etc.)
                if ((ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0))
                    continue;

                // discard "Microsoft Loopback Adapter", it will not show as NetworkInterfaceType.Loopback but as Ethernet Card.
                if (ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    continue;

                // Example: with minimumSpeed 10000000, an up Ethernet card reporting 1000000 bits
                // per second is skipped, while one reporting 100000000 returns true.
                return true;
            }
            // Reached when every interface was down, loopback, tunnel, virtual, the loopback
            // adapter or too slow.
            return false;
        }

        #endregion
    }
}
