using csecure.com.security;

namespace evranex.com.magic.config
{
    /// <summary>
    /// The members the other pieces and their callers use: paths, switches and service addresses.
    /// The relative service paths carry the [PLACEHOLDERS] their callers replace; each is joined to
    /// its base in ConfigureServicesPath or SetApplicationConfiguration.
    /// </summary>
    public static partial class Config
    {
        #region Switches

        // No settings source: read-only mode is off.
        private static bool _bReadOnlyMode = false;
        private static bool defaultStyleEnabled = false;
        private static bool _bAccessibility = true;

        // Sign-in options without an address of their own stay hidden; Google, Clever and
        // ClassLink are switched by TenantUISettings.json.
        private static bool _bGoogleLogInVisibility = false;
        private static bool _bCleverLogInVisibility = false;
        private static bool _bClassLinkLogInVisibility = false;
        private static bool _bCampionLogInVisibility = false;
        private static bool _bLTISSOLogInVisibility = false;
        private static bool _bSalesForceSSOLogInVisibility = false;
        private static bool _bTCMCleverLogInVisibility = false;

        // Until the tenant config switches them, these start as ComponentVisibilityManager's flags do.
        private static bool _bSortingButtonVisible = true;
        private static bool _bRecentSortVisible = true;
        private static bool _bLexileSortVisible = true;
        private static bool _bTitleSortVisible = true;
        private static bool _bShowProductOrder = true;
        private static bool _bMultiLangugeVisibility = true;
        private static bool _bArebicLanguageVisibility = false;
        private static bool _bChineseLanguageVisibility = false;
        private static bool _bDutchLanguageVisibility = false;
        private static bool _bGermanLanguageVisibility = false;
        private static bool _bHindiLanguageVisibility = false;
        private static bool _bItalianLanguageVisibility = false;
        private static bool _bJapaneseLanguageVisibility = false;
        private static bool _bKoreanLanguageVisibility = false;
        private static bool _bUrduLanguageVisibility = false;
        private static bool _bEnglishUSLanguageVisibility = false;
        private static bool _bFrechLanguageVisibility = false;
        private static bool _bSpanishLanguageVisibility = false;
        private static bool _bSearchAllowed = true;
        private static bool _bAssignmentButtonVisibility = true;
        private static bool _bAssessmentButtonVisibility = true;
        private static bool _bNotificationsAvailable = true;
        private static bool _bAdminButtonVisible = true;
        private static bool _bHeaderUserProfileImage = true;
        private static bool _bShowAboutUsBox = true;
        private static bool _bShowPrivacyPolicy = true;
        private static bool _bClassResourceVisibility = true;
        private static bool _bTeacherResourceVisibility = true;
        private static bool _bMyResourceVisibility = true;
        private static bool _bFilterButtonVisible = true;
        private static bool _bSettingsButtonVisible = true;
        private static bool _bAnalyticsButtonVisibility = true;
        private static bool _bInkPadButtonVisible = true;
        private static bool _bUserProfileVisibility = true;
        private static bool _bLeftPanelAvailable = true;
        private static bool _bShowLoginScreen = true;
        private static bool _bShowRegisterNewUser = true;
        private static bool _bWebCamForUserProfileVisibility = true;
        private static bool _bLanPopupVisibility = false;
        private static bool _bSupportPopupVisibility = false;

        // Switched by the tenant config after sign-in.
        private static bool _bContentUpdateNotification = false;
        private static bool _bAllowMReadOffline = false;
        private static bool _bNucleiBundleDownload = false;
        private static bool _bAllowAutoSync = false;
        private static bool _bAnalyticsEnabled = false;
        private static bool _bSyncProductResources = false;
        private static bool _bSyncProductResourcesTeacherSubmission = false;

