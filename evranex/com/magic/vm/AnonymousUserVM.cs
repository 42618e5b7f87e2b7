/*
 * Responds to the library loading and to both kinds of sync completion by reloading the filter
 * view and reporting success to SyncVM. It also prepares the view, loading stored thumbnails only
 * while the explore view is hidden. A loaded library is handled as an immediate sync completion.
 * When an explore sync finishes while the explore view is visible, products held in the shared
 * static CommonUtil._objExploreProductsList are merged into the explore view model before the base
 * handler runs. That list is then emptied, and any failure during the merge is logged rather than
 * rethrown.
 */
using evranex.com.magic.config;
using evranex.com.magic.vm;
using evranex.com.magic.vo;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace evranex.com.magic.vm
{

    public class AnonymousUserVM : BaseUserVM
    {

        public AnonymousUserVM() {
			
        }

        public override void PrepareView()
        {
            if (ComponentVisibilityManager.Instance.ExploreViewVisibility == false)
            {
                LoadAllAlreadyDownloadedThumbnails();
            }
            PopupViewModel.Instance.DisplayMessagePopup = false;
			DispatchProductsAddedEvent();

        }

        #region Overrides

        public override void LibraryLoaded()
        {
            base.LibraryLoaded();
            
            // Null sender and arguments are passed, so the full sync-complete path, including the
            // filter reload and the SyncVM success notice, runs as soon as the library has loaded.
            OnSynchronizeComplete(null, null);
        }

        protected override void OnSynchronizeComplete(object sender, EventArgs e)
        {
			
            base.OnSynchronizeComplete(sender, e);
            FiltersViewModel.Instance.LoadFilterView();

            // Always reports success (true), since this override never inspects the event
            // arguments.
            SyncVM.Instance.OnSyncComplete(true);
			
        }

        protected override void OnExploreSynchronizeComplete(object sender, EventArgs e)
        {
			//load not sync updated explore products 
			if (ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                // This runs ahead of the base handler, so the merge happens before the base
                // completion logic and the filter reload.
                AddExploreProductsToProductViewModel();
            }
			
            base.OnExploreSynchronizeComplete(sender, e);
            FiltersViewModel.Instance.LoadFilterView();
            SyncVM.Instance.OnExploreSyncComplete(true);
			
			
        }

		/// <summary>
		///  while explore page is about to load update existing product card UI from local if any updated product downloaded 
		/// </summary>
		private void AddExploreProductsToProductViewModel() {
            if (CommonUtil._objExploreProductsList != null)
            {
                AddProductsInfoFromExploreProducts(CommonUtil._objExploreProductsList); //give local latest product information if any downloaded when explore sync is not completed
                // The list is cleared even if the merge logged an error, so the same products are
                // not added again on a later explore sync.
                CommonUtil._objExploreProductsList.Clear();//remove all
            }
        }

        /// <summary>
        /// add downloaded products to explore ui rather online products not yet downloaded
        /// </summary>
        /// <param name="_objExploreProducts"></param>
        protected void AddProductsInfoFromExploreProducts(List<Product> _objExploreProducts)
        {
            try
            {
                if (_objExploreProducts != null && _objExploreProducts.Count > 0)
                {
                    //concat all products ids 
                    string _productIds = string.Join(", ", _objExploreProducts.Select(p => p.ID).ToArray());
                    // Ids are joined with a comma and a space, so products 5 and 9 give "5, 9".
                    // This one string fetches a single DataSet for the whole batch.
                    if (string.IsNullOrEmpty(_productIds) == false)
                    {
                        DataSet _ds = ProductsViewModel.Instance.GetExploreLibraryUserProducts(_productIds);
                        foreach (Product _objExploreProductInfo in _objExploreProducts)
                        {
                            if (_objExploreProductInfo != null)
                            {
                                // Every non-null product is added using the same shared DataSet
                                // rather than a query of its own.
                                ExploreProductsViewModel.Instance.AddExploreProduct(_objExploreProductInfo, _ds);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining products in the batch and is only logged, so
                // the caller carries on.
                HandleException.ExceptionLogging(Config.LogFile, "AnonymousUserVM :: AddProductsInfoFromExploreProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        #endregion //Overrides
    }
}
