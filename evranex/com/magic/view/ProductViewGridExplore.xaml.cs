using evranex.com.magic.enums;
using evranex.com.magic.vm;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using evranex.com.magic.config;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic (Update version of the Product view based on the MVVM pattern.)
    /// </summary>
    public partial class ProductViewGridExplore : UserControl
    {
        //
        // Block comment for clean code.
        //
        #region " - Fields - "

        private ExploreProductViewModel _objProductVM = null;
        private ExploreProduct _objProductView = null;

        #endregion " - Fields - "

        //
        // Block comment for clean code.
        //
        #region " - Construction - "

        /// <summary>
        /// Constructor
        /// </summary>
        public ProductViewGridExplore()
        {
            InitializeComponent();
        }

        #endregion " - Construction - "

        //
        // Block comment for clean code.
        //
        #region " - Properties - "

        public static double MIN_WIDTH { get; set; } = 200.0;
        public static double HEIGHT { get; set; } = 250.0;
        public static double TITLE_AUTHOR_HEIGHT { get; set; } = 80.0;
        public static ExtendedScrollViewer ParentScrollContainer { get; set; } = null;

        #endregion " - Properties - "

        //
        // Block comment for clean code.
        //
        #region " - Private Events - "

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhook this event.
            this.Loaded -= new RoutedEventHandler(UserControl_Loaded);

            // Default width
            this.MinWidth = ProductViewGridExplore.MIN_WIDTH;
            // Default height
            if (ExploreProductsViewModel.Instance.TitleAuthorVisibility == true)
            {
                // For example, 250 + 80 = 330 when titles and authors are shown, and 250
                // otherwise.
                this.Height = HEIGHT + TITLE_AUTHOR_HEIGHT;
            }
            else
            {
                this.Height = HEIGHT;
            }
            // Grab data context.
            _objProductVM = (ExploreProductViewModel)this.DataContext;
            // PropertyChanged is removed again in OnUnloaded.
            _objProductVM.PropertyChanged += new PropertyChangedEventHandler(objProduct_PropertyChanged);
            _objProductVM.UpdateProductHeight += new EventHandler(UpdateHeight);
            // Default control load.
            if (_objProductVM.Load)
            {
                this.LoadProduct();
            }
            // Bind the visibility to the view model.
            this.SetBinding(UserControl.VisibilityProperty, CommonUtil.GetBinding("Visible", _objProductVM, PropertyType.OBJECT));
        }

        /// <summary>
        /// Update height of product
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateHeight(object sender, EventArgs e)
        {
            // Height can only be set on the UI thread, and this event may be raised from another
            // thread.
            this.Dispatcher.Invoke(() =>
            {
                if (ExploreProductsViewModel.Instance.TitleAuthorVisibility == true)
                {
                    this.Height = HEIGHT + TITLE_AUTHOR_HEIGHT;
                }
                else
                {
                    this.Height = HEIGHT;
                }
            });
        }

        /// <summary>
        /// Monitor property changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objProduct_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are compared in lower case, so "Load" matches. Every other property is
            // ignored.
            switch (e.PropertyName.ToLower())
            {
                case "load":
                    {
                        if (_objProductVM.Load == true)
                        {
                            this.LoadProduct();
                        }
                        else
                        {
                            this.RemoveProduct();
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion " - Private Events - "

        //
        // Block comment for clean code.
        //
        #region " - Private Methods - "

        /// <summary>
        /// Load product view.
        /// </summary>
        private void LoadProduct()
        {
            // The product view is created once and reused. Toggling Load only adds it to or
            // removes it from the grid.
            if (_objProductView == null)
            {
                _objProductView = new ExploreProduct();
                _objProductView.DataContext = this.DataContext;
            }
            // The Parent check keeps the view from being added twice, since WPF throws when adding
            // an element that already has a parent.
            if (_objProductView.Parent == null)
            {
                this.GridViewContainer.Children.Add(_objProductView);
            }
        }

        /// <summary>
        /// Remove product view.
        /// </summary>
        private void RemoveProduct()
        {
            if (_objProductView != null)
            {
                if (_objProductView.Parent != null)
                {
                    this.GridViewContainer.Children.Remove(_objProductView);
                }
            }
        }

        #endregion " - Private Methods - "

        //
        // Block comment for clean code.
        //
        #region " - Events - "

        /// <summary>
        /// Callback for when this product view unloads.
        /// NOTE: The column content must reside in the Loaded/Unloaded
        /// events otherwise the GC won't collect this control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded can also fire while the item is still in Products. Teardown runs only once
            // the view model has left the list, so a tile that can load again keeps its handlers
            // and product view.
            if (ExploreProductsViewModel.Instance.Products.IndexOf(_objProductVM) == -1)
            {  // Explicitly remove all references.
                _objProductVM.PropertyChanged -= this.objProduct_PropertyChanged;
                if (_objProductView != null)
                {
                    try
                    {
                        // A failed removal is only logged, so the product view is still disposed
                        // and released below.
                        GridViewContainer.Children.Remove(_objProductView);
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ProductViewGridExplore.xaml.cs :: OnUnloaded() " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                    // Clean up.
                    _objProductView.Dispose();
                    _objProductView = null;
                }
                // Clearing the bindings and DataContext drops this control's links to the view
                // model, so neither keeps the other reachable.
                BindingOperations.ClearAllBindings(this);
                this.DataContext = null;
                this.Loaded -= this.UserControl_Loaded;
                // Unhooking Unloaded makes this teardown run once; a later Unloaded would
                // otherwise reach it with _objProductVM already null.
                this.Unloaded -= this.OnUnloaded;
                // ParentScrollContainer is static and shared by every tile, so it is released only
                // when no products remain and SyncFlag is false.
                if (ExploreProductsViewModel.Instance.Products.Count == 0 && SyncVM.Instance.SyncFlag == false)
                {
                    ProductViewGridExplore.ParentScrollContainer = null;
                }
                // Clean up.
                _objProductVM = null;
            }
        }

        #endregion " - Events - "
    }
}
