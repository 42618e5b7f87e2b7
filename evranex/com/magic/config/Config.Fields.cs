using csecure.com.security;
using evranex.com.magic.enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Xml.Serialization;

namespace evranex.com.magic.config
{
    public static partial class Config
    {
        private static string _strApplicationPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        private static bool _isUwpApp = false;
        private static string _strTenantConfigURL = "services/configuration/getDeviceConfigAppInfo.json?appId=[APP_ID]";
        private static string _strServer = "";
        private static string _strStaticContentServer = "";
        private static string _strNucleiServer = "";
        private static string _strAppName = "LANLARIA Press Trove";
        private static string _strConsumerKey = "";
        private static string _strDeviceType = "desktop";
        private static int _iWriteLog = 1;
        private static int _iImageDownloadPacketSize = 20;
        private static int _iProductMetadataChunkSize = 50;
        private static bool _bGradeFilterAvailable = true;
        private static bool _bSubjectFilterAvailable = true;
        private static bool _bDownloadedFilterAvailable = true;
        private static bool _bProductTypeFilterAvailable = true;
        private static bool _bShowExternalResourcesFilterButton = true;
        private static bool _bAuthorSortVisible = true;
        private static bool _bShowAboutBox = true;
        private static bool _bShowTermsOfUse = false;
        private static bool _bShowSupport = true;
        private static bool _bShowSync = true;
        private static bool _bShowForgotPassword = true;
        private static bool _bAppUpgradeAvailable = true;
        private static bool _bGG4LLogInVisibility = false;
        private static bool _bPluralLogInVisibility = false;
        private static bool _bCopyrightVisibility = false;
        private static bool _bSAMLSSOLogInVisibility = true;
        private static bool _bKnimbusLtiSSOLogInVisibility = false;

        // Nuclie: Admins/teacher can download bundles for students/learners

        private static bool _bNucleiBundleDownloadLearner = true;
        private static bool _bNucleiBundleDownloadIndLearner = true;
        private static bool _bNucleiBundleDownloadSchoolAdmin = false;
        private static bool _bNucleiBundleDownloadSuperPublisher = false;
        private static bool _bNucleiBundleDownloadSuperAdmin = false;
        private static bool _bNucleiBundleDownloadCustomerCare = false;
        private static bool _bNucleiBundleDownloadContenntAuthor = false;
        private static bool _bNucleiBundleDownloadReportViewer = false;
        private static bool _bNucleiBundleDownloadPublisher = false;
        private static bool _bNucleiBundleDownloadMagicSuperAdmin = false;
        private static bool _bNucleiBundleDownloadIndUser = false;
        private static bool _bNucleiBundleDownloadIndTeacher = true;
        private static bool _bNucleiBundleDownloadEcomUser = false;
        private static bool _bNucleiBundleDownloadTeacher = true;
        private static bool _bNucleiBundleDownloadDistrictAdmin = false;

        //End
        private static bool _bUserNameEmailIdTitleVisibility = false;
        private static bool _bAnalyticsButtonVisibilityLearner = true;
        private static bool _bAnalyticsButtonVisibilityIndLearner = true;
        private static bool _bAnalyticsButtonVisibilitySchoolAdmin = true;
        private static bool _bAnalyticsButtonVisibilitySuperPublisher = false;
        private static bool _bAnalyticsButtonVisibilitySuperAdmin = true;
        private static bool _bAnalyticsButtonVisibilityCustomerCare = false;
        private static bool _bAnalyticsButtonVisibilityContenntAuthor = false;
        private static bool _bAnalyticsButtonVisibilityReportViewer = false;
        private static bool _bAnalyticsButtonVisibilityPublisher = false;
        private static bool _bAnalyticsButtonVisibilityParent = false;
        private static bool _bAnalyticsButtonVisibilityMagicSuperAdmin = false;
        private static bool _bAnalyticsButtonVisibilityIndUser = true;
        private static bool _bAnalyticsButtonVisibilityIndTeacher = true;
        private static bool _bAnalyticsButtonVisibilityEcomUser = true;
        private static bool _bAnalyticsButtonVisibilityTeacher = true;
        private static bool _bAnalyticsButtonVisibilityDistrictAdmin = true;
        private static bool _bChildWindowFullScreenMode = true;
        private static bool _bAllowDynamicReaderConfig = true;
        private static bool _bTitleAuthorVisbility = true;
        public static string Locale { get; set; } = string.Empty;
        public static bool ShowRedeemBox { get; set; } = true;
        public static bool ShowZendeskSupport { get; set; } = true;
        public static bool AllowGetWhiteListURLS { get; set; } = true;
        public static string ExploreCurrentTab { get; set; } = "explore";

