/*
 * Builds the filter panel from the shared filter view model and rebuilds or tears it down when
 * that model raises its populate and dispose events. SetBindingToView binds the groups, then
 * raises static events so each Filter group control binds its own buttons, while DisposeView
 * raises Dispose so the groups clear their bindings before the panel's own are cleared. The
 * _bLoaded flag links the two: populate binds only while it is false, and dispose resets it. Touch
 * dragging scrolls the panel by hand, and FilterManipulation is kept true for the length of a drag
 * so the groups do not expand or collapse on it.
 */
using evranex.com.utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for Filters.xaml
    /// </summary>
    public partial class Filters : UserControl
    {
        /// <summary>
        /// Set after a successful bind and cleared by DisposeView, so a repeated populate does not
        /// bind again.
        /// </summary>
        private bool _bLoaded = false;
        /// <summary>
        /// Scroll offset at the start of a drag; each delta is measured from it.
        /// </summary>
        private double dVerticalOffSet = 0;
        /// <summary>
        /// Offset last requested during a drag, kept as the start point for the next one.
        /// </summary>
        private double dHeight = 0;

        /// <summary>
        /// This event is attached to the Filter item user control and it make sure the 'FilterItems'
        /// are bind to the view based on the scrollable filter update and filter item update
        /// is trigrred
        /// </summary>
        public static event EventHandler BindScrollableFilterItemsToView;

        /// <summary>
        /// This event is attached to the Filter item user control and it make sure the 'FilterItems'
        /// are bind to the view in all the situation
        /// </summary>
        public static event EventHandler BindFilterItemsToView;

        /// <summary>
        /// This event handles the triggering of the 
        /// event that will close the opened PopUps
        /// </summary>
        public static event EventHandler CloseOpenedPopUps;

        /// <summary>
        /// This event handles calling the dispose methods
        /// when the filter view is disposed
        /// </summary>
        public static event EventHandler Dispose;

        /// <summary>
        /// Default constructor for the Filters user control
        /// </summary>
        public Filters()
        {
            this.InitializeComponent();
            this.Init();
            this.LblNoFilter.Content = CommonUtil.GetActualText("NO_FILTER_AVAILABLE");
            this.showTitleAndAuthorTxtBlock.Text = CommonUtil.GetActualText("LIBRARY_FILTER_SHOW_AUTHOR_DETAILS_TEXT");
        }

        /// <summary>
        /// This method is used to initilaize the Filter panel inside the Library View
        /// </summary>
        private void Init()
        {
            // Builds at once when filters are already present; otherwise waits for
            // PopulateFilterView.
            if (FiltersViewModel.Instance.Filters.Count != 0)
            {
                PopulateView(null, null);

            }
            FiltersViewModel.Instance.DisposeFilterView += new EventHandler(DisposeView);
            FiltersViewModel.Instance.PopulateFilterView += new EventHandler(PopulateView);
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                // In the explore view the resources part stays collapsed; elsewhere it follows
                // ResourceButtonVisbility as the value changes.
                BoolToVisibilityConverter ResourceViewConverter = new BoolToVisibilityConverter()
                {
                    Value_False = System.Windows.Visibility.Collapsed,
                    Value_True = System.Windows.Visibility.Visible
                };
                this.ResourcesView.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ResourceButtonVisbility",
                    ResourceViewConverter, ComponentVisibilityManager.Instance, PropertyType.OBJECT));
            }
            else
            {
                this.ResourcesView.Visibility = Visibility.Collapsed;
            }
            this.Width = 0;
            UpdateTitleAndAuthorRowHeight();
        }

        private void UpdateTitleAndAuthorRowHeight()
        {
            // The split yields "en", so only a locale equal to "en" keeps the row height from the
            // markup; "fr", or even "en-US", gets 50.
            if(Config.Locale != "en-US".Split(new char[] { '-' })[0])
            {
                TitleAndAuthorRow.Height = new GridLength(50);
            }
        }

        /// <summary>
        /// This method is used to populate the Filter panel inside the Library view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopulateView(object sender, EventArgs e)
        {            
            if (ComponentVisibilityManager.Instance.FilterVisibility)
            {
                // Setting true before false makes the final false a real change even if the value
                // was already false, so handlers that act only on a change still run.
                FiltersViewModel.Instance.FilterViewVisibility = true;
                FiltersViewModel.Instance.FilterViewVisibility = false;
            }
            if (ProductsViewModel.Instance.TitleAuthorVisibility)
            {
                TbTitleAuthorVisibility.IsChecked = true;
            }
            else
            {
                // A ToggleButton raises Unchecked only when IsChecked changes, so checking it
                // first makes sure the unchecked state's handlers run on every populate.
                TbTitleAuthorVisibility.IsChecked = true;
                TbTitleAuthorVisibility.IsChecked = false;
            }
            // A rebuilt list starts at the top instead of at the old list's offset.
            this.GrdScrollViewer.ScrollToTop();
            SetBindingToView();
        }

        /// <summary>
        /// This method is used to dipose the Filter panel inside the Library view 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisposeView(object sender, EventArgs e)
        {
            // Raised first so each Filter group resets the shared index and clears its bindings
            // while the items source is still bound.
            if (Dispose != null)
            {
                Dispose(null, new EventArgs());
            }
            _bLoaded = false;
            BindingOperations.ClearAllBindings(this.IcFilter);
            // While a sync is running the panel stays subscribed, so a later PopulateFilterView
            // can rebuild it.
            if (!SyncVM.Instance.SyncFlag)
            {
                FiltersViewModel.Instance.DisposeFilterView -= new EventHandler(DisposeView);
                FiltersViewModel.Instance.PopulateFilterView -= new EventHandler(PopulateView);
            }
        }
        
        /// <summary>
        /// This method is called when the data binding is executed from the LibraryViewModel
        /// </summary>
        private void SetBindingToView()
        {
            // An empty filter list leaves the panel unbound and _bLoaded false, so a later
            // populate can still bind.
            if (FiltersViewModel.Instance.Filters.Any() && !_bLoaded)
            {
                FiltersViewModel objFilterViewModel = MainViewModel.Instance.FiltersVM;
                Binding objFilterSourceBinding = CommonUtil.GetBinding("Filters", objFilterViewModel, PropertyType.OBJECT);
                this.IcFilter.SetBinding(ItemsControl.ItemsSourceProperty, objFilterSourceBinding);
                // Either section can move keyboard focus to the title/author toggle through these
                // events.
                ExploreSection.MoveToFilter += new EventHandler(LibrarySection_moveToFilter);
                LibrarySection.MoveToFilter += new EventHandler(LibrarySection_moveToFilter);
                // Groups subscribed to BindFilterItemsToView rebind their buttons in turn, each
                // taking the next filter through Filter's static index.
                if (Filters.BindScrollableFilterItemsToView != null)
                    Filters.BindScrollableFilterItemsToView(this, new EventArgs());
                if (Filters.BindFilterItemsToView != null)
                    Filters.BindFilterItemsToView(this, new EventArgs());
                // Filter groups read this scroll viewer as their container from here on.
                Filter.ParentScrollContainer = this.GrdScrollViewer;
                FiltersViewModel.Instance.FilterViewLoaded = true;
                _bLoaded = true;
            }
        }

        private void LibrarySection_moveToFilter(object sender, EventArgs e)
        {
            Keyboard.Focus(TbTitleAuthorVisibility);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            ProductsViewModel.Instance.TitleAuthorVisibility = !ProductsViewModel.Instance.TitleAuthorVisibility;
        }

        /// <summary>
        /// Making the panel the container measures translations against it, not against the child
        /// that was touched.
        /// </summary>
        private void FilterSectionGroup_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            e.Handled = true;
            CloseOpenedPopups();
        }

        /// <summary>
        /// Fires once: the timer is stopped and the handler detached on the first tick.
        /// </summary>
        private void OnManipulationCompleted(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= new EventHandler(OnManipulationCompleted);
            // Clearing this lets Return and Space on a group expand or collapse it again.
            FiltersViewModel.Instance.FilterManipulation = false;
        }

        private void FilterSectionGroup_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Clamps the drag result to the scrollable range; with an extent of 800, a viewport of
            // 300 and a result of 620, the stored start becomes 500, and -40 becomes 0.
            dVerticalOffSet = dHeight;
            if (dVerticalOffSet < 0)
            {
                dVerticalOffSet = 0;
            }
            else if (dVerticalOffSet > (this.GrdScrollViewer.ExtentHeight - this.GrdScrollViewer.ViewportHeight))
            {
                dVerticalOffSet = (this.GrdScrollViewer.ExtentHeight - this.GrdScrollViewer.ViewportHeight);
            }
            // A zero interval still defers the reset to a later dispatcher pass, so input already
            // queued from the gesture still sees FilterManipulation as true.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += OnManipulationCompleted;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0);
            dispatcherTimer.Start();    
        }

        private void FilterSectionGroup_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Dragging down gives a positive Y, which lowers the offset; the same start offset is
            // used for the whole gesture because the translation is cumulative.
            dHeight = dVerticalOffSet - e.CumulativeManipulation.Translation.Y;
            this.GrdScrollViewer.ScrollToVerticalOffset(dHeight);
            // Filter groups ignore Return and Space while this is true.
            FiltersViewModel.Instance.FilterManipulation = true;
        }

        private void CloseOpenedPopups()
        {
            if (CloseOpenedPopUps != null)
            {
                // Raised with a null sender, so handlers cannot tell which panel started the drag.
                CloseOpenedPopUps(null, EventArgs.Empty);
            }
        }

        private void TbTitleAuthorVisibility_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip and automation name are set on hover, so screen readers hear the action
            // that matches the current check state.
            if(TbTitleAuthorVisibility.IsChecked.Value)
            {
                TbTitleAuthorVisibility.ToolTip = CommonUtil.GetActualText("FILTERS_SHOW_HIDE_TITLE_TOOLTIP");
                System.Windows.Automation.AutomationProperties.SetName(TbTitleAuthorVisibility, CommonUtil.GetActualText("FILTERS_SHOW_HIDE_TITLE_TOOLTIP"));
            }
            else
            {
                TbTitleAuthorVisibility.ToolTip = CommonUtil.GetActualText("FILTERS_SHOW_TITLE_AUTHOR_TOOLTIP");
                System.Windows.Automation.AutomationProperties.SetName(TbTitleAuthorVisibility, CommonUtil.GetActualText("FILTERS_SHOW_TITLE_AUTHOR_TOOLTIP"));
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TbTitleAuthorVisibility_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Tab on the toggle moves focus upward out of the panel.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (Keyboard.IsKeyDown(Key.Tab))
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Up);
                    this.MoveFocus(tRequest);
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the view model subscriptions made in Init.
            FiltersViewModel.Instance.DisposeFilterView -= new EventHandler(DisposeView);
            FiltersViewModel.Instance.PopulateFilterView -= new EventHandler(PopulateView);
        }
    }
}
