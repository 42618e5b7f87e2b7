using System;
using System.Security.Cryptography.X509Certificates;

namespace evranex.com.magic.constants
{
    /// <summary>
    /// This class defines all the constant properties & values, which can be used across the project
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// Every member below is a const, so C# copies its value into each assembly that reads it
        /// at compile time. After changing a value, rebuild those assemblies too, or they keep the
        /// old text.
        /// </summary>
        public const string GOOGLE_URL = "http://google.com";

        /// <summary>
        /// This is a lower-case key name, unlike the PascalCase member name. Lookups must use this
        /// exact string, not the member name.
        /// </summary>
        public const string DomainServer = "domainserver";

        /// <summary>
        /// As with DomainServer, the stored key is the lower-case string, not the member name.
        /// </summary>
        public const string CompanyName = "companyname";


        /// <summary>
        /// Fixed absolute path to the Windows touch keyboard executable. It resolves only when
        /// Windows is on C: with the default Program Files folder. The doubled backslashes are C#
        /// escapes for single ones.
        /// </summary>
        public const string KEYBOARD_PATH = "C:\\Program Files\\Common Files\\Microsoft Shared\\ink\\TabTip.exe";

        /// <summary>
        /// The powered by evranex link
        /// </summary>
        public const string POWERED_BY_EVRANEX_LINK = "https://www.product-home.example";

        /// <summary>
        /// The am
        /// </summary>
        public const string AM = "AM";

        /// <summary>
        /// The p m
        /// </summary>
        public const string PM = "PM";

        /// <summary>
        /// Supporting file formates
        /// </summary>
        public const string MOV = "mov";

        /// <summary>
        /// Extensions are kept lower-case and without the leading dot. Path.GetExtension returns
        /// the dot and the file's own casing, for example ".MP4", so trim the dot and compare
        /// ignoring case.
        /// </summary>
        public const string MP4 = "mp4";

        public const string WMV = "wmv";

        public const string MPEG = "mpeg";

        public const string AVI = "avi";

        public const string JPG = "jpg";

        /// <summary>
        /// Both jpg and jpeg spellings are listed, so a check for JPEG images has to accept either
        /// one.
        /// </summary>
        public const string JPEG = "jpeg";

        public const string PNG = "png";

        public const string BMP = "bmp";

        public const string MP3 = "mp3";

        public const string WAV = "wav";

        public const string ZIP = "zip";

        public const string PDF = "pdf";

        public const string DOC = "doc";

        /// <summary>
        /// docx starts with doc, and xlsx starts with xls. An equality test keeps them apart; a
        /// StartsWith test does not.
        /// </summary>
        public const string DOCX = "docx";

        public const string XLS = "xls";

        public const string XLSX = "xlsx";

        public const string OGG = "ogg";

        public const string XML = "xml";

        public const string HTML = "html";

        /// <summary>
        /// As with jpg and jpeg, html and htm are two extensions for one kind of file, so test
        /// both.
        /// </summary>
        public const string HTM = "htm";

        public const string PPT = "ppt";

        /// <summary>
        /// ppt, pptx and pps share a prefix, so compare whole extensions. "pptx".StartsWith("ppt")
        /// is true.
        /// </summary>
        public const string PPTX = "pptx";

        public const string PPS = "pps";

        public const string TXT = "txt";

        public const string RTF = "rtf";

        public const string POT = "pot";

        public const string RTX = "rtx";

        public const string DOT = "dot";

        public const string DAT = "dat";

        /// <summary>
        /// supported mime types
        /// </summary>
        public const string MIME_TYPE_VIDEO_QUICK_TIME = "video/quicktime";

        /// <summary>
        /// Media types are case-insensitive by standard, so compare these ignoring case. The
        /// constants themselves are all lower-case.
        /// </summary>
        public const string MIME_TYPE_VIDEO_MP4 = "video/mp4v-es";

        /// <summary>
        /// MPEG video and MPEG audio share the subtype mpeg. Only the part before the slash tells
        /// them apart.
        /// </summary>
        public const string MIME_TYPE_VIDEO_MPEG = "video/mpeg";

        public const string MIME_TYPE_AUDIO_MPEG = "audio/mpeg";

        public const string MIME_TYPE_AUDIO_WAV = "audio/wav";

        public const string MIME_TYPE_XLS = "application/vnd.ms-excel";

        /// <summary>
        /// The XLSX and DOCX types share the long application/vnd.openxmlformats-officedocument
        /// prefix, so compare whole strings.
        /// </summary>
        public const string MIME_TYPE_XLSX = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        public const string MIME_TYPE_DOC = "application/msword";

        public const string MIME_TYPE_DOCX = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

        public const string MIME_TYPE_PDF = "application/pdf";

        ///Windows Versions
        public const string WIN_95 = "95";

        /// <summary>
        /// The version texts overlap, since "98SE" contains "98". A substring or prefix test must
        /// try WIN_98_SE before WIN_98, or every 98SE system reads as 98.
        /// </summary>
        public const string WIN_98_SE = "98SE";

        public const string WIN_98 = "98";

        public const string WIN_ME = "Me";