        public static string SubTab { get; set; } = "all";

        public static string PDFTronLayoutMode { get; set; } = "single";
        private static SortType _stDefaultSortType = SortType.TITLE;
        // By default, the security type will be repository
        private static SecurityType _objSecurityType = SecurityType.REPOSITORY;
        private static bool _allowLearnerToArchive = true;
        private static bool _allowIndLearnerToArchive = true;
        private static bool _allowIndUserToArchive = true;
        private static string _strKeaTenantName = string.Empty;
        private static string _strKeaTenantUrl = string.Empty;
        private static string _strKeaTenantID = string.Empty;
        private static string _strStudentPortalURLBase = "launchpad";
        private static string _strAssignmentSuffix = "dashboard/homework/homeworkpending";
        private static string _strAssessmentSuffix = "dashboard/assessment/assessmentpending";


        // Explore Backend Services
        private static string _strExploreServicePrimaryDomain = string.Empty;

        // Number of products fetched per call for explore tab
        private static int _productsLimitPerExploreCall = 10;

        #region getters and setters

        #region Public Properties
        private static string lrsEndPoint = "http://lrs-staging.publisher.example/data/xAPI";
        private static string lrsUsername = "<LRS_USERNAME>";
        private static string lrsPwd = "<LRS_PASSWORD>";
        private static string tincanObjectDomain = "http://publisher.example/xapi/activity/ACT/";
        private static string tincanVerbDomain = "http://publisher.example/xapi/";
        public static String localHelpUrl = "https://static.publisher.example/help/devicehelp.html";
        public static bool isLocalHelpVisible = false;

        #endregion Public Properties

        //Image path for login
        private static string _strLoginBg4By3 = "/resources/images/LoginScreenBg4By3.jpg";

        private static string _strLoginBg16By9 = "/resources/images/LoginScreenBg16By9.jpg";

        private static string _strFavIcon = "/resources/images/favicon.ico";

        private static string _strEvraNexResourcesPath = Environment.GetFolderPath
                                                              (Environment.SpecialFolder.CommonDocuments)
                                                              + "\\" + _strAppName;

        #region Private Fields

        //XR specific details
        private static string _strGridThumbnailPath = _strEvraNexResourcesPath + "\\resources\\productThumbnails\\";
        #endregion Private Fields


        #region Public

        //Database path
        private static string _strDatabasePath = _strEvraNexResourcesPath + "\\resources\\db\\db.sqlite";

        // Database backup path
        private static string _strDatabaseBackupPath = _strEvraNexResourcesPath + "\\resources\\db\\db_BackUp.sqlite";

        //Product file path
        private static string _strProductLocalFilePath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\content\\en\\";

        //Product unzip path
        private static string _strProductUnzipPath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\content\\en\\";

        //Archive File path
        private static string _strArchiveFilePath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\content\\en";

        //Default path for Xr
        private static string _strXrPath = _strEvraNexResourcesPath + "\\resources\\xulrunner";

        //Default path for CefSharp
        private static string _strCefSharpPath = _strEvraNexResourcesPath + "\\resources\\dll\\";

        //Default path for the product
        private static string _strProductSessionDataPath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\content\\en\\";

        //Default Path for the Reader
        private static string _strReaderDirectory = _strEvraNexResourcesPath + "\\resources\\ClassicReader\\index.html";

        // Special path to launch new MReader (which is not in Config folder)
        private static string _str_mReadDirectory = _strEvraNexResourcesPath + "\\resources\\downloadedData\\sapphire\\web\\build\\index.html#/reader";

        //Path for Help Reader
        private static string _strHelpReaderDirectory = _strEvraNexResourcesPath + "\\resources\\downloadedData\\help\\index.html";

        //Default path for the config file and for log writing
        private static string _strConfigFilePath = _strEvraNexResourcesPath + "\\resources\\xmls\\Config.xml";
        private static string _strLogFilePath = _strEvraNexResourcesPath + "\\Log.txt";

        //Default path for the Sapphire Log file
        private static string _strSapphireLogFilePath = _strEvraNexResourcesPath + "\\SapphireLog.txt";

        // Path for audio player
        private static string _strAudioPlayerPath = _strEvraNexResourcesPath + "\\resources\\managers\\audioPlayer\\audio.html";

        //PDFTron AudioConverter Path for the audio player
        private static string _strAudioConverterPath = _strEvraNexResourcesPath + "\\resources\\managers\\audioPlayer\\";

