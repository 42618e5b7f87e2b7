/*
 * Turns the configuration values held in this static partial class's private fields into the
 * public settings that the rest of the application reads, and pushes the UI-visibility flags into
 * the ComponentVisibilityManager singleton. The public properties either wrap a private field
 * directly or hold a copy that SetApplicationConfiguration writes. SetApplicationConfiguration
 * first applies a read-only override to many fields. It then copies fields into properties and
 * into the visibility manager, calls ConfigureServicesPath, and finally builds endpoint URLs by
 * joining base domains with relative paths. Order matters: the override must come before the
 * copies, and the URLs are built only after ConfigureServicesPath has run.
 */
using System;
using System.IO;
using System.ComponentModel;
using evranex.com.magic.enums;
using csecure.com.security;
using System.Windows.Controls;
using Newtonsoft.Json;
using MvvmFoundation.Wpf;

namespace evranex.com.magic.config
{
    public static partial class Config
    {
        /// <summary>
        /// Endpoint URLs declared with a private setter can only be assigned from inside the Config
        /// partial class. Callers that read them before SetApplicationConfiguration or another
        /// initialiser has run get null.
        /// </summary>
        public static string MobyReadURL { get; private set; }
        public static string CheckHeartbeatURL { get; private set; }
        /// <summary>
        /// Getters like this one read the backing field on every access rather than a stored copy.
        /// Any change to the field, including the read-only override in
        /// SetApplicationConfiguration, shows up in them immediately.
        /// </summary>
        public static string FilterInfo { get { return _strFilterInfo; } }
        public static string AnalyticsBookReadStatusURL { get; private set; }
        public static string AnalyticsDetailsURL { get; private set; }
        public static string ValidateTokenURL { get; private set; }
        public static string ExternalLinkURL { get; private set; }
        /// <summary>
        /// Assigned from _bAppUpgradeAvailable during SetApplicationConfiguration. In read-only
        /// mode that field is forced to false first, so this property is always false in that mode.
        /// </summary>
        public static Boolean AppUpgradeAvailable { get; private set; }
        public static bool Accessibility { get { return _bAccessibility; } }
        public static string ReaderThemeDownloadURL { get; private set; }
        public static string NucleiInfoURL { get; private set; }
        /// <summary>
        /// Unlike most properties here, this one has a public setter, so any caller can flip it at
        /// runtime without going through the configuration load.
        /// </summary>
        public static bool ResourceButtonVisbility { get; set; }
        public static bool AllowNucleiBundleDownload { get; set; }
        /// <summary>
        /// Master download flag, copied from _bNucleiBundleDownload. The read-only branch clears
        /// only this master field. The per-role flags below are copied unchanged, so code that
        /// checks a role flag without the master flag can still see true in read-only mode.
        /// </summary>
        public static bool NucleiBundleDownload { get; private set; }
        public static bool NucleiBundleAccess { get; set; }
        public static bool NucleiBundleDownloadLearner { get; private set; }
        public static bool NucleiBundleDownloadIndLearner { get; private set; }
        public static bool NucleiBundleDownloadSchoolAdmin { get; private set; }
        /// <summary>
        /// Copied from _bNucleiBundleDownloadSuperPublisher. The property name and the field name
        /// differ, so search by the field name when tracing where the value comes from.
        /// </summary>
        public static bool NucleiBundleDownloadSupPublisher { get; private set; }
        public static bool NucleiBundleDownloadSupAdmin { get; private set; }
        public static bool NucleiBundleDownloadCustomerCare { get; private set; }
        public static bool NucleiBundleDownloadContentAuthor { get; private set; }
        public static bool NucleiBundleDownloadReportViewer { get; private set; }
        public static bool NucleiBundleDownloadPublisher { get; private set; }
        public static bool NucleiBundleDownloadParent { get; private set; }
        public static bool NucleiBundleDownloadMagicSuperAdmin { get; private set; }
        public static bool NucleiBundleDownloadIndUser { get; private set; }
        public static bool NucleiBundleDownloadIndTeacher { get; private set; }
        public static bool NucleiBundleDownloadEcomUser { get; private set; }
        public static bool NucleiBundleDownloadTeacher { get; private set; }
        public static bool NucleiBundleDownloadDistrictAdmin { get; private set; }
        public static string SyncTimeFilePath { get { return _strSyncTimeFilePath; } }
        public static string SupportFilePath { get { return _strSupportFilePath; } }
        public static string SupportFileTemplatePath { get { return _strSupportFileTemplatePath; } }
        /// <summary>
        /// The read-only branch forces only _bAnalyticsButtonVisibility to false. Each per-role
        /// getter below reads its own field, which that branch does not touch.
        /// </summary>
        public static bool AnalyticsButtonVisibility { get { return _bAnalyticsButtonVisibility; } }
        public static bool AnalyticsButtonVisibilityLearner { get { return _bAnalyticsButtonVisibilityLearner; } }
        public static bool AnalyticsButtonVisibilityIndLearner { get { return _bAnalyticsButtonVisibilityIndLearner; } }
        public static bool AnalyticsButtonVisibilitySchoolAdmin { get { return _bAnalyticsButtonVisibilitySchoolAdmin; } }
        public static bool AnalyticsButtonVisibilitySuperPublisher { get { return _bAnalyticsButtonVisibilitySuperPublisher; } }
        public static bool AnalyticsButtonVisibilitySuperAdmin { get { return _bAnalyticsButtonVisibilitySuperAdmin; } }
        public static bool AnalyticsButtonVisibilityCustomerCare { get { return _bAnalyticsButtonVisibilityCustomerCare; } }
        public static bool AnalyticsButtonVisibilityContentAuthor { get { return _bAnalyticsButtonVisibilityContenntAuthor; } }
        public static bool AnalyticsButtonVisibilityReportViewer { get { return _bAnalyticsButtonVisibilityReportViewer; } }
        public static bool AnalyticsButtonVisibilityPublisher { get { return _bAnalyticsButtonVisibilityPublisher; } }
        public static bool AnalyticsButtonVisibilityParent { get { return _bAnalyticsButtonVisibilityParent; } }
        public static bool AnalyticsButtonVisibilityMagicSuperAdmin { get { return _bAnalyticsButtonVisibilityMagicSuperAdmin; } }
        public static bool AnalyticsButtonVisibilityIndUser { get { return _bAnalyticsButtonVisibilityIndUser; } }
        public static bool AnalyticsButtonVisibilityIndTeacher { get { return _bAnalyticsButtonVisibilityIndTeacher; } }
        public static bool AnalyticsButtonVisibilityEcomUser { get { return _bAnalyticsButtonVisibilityEcomUser; } }
        public static bool AnalyticsButtonVisibilityTeacher { get { return _bAnalyticsButtonVisibilityTeacher; } }
        public static bool AnalyticsButtonVisibilityDistrictAdmin { get { return _bAnalyticsButtonVisibilityDistrictAdmin; } }
        public static bool ChildWindowFullScreenMode { get { return _bChildWindowFullScreenMode; } }
        public static string ReaderConfigURL { get; private set; }
        /// <summary>
        /// The public getter and the private setter both go through _bAllowDynamicReaderConfig, so
        /// writes made from inside the class and the field stay in step.
        /// </summary>
        public static bool AllowDynamicReaderConfig { get { return _bAllowDynamicReaderConfig; } private set { _bAllowDynamicReaderConfig = value; } }
        public static string TenantConfigURL { get; private set; }
        /// <summary>
        /// Declared dynamic, so member lookups on the tenant JSON are resolved only at run time and
        /// are not checked by the compiler.
        /// </summary>
        public static dynamic TenantConfigurationJSON { get; private set; }
        /// <summary>
        /// Returns a bool field but is typed dynamic, so expressions using it are also bound at run
        /// time.
        /// </summary>
        public static dynamic AllowAutoSync { get { return _bAllowAutoSync; } }
        public static string GetPssURL { get; private set; }
        public static string SavePssUrl { get; private set; }
        public static string PssValidataURL { get; private set; }
        public static bool AccountPanelVisibility { get; private set; }
        public static string DownloadCompeteStatusURL { get; private set; }
        public static bool TitleAuthorVisbility { get { return _bTitleAuthorVisbility; } }
        /// <summary>
        /// Returns the enum value held in _stDefaultSortType. Nothing in this method changes it.
        /// </summary>
        public static SortType DefaultSortType { get { return _stDefaultSortType; } }
        public static bool WebCamForUserProfileVisibility { get; private set; }
        public static bool TeacherNotificationsAvailable { get; set; }
        public static bool HeartbeatCallBackAvailable { get; set; }
        public static string UserResourcePath { get { return _strUserResourcePath; } }
        public static bool AllowLearnerToArchive { get { return _allowLearnerToArchive; } }
        public static bool AllowIndLearnerToArchive { get { return _allowIndLearnerToArchive; } }
        public static bool AllowIndUserToArchive { get { return _allowIndUserToArchive; } }
        /// <summary>
        /// Read-only mode sets _bAssessmentButtonVisibility to false. Unlike the assignment flag,
        /// it is not pushed into ComponentVisibilityManager here.
        /// </summary>
        public static bool AssessmentButtonVisibility { get { return _bAssessmentButtonVisibility; } }
        public static bool AssignmentButtonVisibility { get { return _bAssignmentButtonVisibility; } }
        /// <summary>
        /// Reads the same _bNotificationsAvailable field that is pushed to
        /// ComponentVisibilityManager.NotificationVisibility, so both agree right after
        /// configuration.
        /// </summary>
        public static bool NotificationVisibility { get { return _bNotificationsAvailable; } }
        public static string MyResourceURL { get; private set; }
        public static string PDFTronProductWebDetailsURL { get; private set; }
        public static string TemplateLandingPageURL { get { return _strTemplateLandingPageURL; } }