        /// <summary>
        /// The value contains a space and a dot, so compare it as a whole string, not as a number.
        /// </summary>
        public const string WIN_NT_3_DOT_51 = "NT 3.51";

        public const string WIN_NT_4_Dot_0 = "NT 4.0";

        public const string WIN_NT_2000 = "2000";

        public const string WIN_XP = "XP";

        public const string WIN_VISTA = "Vista";

        /// <summary>
        /// This is a single character, so a substring test for it succeeds on any longer text that
        /// contains a 7. Prefer an exact match.
        /// </summary>
        public const string WIN_7 = "7";

        /////Configuration Keys

        /// <summary>
        /// The resource button visibility
        /// </summary>
        public const string RESOURCE_BUTTON_VISIBILITY = "resoruce_button_visibility";

        /// <summary>
        /// The analytics button visibility
        /// </summary>
        public const string ANALYTICS_BUTTON_VISIBILITY = "analytics_button_visibility";

        /// <summary>
        /// Shows user name/email id/Title in the tool bar page.
        /// </summary>
        public const string USER_NAME_EMAIL_ID_TITLE_VISIBILITY = "user_name_email_id_title_visibility";
        
        /// <summary>
        /// The nuclei bundle download
        /// </summary>
        public const string NUCLEI_BUNDLE_DOWNLOAD = "nuclei_bundle_download";

        /// <summary>
        /// The header user profile image
        /// </summary>
        public const string HEADER_USER_PROFILE_IMAGE = "header_user_profile_image";

        /// <summary>
        /// The clever log in visibility
        /// </summary>
        public const string CLEVER_LOG_IN_VISIBILITY = "clever_log_in_visibility";

        /// <summary>
        /// The app upgrade available
        /// </summary>
        public const string APP_UPGRADE_AVAILABLE = "app_upgrade_available";

        /// <summary>
        /// Languages in key value pair
        /// </summary>
        public const string AREBIC_LANGUAGE_VISIBILITY = "arebic_language_visibility";

        /// <summary>
        /// The chinese language visibility
        /// </summary>
        public const string CHINESE_LANGUAGE_VISIBILITY = "chinese_language_visibility";

        /// <summary>
        /// The dutch language visibility
        /// </summary>
        public const string DUTCH_LANGUAGE_VISIBILITY = "dutch_language_visibility";

        /// <summary>
        /// The english us language visibility
        /// </summary>
        public const string ENGLISH_US_LANGUAGE_VISIBILITY = "english_us_language_visibility";

        /// <summary>
        /// The french language visibility
        /// </summary>
        public const string FRENCH_LANGUAGE_VISIBILITY = "french_language_visibility";

        /// <summary>
        /// The german language visibility
        /// </summary>
        public const string GERMAN_LANGUAGE_VISIBILITY = "german_language_visibility";

        /// <summary>
        /// The hindi language visibility
        /// </summary>
        public const string HINDI_LANGUAGE_VISIBILITY = "hindi_language_visibility";

        /// <summary>
        /// The italian language visibility
        /// </summary>
        public const string ITALIAN_LANGUAGE_VISIBILITY = "italian_language_visibility";

        /// <summary>
        /// The japanese language visibility
        /// </summary>
        public const string JAPANESE_LANGUAGE_VISIBILITY = "japanese_language_visibility";

        /// <summary>
        /// The korean language visibility
        /// </summary>
        public const string KOREAN_LANGUAGE_VISIBILITY = "korean_language_visibility";

        /// <summary>
        /// The spanish language visibility
        /// </summary>
        public const string SPANISH_LANGUAGE_VISIBILITY = "spanish_language_visibility";

        /// <summary>
        /// The urdu language visibility
        /// </summary>
        public const string URDU_LANGUAGE_VISIBILITY = "urdu_language_visibility";

        /// <summary>
        /// The multi languge visibility
        /// </summary>
        public const string MULTI_LANGUGAE_VISIBILITY = "multi_language_visibility";

        /// <summary>
        /// The product metadata chunk size
        /// </summary>
        public const string PRODUCT_METADATA_CHUNK_SIZE = "productmetadatachunksize";

        /// <summary>
        /// The assessment button visibility
        /// </summary>
        public const string ASSESSMENT_BUTTON_VISIBILITY = "assessmentbuttonvisibility";

        /// <summary>
        /// The assignment button visibility
        /// </summary>
        public const string ASSIGNMENT_BUTTON_VISIBILITY = "assignmentbuttonvisibility";

        /// <summary>
        /// The content update notification
        /// </summary>
        public const string CONTENT_UPDATE_NOTIFICATION = "contentupdatenotification";

        /// <summary>
        /// The sync product resources
        /// </summary>
        public const string SYNC_PRODUCT_RESOURCES = "syncproductresources";

        /// <summary>
        /// The sync product resources teacher submission
        /// </summary>
        public const string SYNC_PRODUCT_RESOURCES_TEACHER_SUBMISSION = "syncproductresourcesteachersubmission";

        /// <summary>
        /// The show external resources filter button visibility
        /// </summary>
        public const string SHOW_EXTERNAL_RESOURCES_FILTER_BUTTON_VISIBILITY = "showexternalresources";

        /// <summary>
        /// The show forgot password
        /// </summary>
        public const string SHOW_FORGOT_PASSWORD = "showforgotpassword";

