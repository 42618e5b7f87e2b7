/*
 * Handles archiving of products for the view layer. A single view model toggles an archive
 * selection mode through a command, starts Archive or ArchiveExplore background tasks for one or
 * several products, and handles their completion callbacks. Each start stores its product list in
 * a shared field. The completion handler resolves the comma-separated IDs returned by the task
 * against that field, updates each product's flags, database record and download manager entry,
 * and then clears the list. Regular products raise Archive_Completed on the UI dispatcher, while
 * explore products go through a parallel path that never raises it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using evranex.com.magic.commands;
using evranex.com.utils;
using MvvmFoundation.Wpf;
using evranex.com.magic.config;
using evranex.com.magic.backgroundTasks;
using System.Windows.Forms;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.enums;

namespace evranex.com.magic.vm
{   
    /// <summary>
    /// Reached only through Instance, so the mode flag and the stored product lists below are
    /// shared by every caller.
    /// </summary>
    public class ArchiveVM : ObservableObject
    {
        #region Data Members
        private ICommand _cmdArchiveClick;
        /// <summary>
        /// True while the user is choosing products to archive. OnArchiveClick flips it, and both
        /// completion handlers set it back to false.
        /// </summary>
        private bool _bArchiveModeSelected;  
        private static ArchiveVM _objInstance;
        /// <summary>
        /// Holds the products of the run started most recently. The completion handler looks
        /// returned IDs up here and then clears it, which empties the very list object that was
        /// stored.
        /// </summary>
        private List<ProductViewModel> _objProductList;
        /// <summary>
        /// Plays the same role as _objProductList, but for explore products and
        /// OnArchiveExploreProductsComplete.
        /// </summary>
        private List<ExploreProductViewModel> _objExploreProductList;
        #endregion

        /// <summary>
        /// Sender is the ProductViewModel, or null in the failure path. The args carry the task's
        /// error flag.
        /// </summary>
        public event EventHandler Archive_Completed;

        public static ArchiveVM Instance
        {
            get
            {
                // Created lazily on first access. The private constructor rejects a second
                // construction once this field holds an instance.
                if (_objInstance == null)
                {
                    _objInstance = new ArchiveVM();
                }

                return _objInstance;

            }
        }

        public bool ArchiveModeSelected
        {
            get
            {
                return _bArchiveModeSelected;
            }
            set
            {
                _bArchiveModeSelected = value;
                RaisePropertyChanged( "ArchiveModeSelected" );
            }
        }

        private ArchiveVM()
        {
            // Instance constructs before it assigns the field, so this check only fires if the
            // constructor runs again after the first instance is stored.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ArchiveVM can only be instantiated once");
            }
        }

        #region Commands

        public ICommand ArchiveClick
        {
            get
            {
                if (_cmdArchiveClick == null)
                {
                    // The command toggles archive mode and archives the selected products when the
                    // mode is left. It is always enabled.
                    _cmdArchiveClick = new DelegateCommand(this.OnArchiveClick, () => true);
                }
                return _cmdArchiveClick;

            }
        }      

        public void ArchiveProduct(ProductViewModel objProduct)
        {
            // Marks the product busy with animation and a localized message. Passing true to the
            // two-argument overload makes the run report completion back to this class.
            objProduct.Archiving = true;
            objProduct.ShowAnimation = true;
            objProduct.PreProcessingMsg = CommonUtil.GetActualText("ARCHIVING_TEXT");
            this.ArchiveProduct(objProduct, true);
        }

        public void ArchiveProduct(ExploreProductViewModel objProduct)
        {
            // Explore counterpart of the overload above, with the same busy flags and a completion
            // callback.
            objProduct.Archiving = true;
            objProduct.ShowAnimation = true;
            objProduct.PreProcessingMsg = CommonUtil.GetActualText("ARCHIVING_TEXT");
            this.ArchiveProduct(objProduct, true);
        }

        /// <summary>
        /// Wraps the product in a new one-element list, which is both handed to the task and stored
        /// for the ID lookup on completion.
        /// </summary>
        public void ArchiveProduct(ProductViewModel objProduct,bool isProductValid)
        {
            try
            {
                List<ProductViewModel> products = new List<ProductViewModel> { objProduct };
                // Completion looks IDs up only in the list stored most recently, so the callback
                // stores this call's list again before it runs.
                _objProductList = products;
                // When isProductValid is false no callback is passed, so nothing in this class
                // resets the product's busy flags or raises Archive_Completed for that run.
                Action<bool, string> callback = isProductValid ? (Action<bool, string>)((bError, strIDs) => { _objProductList = products; this.OnArchiveProductsComplete(bError, strIDs); }) : null;
                new Archive().StartTask(products, callback);
            }
            catch (Exception ex)
            {
                // A failure to start the task is only logged. Flags already set on the product
                // stay as they were.
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ArchiveProduct() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void ArchiveProduct(ExploreProductViewModel objProduct, bool isProductValid)
        {
            try
            {
                List<ExploreProductViewModel> products = new List<ExploreProductViewModel> { objProduct };
                // Mirrors the ProductViewModel overload, but completion goes to
                // OnArchiveExploreProductsComplete.
                _objExploreProductList = products;
                Action<bool, string> callback = isProductValid ? (Action<bool, string>)((bError, strIDs) => { _objExploreProductList = products; this.OnArchiveExploreProductsComplete(bError, strIDs); }) : null;
                new ArchiveExplore().StartTask(products, callback);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ArchiveProduct() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Allow to archive prdocut directly without clicking on tick button from UI
        /// </summary>
        /// <param name="objProductList"></param>
        public void ArchiveProduct(List<ProductViewModel> objProductList)
        {
            try
            {
                // Unlike the single-product overload, ShowAnimation is not set here; only the
                // Archiving flag and the message are.
                foreach (ProductViewModel objProduct in objProductList)
                {
                    objProduct.Archiving = true;                    
                    objProduct.PreProcessingMsg = CommonUtil.GetActualText("ARCHIVING_TEXT");
                }

                // The caller's list itself is stored, so the Clear at the end of the completion
                // handler empties the list the caller passed in.
                _objProductList = objProductList;
                Action<bool, string> callback = (bError, strIDs) => { _objProductList = objProductList; this.OnArchiveProductsComplete(bError, strIDs); };
                new Archive().StartTask(objProductList, callback);                
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ArchiveProduct() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        private void OnArchiveClick()
        {
            // The first click enters selection mode and hides the collection edit button. The
            // second click leaves the mode, restores the button and archives whatever is selected.
            if (_bArchiveModeSelected == false)
            {
                this.ArchiveModeSelected = true;
                evranex.com.magic.vm.CollectionsViewModel.Instance.ShowEditProductsInCollectionsButton = false;
            }
            else
            {
                this.ArchiveModeSelected = false;
                evranex.com.magic.vm.CollectionsViewModel.Instance.ShowEditProductsInCollectionsButton = true;
                ArchiveProducts();
            }
        }

        private void ArchiveProducts()
        {
            // A null result does nothing at all: no popup and no task. An empty list shows the
            // popup and hides it again at once.
            List<ProductViewModel> objProductsToArchive = ProductsViewModel.Instance.GetProductsToArchive();
            _objProductList = objProductsToArchive;
            if (objProductsToArchive != null)
            {
                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.ShowAnimation = true;

                if (objProductsToArchive.Count > 0)
                {
                    PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("ID_APPLICATION_ARCHIVING_MSG");

                    try
                    {                       
                        // If starting the task throws, the popup stays visible, because only the
                        // completion handler hides it.
                        new Archive().StartTask(objProductsToArchive, new Action<bool, string>((bError, strIDs) => { _objProductList = objProductsToArchive; this.OnArchiveProductsComplete(bError, strIDs); }));
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ArchiveProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                }
                else
                {
                    PopupViewModel.Instance.DisplayMessagePopup = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Timer Tick handler that stops the DispatcherTimer that raised it and unsubscribes itself
        /// so it acts once. It then hides the popup and clears its message. A sender that is not a
        /// DispatcherTimer makes the cast throw.
        /// </summary>
        private void HideNoProductToArchiveMessage(object sender, EventArgs e)
        {
            System.Windows.Threading.DispatcherTimer objTimer = (System.Windows.Threading.DispatcherTimer)sender;
            objTimer.Stop();
            objTimer.Tick -= new EventHandler(HideNoProductToArchiveMessage);

            PopupViewModel.Instance.DisplayMessagePopup = false;
            PopupViewModel.Instance.PopupMessage = string.Empty;
            return;
        }

        /// <summary>
        /// Method invosed on archive complete event an call respective mehotd to handle logic
        /// </summary>
        /// <param name="bErrorInArchiving">Error occured while archiving</param>
        /// <param name="strIDs">Prodcut Ids which has been archived</param>       
        private void OnArchiveProductsComplete(bool bErrorInArchiving, string strIDs)
        {
            ProductViewModel objProduct = null;

            try
            {
                string[] arrIDs;

                // Leaves archive mode and hides the popup before any ID is processed, so both
                // happen even if a later step throws.
                this.ArchiveModeSelected = false;
                PopupViewModel.Instance.DisplayMessagePopup = false;                
               

                // IDs arrive as one comma-separated string. "a,b" yields ["a","b"], "a" yields
                // ["a"], and "" yields [""], which matches no product. A null string throws here
                // and lands in the catch block.
                if (strIDs.Contains(",") == true)
                {
                    arrIDs = strIDs.Split(',');
                }
                else
                {
                    arrIDs = new string[] { strIDs };
                }

                if (bErrorInArchiving == true)
                {
                    // Duplicates count as one, so "a,a" takes the single-product message and "a,b"
                    // the generic one. An ID missing from the list leaves the name empty in the
                    // message.
                    if (arrIDs.Distinct().Count() == 1)
                    {
                        //Display the message only in case of archive or delete single product
                        string strProductName = string.Empty;
                        objProduct = _objProductList.Find((obj) => obj.ID == arrIDs[0]);
                        if (objProduct != null)
                        {
                            strProductName = objProduct.Name;
                        }
                        // Sends an Enter keystroke to the active window and waits until it is
                        // processed, before the error message is shown.
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                        evranex.com.utils.CommonUtil.ShowMessage(evranex.com.utils.CommonUtil.GetActualText("ARCHIVE_ERROR_1_PRODUCT").Replace("{@content_name}", strProductName));
                    }
                    else
                    {
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                        evranex.com.utils.CommonUtil.ShowMessage(evranex.com.utils.CommonUtil.GetActualText("ARCHIVE_ERROR_MULTIPLE_PRODUCTS"));
                    }
                }

                // Unknown IDs resolve to null, which HandleLogic ignores. Products are handled in
                // the order the IDs were returned.
                foreach (string strID in arrIDs)
                {
                    objProduct = _objProductList.Find(x => x.ID == strID);
                    HandleLogic(objProduct, bErrorInArchiving);
                }

                // Only these two user types reload the product list after archiving.
                if (LoginVM.Instance.UserTypeInJSON == "TEACHER" || LoginVM.Instance.UserTypeInJSON == "IND_TEACHER")
                {
                    ProductsViewModel.Instance.GetProductsOnArchieve();
                }
            }
            catch (Exception ex)
            {
                // The product looked up last, possibly null, is reset as failed and reported
                // through Archive_Completed with the task's error flag. Products handled earlier
                // in the loop keep the event they already received.
                HandleContentUpdate(objProduct);
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                {
                    CustomErrorEventArgs args = new CustomErrorEventArgs();
                    args.error = bErrorInArchiving;

                    if (this.Archive_Completed != null)
                        this.Archive_Completed(objProduct, args);
                }));
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "OnArchiveProductsComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            objProduct = null;
            
            // Runs after both success and failure. A later completion still finds its products
            // because each callback stores its own list again first.
            if (_objProductList != null)
            {
                _objProductList.Clear();
            }
        }

        /// <summary>
        /// Update productViewModel flags and raise the Archive_Completed event once archive completes
        /// </summary>
        /// <param name="objProduct">Product which been archived</param>
        /// <param name="bErrorInArchiving">Whether error occured in archiving or not</param>        
        private void HandleLogic(ProductViewModel objProduct, bool bErrorInArchiving)
        {
            if (objProduct != null)
            {
                // Only a successful archive touches the database and the download manager. A
                // failure just resets the UI flags below.
                if (bErrorInArchiving == false)
                {
                    //If there is no Error on Archiving then update the modifiedDate \
                    //in viewModel and database                    
                    objProduct.ModifiedDate = CommonUtil.GetCurrentDateTime();
                    DatabaseManager.Instance.UpdateModifiedDate(objProduct.ID, objProduct.ModifiedDate);
                    // Reset Upzipped state
                    DatabaseManager.Instance.UpdateIsProductUpzipped(objProduct.ID, string.Empty, string.Empty);
                    RemoveProductFromDownloadManager(objProduct.ID);
                }

                objProduct.Archiving = false;
                objProduct.ShowAnimation = false;
                objProduct.PreProcessingMsg = string.Empty;

                // Called once per product, so a run returning three IDs reapplies styles three
                // times.
                BookInfoViewModel.Instance.ApplyStyles();

                // Skips the forced refresh for content marked for deletion and while the course
                // TOC is open.
                if (objProduct.UpdateType.Equals(ContentUpdateType.DELETE_CONTENT) == false
                    && Config.IsCourseTocOpen == false)
                {
                    objProduct.ForceUpdateOnArchiveComplete(bErrorInArchiving, null);
                }
                //Event raised
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                {
                    // Built inside the dispatcher's synchronous Invoke, so the completion thread
                    // waits for the handlers before the next ID is handled.
                    CustomErrorEventArgs args = new CustomErrorEventArgs();
                    args.error = bErrorInArchiving;

                    if (this.Archive_Completed != null)
                        this.Archive_Completed(objProduct, args);
                }));
            }        
        }

        /// <summary>
        /// Update ProductViewModel flags once archive completes, incase of error 
        /// </summary>
        /// <param name="objProduct">Product which been updated</param>
        private void HandleContentUpdate(ProductViewModel objProduct)
        {
            // Used only from the failure path. It clears Archiving but leaves ShowAnimation and
            // the message untouched, and forces an update as a failed archive unless the course
            // TOC is open.
            if (objProduct != null)
            {
                objProduct.Archiving = false;               

                if (Config.IsCourseTocOpen == false)
                {
                    objProduct.ForceUpdateOnArchiveComplete(true, null);
                }
            }
        }

        ///////////////////////////////// FOR EXPLORE /////////////////////////////////

        private void OnArchiveExploreProductsComplete(bool bErrorInArchiving, string strIDs)
        {
            // Follows the same steps as OnArchiveProductsComplete, but resolves IDs against
            // _objExploreProductList and raises no Archive_Completed, on success or on failure.
            ExploreProductViewModel objProduct = null;

            try
            {
                string[] arrIDs;

                this.ArchiveModeSelected = false;
                PopupViewModel.Instance.DisplayMessagePopup = false;

                if (strIDs.Contains(",") == true)
                {
                    arrIDs = strIDs.Split(',');
                }
                else
                {
                    arrIDs = new string[] { strIDs };
                }

                if (bErrorInArchiving == true)
                {
                    if (arrIDs.Distinct().Count() == 1)
                    {
                        //Display the message only in case of archive or delete single product
                        string strProductName = string.Empty;
                        // For a single distinct ID the name comes from the stored explore list. An
                        // ID not found there leaves it empty in the message.
                        objProduct = _objExploreProductList.Find((obj) => obj.ID == arrIDs[0]);
                        if (objProduct != null)
                        {
                            strProductName = objProduct.Name;
                        }
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                        evranex.com.utils.CommonUtil.ShowMessage(evranex.com.utils.CommonUtil.GetActualText("ARCHIVE_ERROR_1_PRODUCT").Replace("{@content_name}", strProductName));
                    }
                    else
                    {
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                        evranex.com.utils.CommonUtil.ShowMessage(evranex.com.utils.CommonUtil.GetActualText("ARCHIVE_ERROR_MULTIPLE_PRODUCTS"));
                    }
                }

                foreach (string strID in arrIDs)
                {
                    // Unknown IDs give null, which HandleLogicForExploreProducts ignores.
                    objProduct = _objExploreProductList.Find(x => x.ID == strID);
                    HandleLogicForExploreProducts(objProduct, bErrorInArchiving);
                }

                if (LoginVM.Instance.UserTypeInJSON == "TEACHER" || LoginVM.Instance.UserTypeInJSON == "IND_TEACHER")
                {
                    // Only these two user types reload the explore product list.
                    ExploreProductsViewModel.Instance.GetProductsOnArchieve();
                }
            }
            catch (Exception ex)
            {
                // Only the last product looked up is reset. The log entry reuses the regular
                // handler's method name.
                HandleExploreContentUpdate(objProduct);
                HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "OnArchiveProductsComplete() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            // Empties the stored explore list, which is the same object handed to the task.
            if (_objExploreProductList != null)
            {
                _objExploreProductList.Clear();
            }
        }

        private void HandleLogicForExploreProducts(ExploreProductViewModel objProduct, bool bErrorInArchiving)
        {
            if (objProduct != null)
            {
                // Successful archives update the modified date, reset the unzipped state and drop
                // the download manager entry, just as for regular products.
                if (bErrorInArchiving == false)
                {
                    //If there is no Error on Archiving then update the modifiedDate \
                    //in viewModel and database                    
                    objProduct.ModifiedDate = CommonUtil.GetCurrentDateTime();
                    DatabaseManager.Instance.UpdateModifiedDate(objProduct.ID, objProduct.ModifiedDate);
                    // Reset Upzipped state
                    DatabaseManager.Instance.UpdateIsProductUpzipped(objProduct.ID, string.Empty, string.Empty);
                    RemoveProductFromDownloadManager(objProduct.ID);
                }

                objProduct.Archiving = false;
                objProduct.ShowAnimation = false;
                objProduct.PreProcessingMsg = string.Empty;

                // Reapplies the styles of the explore book info view once per handled product.
                ExploreBookInfoViewModel.Instance.ApplyStyles();
          

                // Unlike HandleLogic, the course TOC state is not checked, and no event is raised
                // afterwards.
                if (objProduct.UpdateType.Equals(ContentUpdateType.DELETE_CONTENT) == false)
                {
                    objProduct.ForceUpdateOnArchiveComplete(bErrorInArchiving);
                }


            }
        }

        /// <summary>
        /// Failure-path reset for explore products. It clears Archiving and always forces an update
        /// as a failed archive.
        /// </summary>
        private void HandleExploreContentUpdate(ExploreProductViewModel objProduct)
        {
            if (objProduct != null)
            {
                objProduct.Archiving = false;               

                objProduct.ForceUpdateOnArchiveComplete(true);
            }
        }

        private static void RemoveProductFromDownloadManager(string productId)
        {
            // Only the first entry with a matching Id is removed. An Id that is not present leaves
            // the collection unchanged.
            var product = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == productId);
            if (product != null)
            {
                var remove = ProductsDownloadManager.Products.FirstOrDefault(p => p.Id == productId);
                ProductsDownloadManager.Products.Remove(remove);
            }
        }
        #endregion
    }
}
