/*
 * Applies tenant settings to the static Config class: tenant identity, student-portal URL parts,
 * content metadata filters and many feature and visibility flags. Most setters write each flag to
 * a private static field of Config and to the matching property of the ComponentVisibilityManager
 * singleton in one chained assignment, so both copies start equal. Some flags are set by more than
 * one method, so the call made last decides their value. UpdateServicesPrimaryDomain switches
 * stored URLs from http to https and then has ConfigureServicesPath rebuild the service paths from
 * them.
 */
using System;
using System.Dynamic;
using evranex.com.magic.vo;
using evranex.com.utils;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.config
{
    public static partial class Config
    {
        /// <summary>
        /// The three members are read by name at runtime from whatever dynamic object is passed. A
        /// null argument returns early and keeps the previous tenant name, URL and ID.
        /// </summary>
        private static void SetKeaTenantConfig(dynamic keaTenantConfig)
        {
            if (keaTenantConfig != null)
            {
                _strKeaTenantName = keaTenantConfig.tenantName;
                _strKeaTenantUrl = keaTenantConfig.tenantUrl;
                _strKeaTenantID = keaTenantConfig.tenantId;
            }
        }
        public static void UpdateServicesPrimaryDomain()
        {
            _strServer = _strServer.Replace("http://", "https://");
            ServerURL = ServerURL.Replace("http://", "https://");
            DomainURL = DomainURL.Replace("http://", "https://");
            HttpStatus = "https://";
            _strExploreServicePrimaryDomain = _strExploreServicePrimaryDomain.Replace("http://", "https://");
            // Runs after the rewrites, so anything it derives from these fields sees the https
            // forms.
            ConfigureServicesPath();
        }

        /// <summary>
        /// Picks the portal base segment and the hash suffixes for the assignment and assessment
        /// views. True gives "studentportal" with "#/dashboard/homework/homeworkpending"; false
        /// gives "launchpad" with "#assignments". Each branch sets all three fields, so no value
        /// from the other mode is left behind.
        /// </summary>
        private static void ConfigureStudentPortal(bool studentPortalV2Enabled)
        {
            if (studentPortalV2Enabled)
            {
                _strStudentPortalURLBase = "studentportal";
                _strAssignmentSuffix = "#/dashboard/homework/homeworkpending";
                _strAssessmentSuffix = "#/dashboard/assessment/assessmentpending";
            }
            else
            {
                _strStudentPortalURLBase = "launchpad";
                _strAssignmentSuffix = "#assignments";
                _strAssessmentSuffix = "#assessment";
            }
        }

        /// <summary>
        /// A null argument keeps the current shared list. Otherwise the list is cleared first, so
        /// repeated calls replace the contents rather than append, and an empty collection leaves
        /// it empty. Each item's displayName, enabled, id, name and seq are copied into a new
        /// ContentMetaFilterVO, in the order the collection yields them. The dynamic values are
        /// converted to the property types at runtime.
        /// </summary>
        private static void SetContentMetaFilters(dynamic contentMetaFilterList)
        {
            if (contentMetaFilterList != null)
            {
                CommonUtil.ContentMetaFilterList.Clear();
                foreach (dynamic item in contentMetaFilterList)
                {
                    ContentMetaFilterVO contentMetaFilterdata = new ContentMetaFilterVO()
                    {
                        DisplayName = item.displayName,
                        Enabled = item.enabled,
                        Id = item.id,
                        Name = item.name,
                        Sequence = item.seq
                    };
                    CommonUtil.ContentMetaFilterList.Add(contentMetaFilterdata);
                }
            }

        }

        public static void UpdateTenant(string strTenant)
        {
            Tenant = strTenant;
        }
        public static void UpdateTenantConfigJSON(dynamic objDynamic)
        {
            // Stores the given object itself; no parsing or copying happens here.
            TenantConfigurationJSON = objDynamic;
        }

        public static void UpdateSortVisibilty(bool bSortVisibility, bool bProductOrderVisibility, bool bTitleSoftVisibility, bool bLexileSortVisibility, bool bRecentSoftVisibility, bool bAuthorSortVisibility)
        {
            // Sorting is shown only when the master flag is true and at least one of the
            // product-order, title, Lexile or recent flags is true. The author flag does not
            // count. For example, master true with only author true gives false. The single |
            // operators evaluate all four operands, but the result equals that of ||.
            ComponentVisibilityManager.Instance.SortingVisibility = _bSortingButtonVisible = (bSortVisibility && (bProductOrderVisibility | bTitleSoftVisibility | bLexileSortVisibility |bRecentSoftVisibility));
            // When sorting ends up hidden, the per-sort flags below are not touched and keep
            // whatever they held before.
            if (ComponentVisibilityManager.Instance.SortingVisibility)
            {
                ComponentVisibilityManager.Instance.RecentSortVisible = _bRecentSortVisible = bRecentSoftVisibility;
                ComponentVisibilityManager.Instance.LexileSortVisible = _bLexileSortVisible = bLexileSortVisibility;
                ComponentVisibilityManager.Instance.TitleSortVisible = _bTitleSortVisible = bTitleSoftVisibility;
                ComponentVisibilityManager.Instance.ProductOrderSortVisibility = _bShowProductOrder = bProductOrderVisibility;
                ComponentVisibilityManager.Instance.AuthorSortVisible = _bAuthorSortVisible = bAuthorSortVisibility;
            }


        }

        public static void UpdateMultilanguageVisibility(bool bMultilanguageVisibility, bool bArebicLanguageVisibility, bool bChineseLanguageVisibility, bool bDutchLanguageVisibility, bool bEnglishUSLanguageVisibility, bool bFrechLanguageVisibility, bool bGermanLanguageVisibility, bool bHindiLanguageVisibility, bool bItalianLanguageVisibility, bool bJapaneseLanguageVisibility, bool bKoreanLanguageVisibility, bool bSpanishLanguageVisibility, bool bUrduLanguageVisibility)
        { 
            // The multi-language master flag is stored next to the per-language flags, but this
            // method does not use it to gate them; each language flag is written as passed.
            // UpdateHeaderConponentVisibility writes the same master flag, so whichever of the two
            // runs later sets it.
            ComponentVisibilityManager.Instance.MultiLanguageVisibility = _bMultiLangugeVisibility = bMultilanguageVisibility;
            ComponentVisibilityManager.Instance.ArebicLanguageVisibility = _bArebicLanguageVisibility = bArebicLanguageVisibility;
            ComponentVisibilityManager.Instance.ChineseLanguageVisibility = _bChineseLanguageVisibility = bChineseLanguageVisibility;
            ComponentVisibilityManager.Instance.DutchLanguageVisibility = _bDutchLanguageVisibility = bDutchLanguageVisibility;
            ComponentVisibilityManager.Instance.GermanLanguageVisibility = _bGermanLanguageVisibility = bGermanLanguageVisibility;
            ComponentVisibilityManager.Instance.HindiLanguageVisibility = _bHindiLanguageVisibility = bHindiLanguageVisibility;
            ComponentVisibilityManager.Instance.ItalianLanguageVisibility = _bItalianLanguageVisibility = bItalianLanguageVisibility;
            ComponentVisibilityManager.Instance.JapaneseLanguageVisibility = _bJapaneseLanguageVisibility = bJapaneseLanguageVisibility;
            ComponentVisibilityManager.Instance.KoreanLanguageVisibility = _bKoreanLanguageVisibility = bKoreanLanguageVisibility;
          
            ComponentVisibilityManager.Instance.UrduLanguageVisibility = _bUrduLanguageVisibility = bUrduLanguageVisibility;
            ComponentVisibilityManager.Instance.EnglishUsLanguageVisibility = _bEnglishUSLanguageVisibility = bEnglishUSLanguageVisibility;
            ComponentVisibilityManager.Instance.FrechLanguageVisibility = _bFrechLanguageVisibility = bFrechLanguageVisibility;
            ComponentVisibilityManager.Instance.SpanishLanguageVisibility = _bSpanishLanguageVisibility = bSpanishLanguageVisibility;
        
        }

        public static void UpdateHeaderConponentVisibility(bool bSearchVisisbility, bool bAssignmentVisibility, bool bAssessmentVisibility,
            bool bNotificationVisibility, bool bAdminButtonVisibility, bool bSyncVisibility, bool bHeaderProfileVisbility, bool bLogOutButtonVisibility,
            bool bAboutUsVisibility, bool bSupportVisibility, bool bPrivacyPolityVisibility, bool bPoweredByLinkVisibility, bool bAccountVisibility,
            bool bExploreViewVisibility, bool bCustomLibraryBottomBarVisibility, bool bCustomFilterSortingBarVisibility, bool bFavoriteVisibility,
            bool bAuthorSortVisibility, bool bAssignedBooksVisibility,
            bool bDRMEnable, bool bElasticSearchEnable, bool multiLanguageVisibility,
            bool bTeacherNotificationVisibility, bool heartbeatCallBackAvailable,
            bool mobyReadVisibility, bool courseContentSupport, bool keaScormEnable, bool assignmentV2Enable, bool assessmentV2Enable,
            bool pdfTronEnable, bool profileSectionDisabled, bool defaultAssessmentTabEnabled, bool libraryOptimizationEnable,
            bool filterPersistence, bool libraryCardMetaDataVisibility, bool pdftronWebViewerEnabled, bool onlyPDFSupportedPDFTRON,
            bool customHeaderVisibility, bool localHelpVisible)
        {
            // Flags are written one by one; some go to both Config and the visibility manager,
            // others only to one of them.
            ComponentVisibilityManager.Instance.SearchVisible = _bSearchAllowed = bSearchVisisbility;

            ComponentVisibilityManager.Instance.AssignmentButtonVisibility = _bAssignmentButtonVisibility = bAssignmentVisibility;
            // The assessment flag is kept only in the private field; no visibility-manager
            // property is set for it.
            _bAssessmentButtonVisibility = bAssessmentVisibility;
            ComponentVisibilityManager.Instance.NotificationVisibility = _bNotificationsAvailable = bNotificationVisibility;
            TeacherNotificationsAvailable = bTeacherNotificationVisibility;
            _bAdminButtonVisible = bAdminButtonVisibility;
            ComponentVisibilityManager.Instance.HeaderUserProfileImage = _bHeaderUserProfileImage = bHeaderProfileVisbility;
            _bShowAboutUsBox = bAboutUsVisibility;
            _bShowSupport = bSupportVisibility;
            _bShowPrivacyPolicy = bPrivacyPolityVisibility;
            AccountPanelVisibility = bAccountVisibility;
            // Overwrites the master language flag that UpdateMultilanguageVisibility also sets.
            ComponentVisibilityManager.Instance.MultiLanguageVisibility = _bMultiLangugeVisibility = multiLanguageVisibility;
            // Set to false on every call, whatever bPoweredByLinkVisibility holds.
            ComponentVisibilityManager.Instance.PoweredByLinkVisibility = false;
            ComponentVisibilityManager.Instance.ExploreViewVisibility = bExploreViewVisibility;
            ComponentVisibilityManager.Instance.ExploreLibraryVisibility = bCustomLibraryBottomBarVisibility;
            ComponentVisibilityManager.Instance.CustomFilterSortVisibility = bCustomFilterSortingBarVisibility;
            ComponentVisibilityManager.Instance.FavouriteVisibility = bFavoriteVisibility;
            // UpdateSortVisibilty also writes AuthorSortVisible, but only when sorting is visible.
            // The author flag ends up as given by whichever of the two runs last.
            ComponentVisibilityManager.Instance.AuthorSortVisible = _bAuthorSortVisible = bAuthorSortVisibility;
            ComponentVisibilityManager.Instance.AssignedBooksFilterVisibility = bAssignedBooksVisibility;
            ComponentVisibilityManager.Instance.MobyReadVisibility = mobyReadVisibility;
            DRMEnable = bDRMEnable;
            HeartbeatCallBackAvailable = heartbeatCallBackAvailable;
            CourseContentSupport = courseContentSupport;
            KeaScormEnable = keaScormEnable;
            AssignmentV2Enable = assignmentV2Enable;
            AssessmentV2Enable = assessmentV2Enable;
            ProfileSectionDisabled = profileSectionDisabled;
            DefaultAssessmentTabEnabled = defaultAssessmentTabEnabled;
            ComponentVisibilityManager.Instance.PdfTronViewVisibility = pdfTronEnable;
            LibraryOptimizationEnable = libraryOptimizationEnable;
            FilterPersistenceEnable = filterPersistence;
            LibraryCardMetaDataVisibility = libraryCardMetaDataVisibility;
            PDFTRONWebViewerEnabled = pdftronWebViewerEnabled;
            OnlyPDFSupportedPDFTRON = onlyPDFSupportedPDFTRON;
            ComponentVisibilityManager.Instance.CustomHeaderVisibility = customHeaderVisibility;
            isLocalHelpVisible = localHelpVisible;
        }
        /// <summary>
        /// Copies shelf-area flags into Config fields and visibility-manager properties.
        /// </summary>
        public static void UpdateShelfComponentVisbility(bool bClassResourcesVisibility, bool bTeacherResourcesVisibility,
            bool bMyResourcesVisibility, bool bFiltersVisibilty, bool bSettingsVisibilty,
            bool bStudentAnalyticsOptionVisibility, bool bNameAndProfilePicVisibility, bool bInkPadVisibilty, bool bPollViewVisibilty, bool bContentUpdateNotificationVisibility,
            bool bUserProfileVisibility,
            bool bAssignmentViewVisibiltyVisbility, bool bProductExpiryTextVisibility, bool bUserAnnotationStatsVisibility)
        {
            ComponentVisibilityManager.Instance.ClassResourceVisibility = _bClassResourceVisibility = bClassResourcesVisibility;
            ComponentVisibilityManager.Instance.TeacherResourceVisibility = _bTeacherResourceVisibility = bTeacherResourcesVisibility;
            ComponentVisibilityManager.Instance.MyResourceVisibility = _bMyResourceVisibility = bMyResourcesVisibility;
            ComponentVisibilityManager.Instance.FilterVisibility = _bFilterButtonVisible = bFiltersVisibilty;
            ComponentVisibilityManager.Instance.SettingVisibility = _bSettingsButtonVisible = bSettingsVisibilty;
            // The analytics option is kept only in the private field.
            _bAnalyticsButtonVisibility = bStudentAnalyticsOptionVisibility;
            ComponentVisibilityManager.Instance.InkPadButtonVisible = _bInkPadButtonVisible = bInkPadVisibilty;
            // Writes the same value to the ContentUpdateNotification member and its backing flag.
            ContentUpdateNotification = _bContentUpdateNotification = bContentUpdateNotificationVisibility;
            ComponentVisibilityManager.Instance.UserProfileVisibility = _bUserProfileVisibility = bUserProfileVisibility;
            // Forced to false on every call, independent of the arguments.
            ComponentVisibilityManager.Instance.LeftPanelAvailable = false;
            ComponentVisibilityManager.Instance.ProductExpiryTextVisibility = bProductExpiryTextVisibility;
            ComponentVisibilityManager.Instance.AnnotationStatsVisibility = bUserAnnotationStatsVisibility;
        }
        /// <summary>
        /// Three flags go to both a public member and a private field. The timer-based sync flag
        /// goes only to _bAllowAutoSync.
        /// </summary>
        public static void UpdateMiscellaneousComponentAvailability(bool bAllowSapphireOffline, bool bNucleiVisibility, bool bEnableTimerBasedSync, bool bAnalyticsDataCapture)
        {
            MReadOfflineEnabled = _bAllowMReadOffline = bAllowSapphireOffline;
            NucleiBundleDownload = _bNucleiBundleDownload = bNucleiVisibility;
            _bAllowAutoSync = bEnableTimerBasedSync;
            AnalyticsEnabled = _bAnalyticsEnabled = bAnalyticsDataCapture;
        }
    }
}
