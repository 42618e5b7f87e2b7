using evranex.com.utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vm;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for Filter.xaml
    /// </summary>
    public partial class Filter : UserControl
    {
        /// <summary>
        /// Shared by every Filter instance. Each SetBindingToView call takes the next entry of the
        /// shared filter list, so a control's item source depends on call order, not on its
        /// DataContext.
        /// </summary>
        private static int iIndex;
        private FilterViewModel _objFilterViewModel;
        private bool _bLoaded = false;

        public static ExtendedScrollViewer ParentScrollContainer { get; set; }

        /// <summary>
        /// This event is get triggered when filter views are based on the scrollable update
        /// </summary>
        public static event EventHandler BindScrollableFilterButtonsToView;

        public static event EventHandler DisposeFilterItem;

        /// <summary>
        /// Default constructor for Filter user control
        /// </summary>
        public Filter()
        {            
            this.InitializeComponent();
            this.clearBtn.ToolTip = CommonUtil.GetActualText("FILTER_CLEAR_TEXT");
            this.clearBtn.Content = CommonUtil.GetActualText("FILTER_CLEAR_TEXT");
            this.ImgUpArrow.ToolTip = CommonUtil.GetActualText("FILTERS_COLLAPSE_TOOLTIP");
            this.ImgDownArrow.ToolTip = CommonUtil.GetActualText("FILTERS_EXPAND_TOOLTIP"); ;
        }

        /// <summary>
        /// This method is get executed on Filter user control load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again each time the control re-enters the visual tree. Unloaded drops
            // the subscriptions, so they are taken again on every load; the guard keeps the
            // bindings from being set twice.
            Filters.BindFilterItemsToView -= new EventHandler(SetScrollableFilterItemBindingToView);
            Filters.BindFilterItemsToView += new EventHandler(SetScrollableFilterItemBindingToView);
            Filters.Dispose -= new EventHandler(Dispose);
            Filters.Dispose += new EventHandler(Dispose);
            if (!_bLoaded)
            {
                _objFilterViewModel = (FilterViewModel)DataContext;
                // Hides the download-status group while the explore tab is shown. The comparisons
                // ignore case, so "DownloadStatus" also matches.
                if (ComponentVisibilityManager.Instance.ExploreViewVisibility && Config.ExploreCurrentTab.ToLower() == "explore" && _objFilterViewModel.ID.ToLower() == "downloadstatus")
                {
                    this.FilterParentGrid.Visibility = Visibility.Collapsed;
                }
                txtFilterName.SetBinding(TextBlock.TextProperty, CommonUtil.GetBinding("FilterBy", null, _objFilterViewModel, PropertyType.OBJECT));
                SetBindingToView();
                filtergrd.ToolTip = _objFilterViewModel.Title;
                AutomationProperties.SetName(filtergrd, _objFilterViewModel.Title);
                _bLoaded = true;
            }
        }

        /// <summary>
        /// This method is attached to the filter item update event and based on the event trigger
        /// it will update the scrollable filters bindings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetScrollableFilterItemBindingToView(object sender, EventArgs e)
        {
            SetBindingToView();
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                Expand();
            }
        }

        /// <summary>
        /// This method is used to set the UI binding based on the index value of filter
        /// and based on the binding triggers the BindScrollableFilterButtonsToView event
        /// which will set the UI binding for the filter items in this class only
        /// </summary>
        private void SetBindingToView()
        {
            // Wraps back to the first filter once every entry has been handed out. The list must
            // not be empty, because index 0 is read right after the reset.
            if (MainViewModel.Instance.FiltersVM.Filters.Count <= iIndex)
                SetiIndexToZero();
            FilterViewModel objFilterViewModel = GetFilterViewModel();
            Binding bFilterSource = CommonUtil.GetBinding("FilterButtons", objFilterViewModel, PropertyType.OBJECT);
            this.IcFilterItems.SetBinding(ItemsControl.ItemsSourceProperty, bFilterSource);
            // Raised with a null sender so listeners rebind their filter buttons after this
            // control's item source changes.
            if (BindScrollableFilterButtonsToView != null)
                BindScrollableFilterButtonsToView(null, new EventArgs());
        }

        /// <summary>
        /// This method is used to get the current filter view from the Filters collection
        /// </summary>
        /// <returns></returns>
        private static FilterViewModel GetFilterViewModel()
        {
            // Post-increment: returns the entry at the current position and moves the shared
            // position on for the next control. With three filters, the calls return 0, 1, 2, 0, …
            return MainViewModel.Instance.FiltersVM.Filters[iIndex++];
        }

        /// <summary>
        /// This method is used to set the iIndex to zero
        /// </summary>
        private static void SetiIndexToZero()
        {
            iIndex = 0;
        }

        /// <summary>
        /// To Expand / Collapse filter section
        /// </summary>
        private void Expand()
        {
            int iChildBorderHeight;
            DoubleAnimation yAnimation;
            // Expanding sets the flag immediately. Collapsing leaves it set until the animation
            // finishes, and FilterViewAnimation_Completed flips it then.
            if (!_objFilterViewModel.ExtendedViewVisibility)
            {
                _objFilterViewModel.ExtendedViewVisibility = true;
                iChildBorderHeight = _objFilterViewModel.FilterButtons.Count() * 31 + 25;
                yAnimation = new DoubleAnimation(0, iChildBorderHeight, TimeSpan.FromMilliseconds(150));
                GrdFilterItems.BeginAnimation(ScaleTransform.ScaleYProperty, yAnimation);
            }
            else
            {
                yAnimation = new DoubleAnimation(50, TimeSpan.FromMilliseconds(150));
                yAnimation.Completed += new EventHandler(FilterViewAnimation_Completed);
                GrdFilterItems.BeginAnimation(ScaleTransform.ScaleYProperty, yAnimation);
            }
        }
        
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Expand();
        }
        private void FilterViewAnimation_Completed(object sender, EventArgs e)
        {
            // Runs only after the collapse animation, so the flag goes from true to false at that
            // point.
            _objFilterViewModel.ExtendedViewVisibility = !_objFilterViewModel.ExtendedViewVisibility;
        }

        /// <summary>
        /// On Filter user control dispose event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Dispose(object sender, EventArgs e)
        {
            // Resets the shared position so the next populate hands out filters from the first
            // entry again.
            SetiIndexToZero();
            BindingOperations.ClearAllBindings(txtFilterName);
            BindingOperations.ClearAllBindings(this.IcFilterItems);
            if (DisposeFilterItem != null)
            {
                // Tells every FilterItem still subscribed to drop its DataContext.
                DisposeFilterItem(null, new EventArgs());
            }
        }

        /// <summary>
        /// This method is triggered on unloaded event of the Filter section
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Filters.BindScrollableFilterItemsToView -= new EventHandler(SetScrollableFilterItemBindingToView);
            Filters.BindFilterItemsToView -= new EventHandler(SetScrollableFilterItemBindingToView);
            Filters.Dispose -= new EventHandler(Dispose);
        }

        private void SelectToggleBtn_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (_objFilterViewModel.DeselectAllFilterVisibility)
            {
                _objFilterViewModel.OnDeselectAllClick();
                selectToggleBtn.ToolTip = CommonUtil.GetActualText("LIBRARY_FILTER_SELECT_ALL_TEXT");
                AutomationProperties.SetName(selectToggleBtn, CommonUtil.GetActualText("LIBRARY_FILTER_SELECT_ALL_TEXT"));
            }
            else
            {
                _objFilterViewModel.DeselectAllFilterVisibility = true;
                selectToggleBtn.ToolTip = CommonUtil.GetActualText("LIBRARY_FILTER_DESELECT_ALL_TEXT");
                AutomationProperties.SetName(selectToggleBtn, CommonUtil.GetActualText("LIBRARY_FILTER_DESELECT_ALL_TEXT"));
                _objFilterViewModel.OnSelectAllClick();
            }

        }
        private void Filtergrd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key== Key.Return || e.Key==Key.Space)
            {
                // Enter or Space is ignored while a touch scroll of the filter or product lists is
                // in progress, so a drag does not also expand or collapse a group.
                if (FiltersViewModel.Instance.FilterManipulation || ProductsViewModel.Instance.ProductsManipulation)
                    return;
                else
                    Expand();
            }
            if (e.Key==Key.Up)
            {
                // The Up key leaves the group only when the resources button is hidden. Otherwise
                // focus stays here.
                if (!ComponentVisibilityManager.Instance.ResourceButtonVisbility)
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Up);
                    this.MoveFocus(tRequest);
                }
                
            }
            
        }
        private void selectToggleBtn_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            _objFilterViewModel.OnSelectAllClick();
        }

        // A click comes from the mouse, the keyboard and the stylus alike (a stylus tap is also
        // raised as the mouse's, which is why the group header takes its MouseUp alone).
        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            _objFilterViewModel.OnDeselectAllClick();
        }

        private void selectToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            // The check state follows DeselectAllFilterVisibility: select all, or deselect all
            // once every button of the group is selected.
            SelectToggleBtn_AccessKeyPressed(sender, null);
        }
    }
}
