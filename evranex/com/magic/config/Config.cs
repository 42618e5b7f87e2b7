/*
 * Builds the absolute service endpoint addresses held on the static Config class by prefixing
 * stored relative paths with one of three base addresses. A single private method reads the base
 * fields and writes each result into its own static member, so later code reads finished addresses
 * instead of joining strings itself. The bases must hold their final values before the method
 * runs, because each result is a snapshot. If a base changes afterwards, the built addresses stay
 * stale until the method runs again.
 */
namespace evranex.com.magic.config
{
    public static partial class Config
    {
        /// <summary>
        /// Joins strings by plain concatenation and adds no separator, so either the base must end
        /// with a slash or each relative path must begin with one. For a base "X/" and a path "y"
        /// the result is "X/y", while "X" and "y" give "Xy". In C#, a null operand in string
        /// concatenation counts as empty, so a null base yields just the relative path instead of
        /// throwing.
        /// </summary>
        private static void ConfigureServicesPath()
        {
            //Mapping domain urls


            DomainConfigURL = DomainURL + _strDomainConfigURL;

            // From here through the persistent filter entries, every address uses ServerURL as its
            // base, so changing that one base moves all of these services together.
            GetTokenURL = ServerURL + _strGetTokenURL;
            ProductDetailURL = ServerURL + _strProductDetailURL;
            TeacherProductActivationURL = ServerURL + _strTeacherProductActivationURL;
            NotificationsURL = ServerURL + _strNotificationsURL;
            AnalyticsURL = ServerURL + _strAnaliticsURL;
            AnnotationSyncURL = ServerURL + _strAnnotationsSyncURL;
            AnnotationGetURL = ServerURL + _strAnnotationGetURL;
            ProfileURL = ServerURL + _strProfileURL;
            ReaderURL = ServerURL + _strReaderURL;
            NotificationsReadStatusUpdateURL = ServerURL + _strNotificationsReadUpdateURL;
            NotificationreadAllUnreadNotifications = ServerURL + _strreadAllUnreadNotifications;
            PlatformLoginURL = ServerURL + _strPlatformLoginURL;
            AssignmentsURL = ServerURL + _strAssignmentsURL;
            UploadAssignmentsURL = ServerURL + _strUploadAssignmentsURL;
            AssessmentV2CountURL = ServerURL + _strAssessmentV2CountServiceURL;
            AssessmentV2FeedbackURL = ServerURL + _strAssessmentV2FeedbackServiceURL;
            PDFTronFeaturesURL = ServerURL + _strPDFTronFeaturesServiceURL;
            KeyServer = ServerURL + _strKeyServer;
            UploadProfileImageURL = ServerURL + _strUploadProfileImageURL;
            GetAssessmentAssignmentCount = ServerURL + _strGetAssessmentAssignmentCount;
            ForgetPasswordURL = ServerURL + _strForgetPasswordURL;
            ExternalURL = ServerURL + _strExternalContentURL;
            ProductResourcesURL = ServerURL + _strProductResourcesURL;
            ProductResourcesSubmitToTeacherURL = ServerURL + _strProductResourcesSubmitToTeacherURL;
            ProductResourceUploadURL = ServerURL + _strProductResourceUploadURL;
            ProductResourceTeacherSubmissionUploadURL = ServerURL + _strProductResourceTeacherSubmissionUploadURL;
            ProductResourceDeleteURL = ServerURL + _strProductResourceDeleteURL;
            ProductResourceTeacherSubmissionURL = ServerURL + _strProductResourceTeacherSubmissionDeleteURL;
            FilterURL = ServerURL + _strFilterURL;
            JoinClassURL = ServerURL + _strJoinClassURL;
            MobyReadURL = ServerURL + _strMobyReadURL;
            CheckHeartbeatURL = ServerURL + _strCheckHeartbeatURL;
            ValidateTokenURL = ServerURL + _strValidateTokenURL;
            ExternalLinkURL = ServerURL + _strExternalLinkURL;
            AppUpgradeURL = ServerURL + _strAppUpgradeURL;
            ReaderThemeDownloadURL = ServerURL + _strReaderThemeDownloadURL;
            AnalyticsBookReadStatusURL = ServerURL + _strAnalyticsBookReadStatusURL;
            AnalyticsDetailsURL = ServerURL + _strAnalyticsDetailsURL;
            ReaderConfigURL = ServerURL + _strReaderConfigURL;
            TenantConfigURL = ServerURL + _strTenantConfigURL;

            // The PSS entries follow the same pattern: each target field receives the string
            // formed from ServerURL and its own path field.
            GetPssURL = ServerURL + _strGetPssUser;
            SavePssUrl = ServerURL + _strSavePssUserPswd;

            PssValidataURL = ServerURL + _strPssValidataURL;

            DownloadCompeteStatusURL = ServerURL + _strDownloadCompleteStatusURL;
            MyResourceURL = ServerURL + _strMyResourceURL;
            PDFTronProductWebDetailsURL = ServerURL + _strPDFTronProductWebDetailsURL;

            LTIToolURL = ServerURL + _strLTIToolURL;

            GetWhiteListURL = ServerURL + _strGetWhiteListURL;

            AddUpdateFavoriteURL = ServerURL + _strAddUpdateFavorite;
            RemoveFavoriteURL = ServerURL + _strRemoveFavorite;
            SaveAssessmentOrderURL = ServerURL + _strSaveAssessmentOrderServiceURL;
            GetUserPrivacyURL = ServerURL + _strGetUserPrivacyServiceURL;
            SaveUserPrivacyURL = ServerURL + _strSaveUserPrivacyServiceURL;
            AutoAssignDataURL = ServerURL + _strAutoAssignDataServiceURL;
            AutoAssignSaveProductURL = ServerURL + _strAutoAssignSaveProductServiceURL;
            FilterProductListURL = ServerURL + _strfilterproductlistURL;
            DRMGetPersistentFilterURL = ServerURL + _strDRMGetPersistentFilterURL;
            DRMSavePersistentFilterURL = ServerURL + _strDRMSavePersistentFilterURL;


            // These four explore and search addresses use ExploreServicePrimaryDomain as their
            // base, so they can be served from a host apart from ServerURL.
            ExploreURL = ExploreServicePrimaryDomain + _strExploreURL;
            SearchFavOrAssignedProductsURL = ExploreServicePrimaryDomain + _strSearchFavOrAssignedProductsURL;
            GetUserFilterURL = ExploreServicePrimaryDomain + _strGetUserFilterURL;
            AddUpdateUserProductFilterURL = ExploreServicePrimaryDomain + _strAddUpdateUserProductFilterURL;
        }
    }
}