        public static string LTIToolURL { get; private set; }
        public static string GetWhiteListURL { get; private set; }
        public static string AddUpdateFavoriteURL { get; private set; }
        public static string RemoveFavoriteURL { get; private set; }
        public static string ExploreURL { get; private set; }
        public static string SearchFavOrAssignedProductsURL { get; private set; }
        public static string GetUserFilterURL { get; private set; }
        public static string AddUpdateUserProductFilterURL { get; private set; }
        public static string DynamicHelpPath { get { return _strDynamicHelpPath; } }
        /// <summary>
        /// These four UI flags have public setters. SetApplicationConfiguration copies their
        /// current values into ComponentVisibilityManager once. Setting one afterwards does not
        /// update the manager unless it is pushed again.
        /// </summary>
        public static bool ExploreViewVisibility { get; set; }
        public static bool CustomFilterSortingBarVisibility { get; set; }
        public static bool AssignedBooksFilterVisibility { get; set; }
        public static bool HeaderFilterSearchVisibility { get; set; }
        public static bool ShowPopupUserName { get; set; }
        public static string ExploreServicePrimaryDomain { get { return _strExploreServicePrimaryDomain; } }
        public static int ProductsLimitPerExploreCall { get { return _productsLimitPerExploreCall; } }
        public static bool DRMEnable { get; set; }
        public static string StudentPortalURLBase { get { return _strStudentPortalURLBase; } }
        public static string ZendeskHelpPath { get { return _strZendeskHelpPath; } }
        public static string AssignmentSuffix { get { return _strAssignmentSuffix; } }
        public static string AssessmentSuffix { get { return _strAssessmentSuffix; } }
        public static string AboutUsUrl { get; private set; }
        public static string TermsOfUseUrl { get; private set; }
        public static string CopyrightUrl { get; private set; }
        public static string PrivacyPolicyUrl { get; private set; }
        // The host the company screen asks for a company's configuration; TenantUISettings.json's companyConfig.Link replaces it.
        public static string CompanyConfigURL { get; private set; } = "http://config.distribution.example/";
        public static bool IsUwpApp { get { return _isUwpApp; } }
        public static string KeaTenantName { get { return _strKeaTenantName; } }
        public static string KeaTenantID { get { return _strKeaTenantID; } }
        public static string KeaTenantUrl { get { return _strKeaTenantUrl; } }
        public static bool IsCourseTocOpen { get; set; }
        public static bool IsProfileViewOpen { get; set; }
        /// <summary>
        /// Wraps defaultStyleEnabled, so class code can write either the field or the private
        /// setter with the same effect.
        /// </summary>
        public static bool DefaultStyleEnabled { get { return defaultStyleEnabled; } private set { defaultStyleEnabled = value; } }

