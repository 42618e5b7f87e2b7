/*
 * Lets a learner switch the library between class resources and shared resources by pushing the
 * choice into the shared ResourceVM singleton, from both radio-button clicks and Return/Space key
 * presses. When library optimization is configured on, choosing class resources online (with a
 * non-download sort and no download-status filter) shows a loading popup, clears the product list
 * and starts the library optimization flow for page 1. In every other optimized case it loads
 * offline products and reapplies the current sort. Loading the control resets the tab visibility
 * flag to false.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using evranex.com.magic.vo;
using evranex.com.utils;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for StudentResourcesTab.xaml
    /// </summary>
    public partial class StudentResourcesTab : UserControl
    {
        public StudentResourcesTab()
        {
            InitializeComponent();
            // Labels come from localized text keys, so they follow the active language rather than
            // fixed XAML text.
            classaa.Content = CommonUtil.GetActualText("FILTER_CLASS_FILES_TEXT");
            shared.Content = CommonUtil.GetActualText("FILTER_SHARED_FILES_TEXT");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Every load sets the shared visibility flag to false; in this file only
            // ShowHideStudentResourcesTab can set it true.
            ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
        }

        /// <summary>
        /// Sets the tab visible only when the user type is LEARNER or IND_LEARNER and both
        /// class-resource and my-resource visibility are on; any other combination sets it false.
        /// </summary>
        private static void ShowHideStudentResourcesTab()
        {
            string _UserType = LoginVM.Instance.UserTypeInJSON;

            if ((_UserType == "LEARNER") || (_UserType == "IND_LEARNER"))
            {
                if ((ComponentVisibilityManager.Instance.ClassResourceVisibility) && (ComponentVisibilityManager.Instance.MyResourceVisibility))
                {
                    ComponentVisibilityManager.Instance.StudentResourceTabVisibility = true;
                }
                else
                {
                    ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
                }
            }
            else
            {
                ComponentVisibilityManager.Instance.StudentResourceTabVisibility = false;
            }
        }

        private void ClassResources_Click(object sender, RoutedEventArgs e)
        {
            if (Config.LibraryOptimizationEnable)
            {
             
                // The online flow needs all three conditions; for example, sorting by Download
                // takes the offline branch even when the network is up.
                if (Network.IsAvailable && (SortingVM.Instance.SelectedSortType != SortType.Download) && !DownloadFilterEnable())
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                    PopupViewModel.Instance.DisplayMessagePopup = true;
                    PopupViewModel.Instance.ShowAnimation = true;
                    CommonUtil.Offset = 2;

                    // This is the only call in the file that passes false. The product list is
                    // emptied before the service flow is started.
                    ResourceVM.Instance.SetResource(ResourceType.CLASS_RESOURCE, false);
                    ProductsViewModel.Instance.ClearAllProducts();

                    ServiceManager.Instance.ProcessLibraryOptimizationFlow(LoginVM.Instance.Token, 1, ResourceType.CLASS_RESOURCE, SortingVM.Instance.SelectedSortType, null);
                }
                else
                {
                    // Offline branch: selects class resources, reads products stored locally, then
                    // reapplies the selected sort.
                    ResourceVM.Instance.SetResource(ResourceType.CLASS_RESOURCE, true);
                    MainViewModel.Instance.BaseUserManager.GetOfflineProducts();
                    SortingVM.Instance.SetSorting(SortingVM.Instance.SelectedSortType, true);
                }
            }
            else
            {
                // With optimization off, only the resource type changes.
                ResourceVM.Instance.SetResource(ResourceType.CLASS_RESOURCE, true);
            }
        }

        /// <summary>
        /// Returns true only when a filter list exists and one entry has categoryid
        /// "DownloadStatus"; a null list yields false.
        /// </summary>
        private bool DownloadFilterEnable()
        {
            if (CommonUtil.UserSelectedFilters != null)
            {
                return CommonUtil.UserSelectedFilters.Any(x => x.categoryid == "DownloadStatus");
            }

            return false;
        }

        private void SharedResources_Click(object sender, RoutedEventArgs e)
        {
            ResourceVM.Instance.SetResource(ResourceType.MY_RESOURCE, true);
        }
        
        /// <summary>
        /// Return or Space selects class resources and checks the button. Unlike
        /// ClassResources_Click, this never takes the optimization path.
        /// </summary>
        private void RadioButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ResourceVM.Instance.SetResource(ResourceType.CLASS_RESOURCE, true);
                classaa.IsChecked = true;
            }
        }
        /// <summary>
        /// Return or Space selects shared resources and checks the button, the same way
        /// SharedResources_Click does.
        /// </summary>
        private void RadioButton_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                ResourceVM.Instance.SetResource(ResourceType.MY_RESOURCE, true);
                shared.IsChecked = true;
            }
        }

    }
}