        public static bool ReadOnlyMode { get { return _bReadOnlyMode; } private set { _bReadOnlyMode = value; } }
        public static bool ReadOnlyModeDebug { get; private set; }
        /// <summary>
        /// Passed as the last argument of every HandleException.ExceptionLogging call.
        /// </summary>
        public static int WriteLog { get { return _iWriteLog; } private set { _iWriteLog = value; } }
        /// <summary>
        /// Both sizes are 0 until Config sets them.
        /// </summary>
        public static int ImageDownloadPacketSize { get; private set; }
        public static int ProductMetadataChunkSize { get; private set; }
        public static string DeviceType { get { return _strDeviceType; } private set { _strDeviceType = value; } }
        /// <summary>
        /// These auto-properties are separate stores. They do not read _bAnalyticsEnabled,
        /// _bAllowMReadOffline, _bSyncProductResources or _bContentUpdateNotification.
        /// </summary>
        public static bool AnalyticsEnabled { get; private set; }
        public static bool MReadOfflineEnabled { get; private set; }
        public static bool SyncProductResources { get; private set; }
        public static bool SyncProductResourcesTeacherSubmission { get; private set; }
        public static bool ContentUpdateNotification { get; private set; }
        public static bool AdminButtonVisible { get { return _bAdminButtonVisible; } }
        public static bool ShowAboutBox { get { return _bShowAboutBox; } }
        public static bool ShowAboutUsBox { get { return _bShowAboutUsBox; } }
        public static bool ShowPrivacyPolicy { get { return _bShowPrivacyPolicy; } }
        public static bool ShowSupport { get { return _bShowSupport; } }
        public static bool ShowSync { get { return _bShowSync; } }
        public static bool ShowTermsOfUse { get { return _bShowTermsOfUse; } }
        /// <summary>
        /// Unlike most neighbours, this can be set from outside Config.
        /// </summary>
        public static bool ShowJoinClass { get; set; }
        public static bool HideBasicAndPremiumContent { get; private set; }
        // This reader is the Trove build.
        public static bool IsTrove { get; private set; } = true;
        /// <summary>
        /// The GDPR and LT switches have public setters and default to false.
        /// </summary>
        public static bool GdprPopupAccepted { get; set; }
        public static bool GdprPopupVisible { get; set; }
        public static bool LTAssessmentEnable { get; set; }
        public static bool LTExplorationEnable { get; set; }
        public static bool LTFlipToShareEnable { get; set; }
        public static bool LTGlossaryEnable { get; set; }
        public static bool LTImageLibrary { get; set; }
        public static bool LTSelfAssessmentEnable { get; set; }

        #endregion Switches

        #region Tenant and application

        public static string ApplicationName { get { return _strAppName; } }
        public static string ApplicationPath { get { return _strApplicationPath; } }
        public static SecurityType ApplicationSecurityType { get { return _objSecurityType; } }
        public static string FavIcon { get { return _strFavIcon; } }
        /// <summary>
        /// Tenant, AppID and CompanyName can be set from outside Config.
        /// </summary>
        public static string Tenant { get; set; }
        public static string AppID { get; set; }
        public static string CompanyName { get; set; }
        public static string SupportEmail { get; private set; }
        public static string CustomerName { get; private set; }
        public static string ConsumerKey { get; private set; }
        public static string ApiAccessToken { get; private set; }
        public static string GoogleLoginURL { get; private set; }
        public static string CleverURL { get; private set; }
        public static string CleverRedirectURI { get; private set; }
        public static string ClassLinkLogInURL { get; private set; }
        public static string GG4LLogInURL { get; private set; }

        #endregion Tenant and application

        #region Paths

        /// <summary>
        /// These are evaluated once, when Config initializes, so a later change to
        /// _strEvraNexResourcesPath does not reach them. C# leaves the order of field initializers
        /// across partial declarations unspecified. Each ends in a separator, so a file name
        /// appends directly.
        /// </summary>
        private static string _strReaderConfigFilePath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\readerConfig\\";
        private static string _strReaderThemePath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\readerThemes\\";
        private static string _strNucleiBundlePath = _strEvraNexResourcesPath + "\\resources\\downloadedData\\nuclei\\";