        /// <summary>
        /// The show register new user
        /// </summary>
        public const string SHOW_REGISTER_NEW_USER = "showregisternewuser";

        /// <summary>
        /// The show sync
        /// </summary>
        public const string SHOW_SYNC = "showsync";

        /// <summary>
        /// The show product order
        /// </summary>
        public const string SHOW_PRODUCT_ORDER = "showproductorder";

        /// <summary>
        /// The show about box
        /// </summary>
        public const string SHOW_ABOUT_BOX = "showabout";

        /// <summary>
        /// The show privacy policy
        /// </summary>
        public const string SHOW_PRIVACY_POLICY = "showprivacypolicy";

        /// <summary>
        /// The server URL
        /// </summary>
        public const string SERVER_URL = "serverurl";

        /// <summary>
        /// The static content server URL
        /// </summary>
        public const string STATIC_CONTENT_SERVER_URL = "staticcontentserverurl";

        /// <summary>
        /// The nuclei server URL
        /// </summary>
        public const string NUCLEI_SERVER_URL = "nuclei_server_url";

        /// <summary>
        /// The application ID
        /// </summary>
        public const string APP_ID = "appid";

        /// <summary>
        /// The create log
        /// </summary>
        public const string CREATE_LOG = "createlog";

        /// <summary>
        /// The application name
        /// </summary>
        public const string APP_NAME = "appname";

        /// <summary>
        /// The support mail
        /// </summary>
        public const string SUPPORT_MAIL = "supportmail";

        /// <summary>
        /// The filter visibility
        /// </summary>
        public const string FILTER_VISIBILITY = "filtersvisibilty";

        /// <summary>
        /// The sortings visibility
        /// </summary>
        public const string SORTINGS_VISIBILITY = "sortingsvisibilty";

        /// <summary>
        /// The settings visibility
        /// </summary>
        public const string SETTINGS_VISIBILITY = "settingsvisibilty";

        /// <summary>
        /// The grade filters visibility
        /// </summary>
        public const string GRADE_FILTERS_VISIBILITY = "gradefiltersvisibilty";

        /// <summary>
        /// The subject filters visibility
        /// </summary>
        public const string SUBJECT_FILTERS_VISIBILITY = "subjectfiltersvisibilty";

        /// <summary>
        /// The product type filters visibility
        /// </summary>
        public const string PRODUCT_TYPE_FILTERS_VISIBILITY = "producttypefiltersvisibilty";

        /// <summary>
        /// The download filters visibility
        /// </summary>
        public const string DOWNLOAD_FILTERS_VISIBILITY = "downloadfiltersvisibilty";

        /// <summary>
        /// The left view visibility
        /// </summary>
        public const string LEFT_VIEW_VISIBILITY = "leftviewvisibilty";

        /// <summary>
        /// The notifications visibility
        /// </summary>
        public const string NOTIFICATIONS_VISIBILITY = "notificationsvisibilty";

        /// <summary>
        /// The log in view visibility
        /// </summary>
        public const string LOG_IN_VIEW_VISIBILITY = "loginviewvisibilty";

        /// <summary>
        /// The read only mode
        /// </summary>
        public const string READ_ONLY_MODE = "readonlymode";

        /// <summary>
        /// The search visibility
        /// </summary>
        public const string SEARCH_VISIBILITY = "searchvisibilty";
        
        /// <summary>
        /// The go to admin visibility
        /// </summary>
        public const string GO_TO_ADMIN_VISIBILITY = "gotoadminvisibilty";

        /// <summary>
        /// The recent sort visibility
        /// </summary>
        public const string RECENT_SORT_VISIBILITY = "recentsortvisibilty";
        
        /// <summary>
        /// The title sort visibility
        /// </summary>
        public const string TITLE_SORT_VISIBILITY = "titlesortvisibilty";

        /// <summary>
        /// The lexile sort visibility
        /// </summary>
        public const string LEXILE_SORT_VISIBILITY = "lexilesortvisibilty";

        /// <summary>
        /// The ink pad visibility
        /// </summary>
        public const string INK_PAD_VISIBILITY = "inkpadvisibilty";
             
        /// <summary>
        /// The reader off line
        /// </summary>
        public const string READER_OFF_LINE = "readeroffline";

        /// <summary>
        /// The analitics data capture
        /// </summary>
        public const string ANALITICS_DATA_CAPTURE = "analyticsdatacapture";


        /// <summary>
        /// Activity verbs
        /// </summary>
        public const string LOCALE = "locale";

        /// <summary>
        /// The application
        /// </summary>
        public const string APPLICATION = "application";

        /// <summary>
        /// The log in
        /// </summary>
        public const string LOG_IN = "login";

        /// <summary>
        /// The log out
        /// </summary>
        public const string LOG_OUT = "logout";

        /// <summary>
        /// The individual
        /// </summary>
        public const string INDIVIDUAL = "individual";

        /// <summary>
        /// The blog
        /// </summary>
        public const string BLOG = "blog";

        /// <summary>
        /// The download
        /// </summary>
        public const string DOWNLOAD = "download";

        /// <summary>
        /// The downloaded
        /// </summary>
        public const string DOWNLOADED = "downloaded";

