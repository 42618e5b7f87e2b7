/*
 * Turns the app-settings object of a login response into on/off flags for the UI and pushes them
 * into the static Config class. SetVisiBility reads every flag from the same dynamic settings
 * object and hands each group to its own Config update method: sort options, header components,
 * shelf components and miscellaneous availability. A setting that is missing or null falls back to
 * a default, false for most entries, so an absent entry leaves the feature off. A few arguments
 * are fixed to true and do not come from the settings at all.
 */
using FocusVMLib;
using evranex.com.magic.config;
using Microsoft.Win32;
using MvvmFoundation.Wpf;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        /// <summary>
        /// Expects a dynamic object whose AppSettings.APP_OBJECT holds one entry per feature, each
        /// with a visibilty member whose Value is read as a bool; the result goes only into Config
        /// and nothing is returned.
        /// </summary>
        private void SetVisiBility(dynamic objDynamic)
        {
            // All later reads go through this one settings object, so a null AppSettings here
            // stops the method before any Config method is called.
            dynamic appSettings = objDynamic.AppSettings.APP_OBJECT;
            // The null-conditional operator covers the whole chain, so a null entry gives null and
            // then the ?? default of false.
            bool studentSortByVisibility = appSettings.StudentSortByVisibility?.visibilty.Value ?? false;
            bool teacherSortByVisibility = appSettings.TeacherSortByVisibility?.visibilty.Value ?? false;
            // A single sort-visibility switch is on if either role enables it; for example,
            // Student true and Teacher missing gives true | false, which is true.
            bool currentSortByVisibiity = studentSortByVisibility | teacherSortByVisibility;
            // AuthorSortVisibility is read again for the header call below, so both places get the
            // same value.
            Config.UpdateSortVisibilty(currentSortByVisibiity,
                appSettings.ProductOrderSortVisibilty?.visibilty.Value ?? false,
                appSettings.TitleSortVisibilty?.visibilty.Value ?? false,
                appSettings.LexileSortVisibilty?.visibilty.Value ?? false,
                appSettings.RecentSortVisibilty?.visibilty.Value ?? false,
                appSettings.AuthorSortVisibility?.visibilty.Value ?? false);
            // The arguments are positional, so they must stay in the order
            // Config.UpdateHeaderConponentVisibility declares its parameters. DRMEnable and
            // KeaScormEnable default to true when missing, unlike the other entries, which default
            // to false.
            Config.UpdateHeaderConponentVisibility(appSettings.SearchVisibilty?.visibilty.Value ?? false,
                appSettings.AssignmentViewVisibilty?.visibilty.Value ?? false,
                appSettings.AssessmentVisibilty?.visibilty.Value ?? false,
                appSettings.NotificationsVisibilty?.visibilty.Value ?? false,
                appSettings.GotoAdminVisibilty?.visibilty.Value ?? false,
                true,
                appSettings.HeaderUserProfileImageVisibilty?.visibilty.Value ?? false,
                true,
                appSettings.AboutUsVisibilty?.visibilty.Value ?? false,
                appSettings.Mobihelp?.visibilty.Value ?? false,
                true,
                appSettings.PoweredByLinkVisibility?.visibilty.Value ?? false,
                appSettings.AccountOptionVisibilty?.visibilty.Value ?? false,
                appSettings.ExploreViewVisibility?.visibilty.Value ?? false,
                appSettings.CustomLibraryBottomBarVisibility?.visibilty.Value ?? false,
                appSettings.CustomFilterSortingBarVisibility?.visibilty.Value ?? false,
                appSettings.FavoriteVisibility?.visibilty.Value ?? false,
                appSettings.AuthorSortVisibility?.visibilty.Value ?? false,
                appSettings.AssignedBooksVisibility?.visibilty.Value ?? false,
                appSettings.DRMEnable?.visibilty.Value ?? true,
                appSettings.ElasticSearchEnable?.visibilty.Value ?? false,
                appSettings.MultiLanguageVisibility?.visibilty.Value ?? false,
                appSettings.TeacherNotificationsVisibilty?.visibilty.Value ?? false,
                appSettings.HeartbeatCallBackAvailable?.visibilty.Value ?? false,
                appSettings.MobyReadVisibility?.visibilty.Value ?? false,
                appSettings.CourseContentSupport?.visibilty.Value ?? false,
                appSettings.KeaScormEnable?.visibilty.Value ?? true,
                appSettings.AssignmentV2Visibilty?.visibilty.Value ?? false,
                appSettings.AssessmentV2Visibilty?.visibilty.Value ?? false,
                appSettings.PDFTRONEnabled?.visibilty.Value ?? false,
                appSettings.ProfileSectionDisabled?.visibilty.Value ?? false,
                appSettings.DefaultAssessmentTabEnabled?.visibilty.Value ?? false,
                appSettings.LibraryOptimization?.visibilty.Value ?? false,
                appSettings.Filterpersistence?.visibilty.Value ?? false,
                appSettings.LibraryCardMetaDataVisibility?.visibilty.Value ?? false,
                appSettings.PDFTRONWebViewerEnabled?.visibilty.Value ?? false,
                appSettings.OnlyPDFSupportedPDFTRON?.visibilty.Value ?? false,
                appSettings.CustomHeaderVisibility?.visibilty.Value ?? false,
                appSettings.isLocalHelpVisible?.visibilty.Value ?? false
                );

            // AssignmentViewVisibilty also feeds the header call above.
            // NameAndProfilePicVisibility fills two positions here, so one setting controls both
            // of them.
            Config.UpdateShelfComponentVisbility(appSettings.ClassResourcesVisibility?.visibilty.Value ?? false,
                appSettings.TeacherResourcesVisibility?.visibilty.Value ?? false,
                appSettings.MyResourcesVisibility?.visibilty.Value ?? false,
                appSettings.FiltersVisibilty?.visibilty.Value ?? false,
                appSettings.SettingsVisibilty?.visibilty.Value ?? false,
                appSettings.StudentAnalyticsOptionVisibility?.visibilty.Value ?? false,
                appSettings.NameAndProfilePicVisibility?.visibilty.Value ?? false,
                appSettings.InkPadVisibilty?.visibilty.Value ?? false,
                appSettings.PollViewVisibilty?.visibilty.Value ?? false,
                true,
                appSettings.NameAndProfilePicVisibility?.visibilty.Value ?? false,
                appSettings.AssignmentViewVisibilty?.visibilty.Value ?? false,
                appSettings.ProductExpiryTextVisibility?.visibilty.Value ?? false,
                appSettings.UserAnnotationStatsVisibility?.visibilty.Value ?? false
                );

            // The first and last arguments are fixed to true; only the two middle flags come from
            // the settings.
            Config.UpdateMiscellaneousComponentAvailability(true,
            appSettings.NucleiVisibility?.visibilty.Value ?? false,
            appSettings.EnableTimerBasedSync?.visibilty.Value ?? false,
            true);
        }
    }
}