        /// <summary>
        /// The LRS and Tincan properties have getters only. Their values change only when class
        /// code writes the backing fields.
        /// </summary>
        public static string LrsEndPoint
        {
            get { return lrsEndPoint; }
        }
        public static string LrsUsername
        {
            get { return lrsUsername; }
        }
        public static string LrsPwd
        {
            get { return lrsPwd; }
        }
        public static string TincanObjectDomain
        {
            get { return tincanObjectDomain; }
        }
        public static string TincanVerbDomain
        {
            get { return tincanVerbDomain; }
        }  
        public static bool CourseContentSupport { get; private set; }
        public static bool KeaScormEnable { get; private set; }
        public static string CoursePrimaryDomain { get; private set; }
        public static string AuthServer { get; private set; }
        public static bool AssignmentV2Enable { get; private set; }
        public static bool AssessmentV2Enable { get; private set; }
        public static bool ProfileSectionDisabled { get; private set; }
        public static bool DefaultAssessmentTabEnabled { get; private set; }
        /// <summary>
        /// Returns _strPluralPublishingURL. The property name is spelled differently from the
        /// field.
        /// </summary>
        public static string PulralPublishingURL { get { return _strPluralPublishingURL; } }
        public static string AmzS3UrlPath { get; private set; }
        public static string SaveAssessmentOrderURL { get; private set; }