        // Path for Assignment Viewer
        private static string _strAssignmentViewerPathLocation = _strEvraNexResourcesPath + "\\resources\\managers\\assignments\\";

        //Path for saving Attachments in Assignment Ribbon
        private static string _strAttachmentData = _strEvraNexResourcesPath + "\\resources\\attachmentData\\";

        //Path for logging the content server.
        private static string _strLANContentServerFilePath = _strEvraNexResourcesPath + "\\resources\\LANContentServer.txt";

        //Path for white listed URLS fetched from EvraNex server.
        private static string _strWhiteListPath = _strEvraNexResourcesPath + "\\resources\\WhiteListURL.txt";

        //Path for Tenant Information Details
        private static string _strTenantInfo = _strEvraNexResourcesPath + "\\resources\\TenantInfo.json";

        //Path for Tenant UI Settings
        private static string _strTenantUISettings = _strEvraNexResourcesPath + "\\resources\\TenantUISettings.json";

        // Reader bundle directories
        private static string _strMreadReaderDirectory = _strEvraNexResourcesPath + "\\resources\\downloadedData\\sapphire";
        private static string _strTCMReaderDirectory = _strEvraNexResourcesPath + "\\resources\\ClassicReader";

        //Storing content data to xml
        private static string _strEvraNexContent = _strEvraNexResourcesPath + "\\resources\\mbCnt";

        private static string _strUserProfileImage = _strEvraNexResourcesPath + "\\resources\\mbCnt\\UserProfileImage";

        //Loader progress icon
        private static string _strLoaderIcon = _strEvraNexResourcesPath + "\\resources\\images\\loader.gif";

        //Local user persistent log in details to enable switching the users without signing in each time
        private static string _strPersistentLogIn = _strEvraNexResourcesPath + "\\resources\\\\PersistentLogIn.xml";

        //Localization file path for language support
        private static string _strLocalizationFilePath = _strEvraNexResourcesPath + "\\resources\\\\localization.json";

        //Profile Image path for signed in user
        private static string _strProfileImagePath = _strEvraNexResourcesPath + "\\resources\\" + Environment.UserName.Replace(".", "_") + "\\ProfileImage.png";

        //URL Error path for showing up error while network is off.
        private static string _strURLErrorPath = _strEvraNexResourcesPath + "\\resources\\managers\\error\\URLError.html";

        //Teacher Profile Image path
        private static string _strTeacherProfileImagePath = _strEvraNexResourcesPath + "\\resources\\" + Environment.UserName.Replace(".", "_") + "\\TeacherProfileImage\\";

        //Filter details can be used while moving from Tab to Another Tab
        private static string _strFilterInfo = _strEvraNexResourcesPath + "\\resources\\\\FilterInfo.dat";

        //Sync Time will be storing sync time which will be used for resume sync if unexpected termination happens
        private static string _strSyncTimeFilePath = _strEvraNexResourcesPath + "\\resources\\\\SyncTime.dat";

        private static string _strSupportFilePath = _strEvraNexResourcesPath + "\\resources\\html\\support-page.html";
        private static string _strSupportFileTemplatePath = _strEvraNexResourcesPath + "\\resources\\html\\support-page_template.html";

        //Magic Content Local path
        private static string _strLocalContentPath = "C:\\Intel\\Study\\Cache\\books";

        // User Resource Cache Path
        private static string _strUserResourcePath = _strEvraNexResourcesPath + "\\resources\\" + Environment.UserName.Replace(".", "_");

        //Dynamic Help Location path
        private static string _strDynamicHelpPath = _strEvraNexResourcesPath + "\\resources\\html\\help-page.html";

        //Use the location of zendesk html path for zendesk service
        private static string _strZendeskHelpPath = _strEvraNexResourcesPath + "\\resources\\html\\zendesk-help-page.html";

        //Path for downloading helpReader bundle
        public static string _str_saffirepath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\sapphire\\";
        public static string _str_readerpath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\reader.zip";
        public static string _str_opath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\";

        //Path for local folder for loading Course Tin Can js
        private static string _strCourseTinCanPath = _strEvraNexResourcesPath + "\\resources\\managers\\TinCan_Wrapper\\TinCanindex.html";

        // Path for local gdpr settings html page notice
        private static string _strGdprHtmlPath = _strEvraNexResourcesPath + "\\resources\\html\\gdpr\\gdpr.html";

        public static bool LocalizationFileExist { get; private set; } = File.Exists(LocalizationFilePath);

        #endregion Public

        #endregion getters and setters
    }
}