        /// <summary>
        /// The undownload
        /// </summary>
        public const string UNDOWNLOAD = "undownload";

        /// <summary>
        /// The undownloaded
        /// </summary>
        public const string UNDOWNLOADED = "undownloaded";

        /// <summary>
        /// The pending donwload
        /// </summary>
        public const string PENDING_DONWLOAD = "pendingdownload";

        /// <summary>
        /// The submitted
        /// </summary>
        public const string SUBMITTED = "submitted";

        /// <summary>
        /// The undefined
        /// </summary>
        public const string UNDEFINED = "undefined";

        /// <summary>
        /// The false
        /// </summary>
        public const string FALSE = "false";

        /// <summary>
        /// The true
        /// </summary>
        public const string TRUE = "true";

        /// <summary>
        /// The draft
        /// </summary>
        public const string DRAFT = "draft";

        /// <summary>
        /// The evaluated
        /// </summary>
        public const string EVALUATED = "evaluated";

        /// <summary>
        /// The homework
        /// </summary>
        public const string HOMEWORK = "homework";

        /// <summary>
        /// The assignment
        /// </summary>
        public const string ASSIGNMENT = "assignment";

        /// <summary>
        /// The assignment v2
        /// </summary>
        public const string ASSIGNMENTV2 = "assignmentv2";

        /// <summary>
        /// The assessment
        /// </summary>
        public const string ASSESSMENT = "assessment";

        /// <summary>
        /// The calendar
        /// </summary>
        public const string CALENDAR = "calendar";

        /// <summary>
        /// The collaboration
        /// </summary>
        public const string COLLABORATION = "collaboration";

        /// <summary>
        /// The inkpad
        /// </summary>
        public const string INKPAD = "inkpad";

        /// <summary>
        /// The content
        /// </summary>
        public const string CONTENT = "content";

        /// <summary>
        /// The product
        /// </summary>
        public const string PRODUCT = "product";

        /// <summary>
        /// The products
        /// </summary>
        public const string PRODUCTS = "products";

        /// <summary>
        /// The tenant
        /// </summary>
        public const string TENANT = "tenant";
        
        /// <summary>
        /// The bulkproduct
        /// </summary>
        public const string BULKPRODUCT = "bulkproduct";


        /// <summary>
        /// The updated collaboration
        /// </summary>
        public const string UPDATED_COLLABORATION = "updated_collaboration";

        /// <summary>
        /// The created collaboration
        /// </summary>
        public const string CREATED_COLLABORATION = "created_collaboration";

        /// <summary>
        /// The share collaboration
        /// </summary>
        public const string SHARE_COLLABORATION = "share_collaboration";

        /// <summary>
        /// The shared collaboration
        /// </summary>
        public const string SHARED_COLLABORATION = "shared_collaboration";

        /// <summary>
        /// The deleted collaboration
        /// </summary>
        public const string DELETED_COLLABORATION = "deleted_collaboration";


        /// <summary>
        /// The added image
        /// </summary>
        public const string ADDED_IMAGE = "added_image";

        /// <summary>
        /// The added audio
        /// </summary>
        public const string ADDED_AUDIO = "added_audio";

        /// <summary>
        /// The added video
        /// </summary>
        public const string ADDED_VIDEO = "added_video";

        /// <summary>
        /// The added you tube
        /// </summary>
        public const string ADDED_YOU_TUBE = "added_youtube";

        /// <summary>
        /// The added comment
        /// </summary>
        public const string ADDED_COMMENT = "added_comment";

        /// <summary>
        /// The updated comment
        /// </summary>
        public const string UPDATED_COMMENT = "updated_comment";

        /// <summary>
        /// The deleted comment
        /// </summary>
        public const string DELETED_COMMENT = "deleted_comment";
        

        /// <summary>
        /// The edit assignment
        /// </summary>
        public const string EDIT_ASSIGNMENT = "edit-assignment";

        /// <summary>
        /// The create assignment
        /// </summary>
        public const string CREATE_ASSIGNMENT = "create-assignment";

        /// <summary>
        /// The delete assignment
        /// </summary>
        public const string DELETE_ASSIGNMENT = "delete-assignment";

        /// <summary>
        /// The evaluate assignment
        /// </summary>
        public const string EVALUATE_ASSIGNMENT = "evaluate-assignment";

        /// <summary>
        /// The feedback assignment
        /// </summary>
        public const string FEEDBACK_ASSIGNMENT = "feedback-assignment";

        /// <summary>
        /// The assign assignment
        /// </summary>
        public const string ASSIGN_ASSIGNMENT = "assign-assignment";

        /// <summary>
        /// The evaluate prompt
        /// </summary>
        public const string EVALUATE_PROMPT = "evaluate-prompt";

        /// <summary>
        /// The feedback prompt
        /// </summary>
        public const string FEEDBACK_PROMPT = "feedback-prompt";

        /// <summary>
        /// The product assign
        /// </summary>
        public const string PRODUCT_ASSIGN = "product-assign";

        /// <summary>
        /// The product unassign
        /// </summary>
        public const string PRODUCT_UNASSIGN = "product-unassign";

        /// <summary>
        /// The productexpiration
        /// </summary>
        public const string PRODUCT_EXPIRATION = "productexpiration";

