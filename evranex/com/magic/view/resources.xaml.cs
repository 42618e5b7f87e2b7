/*
 * A collapsible panel that lists resource filter items. On load it takes the ResourceVM from
 * MainViewModel and subscribes to its static RepopulateResourceView event. It also binds the arrow
 * icons and the item grid to ExtendedViewVisibility, and hides the Resource element for the
 * "mirinex" tenant. Populating binds IcResource to the view model's Items on the dispatcher, then
 * calls Expand. Expand toggles the panel, so each repopulate flips an expanded panel closed and a
 * closed one open. Mouse-up and Return/Space also call Expand.
 */
using evranex.com.magic.config;
using evranex.com.magic.converter;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for Resources.xaml
    /// </summary>
    public partial class Resources : UserControl
    {
        /// <summary>
        /// Assigned in UserControl_Loaded. Expand and the animation handler read it, so they depend
        /// on Loaded having run first.
        /// </summary>
        ResourceVM _resourceVM;
        public Resources()
        {
            InitializeComponent();
            ImgUpArrow.ToolTip = CommonUtil.GetActualText("FILTERS_COLLAPSE_TOOLTIP");
            ImgDownArrow.ToolTip = CommonUtil.GetActualText("FILTERS_EXPAND_TOOLTIP");
            txtResourceName.Text = CommonUtil.GetActualText("RESOURCES_FILTER_TEXT");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _resourceVM = MainViewModel.Instance.ResourceViewModel;
            // Subscribing to the static event here pairs with the removal in UserControl_Unloaded,
            // so each load/unload cycle adds and removes exactly one handler.
            ResourceVM.RepopulateResourceView += ResourceVM_RepopulateResourceView;
            // The down arrow gets the inverse converter; the up arrow and item grid get the plain
            // one. Both use the same true-Visible, false-Collapsed mapping.
            InverseBoolToVisibilityConverter converter = new InverseBoolToVisibilityConverter { Value_False = Visibility.Collapsed, Value_True = Visibility.Visible };
            BoolToVisibilityConverter dvconverter = new BoolToVisibilityConverter { Value_False = Visibility.Collapsed, Value_True = Visibility.Visible };

            // The tenant is compared after ToLower, so any casing of "mirinex" matches.
            if(Config.Tenant.ToLower() == "mirinex")
            {
                Resource.Visibility = Visibility.Collapsed;
            }
            
            ImgDownArrow.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ExtendedViewVisibility", converter, _resourceVM, PropertyType.OBJECT));
            ImgUpArrow.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ExtendedViewVisibility", dvconverter, _resourceVM, PropertyType.OBJECT));

            GrdResourceItems.SetBinding(UIElement.VisibilityProperty, CommonUtil.GetBinding("ExtendedViewVisibility", dvconverter, _resourceVM, PropertyType.OBJECT));

            PopulateElements();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ResourceVM.RepopulateResourceView -= ResourceVM_RepopulateResourceView;
        }

        /// <summary>
        /// Sets data binding to the filtersItem control
        /// </summary>
        /// <param name="objElement"></param>
        private void setBindingToView(ItemsControl objElement)
        {
            // Invoke runs the binding synchronously on the UI thread, so this is safe to call from
            // the repopulate event whatever thread raises it.
            this.Dispatcher.Invoke((Action)(() =>
            {
                ResourceVM filtersVM = MainViewModel.Instance.ResourceViewModel;
                Binding filterBinding = CommonUtil.GetBinding("Items", filtersVM, PropertyType.OBJECT);
                objElement.SetBinding(ItemsControl.ItemsSourceProperty, filterBinding);

                Expand();          

            }));
        }

        private void ResourceVM_RepopulateResourceView(object sender, EventArgs e)
        {
            PopulateElements();
        }

        /// <summary>
        /// Populate filters grd
        /// </summary>
        private void PopulateElements()
        {
            this.setBindingToView(IcResource);
        }

        /// <summary>
        /// Open and close Resource content
        /// </summary>
        private void Expand()
        {
            // Expanding sets the flag first, which makes the grid visible through its binding. It
            // then animates the grid's ScaleY from 0 to Items.Count × 26 over 150 ms; for example,
            // 4 items give 104.
            if (!_resourceVM.ExtendedViewVisibility)
            {
                _resourceVM.ExtendedViewVisibility = true;
                // With null Items the flag still becomes true, but no animation runs.
                if (_resourceVM.Items != null)
                {
                    int iHeight = _resourceVM.Items.Count * 26;

                    DoubleAnimation dblAnimation = new DoubleAnimation(0, iHeight, TimeSpan.FromMilliseconds(150));
                    AnimationClock animClk = dblAnimation.CreateClock();
                    GrdResourceItems.ApplyAnimationClock(ScaleTransform.ScaleYProperty, animClk);
                }
            }
            else
            {
                // Collapsing animates ScaleY from its current value to -5 over 150 ms. The flag
                // stays true until the Completed handler flips it.
                DoubleAnimation dblAnimation = new DoubleAnimation(-5, TimeSpan.FromMilliseconds(150));
                dblAnimation.Completed += ResourceViewAnimation_Completed;
                AnimationClock animClk = dblAnimation.CreateClock();
                GrdResourceItems.ApplyAnimationClock(ScaleTransform.ScaleYProperty, animClk);
            }
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Expand();
        }

        private void ResourceViewAnimation_Completed(object sender, EventArgs e)
        {
            // Only the collapse animation attaches this handler, so here the flag goes from true
            // to false, hiding the grid and the up arrow.
            _resourceVM.ExtendedViewVisibility = !_resourceVM.ExtendedViewVisibility;
        }

        private void filtergrd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                // Key presses are ignored while filter, product or explore-product manipulation is
                // in progress.
                if(FiltersViewModel.Instance.FilterManipulation ||
                        ProductsViewModel.Instance.ProductsManipulation ||
                        ExploreProductsViewModel.Instance.ProductsManipulation)
                {
                    return;
                }
                this.Expand();
            }
        }

    }
}
