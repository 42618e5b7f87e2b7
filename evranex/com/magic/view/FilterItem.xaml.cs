using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using evranex.com.magic.vm;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for FilterItem.xaml
    /// </summary>
    public partial class FilterItem : UserControl
    {
        public static ExtendedScrollViewer ParentScrollContainer { get; set; }

        public FilterItem()
        {
            InitializeComponent();
            // Subscribed once per instance here and removed on Unloaded. After its first unload,
            // an item no longer receives dispose requests.
            Filter.DisposeFilterItem += new EventHandler(DisposeFilterItem);
        }
        private void DisposeFilterItem(object sender, EventArgs e)
        {
            Dispose();
        }
        /// <summary>
        /// Click comes from the mouse, the keyboard and the stylus alike (the button handles the
        /// mouse-up itself, so MouseUp never reaches the page).
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bound OneWay, so the checkbox shows the state only through Selected.
            // The view model is flipped first, then the filter command runs.
            _filterButtonViewModel.Selected = !_filterButtonViewModel.Selected;            
            _filterButtonViewModel.FilterSelect.Execute(null);
        }
        FilterButtonViewModel _filterButtonViewModel;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be a FilterButtonViewModel. Any other type leaves the field null,
            // and reading Name then throws.
            _filterButtonViewModel = DataContext as FilterButtonViewModel;
            grd.ToolTip = _filterButtonViewModel.Name;
        }
        public void Dispose()
        {
            this.DataContext = null;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Filter.DisposeFilterItem -= new EventHandler(DisposeFilterItem);
        }
    }
}