        // User privacy URLs
        public static string GetUserPrivacyURL { get; private set; }
        public static string SaveUserPrivacyURL { get; private set; }

        // Profile handling URLs
        public static string GetProfileDataURL { get; private set; }
        public static string UpdateProfileDataURL { get; private set; }
        public static string ChangeProfilePasswordURL { get; private set; }

        public static bool AutoAssignWithMeta { get; private set; }
        public static string FilterProductListURL { get; private set; }
        public static bool LibraryOptimizationEnable { get; private set; }
        public static bool FilterPersistenceEnable { get; private set; }
        public static bool LibraryCardMetaDataVisibility { get; private set; }

        // for PDFTRON
        public static bool PDFTRONWebViewerEnabled { get; private set; }

        public static bool OnlyPDFSupportedPDFTRON { get; private set; }
        public static string PDFTronLicenseKey { get; set; }
        public static string HexEncodedAesKey { get; private set; }

        // assessment summary updates
        public static bool AssessmentSummaryPageV2 { get; set; }

        /// <summary>
        /// Public runtime flags with setters, read and written freely by UI code. No configuration
        /// step in this method assigns them.
        /// </summary>
        public static bool OnNotificationClicked { get; set; }
        public static bool GetAllContentClicked { get; set; }

        public static bool CampionLogInVisibility { get { return _bCampionLogInVisibility; } }
        public static bool KnimbusLtiSSOLogInVisibility { get { return _bKnimbusLtiSSOLogInVisibility; } }

        public static string HttpStatus { get; private set; }
        public static bool GdprEnabled { get; set; }
        public static bool Ignore781and783 { get; set; }
        public static string strIV { get; set; }
        public static string strKey { get; set; }


        public static string HotspotUserList { get; set; }
        public static bool TeacherHotspotVisibility { get; set; }

        #region Private Methods