        /// <summary>
        /// The feedback assessment
        /// </summary>
        public const string FEEDBACK_ASSESSMENT = "feedback-assessment";

        /// <summary>
        /// The evaluate assessment
        /// </summary>
        public const string EVALUATE_ASSESSMENT = "evaluate-assessment";

        /// <summary>
        /// The assign assessment
        /// </summary>
        public const string ASSIGN_ASSESSMENT = "assign-assessment";

        /// <summary>
        /// The delete assessment
        /// </summary>
        public const string DELETE_ASSESSMENT = "delete-assessment";

        /// <summary>
        /// The post reject
        /// </summary>
        public const string POST_REJECT = "post-reject";

        /// <summary>
        /// The post delete
        /// </summary>
        public const string POST_DELETE = "post-delete";

        /// <summary>
        /// The question
        /// </summary>
        public const string QUESTION = "question";

        /// <summary>
        /// The delete
        /// </summary>
        public const string DELETE = "delete";

        /// <summary>
        /// The update
        /// </summary>
        public const string UPDATE = "update";

        /// <summary>
        /// The assignment question
        /// </summary>
        public const string ASSIGNMENT_QUESTION = "assignmentquestion";

        /// <summary>
        /// The class
        /// </summary>
        public const string CLASS = "class";

        /// <summary>
        /// The group
        /// </summary>
        public const string GROUP = "group";

        /// <summary>
        /// The post
        /// </summary>
        public const string POST = "post";

        /// <summary>
        /// The general
        /// </summary>
        public const string GENERAL = "general";

        /// <summary>
        /// The classes
        /// </summary>
        public const string CLASSES = "classes";
               
        /// <summary>
        /// Generic constants
        /// </summary>
        public const string LEARNER_VIEW = "SCREEN_ONE";

        /// <summary>
        /// The teacher view
        /// </summary>
        public const string TEACHER_VIEW = "SCREEN_TWO";

        /// <summary>
        /// The sup admin view
        /// </summary>
        public const string SUP_ADMIN_VIEW = "SCREEN_THREE";

        /// <summary>
        /// The parent view
        /// </summary>
        public const string PARENT_VIEW = "PARENT";

        /// <summary>
        /// The teacher
        /// </summary>
        public const string TEACHER = "TEACHER";

        /// <summary>
        /// The ind teacher
        /// </summary>
        public const string IND_TEACHER = "IND_TEACHER";

        /// <summary>
        /// The ind user
        /// </summary>
        public const string IND_USER = "IND_USER";

        /// <summary>
        /// The learner
        /// </summary>
        public const string LEARNER = "LEARNER";

        /// <summary>
        /// The student
        /// </summary>
        public const string STUDENT = "STUDENT";

        /// <summary>
        /// The ind learner
        /// </summary>
        public const string IND_LEARNER = "IND_LEARNER";

        /// <summary>
        /// The school admin
        /// </summary>
        public const string SCHOOL_ADMIN = "SCHOOL_ADMIN";

        /// <summary>
        /// The sup admin
        /// </summary>
        public const string SUP_ADMIN = "SUP_ADMIN";

        /// <summary>
        /// The sup publisher
        /// </summary>
        public const string SUP_PUBLISHER = "SUP_PUBLISHER";
        
        /// <summary>
        /// The ecom USER
        /// </summary>
        public const string ECOM_USER = "ECOM_USER";
               
        /// <summary>
        /// The content author
        /// </summary>
        public const string CONTENT_AUTHOR = "CONTENT_AUTHOR";

        /// <summary>
        /// The customer care
        /// </summary>
        public const string CUSTOMER_CARE = "CUSTOMER_CARE";

        /// <summary>
        /// The report viewer
        /// </summary>
        public const string REPORT_VIEWER = "REPORT_VIEWER";

        /// <summary>
        /// The publisher
        /// </summary>
        public const string PUBLISHER = "PUBLISHER";

        /// <summary>
        /// The magic super admin
        /// </summary>
        public const string MAGIC_SUPER_ADMIN = "MAGIC_SUPER_ADMIN";

        /// <summary>
        /// The district admin
        /// </summary>
        public const string DISTRICT_ADMIN = "DISTRICT_ADMIN";

        /// <summary>
        /// The parent
        /// </summary>
        public const string PARENT = "PARENT";

        /// <summary>
        /// The no
        /// </summary>
        public const string NO = "NO";

        /// <summary>
        /// The yes
        /// </summary>
        public const string YES = "YES";
                
        /// <summary>
        /// The zipped
        /// </summary>
        public const string ZIPPED = "zipped";

        /// <summary>
        /// The unzipped
        /// </summary>
        public const string UNZIPPED = "unzipped";

        /// <summary>
        /// The unzipping
        /// </summary>
        public const string UNZIPPING = "unzipping";

        /// <summary>
        /// The archiving
        /// </summary>
        public const string ARCHIVING = "archiving";

        /// <summary>
        /// The themed
        /// </summary>
        public const string THEMED = "themed";

        /// <summary>
        /// The archive
        /// </summary>
        public const string ARCHIVE = "archive";

        /// <summary>
        /// The lock
        /// </summary>
        public const string LOCK = "lock";