        public static string LogFile { get { return _strLogFilePath; } }
        public static string SapphireLogFilePath { get { return _strSapphireLogFilePath; } }
        public static string TenantInfo { get { return _strTenantInfo; } }
        public static string TenantUISettings { get { return _strTenantUISettings; } }
        public static string LocalizationFilePath { get { return _strLocalizationFilePath; } }
        public static string PersistentLogIn { get { return _strPersistentLogIn; } }
        public static string WhiteListPath { get { return _strWhiteListPath; } }
        public static string LANContentServerFilePath { get { return _strLANContentServerFilePath; } }
        public static string LocalContentPath { get { return _strLocalContentPath; } }
        public static string DatabasePath { get { return _strDatabasePath; } }
        public static string DatabaseBackupPath { get { return _strDatabaseBackupPath; } }
        public static string EvraNexContent { get { return _strEvraNexContent; } }
        public static string GridThumbnailPath { get { return _strGridThumbnailPath; } }
        public static string ProductLocalFilePath { get { return _strProductLocalFilePath; } }
        public static string ProductUnzipPath { get { return _strProductUnzipPath; } }
        public static string ProductSessionDataPath { get { return _strProductSessionDataPath; } }
        public static string ProfileImagePath { get { return _strProfileImagePath; } }
        public static string TeacherProfileImagePath { get { return _strTeacherProfileImagePath; } }
        public static string AttachmentsFolder { get { return _strAttachmentData; } }
        public static string AudioPlayerPath { get { return _strAudioPlayerPath; } }
        public static string CourseTinCanPath { get { return _strCourseTinCanPath; } }
        public static string GdprHtmlPath { get { return _strGdprHtmlPath; } }
        public static string URLErrorHTML { get { return _strURLErrorPath; } }
        public static string MReadPath { get { return _str_mReadDirectory; } }
        public static string MreadReaderPath { get { return _strMreadReaderDirectory; } }
        public static string HelpReaderPath { get { return _strHelpReaderDirectory; } }
        public static string NucleiBundlePath { get { return _strNucleiBundlePath; } }
        public static string ReaderConfigFilePath { get { return _strReaderConfigFilePath; } }
        public static string ReaderThemePath { get { return _strReaderThemePath; } }

        #endregion Paths

        #region Service addresses

