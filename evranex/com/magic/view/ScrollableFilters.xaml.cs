/*
 * Binds each loaded filter strip to one filter view model in order, using a static index shared by
 * all instances. Each time Filter raises BindScrollableFilterButtonsToView, every subscribed
 * instance takes the next entry of MainViewModel's Filters and binds its items control to that
 * filter's FilterButtons. Example: with three filters and three instances, the handlers get
 * indexes 0, 1 and 2. A fourth instance sees 3 <= 3 and keeps its old binding. The index goes back
 * to zero when SyncVM raises ResetFilterViewCount or when any instance unloads.
 */
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view
{
    public partial class ScrollableFilters : UserControl
    {
        /// <summary>
        /// Static, so the position is shared by every instance rather than kept per control.
        /// </summary>
        private static int iFilterVM = 0;

        public ScrollableFilters()
        {
            InitializeComponent();
            Filter.BindScrollableFilterButtonsToView += new EventHandler(setScrollableFilterButtonBindingToView);
            SyncVM.Instance.ResetFilterViewCount += Instance_ResetFilterViewCount;
            // Removing before adding keeps exactly one ResetFilterViewCount handler after an
            // Unloaded and Loaded cycle, without doubling it when the first Loaded follows the
            // constructor.
            Loaded += (s, args) =>
            {
                SyncVM.Instance.ResetFilterViewCount -= Instance_ResetFilterViewCount;
                SyncVM.Instance.ResetFilterViewCount += Instance_ResetFilterViewCount;
            };
        }

        private void Instance_ResetFilterViewCount(object sender, EventArgs e)
        {
            ResetIFilterVM();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ResetIFilterVM();
            // A new delegate still detaches the handler, because delegates compare equal by target
            // and method.
            Filter.BindScrollableFilterButtonsToView -= new EventHandler(setScrollableFilterButtonBindingToView);
            SyncVM.Instance.ResetFilterViewCount -= Instance_ResetFilterViewCount;
        }

        private void setScrollableFilterButtonBindingToView(object sender, EventArgs e)
        {
            // Stops once every filter has been handed out, so the indexer below never goes past
            // the end.
            if (MainViewModel.Instance.FiltersVM.Filters.Count <= iFilterVM)
            {
                return;
            }

            FilterViewModel filterVM = GetFilterViewModel();
            var bindingObjForSelectedFilterButton = CommonUtil.GetBinding("FilterButtons", filterVM, PropertyType.OBJECT);
            ScrollableFilterItemsControl.SetBinding(ItemsControl.ItemsSourceProperty, bindingObjForSelectedFilterButton);
        }

        public static void ResetIFilterVM()
        {
            iFilterVM = 0;
        }

        private static FilterViewModel GetFilterViewModel()
        {
            // The post-increment returns the current index and advances it for the next instance.
            return MainViewModel.Instance.FiltersVM.Filters[iFilterVM++];
        }

    }
}