        /// Product Type Strings
        public const string COURSE = "course";

        /// <summary>
        /// The word
        /// </summary>
        public const string WORD = "word";

        /// <summary>
        /// The excel
        /// </summary>
        public const string EXCEL = "excel";

        /// <summary>
        /// The power point
        /// </summary>
        public const string POWER_POINT = "power_point";

        /// <summary>
        /// The ext resource
        /// </summary>
        public const string EXT_RESOURCE = "ext_resource";

        /// <summary>
        /// The lti tool
        /// </summary>
        public const string LTI_TOOL = "lti_tool";

        /// <summary>
        /// The folder
        /// </summary>
        public const string FOLDER = "folder";

        /// <summary>
        /// The link
        /// </summary>
        public const string LINK = "link";

        /// <summary>
        /// The epub
        /// </summary>
        public const string EPUB = "epub";

        /// <summary>
        /// The ebook
        /// </summary>
        public const string EBOOK = "ebook";


        /// <summary>
        /// This value is plural, unlike the singular names around it. Lower-casing ProductType.BOOK
        /// gives "book", not this string.
        /// </summary>
        public const string BOOKS = "books";

        /// <summary>
        /// The audio
        /// </summary>
        public const string AUDIO = "audio";

        /// <summary>
        /// The video
        /// </summary>
        public const string VIDEO = "video";

        /// <summary>
        /// The game
        /// </summary>
        public const string GAME = "game";

        /// <summary>
        /// The simulation
        /// </summary>
        public const string SIMULATION = "simulation";

        /// <summary>
        /// The scorm course
        /// </summary>
        public const string SCORM_COURSE = "scorm_course";

        /// <summary>
        /// The scorm
        /// </summary>
        public const string SCORM = "scorm";


        //Recording Details Strings
        /// <summary>
        /// The play
        /// </summary>
        public const string PLAY = "play";

        /// <summary>
        /// REPLAY and PLAY differ only by a prefix. "replay".Contains("play") is true, so only an
        /// exact comparison separates them.
        /// </summary>
        public const string REPLAY = "replay";

        public const string PAUSE = "pause";


        /// <summary>
        /// The stop
        /// </summary>
        public const string STOP = "stop";

        /// <summary>
        /// The reset
        /// </summary>
        public const string RESET = "reset";

        /// <summary>
        /// The resume
        /// </summary>
        public const string RESUME = "resume";

        /// <summary>
        /// The end
        /// </summary>
        public const string END = "end";

        /// <summary>
        /// The stop current
        /// </summary>
        public const string STOP_CURRENT = "stopcurrent";

        /// <summary>
        /// The record
        /// </summary>
        public const string RECORD = "record";


        /// <summary>
        /// The VLC media player
        /// </summary>
        public const string VLC_MEDIA_PLAYER = "VLC Media Player";


        /// <summary>
        /// Same text as ProductType.WEB_LINK lower-cased, so that enum name maps to this string
        /// with ToLowerInvariant.
        /// </summary>
        public const string WEB_LINK = "web_link";

        /// <summary>
        /// This value holds capitals and a space, so no enum name produces it by lower-casing.
        /// Compare it exactly as written.
        /// </summary>
        public const string WEB_RESOURCE = "Web Resource";

        /// <summary>
        /// The language arts
        /// </summary>
        public const string LANGUAGE_ARTS = "language arts";

        /// <summary>
        /// The science
        /// </summary>
        public const string SCIENCE = "science";

        /// <summary>
        /// The general knowlendge
        /// </summary>
        public const string GENERAL_KNOWNLEDGE = "general knowledge";

        /// <summary>
        /// The social studies
        /// </summary>
        public const string SOCIAL_STUDIES = "social studies";

        /// <summary>
        /// The maths
        /// </summary>
        public const string MATH = "math";

        /// <summary>
        /// MATH, MATHS, MATHEMATIC and MATHEMATICS are four separate strings. A subject check
        /// written against only one of them misses text that uses the others.
        /// </summary>
        public const string MATHS = "maths";

        public const string MATHEMATIC = "mathematic";

        public const string MATHEMATICS = "mathematics";

        /// <summary>
        /// The health n sports
        /// </summary>
        public const string HEALT_N_SPORTS = "health & sports";

        /// <summary>
        /// Same text as ProductType.KEA_COURSE lower-cased.
        /// </summary>
        public const string KEA_COURSE = "kea_course";

        /// <summary>
        /// Localization
        /// </summary>
        public const string AR_SA = "ar-SA";

        /// <summary>
        /// The zh cn
        /// </summary>
        public const string ZH_CN = "zh-CN";

        /// <summary>
        /// The nl nl
        /// </summary>
        public const string NL_NL = "nl-NL";

        /// <summary>
        /// The de de
        /// </summary>
        public const string DE_DE = "de-DE";

        /// <summary>
        /// The hi in
        /// </summary>
        public const string HI_IN = "hi-IN";

        /// <summary>
        /// These are culture names in language-region form, accepted by CultureInfo.GetCultureInfo,
        /// which ignores case. When comparing two of them as strings, ignore case too, since casing
        /// in this group is not uniform.
        /// </summary>
        public const string IT_IT = "it-IT";