        // Relative to ServerURL (DomainURL for the first).
        private static string _strDomainConfigURL = "services/configuration/getDeviceConfigInfo.json?appId=[APP_ID]";
        private static string _strGetTokenURL = "services/user/getToken.json";
        /// <summary>
        /// [productids] and [tenant] are lower case here, so a replace must match this spelling
        /// exactly.
        /// </summary>
        private static string _strProductDetailURL = "services/product/getProductDetails.json?productIds=[productids]&tenant=[tenant]&userName=[USERNAME]&token=[TOKEN]";
        private static string _strTeacherProductActivationURL = "services/licensing/activateProducts.json";
        private static string _strNotificationsURL = "services/notification/getNotifications.json?userName=[USERNAME]&token=[TOKEN]";
        private static string _strAnaliticsURL = "services/analytics/saveStatements.json?token=[TOKEN]";
        private static string _strAnnotationsSyncURL = "services/annotation/syncAnnotations.json?token=[TOKEN]&tenant=[TENANT]";
        private static string _strAnnotationGetURL = "services/annotation/getAnnotations.json?contentId=[CONTENTID]&userName=[USERNAME]&token=[TOKEN]&tenant=[TENANT]";
        private static string _strProfileURL = "services/user/getProfileImage.json";
        private static string _strReaderURL = "services/reader/getReader.json";
        private static string _strNotificationsReadUpdateURL = "services/notification/updateReadStatus.json";
        /// <summary>
        /// This address uses [userName], not [USERNAME].
        /// </summary>
        private static string _strreadAllUnreadNotifications = "services/notification/readAllNotifications.json?token=[TOKEN]&userName=[userName]";
        private static string _strPlatformLoginURL = "services/platform/login.htm?token=[TOKEN]";
        private static string _strAssignmentsURL = "services/assignment/getAssignments.json";
        private static string _strUploadAssignmentsURL = "services/assignment/uploadAssignment.json";
        /// <summary>
        /// These take a JWT in jwtToken, not the session token.
        /// </summary>
        private static string _strAssessmentV2CountServiceURL = "services/assessment/v2/getPendingCount.json?jwtToken=[JWTTOKEN]";
        private static string _strAssessmentV2FeedbackServiceURL = "services/assessment/v2/getFeedback.json?jwtToken=[JWTTOKEN]";
        private static string _strPDFTronFeaturesServiceURL = "services/pdftron/getFeatures.json?tenantId=[TENANT_ID]";
        private static string _strKeyServer = "services/security/getMasterKey.json?deviceType=[DEVICETYPE]&uuid=[UUID]&tenant=[TENANT]&appId=[APPID]";
        private static string _strUploadProfileImageURL = "services/user/uploadProfileImage.json";
        private static string _strGetAssessmentAssignmentCount = "services/assignment/getPendingCount.json?token=[TOKEN]";
        private static string _strForgetPasswordURL = "services/user/forgotPassword.json?userName=[USERNAME]&tenant=[TENANT]";
        private static string _strExternalContentURL = "services/product/openExternalContent.htm?token=[TOKEN]&productId=[PRODUCT_ID]";
        private static string _strProductResourcesURL = "services/productResource/getResources.json?productId=[PRODUCTID]&token=[TOKEN]";
        private static string _strProductResourcesSubmitToTeacherURL = "services/productResource/getTeacherSubmissions.json?productId=[PRODUCTID]&token=[TOKEN]&userName=[USERNAME]";
        /// <summary>
        /// Values put into these queries are not URL-encoded here, so a page title with "&amp;" or
        /// "#" would split the query.
        /// </summary>
        private static string _strProductResourceUploadURL = "services/productResource/upload.json?productId=[PRODUCTID]&objectId=[OBJECT_ID]&pageTitle=[PAGE_TITLE]&resourceType=[RESOURCE_TYPE]&action=[ACTION]&token=[TOKEN]";
        private static string _strProductResourceTeacherSubmissionUploadURL = "services/productResource/uploadTeacherSubmission.json?productId=[PRODUCTID]&objectId=[OBJECT_ID]&pageTitle=[PAGE_TITLE]&resourceType=[RESOURCE_TYPE]&action=[ACTION]&token=[TOKEN]&hotspotId=[HOT_SPOT_ID]&status=[STATUS]";
        private static string _strProductResourceDeleteURL = "services/productResource/delete.json?productId=[PRODUCTID]&objectId=[OBJECT_ID]&pageTitle=[PAGE_TITLE]&resourceType=[RESOURCE_TYPE]&action=[ACTION]&token=[TOKEN]";
        /// <summary>
        /// The same placeholders as the upload address, in a different order. Replace them by name,
        /// not by position.
        /// </summary>
        private static string _strProductResourceTeacherSubmissionDeleteURL = "services/productResource/deleteTeacherSubmission.json?productId=[PRODUCTID]&objectId=[OBJECT_ID]&hotspotId=[HOT_SPOT_ID]&pageTitle=[PAGE_TITLE]&resourceType=[RESOURCE_TYPE]&action=[ACTION]&token=[TOKEN]";
        private static string _strFilterURL = "services/product/getContentFilters.json?token=[TOKEN]";
        private static string _strJoinClassURL = "services/licensing/joinClass.json?accessCode=[ACCESS_CODE]&token=[TOKEN]";
        private static string _strMobyReadURL = "services/mobyRead/getMobyRead.json?token=[TOKEN]";
        private static string _strCheckHeartbeatURL = "services/user/checkHeartbeat.json?token=[TOKEN]";
        private static string _strValidateTokenURL = "services/user/validateToken.json?token=[TOKEN]";
        private static string _strExternalLinkURL = "services/user/getExternalLinks.json?token=[TOKEN]";
        private static string _strAppUpgradeURL = "services/app/checkUpgrade.json?appId=[APPID]&version=[VERSION]";
        private static string _strReaderThemeDownloadURL = "services/reader/downloadTheme.json?readerThemeId=[READER_THEME_ID]&tenant=[TENANT]";
        /// <summary>
        /// [USER_NAME] and [PRODUCT_ID] use underscores, unlike [USERNAME] and [PRODUCTID]
        /// elsewhere.
        /// </summary>
        private static string _strAnalyticsBookReadStatusURL = "services/analytics/getBookReadStatus.json?userName=[USER_NAME]&productId=[PRODUCT_ID]&consumerKey=[CONSUMER_KEY]&token=[TOKEN]";
        private static string _strAnalyticsDetailsURL = "services/analytics/getDetails.json?userName=[USER_NAME]&productId=[PRODUCT_ID]&consumerKey=[CONSUMER_KEY]&token=[TOKEN]";
        private static string _strReaderConfigURL = "services/reader/getReaderConfig.json?deviceType=[DEVICE_TYPE]&token=[TOKEN]";
        private static string _strGetPssUser = "services/pss/getUser.json?toolId=[TOOLID]&token=[TOKEN]";
        private static string _strSavePssUserPswd = "services/pss/saveUser.json";
        private static string _strPssValidataURL = "services/pss/validate.json?toolId=[TOOLID]&token=[TOKEN]";
        private static string _strDownloadCompleteStatusURL = "services/download/updateStatus.json";
        private static string _strMyResourceURL = "services/product/getMyResources.json?token=[TOKEN]";
        private static string _strPDFTronProductWebDetailsURL = "services/pdftron/getProductWebDetails.json?productId=[PRODUCT_ID]";
        private static string _strLTIToolURL = "services/lti/launchTool.htm?productId=[PRODUCT_ID]&token=[TOKEN]";
        /// <summary>
        /// Both version values are sent with each request.
        /// </summary>
        private static string _strGetWhiteListURL = "services/configuration/getWhiteListUrls.json?token=[TOKEN]&tenantVersion=[TENANTVERSION]&schoolVersion=[SCHOOLVERSION]";
        private static string _strAddUpdateFavorite = "services/product/addUpdateFavourite.json?token=[TOKEN]";
        private static string _strRemoveFavorite = "services/product/removeFavourite.json?token=[TOKEN]";
        private static string _strSaveAssessmentOrderServiceURL = "services/assessment/saveAssessmentOrder.json?token=[TOKEN]";
        private static string _strGetUserPrivacyServiceURL = "services/user/getUserPrivacy.json?token=[TOKEN]";
        private static string _strSaveUserPrivacyServiceURL = "services/user/saveUserPrivacy.json?token=[TOKEN]";
        private static string _strAutoAssignDataServiceURL = "services/autoAssign/getData.json?token=[TOKEN]";
        private static string _strAutoAssignSaveProductServiceURL = "services/autoAssign/saveProducts.json?token=[TOKEN]";
        private static string _strfilterproductlistURL = "services/product/filterProductList.json?token=[TOKEN]";
        private static string _strDRMGetPersistentFilterURL = "services/product/getPersistentFilter.json?token=[TOKEN]";
        private static string _strDRMSavePersistentFilterURL = "services/product/savePersistentFilter.json?token=[TOKEN]";
        private static string _strAssignmentV1FeedbackServiceURL = "services/assignment/getFeedback.json?token=[TOKEN]&assignmentId=[ASSIGNMENTID]&tenant=[TENANT]";
        // Relative to DomainURL.
        private static string _strRedeemCodeURL = "services/licensing/redeemCode.json?accessCode=[ACCESS_CODE]&token=[TOKEN]";