        /// <summary>
        /// Function to set Application configuration to Config
        ///Assign values to static variable from config file
        /// </summary>
        private static void SetApplicationConfiguration()
        {

            //Assigning Configurations available from appsettings.xml file to Member Variables  
            ReadOnlyMode = _bReadOnlyMode;
            // Read-only mode overrides these fields before any of them is copied below. Moving
            // this block after the copies would leave the normal settings in effect for the
            // properties and the visibility manager.
            if (ReadOnlyMode)
            {
                // Zero here becomes the WriteLog value copied further down.
                _iWriteLog = 0;
                _bAnalyticsEnabled = false;
                _bDownloadedFilterAvailable = false;
                // Forces the security type to the enum member SecurityType.Security, whatever the
                // loaded setting was.
                _objSecurityType = SecurityType.Security;
                // Path.GetTempPath returns a path ending in a directory separator. For a temp
                // folder such as C:\Temp\, content therefore goes under C:\Temp\mbContent.
                _strEvraNexContent = (Path.GetTempPath() + "mbContent");
                _bGradeFilterAvailable = false;
                _bSubjectFilterAvailable = false;
                _bProductTypeFilterAvailable = false;
                _bLeftPanelAvailable = false;
                _bNotificationsAvailable = false;
                _bSettingsButtonVisible = false;
                _bFilterButtonVisible = false;
                _bSortingButtonVisible = false;
                // Not everything is hidden in this mode. The recent, title, lexile and author
                // sorts, product-order sort, Google login and support popup are forced on.
                _bRecentSortVisible = true;
                _bTitleSortVisible = true;
                _bLexileSortVisible = true;
                _bAuthorSortVisible = true;
                _bShowLoginScreen = false;
                _bSearchAllowed = false;
                _bAdminButtonVisible = false;
                _bInkPadButtonVisible = false;
                _bShowPrivacyPolicy = false;
                _bShowAboutBox = false;
                // These three are assigned through their properties, not through private fields,
                // so no later copy step touches them.
                ShowRedeemBox = false;
                ShowJoinClass = false;
                ShowZendeskSupport = false;
                _bShowAboutUsBox = false;
                _bShowSupport = false;
                _bShowProductOrder = true;
                _bShowSync = false;
                _bShowRegisterNewUser = false;
                _bShowForgotPassword = false;
                _bShowExternalResourcesFilterButton = false;
                _bSyncProductResources = false;
                _bSyncProductResourcesTeacherSubmission = false;
                _bContentUpdateNotification = false;
                _bAssignmentButtonVisibility = false;
                _bAssessmentButtonVisibility = false;
                _bMultiLangugeVisibility = false;
                _bArebicLanguageVisibility = false;
                _bChineseLanguageVisibility = false;
                _bDutchLanguageVisibility = false;
                _bGermanLanguageVisibility = false;
                _bHindiLanguageVisibility = false;
                _bItalianLanguageVisibility = false;
                _bJapaneseLanguageVisibility = false;
                _bKoreanLanguageVisibility = false;
                _bUrduLanguageVisibility = false;
                _bEnglishUSLanguageVisibility = false;
                _bFrechLanguageVisibility = false;
                _bSpanishLanguageVisibility = false;
                _bAppUpgradeAvailable = false;
                _bAccessibility = false;
                _bCleverLogInVisibility = false;
                _bClassLinkLogInVisibility = false;
                _bGG4LLogInVisibility = false;
                _bPluralLogInVisibility = false;
                _bCampionLogInVisibility = false;
                // Google login is the only login forced visible here. Since it feeds the
                // SsoGridVisibility OR below, the first SSO grid is always shown in read-only
                // mode.
                _bGoogleLogInVisibility = true;
                _bSAMLSSOLogInVisibility = false;
                _bLTISSOLogInVisibility = false;
                _bSalesForceSSOLogInVisibility = false;
                _bTCMCleverLogInVisibility = false;
                _bNucleiBundleDownload = false;
                _bAnalyticsButtonVisibility = false;
                _bClassResourceVisibility = false;
                _bTeacherResourceVisibility = false;
                _bMyResourceVisibility = false;
                _bAllowMReadOffline = false;
                _bLanPopupVisibility = false;
                _bWebCamForUserProfileVisibility = false;
                _bSupportPopupVisibility = true;
                AccountPanelVisibility = false;
                AllowGetWhiteListURLS = false;
                AssignedBooksFilterVisibility = false;
                HeaderFilterSearchVisibility = false;
                ExploreViewVisibility = false;
                CustomFilterSortingBarVisibility = false;
                ShowPopupUserName = false;
            }
            //Url Configurations
            ServerURL = _strServer;
            // ServerURL, assigned just above, is reused at the end of this method as the base of
            // the V1 feedback URL. ImageURL also becomes AssignmentsImageURL, so both hold the
            // same static-content host.
            ImageURL = _strStaticContentServer;
            NucleiServerURL = _strNucleiServer;
            ConsumerKey = _strConsumerKey;

            //Device Type
            DeviceType = _strDeviceType;

            // After the read-only override this is 0; otherwise it is whatever _iWriteLog already
            // held.
            WriteLog = _iWriteLog;

            //Image Download Packet Size
            ImageDownloadPacketSize = _iImageDownloadPacketSize;

            //Product Meta Data Chunk Size
            ProductMetadataChunkSize = _iProductMetadataChunkSize;

            //Analytics
            AnalyticsEnabled = _bAnalyticsEnabled;

            //MReadOffline
            MReadOfflineEnabled = _bAllowMReadOffline;

            //Product Resource Sync
            SyncProductResources = _bSyncProductResources;
            // Teacher-submission sync is a separate flag from product resource sync. Read-only
            // mode clears both.
            SyncProductResourcesTeacherSubmission = _bSyncProductResourcesTeacherSubmission;

            //Content update notification
            ContentUpdateNotification = _bContentUpdateNotification;

            // App update configuration
            AppUpgradeAvailable = _bAppUpgradeAvailable;

            NucleiBundleDownload = _bNucleiBundleDownload;
            NucleiBundleDownloadLearner = _bNucleiBundleDownloadLearner;
            NucleiBundleDownloadIndLearner = _bNucleiBundleDownloadIndLearner;
            NucleiBundleDownloadSchoolAdmin = _bNucleiBundleDownloadSchoolAdmin;
            NucleiBundleDownloadSupPublisher = _bNucleiBundleDownloadSuperPublisher;
            NucleiBundleDownloadSupAdmin = _bNucleiBundleDownloadSuperAdmin;
            NucleiBundleDownloadCustomerCare = _bNucleiBundleDownloadCustomerCare;
            NucleiBundleDownloadContentAuthor = _bNucleiBundleDownloadContenntAuthor;
            NucleiBundleDownloadReportViewer = _bNucleiBundleDownloadReportViewer;
            NucleiBundleDownloadPublisher = _bNucleiBundleDownloadPublisher;
            NucleiBundleDownloadMagicSuperAdmin = _bNucleiBundleDownloadMagicSuperAdmin;
            NucleiBundleDownloadIndUser = _bNucleiBundleDownloadIndUser;
            NucleiBundleDownloadIndTeacher = _bNucleiBundleDownloadIndTeacher;
            NucleiBundleDownloadEcomUser = _bNucleiBundleDownloadEcomUser;
            NucleiBundleDownloadTeacher = _bNucleiBundleDownloadTeacher;
            NucleiBundleDownloadDistrictAdmin = _bNucleiBundleDownloadDistrictAdmin;

            //UI Component Configurations


            ComponentVisibilityManager.Instance.FilterVisibility = _bFilterButtonVisible;
            // Each flag is copied once into the shared ComponentVisibilityManager.Instance. Later
            // changes to the private fields are not reflected there until this method runs again.
            ComponentVisibilityManager.Instance.SortingVisibility = _bSortingButtonVisible;
            ComponentVisibilityManager.Instance.SettingVisibility = _bSettingsButtonVisible;
            ComponentVisibilityManager.Instance.GradeFilterVisibility = _bGradeFilterAvailable;
            ComponentVisibilityManager.Instance.SubjectFilterVisibility = _bSubjectFilterAvailable;
            ComponentVisibilityManager.Instance.ProductTypeFilterVisibility = _bProductTypeFilterAvailable;
            ComponentVisibilityManager.Instance.DownloadFilterVisibility = _bDownloadedFilterAvailable;
            ComponentVisibilityManager.Instance.NotificationVisibility = _bNotificationsAvailable;
            ComponentVisibilityManager.Instance.LeftPanelAvailable = _bLeftPanelAvailable;
            ComponentVisibilityManager.Instance.ShowLoginScreen = _bShowLoginScreen;
            ComponentVisibilityManager.Instance.SearchVisible = _bSearchAllowed;
            ComponentVisibilityManager.Instance.RecentSortVisible = _bRecentSortVisible;
            ComponentVisibilityManager.Instance.TitleSortVisible = _bTitleSortVisible;
            ComponentVisibilityManager.Instance.LexileSortVisible = _bLexileSortVisible;
            ComponentVisibilityManager.Instance.AuthorSortVisible = _bAuthorSortVisible;
            ComponentVisibilityManager.Instance.InkPadButtonVisible = _bInkPadButtonVisible;
            ComponentVisibilityManager.Instance.ProductOrderSortVisibility = _bShowProductOrder;
            ComponentVisibilityManager.Instance.SyncVisibility = _bShowSync;
            ComponentVisibilityManager.Instance.ShowRegisterNewUser = _bShowRegisterNewUser;
            ComponentVisibilityManager.Instance.ShowForgotPassword = _bShowForgotPassword;
            ComponentVisibilityManager.Instance.ShowExternalResources = _bShowExternalResourcesFilterButton;
            ComponentVisibilityManager.Instance.AssignmentButtonVisibility = _bAssignmentButtonVisibility;
            ComponentVisibilityManager.Instance.MultiLanguageVisibility = _bMultiLangugeVisibility;
            ComponentVisibilityManager.Instance.ArebicLanguageVisibility = _bArebicLanguageVisibility;
            ComponentVisibilityManager.Instance.ChineseLanguageVisibility = _bChineseLanguageVisibility;
            ComponentVisibilityManager.Instance.DutchLanguageVisibility = _bDutchLanguageVisibility;
            ComponentVisibilityManager.Instance.GermanLanguageVisibility = _bGermanLanguageVisibility;
            ComponentVisibilityManager.Instance.HindiLanguageVisibility = _bHindiLanguageVisibility;
            ComponentVisibilityManager.Instance.ItalianLanguageVisibility = _bItalianLanguageVisibility;
            ComponentVisibilityManager.Instance.JapaneseLanguageVisibility = _bJapaneseLanguageVisibility;
            ComponentVisibilityManager.Instance.KoreanLanguageVisibility = _bKoreanLanguageVisibility;
            ComponentVisibilityManager.Instance.UrduLanguageVisibility = _bUrduLanguageVisibility;
            ComponentVisibilityManager.Instance.EnglishUsLanguageVisibility = _bEnglishUSLanguageVisibility;
            ComponentVisibilityManager.Instance.FrechLanguageVisibility = _bFrechLanguageVisibility;
            ComponentVisibilityManager.Instance.SpanishLanguageVisibility = _bSpanishLanguageVisibility;
            ComponentVisibilityManager.Instance.GG4LLogInVisibility = _bGG4LLogInVisibility;
            ComponentVisibilityManager.Instance.PluralLogInVisibility = _bPluralLogInVisibility;
            ComponentVisibilityManager.Instance.CleverLogInVisibility = _bCleverLogInVisibility;
            ComponentVisibilityManager.Instance.ClassLinkLogInVisibility = _bClassLinkLogInVisibility;
            ComponentVisibilityManager.Instance.CampionLogInVisibility = _bCampionLogInVisibility;
            ComponentVisibilityManager.Instance.GoogleLogInVisibility = _bGoogleLogInVisibility;
            ComponentVisibilityManager.Instance.SAMLSSOLogInVisibility = _bSAMLSSOLogInVisibility;
            ComponentVisibilityManager.Instance.LTISSOLogInVisibility = _bLTISSOLogInVisibility;
            ComponentVisibilityManager.Instance.SalesForceSSOLogInVisibility = _bSalesForceSSOLogInVisibility;
            ComponentVisibilityManager.Instance.TCMCleverLogInVisibility = _bTCMCleverLogInVisibility;
            
            // The header image, profile and name/email visibility flags have no read-only
            // override, so they keep their loaded values in every mode.
            ComponentVisibilityManager.Instance.HeaderUserProfileImage = _bHeaderUserProfileImage;
            ComponentVisibilityManager.Instance.UserProfileVisibility = _bUserProfileVisibility;
            ComponentVisibilityManager.Instance.UserNameEmailIdTitleVisibility = _bUserNameEmailIdTitleVisibility;
            ComponentVisibilityManager.Instance.ClassResourceVisibility = _bClassResourceVisibility;
            ComponentVisibilityManager.Instance.TeacherResourceVisibility = _bTeacherResourceVisibility;
            ComponentVisibilityManager.Instance.MyResourceVisibility = _bMyResourceVisibility;
            // True if any of six login buttons is visible. Example: only Google on gives true, and
            // all six off gives false. Campion and Knimbus logins do not count toward either grid.
            ComponentVisibilityManager.Instance.SsoGridVisibility = _bCleverLogInVisibility || _bSalesForceSSOLogInVisibility || _bGoogleLogInVisibility || _bClassLinkLogInVisibility || _bGG4LLogInVisibility || _bPluralLogInVisibility;
            // Second grid, driven by TCM Clever, SAML and LTI. All three are forced false in
            // read-only mode, so this grid is hidden there.
            ComponentVisibilityManager.Instance.SsoGrid2Visibility = _bTCMCleverLogInVisibility || _bSAMLSSOLogInVisibility || _bLTISSOLogInVisibility;
            ComponentVisibilityManager.Instance.LanPopupVisibility = _bLanPopupVisibility;
            ComponentVisibilityManager.Instance.WebCamForUserProfileVisibility = _bWebCamForUserProfileVisibility;
            ComponentVisibilityManager.Instance.SupportPopupVisibility = _bSupportPopupVisibility;
            // These read the public properties rather than private fields, so they reflect any
            // value set on them before this call, including the read-only reset.
            ComponentVisibilityManager.Instance.ExploreViewVisibility = ExploreViewVisibility;
            ComponentVisibilityManager.Instance.CustomFilterSortVisibility = CustomFilterSortingBarVisibility;
            ComponentVisibilityManager.Instance.AssignedBooksFilterVisibility = AssignedBooksFilterVisibility;
            ComponentVisibilityManager.Instance.HeaderFilterSearchVisibility = HeaderFilterSearchVisibility;
            ComponentVisibilityManager.Instance.CopyrightVisibility = _bCopyrightVisibility;

            // Called after the visibility copies and before the URLs below are composed, so the
            // composition sees whatever values this call leaves in the class.
            ConfigureServicesPath();

            NucleiInfoURL = NucleiServerURL + _strNucleiInfoURL;
            // The three profile URLs are built on KeaTenantUrl, which reads _strKeaTenantUrl at
            // this moment. Changing that field afterwards does not rebuild them.
            GetProfileDataURL = KeaTenantUrl + _strGetProfileDataURL;
            UpdateProfileDataURL = KeaTenantUrl + _strUpdateProfileDataURL;
            ChangeProfilePasswordURL = KeaTenantUrl + _strChangeProfilePasswordURL;
            // Assignment V2 count and feedback use the V2 service domain, while V1 feedback is
            // built on ServerURL.
            AssignmentV2CountURL = AssignmentV2ServiceDomain + _strAssignmentV2CountServiceURL;
            AssignmentV2FeedbackURL = AssignmentV2ServiceDomain + _strAssignmentV2FeedbackServiceURL;
            AssignmentV1FeedbackURL = ServerURL + _strAssignmentV1FeedbackServiceURL;
            // The PDFTron annotation and user-config URLs are copied as they are, with no base
            // domain added, unlike the lines around them.
            GetAnnotationsPDFTronURL = _strGetAnnotationsPDFTronServiceURL;
            SyncAnnotationsPDFTronURL = _strSyncAnnotationsPDFTronServiceURL;
            PDFTronUserConfigURL = _strPDFTronUserConfigServiceURL;
            AssignmentsImageURL = ImageURL;
            // From here on, every value is copied from its private field unchanged.
            DownloadPath = _strDownloadPath;
            RedeemCodeURL = _strRedeemCodeURL;
            CourseURL = _strCourseUrl;
            CourseLRSDetailsURL = _strCourseLRSDetailsURL;
            JWTTokenURL = _strJWTTokenURL;
            JWTValidateTokenURL = _strJWTValidateTokenURL;
            CourseDownloadURL = _strCourseDownloadUrl;
            LocalizationURL = _strlocalizationServiceURL;
            // The TCM Clever URL is copied together with its redirect host and local path.
            TCMCleverURL = _strTCMCleverURL;
            TCMCleverRedirectURIHost = _strTCMCleverRedirectURIHost;
            TCMCleverRedirectURILocalPath = _strTCMCleverRedirectURILocalPath;
            // The SalesForce SSO URL, redirect URL, response type and client ID are copied as a
            // group. SalesForceSSOClientID is read from _strSaleForceSSOClientID, whose name is
            // spelled differently.
            SalesForceSSOURL = _strSalesForceSSOUrl;
            SalesForceSSORedirectURL = _strSalesForceSSORedirectURL;
            SalesForceSSOResponseType = _strSalesForceSSOResponseType;
            SalesForceSSOClientID = _strSaleForceSSOClientID;
        }

        #endregion
    }
}