        /// <summary>
        /// The ja jp
        /// </summary>
        public const string JA_JP = "ja-JP";

        /// <summary>
        /// The ko kr
        /// </summary>
        public const string KO_KR = "ko-KR";

        /// <summary>
        /// The ur pk
        /// </summary>
        public const string UR_PK = "ur-PK";

        /// <summary>
        /// The en us
        /// </summary>
        public const string EN_US = "en-US";

        /// <summary>
        /// The fr fr
        /// </summary>
        public const string FR_FR = "fr-fr";

        /// <summary>
        /// The es es
        /// </summary>
        public const string ES_ES = "es-ES";

        /// <summary>
        /// The sq al
        /// </summary>
        public const string SQ_AL = "sq-AL";

        /// <summary>
        /// The fil ph
        /// </summary>
        public const string FIL_PH = "fil-PH";

        /// <summary>
        /// The arebic
        /// </summary>
        public const string AREBIC = "arebic";

        /// <summary>
        /// The chinese
        /// </summary>
        public const string CHINESE = "chinese";

        /// <summary>
        /// The dutch
        /// </summary>
        public const string DUTCH = "dutch";

        /// <summary>
        /// The german
        /// </summary>
        public const string GERMAN = "gernam";

        /// <summary>
        /// The hindi
        /// </summary>
        public const string HINDI = "hindi";

        /// <summary>
        /// The italian
        /// </summary>
        public const string ITALIAN = "italian";

        /// <summary>
        /// The japanese
        /// </summary>
        public const string JAPANESE = "japanese";

        /// <summary>
        /// The korean
        /// </summary>
        public const string KOREAN = "korean";

        /// <summary>
        /// The urdu
        /// </summary>
        public const string URDU = "urdu";

        /// <summary>
        /// The english
        /// </summary>
        public const string ENGLISH = "english";

        /// <summary>
        /// The english us
        /// </summary>
        public const string ENGLISH_US = "englishus";

        /// <summary>
        /// The french
        /// </summary>
        public const string FRENCH = "french";

        /// <summary>
        /// The spanish
        /// </summary>
        public const string SPANISH = "spanish";

        /// <summary>
        /// The albanian
        /// </summary>
        public const string ALBANIAN = "albanian";

        /// <summary>
        /// The filipino
        /// </summary>
        public const string FILIPINO = "filipino";       

        /// <summary>
        /// The HTTP
        /// </summary>
        public const string HTTP = "http://";

        /// <summary>
        /// The HTTPS
        /// </summary>
        public const string HTTPS = "https://";

        /// <summary>
        /// The mail to
        /// </summary>
        public const string MAIL_TO = "mailto:";

        /// <summary>
        /// The file uri ///
        /// </summary>
        public const string FILE = "file:///";

        /// <summary>
        /// The double backslash
        /// </summary>
        public const string DOUBLE_BACKSLASH = "\\";

        /// <summary>
        /// The forward slash
        /// </summary>
        public const string FORWARD_SLASH = "/";

        /// <summary>
        /// The cod
        /// </summary>
        public const string COD = "COD";


        /// <summary>
        /// The ethernet
        /// </summary>
        public const string ETHERNET = "ethernet";

        /// <summary>
        /// The sapphire
        /// </summary>
        public const string SAPPHIRE = "sapphire";

        /// <summary>
        /// The synchronize
        /// </summary>
        public const string SYNC = "sync";

        /// <summary>
        /// The reader configuration json file name
        /// </summary>
        public const string READER_CONFIG_JSON_FILE_NAME = "ReaderConfig.json";


        /// <summary>
        /// Assignment Views
        /// </summary>
        public const string PENDING_ASSIGNMENT = "pending";

        /// <summary>
        /// The submitted assignment
        /// </summary>
        public const string SUBMITTED_ASSIGNMENT = "submitted";

        /// <summary>
        /// The graded assignment
        /// </summary>
        public const string GRADED_ASSIGNMENT = "graded";

        /// <summary>
        /// Assessment Views
        /// </summary>
        public const string NEW_ASSESSMENT = "new";

        /// <summary>
        /// The inprogress assessment
        /// </summary>
        public const string INPROGRESS_ASSESSMENT = "in_progress";

        /// <summary>
        /// The graded assessment
        /// </summary>
        public const string GRADED_ASSESSMENT = "graded";

        /// <summary>
        /// The submitted assessment
        /// </summary>
        public const string SUBMITTED_ASSESSMENT = "submitted";


        /// <summary>
        /// File format - PSS
        /// </summary>
        public const string PSS = "pss";

        /// <summary>
        /// File format - PSSX
        /// </summary>
        public const string PSSX = "pssx";


        /// <summary>
        /// The sso tile
        /// </summary>
        public const string SSO_TILE = "sso tile";




        /// <summary>
        /// Explore
        /// </summary>
        public const string EXPLORE = "explore";

        /// <summary>
        /// The value is "library", not the member name. ALLBOOKS below likewise holds "all".
        /// </summary>
        public const string EXPLORELIBRARY = "library";

        public const string ALLBOOKS = "all";

        public const string ASSIGNED = "assigned";

        public const string FAVOURITE = "favourite";