        // Relative to ExploreServicePrimaryDomain.
        private static string _strExploreURL = "api/explore/search?token=[TOKEN]";
        private static string _strSearchFavOrAssignedProductsURL = "api/explore/favouriteOrAssigned?token=[TOKEN]";
        /// <summary>
        /// This takes two tokens: userToken and token.
        /// </summary>
        private static string _strGetUserFilterURL = "api/explore/userFilter?userToken=[USERTOKEN]&token=[TOKEN]";
        private static string _strAddUpdateUserProductFilterURL = "api/explore/saveUserFilter?token=[TOKEN]";

        // Relative to the nuclei domain and to KeaTenantUrl, which carry no trailing "/".
        private static string _strNucleiInfoURL = "/nuclei/info.json";
        private static string _strGetProfileDataURL = "/api/profile/[GUID]";
        private static string _strUpdateProfileDataURL = "/api/profile/[GUID]/update";
        private static string _strChangeProfilePasswordURL = "/api/profile/changePassword";
        // Callers put KeaTenantUrl + "/" in front.
        private static string _strCourseDownloadUrl = "api/course/artifact/[ID]/download";
        private static string _strCourseLRSDetailsURL = "api/course/lrsDetails";
        // Callers put HttpStatus + CoursePrimaryDomain + "/" in front.
        private static string _strCourseUrl = "api/course/{course-id}?token=[TOKEN]";

