/*
 * When library optimization is on and "get all content" has not been clicked, loading the view
 * asks the service manager to download the grid thumbnail for the bound product. The view model's
 * IsLocked flag makes this happen only once per product, so later loads of a view bound to the
 * same product skip the download.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using System.Windows;
using System.Windows.Controls;

namespace evranex.com.magic.view
{
    public partial class ProductViewGrid : UserControl
    {
        private ProductViewModel _objProductVM;

        public ProductViewGrid()
        {
            InitializeComponent();
        }

        public static ExtendedScrollViewer ParentScrollContainer
        {
            get;
            set;
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if ((Config.LibraryOptimizationEnable == true) && !Config.GetAllContentClicked)
            {
                // The DataContext is expected to be a ProductViewModel here, since its ID and
                // IsLocked flag are used right away.
                _objProductVM = this.DataContext as ProductViewModel;
                if (!_objProductVM.IsLocked)
                {
                    ServiceManager.Instance.DownloadGridThumbnailImage(_objProductVM.ID);
                }
                // Set after the check whether or not a request was made, so every later load of
                // this product sees it as locked.
                _objProductVM.IsLocked = true;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