        /// <summary>
        /// Auto Logout
        /// </summary>
        public const int AUTO_LOGOUT_DURATION = 30;

        public const string MENU = "menu";

        public const string PAGE = "page";


        /// <summary>
        /// Same text as ProductType.IMAGE and ProductResourceType.IMAGE lower-cased.
        /// </summary>
        public const string IMAGE = "image";

        /// <summary>
        /// TEMPLATE and ACTIVITY match the lower-cased ProductType.TEMPLATE and
        /// ProductType.ACTIVITY names.
        /// </summary>
        public const string TEMPLATE = "template";
        public const string ACTIVITY = "activity";

        public const string MB_LIBRARY = "mb_library";
        public const string KEA_LIBRARY = "kea_library";

        /// <summary>
        /// Tincan Config
        /// </summary>
        public const string TINCAN_INITIATED = "initiated";

        /// <summary>
        /// TinCan Context Extension
        /// </summary>
        /// <summary>
        /// The tincan extension device type
        /// </summary>
        public const string TINCAN_EXTENSION_DEVICE_TYPE = "context/DeviceType";

        /// <summary>
        /// The tincan extension device identifier
        /// </summary>
        public const string TINCAN_EXTENSION_DEVICE_ID = "context/deviceID";

        /// <summary>
        /// The tincan extension user type
        /// </summary>
        public const string TINCAN_EXTENSION_USER_TYPE = "context/UserType";

        /// <summary>
        /// The tincan extension application name
        /// </summary>
        public const string TINCAN_EXTENSION_APP_NAME = "context/AppName";

        /// <summary>
        /// The tincan extension course identifier
        /// </summary>
        public const string TINCAN_EXTENSION_COURSE_ID = "context/courseId";

        /// <summary>
        /// The tincan extension type
        /// </summary>
        public const string TINCAN_EXTENSION_TYPE = "context/type";

        /// <summary>
        /// The tincan extension tenant identifier
        /// </summary>
        public const string TINCAN_EXTENSION_TENANT_ID = "context/tenant_id";

        /// <summary>
        /// The tincan extension artifact type
        /// </summary>
        public const string TINCAN_EXTENSION_ARTIFACT_TYPE = "context/artifact_type";

        /// <summary>
        /// The tincan extension page no
        /// </summary>
        public const string TINCAN_EXTENSION_PAGE_NO = "context/pageNo";

        /// <summary>
        /// The tincan extension resource identifier
        /// </summary>
        public const string TINCAN_EXTENSION_RESOURCE_ID = "context/resourceId";

        /// <summary>
        /// The tincan extension resource type
        /// </summary>
        public const string TINCAN_EXTENSION_RESOURCE_TYPE = "context/resourceType";

        /// <summary>
        /// The tincan extension resource name
        /// </summary>
        public const string TINCAN_EXTENSION_RESOURCE_NAME = "context/resourceName";

        /// <summary>
        /// The tincan extension page label
        /// </summary>
        public const string TINCAN_EXTENSION_PAGE_LABEL = "context/strPageLabel";

        /// <summary>
        /// The tincan extension seeked
        /// </summary>
        public const string TINCAN_EXTENSION_SEEKED = "context/seeked";

        /// <summary>
        /// The tincan extension toal seek time
        /// </summary>
        public const string TINCAN_EXTENSION_TOTAL_SEEK_TIME = "context/totalSeekTime";

        public const string LISTENED_KEA = "listened";

        public const string WATCHED_KEA = "watched";

        public const string READ_KEA = "read";


        public const string COMPLETED_KEA = "completed";

        /// <summary>
        /// Same text as TINCAN_INITIATED, so both constants match the same verb. Changing one
        /// without the other splits them.
        /// </summary>
        public const string INITIATED_KEA = "initiated";

        public const string TERMINATED_KEA = "terminated";


        public const string MIRINEX = "mirinex";


        /// <summary>
        /// Standard EPUB reader
        /// </summary>
        public const string NEXT = "next";
        public const string PREVIOUS = "previous";


        /// <summary>
        /// Standard Reader
        /// </summary>
        public const string APPROVED = "approved";
        public const string CLOSE = "close";
        public const string VIEW_ANSWER = "viewanswer";

        /// <summary>
        /// These layout values overlap as text. "coverfacing" and "facingcontinuous" both contain
        /// "facing", and "coverfacing" starts with "cover", so only a whole-string comparison picks
        /// the right one.
        /// </summary>
        public const string SINGLE = "single";
        public const string FACING = "facing";
        public const string COVER_FACING = "coverfacing";
        public const string CONTINUOUS = "continuous";
        public const string FACING_CONTINUOUS = "facingcontinuous";
        public const string COVER = "cover";



        /// <summary>
        /// PDFTron License Key
        /// </summary>
        public const string PDFTRON_DEMO_LICENCE_KEY = "YOUR_PDFTRON_LICENSE_KEY";


        /// <summary>
        /// Lower-case show and hide are not names in the WPF Visibility enum (Visible, Hidden,
        /// Collapsed). Enum.Parse cannot turn them into a Visibility value, so map them explicitly.
        /// </summary>
        public const string SHOW = "show";
        public const string HIDE = "hide";

    }
}