        // Relative to AssignmentV2ServiceDomain; callers put HttpStatus in front.
        private static string _strAssignmentV2CountServiceURL = "api/assignment/pendingCount?userName=[USERNAME]&tenant=[TENANT]";
        private static string _strAssignmentV2FeedbackServiceURL = "api/assignment/feedback?assignmentId=[ASSIGNMENTID]&userName=[USERNAME]&tenant=[TENANT]";

        // Relative to AuthServer; callers put HttpStatus + AuthServer in front. The annotations
        // address carries a query string because callers append "&productId=".
        private static string _strGetAnnotationsPDFTronServiceURL = "api/pdftron/annotations?device=desktop";
        private static string _strSyncAnnotationsPDFTronServiceURL = "api/pdftron/annotations/sync";
        private static string _strPDFTronUserConfigServiceURL = "api/pdftron/userConfig";
        private static string _strJWTTokenURL = "api/jwt/token";
        private static string _strJWTValidateTokenURL = "api/jwt/validate?token=[TOKEN]";
        private static string _strlocalizationServiceURL = "api/localization?tenantId=[TENANT_ID]";

        // The product's downloadPath from the server takes the place of [DOWNLOADSERVERPATH].
        private static string _strDownloadPath = "[DOWNLOADSERVERPATH]?productId=[PRODUCTID]&deviceType=[DEVICETYPE]&uuid=[UUID]&tenant=[TENANT]&appId=[APPID]&token=[TOKEN]";
        // A landing page of the platform, sent URL-encoded after PlatformLoginURL.
        private static string _strTemplateLandingPageURL = "launchpad/index.html#/course/[COURSE_ID]/toc/[TOC_ID]";

        // Sign-in providers with no settings source; their buttons stay hidden.
        private static string _strPluralPublishingURL = string.Empty;
        private static string _strTCMCleverURL = string.Empty;
        private static string _strTCMCleverRedirectURIHost = string.Empty;
        private static string _strTCMCleverRedirectURILocalPath = string.Empty;
        private static string _strSalesForceSSOUrl = string.Empty;
        private static string _strSalesForceSSORedirectURL = string.Empty;
        private static string _strSalesForceSSOResponseType = string.Empty;
        private static string _strSaleForceSSOClientID = string.Empty;

        /// <summary>
        /// Null until Config builds them; each is a base joined to one of the relative paths above.
        /// </summary>
        public static string ServerURL { get; private set; }
        /// <summary>
        /// The one service base with a public setter, so code outside Config can repoint it.
        /// </summary>
        public static string DomainURL { get; set; }
        public static string ImageURL { get; private set; }
        public static string AssignmentsImageURL { get; private set; }
        public static string NucleiServerURL { get; private set; }
        public static string AssignmentV2ServiceDomain { get; private set; }
        public static string DownloadPath { get; private set; }
        public static string DomainConfigURL { get; private set; }
        public static string GetTokenURL { get; private set; }
        public static string ProductDetailURL { get; private set; }
        public static string TeacherProductActivationURL { get; private set; }
        public static string NotificationsURL { get; private set; }
        public static string AnalyticsURL { get; private set; }
        public static string AnnotationSyncURL { get; private set; }
        public static string AnnotationGetURL { get; private set; }
        public static string ProfileURL { get; private set; }
        public static string ReaderURL { get; private set; }
        public static string NotificationsReadStatusUpdateURL { get; private set; }
        public static string NotificationreadAllUnreadNotifications { get; private set; }
        public static string PlatformLoginURL { get; private set; }
        public static string AssignmentsURL { get; private set; }
        public static string UploadAssignmentsURL { get; private set; }
        public static string AssessmentV2CountURL { get; private set; }
        public static string AssessmentV2FeedbackURL { get; private set; }
        public static string PDFTronFeaturesURL { get; private set; }
        public static string KeyServer { get; private set; }
        public static string UploadProfileImageURL { get; private set; }
        public static string GetAssessmentAssignmentCount { get; private set; }
        public static string ForgetPasswordURL { get; private set; }
        public static string ExternalURL { get; private set; }
        public static string ProductResourcesURL { get; private set; }
        public static string ProductResourcesSubmitToTeacherURL { get; private set; }
        public static string ProductResourceUploadURL { get; private set; }
        public static string ProductResourceTeacherSubmissionUploadURL { get; private set; }
        public static string ProductResourceDeleteURL { get; private set; }
        public static string ProductResourceTeacherSubmissionURL { get; private set; }
        public static string FilterURL { get; private set; }
        public static string JoinClassURL { get; private set; }
        public static string AppUpgradeURL { get; private set; }
        public static string AutoAssignDataURL { get; private set; }
        public static string AutoAssignSaveProductURL { get; private set; }
        public static string DRMGetPersistentFilterURL { get; private set; }
        public static string DRMSavePersistentFilterURL { get; private set; }
        public static string AssignmentV2CountURL { get; private set; }
        public static string AssignmentV2FeedbackURL { get; private set; }
        public static string AssignmentV1FeedbackURL { get; private set; }
        public static string GetAnnotationsPDFTronURL { get; private set; }
        public static string SyncAnnotationsPDFTronURL { get; private set; }
        public static string PDFTronUserConfigURL { get; private set; }
        public static string RedeemCodeURL { get; private set; }
        public static string CourseURL { get; private set; }
        public static string CourseLRSDetailsURL { get; private set; }
        public static string JWTTokenURL { get; private set; }
        public static string JWTValidateTokenURL { get; private set; }
        public static string CourseDownloadURL { get; private set; }
        public static string LocalizationURL { get; private set; }
        public static string TCMCleverURL { get; private set; }
        public static string TCMCleverRedirectURIHost { get; private set; }
        public static string TCMCleverRedirectURILocalPath { get; private set; }
        public static string SalesForceSSOURL { get; private set; }
        public static string SalesForceSSORedirectURL { get; private set; }
        public static string SalesForceSSOResponseType { get; private set; }
        public static string SalesForceSSOClientID { get; private set; }

        #endregion Service addresses
    }
}
