/*
 * Builds the user's product library from the local database and keeps it in step with sync events
 * from the service manager. The constructor clears the shared SynchronizeComplete flag, caches the
 * ProductsViewModel and ServiceManager singletons, and passes the logged-in user's type to the
 * service manager, so LoginVM.Instance.UserInfo must already be set. Loading runs
 * LoadDownloadedThumbnails or LoadAllAlreadyDownloadedThumbnails, then
 * ProcessProductsInfoFromDatabase, then FetchDataFromDB once per row; encrypted columns go through
 * DecodeData. SetEvents and DisposeResources attach and detach the service-manager handlers, and
 * the sync-complete handlers reapply sorting and resource lists. The small data classes hold
 * grade, subject and language lists and a user's chosen ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;
using System.Runtime;
using MvvmFoundation.Wpf;
using evranex.com.magic.vm;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.utils;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using System.Xml.Serialization;


namespace evranex.com.magic.vm
{
    /// <summary>
    /// The user's chosen language, grade and subject ids, each kept as a list of integers.
    /// </summary>
    public class UserData
    {
        public List<int> userLanguages { get; set; }
        public List<int> userGrade { get; set; }
        public List<int> userSubjects { get; set; }
    }

    /// <summary>
    /// One grade entry, an id paired with its display name.
    /// </summary>
    public class GradeList
    {
        public int gradeId { get; set; }
        public string gradeName { get; set; }
    }

    public class SubjectList
    {
        public int subjectId { get; set; }
        public string subjectName { get; set; }
    }

    public class LanguageList
    {
        public int languageId { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// The full lists of grades, subjects and languages that user selections are drawn from.
    /// </summary>
    public class MasterData
    {
        public List<GradeList> gradeList { get; set; }
        public List<SubjectList> subjectList { get; set; }
        public List<LanguageList> languageList { get; set; }
    }

    /// <summary>
    /// Bundles the master lists and the user's selections with a numeric code and a success flag.
    /// </summary>
    public class AutoAssignData
    {
        public MasterData masterData { get; set; }
        public UserData userData { get; set; }
        public int code { get; set; }
        public Boolean success { get; set; }
    }

    public abstract class BaseUserVM : ObservableObject
    {
        #region Protected Variables
        /// <summary>
        /// Cached ProductsViewModel singleton; every product built from a database row is added to
        /// it.
        /// </summary>
        protected ProductsViewModel _objProductsVM;
        /// <summary>
        /// Cached ServiceManager singleton; SetEvents and DisposeResources subscribe and
        /// unsubscribe its events.
        /// </summary>
        protected ServiceManager _objServiceManager;

        #endregion Protected Variables

        #region Public Variables
        public NotificationItemsVM NotificationsManager { get; set; }
        #endregion Public Variables

        #region Constructors

        protected BaseUserVM()
        {
           
            // SynchronizeComplete is static, so building any derived view model resets it for all
            // of them.
            SynchronizeComplete = false;
         
            _objProductsVM = ProductsViewModel.Instance;
            // The service manager is fetched before the user type is passed to it on the next
            // call.
            _objServiceManager = ServiceManager.Instance;

            //call the setUserType in servicemanager
            _objServiceManager.SetUserType(LoginVM.Instance.UserInfo.Type);

        }



        #endregion Constructors

        #region Events
        /// <summary>
        /// Raised by DispatchProductsAddedEvent after a full sync completes or after an offline
        /// load.
        /// </summary>
        public event EventHandler ProductsAdded;
        /// <summary>
        /// Static event raised with a null sender, so handlers must not rely on the sender
        /// argument.
        /// </summary>
        public static event EventHandler SetSelectedSortText;
        #endregion Events

        #region Properties
        /// <summary>
        /// Set true only in OnSynchronizeComplete and reset to false by the constructor and
        /// DisposeResources.
        /// </summary>
        public static bool SynchronizeComplete { get; set; }
        #endregion Properties

        #region Metods
        #region Protected methods



        /// <summary>
        /// Loads all the already downloaded thumbnails
        /// </summary>
        protected void LoadAllAlreadyDownloadedThumbnails()
        {
            try
            {
                // Fetches every stored product, with no filter by view. Failures in a single row
                // are caught inside FetchDataFromDB, so this catch only logs errors from the fetch
                // itself; they are never rethrown.
                DataSet ds = DatabaseManager.Instance.FetchAllProducts();
                ProcessProductsInfoFromDatabase(ds);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoadAllAlreadyDownloadedThumbnails() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Loads all the already downloaded thumbnails
        /// </summary>
        protected void LoadDownloadedThumbnails()
        {
            DataSet ds = null;
            // Outside the explore view the id list comes from CommonUtil._strProducts. In the
            // explore view it comes from the explore library's user product ids.
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                ds = DatabaseManager.Instance.FetchProductInfo(CommonUtil._strProducts);
            }
            else 
            {
                string strIds = ExploreProductsViewModel.Instance.GetExploreLibraryUserProductIds();
                ds = DatabaseManager.Instance.FetchProductInfo(strIds); 
            }

            // A null result adds nothing and raises no error.
            if (ds != null)
            {
                ProcessProductsInfoFromDatabase(ds);
            }

        }


        /// <summary>
        /// Processes the products info read from the database
        /// </summary>
        protected void ProcessProductsInfoFromDatabase(DataSet ds)
        {
            
            // The table named "Products" is read. An empty data set adds nothing.
            if (ds != null && ds.Tables.Count > 0)
            {
                DataRowCollection drCollection = ds.Tables["Products"].Rows;
                if (drCollection != null && drCollection.Count > 0)
                {
                    foreach (DataRow objRow in drCollection)
                    {   
                        // Rows are handled one at a time, so a bad row is logged and skipped while
                        // the rest still load.
                        FetchDataFromDB(objRow);
                    }
                   
                }
            }
        }

        /// <summary>
        /// Fetches data from DB based on datarow and updates Product object
        /// </summary>
        /// <param name="objRow"></param>
        
        private void FetchDataFromDB(DataRow objRow)
        {
            if (objRow["PRODUCTID"] != null)
            {
                try
                {
                    // Doubled single quotes are collapsed after decoding, so a stored "O''Neil"
                    // becomes "O'Neil". Author, Description and ReadingLevel get the same
                    // treatment.
                    Product objProduct = new Product()
                                {
                                    ID = objRow["PRODUCTID"].ToString(),
                                    Name = DecodeData(objRow["Title"].ToString()).Replace("''", "'")
                                };

                    objProduct.Author = DecodeData(objRow["Author"].ToString()).Replace("''", "'");
                    objProduct.ListImagePath = DecodeData(objRow["ListThumbnailPath"].ToString());
                    objProduct.GridImagePath = DecodeData(objRow["GridThumbnailPath"].ToString());
                    // Convert.ToInt32 throws on a non-numeric value. Any throw before AddProduct
                    // goes to the catch below, so that product is not added at all.
                    objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objRow["ThumbnailHeight"].ToString()));
                    objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objRow["ThumbnailWidth"].ToString()));
                    objProduct.Description = DecodeData(objRow["MetaData"].ToString()).Replace("''", "'");
                    objProduct.ISBN10 = DecodeData(objRow["ISBN10"].ToString());
                    objProduct.ISBN13 = DecodeData(objRow["ISBN13"].ToString());
                    objProduct.ReadingLevel = DecodeData(objRow["ReadingLevel"].ToString()).Replace("''", "'");
                    // The reading-level info is shown only when the decoded level is non-blank
                    // after trimming.
                    objProduct.ShowReadingLevelInfo = objProduct.ReadingLevel != null && objProduct.ReadingLevel.Trim() != string.Empty;
                    objProduct.UDID = DecodeData(objRow["UDID"].ToString());
                    objProduct.ProductServerPath = DecodeData(objRow["ProductServerPath"].ToString());
                    objProduct.Subject = DecodeData(objRow["Subject"].ToString());
                    objProduct.Subject2 = DecodeData(objRow["Subject2"].ToString());
                    objProduct.RenderMetadata = DecodeData(objRow["RenderMetadata"].ToString());
                    // Download and extraction flags are true only when the column text is "yes",
                    // ignoring case.
                    objProduct.IsDownloaded = (objRow["isProductDownloaded"].ToString().ToLower() == "yes");
                    objProduct.IsProductExtracted = (objRow["isProductExtracted"].ToString().ToLower() == "yes");
                    objProduct.ProductPath = DecodeData(objRow["ProductPath"].ToString());
                    // The product menu is visible only when the decoded ProductPath is "unzipped"
                    // or "themed", ignoring case.
                    objProduct.ProductMenuVisibility = ((DecodeData(objRow["ProductPath"].ToString()).ToLower() == "unzipped")|| (DecodeData(objRow["ProductPath"].ToString()).ToLower() == "themed"));

                    // The downloaded size is decoded before conversion. totalSize is converted
                    // straight from the column value.
                    objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objRow["downloaded"].ToString()));
                    objProduct.TotalSize = Convert.ToDouble(objRow["totalSize"]);
                    // The stored integer is cast to ProductType. A number outside the enum still
                    // casts without error.
                    objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objRow["ProductType"].ToString()));
                    // Launch tool fields have their own try/catch, so a missing or undecodable
                    // column sets both to "0" rather than dropping the row.
                    FetchLaunchToolIdAndType(objProduct, objRow);

                    // Only SSO_APP products show the password update option.
                    objProduct.PssUpdatePswdVisibility = objProduct.Type.Equals(ProductType.SSO_APP);
                    // Analytics and annotation info are shown only for BOOK products, and only
                    // when the matching visibility switch is on.
                    objProduct.BookInfoAnalyticsVisbility = objProduct.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility == true;
                    objProduct.BookInfoAnnotationVisbility = objProduct.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility == true;
                    objProduct.ModifiedDate = DecodeData(objRow["modified_date"].ToString());

                    // Every product loaded from the database is archivable, keeps session data and
                    // can change collection.
                    objProduct.IsArchivable = true;
                    objProduct.ManageSessionData = true; 
                    objProduct.CollectionChangable = true;
                    objProduct.SysDate = DecodeData(objRow["SysDate"].ToString());
                    objProduct.SubStartDate = DecodeData(objRow["SubStartDate"].ToString());
                    objProduct.SubExpiryDate = DecodeData(objRow["SubExpiryDate"].ToString());
                    objProduct.Key = DecodeData(objRow["ProductAuth"].ToString());

                    // Must come after DownloadedSize and TotalSize are set above, because the
                    // percentage is computed from them.
                    FetchDownloadedPercentage(objProduct);

                    objProduct.ProductOrder = objRow["ProductOrder"].ToString();

                    // An update flag is set only when the decoded column reads "true" and content
                    // update notifications are enabled in Config.
                    objProduct.OptionalUpdate = (DecodeData(objRow["OptionalUpdate"].ToString()).ToLower() == "true") && Config.ContentUpdateNotification == true;
                    objProduct.ForceUpdate = (DecodeData(objRow["ForceUpdate"].ToString()).ToLower() == "true") && Config.ContentUpdateNotification == true;
                    objProduct.UpdateType = ContentUpdateType.BOTH;
                    objProduct.Version = objRow["Version"].ToString();

                    objProduct.KeyWords = DecodeData(objRow["KeyWords"].ToString());
                    objProduct.ReaderThemeID = objRow["ReaderThemeID"].ToString();

                    // Needs ReaderThemeID, which is assigned just above.
                    FetchReaderThemeVersion(objProduct);
                    // Looks up filters by ID, which is set when the Product is created.
                    FetchProductFiltersList(objProduct);
                    FetchResouceType(objRow, objProduct);
                    objProduct.ThumbnailVersion = objRow["ThumbnailVersion"].ToString();
                    objProduct.Parent = objRow["Parent"].ToString();
                    // Favourite and Assigned are converted from the raw column values without
                    // decoding.
                    objProduct.Favourite = Convert.ToBoolean(objRow["Favourite"]);
                    objProduct.Assigned = Convert.ToBoolean(objRow["Assigned"]);
                    // These columns go through DatabaseManager.DecodeData rather than the local
                    // DecodeData. Convert.ToString turns a DBNull cell into an empty string.
                    objProduct.Genre = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Genre"]));
                    objProduct.LexileLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["LexileLevel"]));
                    objProduct.DraReadingLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["DraReadingLevel"]));
                    objProduct.GuidedReadingLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GuidedReadingLevel"]));
                    objProduct.Language = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Language"]));
                    objProduct.GradeFrom = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeFrom"]));
                    objProduct.GradeTo = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeTo"]));
                    objProduct.GradeLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["GradeLevel"]));
                    objProduct.BookType = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["BookType"]));
                    objProduct.Publisher = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["Publisher"]));
                    objProduct.ReadingEarly = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["ReadingEarly"]));
                    objProduct.TCMReadingLevel = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["TCMReadingLevel"]));
                    objProduct.AgeFrom = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["AgeFrom"]));
                    objProduct.AgeTo = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["AgeTo"]));
                    objProduct.CourseId = DatabaseManager.Instance.DecodeData(Convert.ToString(objRow["CourseId"]));
                    // The decoded text must parse as a boolean such as "True" or "false". Anything
                    // else throws and the row is skipped.
                    objProduct.IsPrintable = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["IsPrintable"].ToString()));
                    objProduct.IsDownloadable = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["IsDownloadable"].ToString()));
                    // The product reaches ProductsViewModel first and the service manager's master
                    // list second.
                    _objProductsVM.AddProduct(objProduct);
                    AddProductToMasterList(objProduct);
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ProcessProductsInfoFromDatabase() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            }
        }
        /// <summary>
        /// Products go to the service manager's master list only when library optimization is
        /// enabled.
        /// </summary>
        private void AddProductToMasterList(Product objProduct)
        {
            if (Config.LibraryOptimizationEnable)
            {
                _objServiceManager.AddProductToMasterList(objProduct);
            }
        }

        /// <summary>
        /// The decoded text is compared with the enum names CLASS_RESOURCE, TEACHER_RESOURCE and
        /// MY_RESOURCE. If none matches, ResourceType is left as it was.
        /// </summary>
        private void FetchResouceType(DataRow objRow, Product objProduct)
        {
            if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.CLASS_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.CLASS_RESOURCE;
            }
            else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.TEACHER_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.TEACHER_RESOURCE;
            }
            else if (DecodeData(objRow["ResourceType"].ToString()).Equals(ResourceType.MY_RESOURCE.ToString()))
            {
                objProduct.ResourceType = ResourceType.MY_RESOURCE;
            }
        }

        /// <summary>
        /// Filters are fetched by product id with an empty second argument. A null data set leaves
        /// ListProductFilters unassigned.
        /// </summary>
        private void FetchProductFiltersList(Product objProduct)
        {
            DataSet ds = DatabaseManager.Instance.FetchProductFilterInfo(objProduct.ID, "");
            if (ds != null)
            {
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (DataRow objRow in ds.Tables["ProductFilters"].Rows)
                {
                    ProductFilters objProductFilters = new ProductFilters(objRow["FilterName"].ToString(), objRow["FilterRange"].ToString());
                    objProduct.ListProductFilters.Add(objProductFilters);
                }
            }
        }

        /// <summary>
        /// Only the first ReaderThemeInfo row is used, with its version trimmed. With no data set
        /// or no rows the version defaults to "0".
        /// </summary>
        private void FetchReaderThemeVersion(Product objProduct)
        {
            DataSet ds = DatabaseManager.Instance.FetchReaderThemeInfo(objProduct.ReaderThemeID);
            if (ds != null)
            {

                if (ds.Tables["ReaderThemeInfo"].Rows.Count > 0)
                {
                    objProduct.ReaderThemeVersion = ds.Tables["ReaderThemeInfo"].Rows[0]["ReaderThemeVersion"].ToString().Trim();
                }
                else
                {
                    objProduct.ReaderThemeVersion = "0";
                }
            }
            else
            {
                objProduct.ReaderThemeVersion = "0";
            }
        }

        /// <summary>
        /// The percentage is floored. For example, 37.5 of 150 gives floor(25.0) = 25, and 149.9 of
        /// 150 gives 99 rather than 100. A negative TotalSize leaves the percentage unchanged.
        /// </summary>
        private void FetchDownloadedPercentage(Product objProduct)
        {
            if (objProduct.TotalSize > 0.0)
            {
                objProduct.DownloadedPercentage = Convert.ToInt32(Math.Floor((objProduct.DownloadedSize / objProduct.TotalSize) * 100.0));
            }
            else if (objProduct.TotalSize == 0.0)
            {
                objProduct.DownloadedPercentage = 0;
            }
        }

        /// <summary>
        /// The empty catch covers a missing column or a failed decode, so older rows still load
        /// with both values set to "0".
        /// </summary>
        private void FetchLaunchToolIdAndType(Product objProduct, DataRow objRow)
        {
            try
            {
                objProduct.LaunchToolId = DecodeData(objRow["LaunchToolId"].ToString());
                objProduct.LaunchToolType = DecodeData(objRow["LaunchToolType"].ToString());
            }
            catch { objProduct.LaunchToolId = "0"; objProduct.LaunchToolType = "0"; }
        }

        /// <summary>
        /// Notifies the listeners through an event that there are certain products added to Products collection.
        /// </summary>
        protected void DispatchProductsAddedEvent()
        {
            // With no subscribers the event is simply not raised.
            if (ProductsAdded != null)
            {
                ProductsAdded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Sets all the event handlers being dispatched by the service manager.
        /// </summary>
        protected virtual void SetEvents()
        {
            // Handlers are attached only while SyncVM.SyncFlag is false. Each call in that state
            // adds another copy of every handler, and DisposeResources removes one copy of each.
            if(!SyncVM.Instance.SyncFlag)
            {
                _objServiceManager.OnSynchronizeComplete += new EventHandler(OnSynchronizeComplete);
                _objServiceManager.OnExploreSynchronizeComplete += new EventHandler(OnExploreSynchronizeComplete);
                _objServiceManager.ProductAdded += new EventHandler<ProductAddedEventArgs>(OnProductAdded);
                _objServiceManager.ProductsInfoReceived += new EventHandler<ProductInfoReceivedEventArgs>(OnProductsInfoReceived);
            }

        }
      
        /// <summary>
        /// Order matters here. The flag is set and the assessment button updated first, then the
        /// one-time forced sync check runs, then sorting and resource lists are rebuilt, and only
        /// then is ProductsAdded raised, so listeners see a sorted library.
        /// </summary>
        protected virtual void OnSynchronizeComplete(object sender, EventArgs e)
        {
            SynchronizeComplete = true;

            // The assessment button is recalculated only when the user type string is "IND_USER".
            if (LoginVM.Instance.UserTypeInJSON.Equals("IND_USER"))
            {
                // Shown when at least one loaded product is of type ASSESSMENT and Config allows
                // the button.
                if (ProductsViewModel.Instance.Products.ToList().Find(objProductViewModel => objProductViewModel.Type.Equals(ProductType.ASSESSMENT)) != null && Config.AssessmentButtonVisibility)
                {
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = true;
                }
                else
                {
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                }
            }

            // The persistent-login flag is cleared before CheckForForceSync, so the forced sync
            // check runs once per persistent login.
            if (CommonUtil._bPersistentLogIn == true)
            {
                CommonUtil._bPersistentLogIn = false;
                SyncVM.Instance.CheckForForceSync();
            }

            SetSorting();

            SetResourceList();

            DispatchProductsAddedEvent();

        }

        /// <summary>
        /// During a sync the sort list is rebuilt first. Then the current sort is reapplied with
        /// true, and SetSelectedSortText is raised so the displayed sort label follows.
        /// </summary>
        public void SetSorting()
        {
            if (SyncVM.Instance.SyncFlag)
            {
                SortingVM.Instance.RepopulateSortList();
            }
            SortingVM.Instance.SetSorting(SortingVM.Instance.SelectedSortType, true);
            SetSortingInxed();
        }

        /// <summary>
        /// With library optimization on, the resource list is rebuilt only during a sync. With it
        /// off, the list is rebuilt every time.
        /// </summary>
        private void SetResourceList()
        {
            if (Config.LibraryOptimizationEnable )
            {
                if(SyncVM.Instance.SyncFlag)
                    ResourceVM.Instance.RepopulateResourceList();
            }
            else
            {
                ResourceVM.Instance.RepopulateResourceList();
            }
        }

        /// <summary>
        /// Unlike OnSynchronizeComplete, this leaves SynchronizeComplete unchanged and raises no
        /// ProductsAdded. During a sync it sorts by the type saved in SyncVM, otherwise by
        /// Config.DefaultSortType, and it passes false to SetSorting.
        /// </summary>
        protected virtual void OnExploreSynchronizeComplete(object sender, EventArgs e)
        {

            if (LoginVM.Instance.UserTypeInJSON.Equals("IND_USER"))
            {
                if (ProductsViewModel.Instance.Products.ToList().Find(objProductViewModel => objProductViewModel.Type.Equals(ProductType.ASSESSMENT)) != null && Config.AssessmentButtonVisibility)
                {
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = true;
                }
                else
                {
                    ComponentVisibilityManager.Instance.AssessmentButtonVisibility = false;
                }
            }

            if (CommonUtil._bPersistentLogIn == true)
            {
                CommonUtil._bPersistentLogIn = false;
                SyncVM.Instance.CheckForForceSync();
            }

            if (SyncVM.Instance.SyncFlag)
            {
                SortingVM.Instance.RepopulateSortList();
                SortingVM.Instance.SetSorting(SyncVM.Instance.SelectedSortTypeOnSync, false);
            }
            else
            {
                SortingVM.Instance.SetSorting(Config.DefaultSortType, false);
            }

            SetSortingInxed();
            ResourceVM.Instance.RepopulateResourceList();

        }
        /// <summary>
        /// Raises the static SetSelectedSortText event with a null sender and empty arguments.
        /// </summary>
        private void SetSortingInxed()
        {
            if (SetSelectedSortText != null)
                SetSelectedSortText(null, EventArgs.Empty);
        }
        /// <summary>
        /// Filter info is restored only for a persistent login. The handler then removes itself, so
        /// it runs once for each PrepareView or Sync subscription.
        /// </summary>
        protected virtual void OnKeySyncProcessComplete(object sender, EventArgs e)
        {
            if (CommonUtil._bPersistentLogIn == true)
            {
                FiltersViewModel.Instance.PopulatePersistentFilterInfo();
            }
            SecurityVM.Instance.KeySyncProcessComplete -= new EventHandler(OnKeySyncProcessComplete);
        }

        /// <summary>
        /// Disposes the event handlers being dispatched by the service manager.
        /// </summary>
        public virtual void DisposeResources()
        {
            // Removal with a new delegate works because delegates of the same method and target
            // compare equal. Each line removes one subscription added by SetEvents.
            SynchronizeComplete = false;
            _objServiceManager.ProductAdded -= new EventHandler<ProductAddedEventArgs>(OnProductAdded);
            _objServiceManager.OnSynchronizeComplete -= new EventHandler(OnSynchronizeComplete);
            _objServiceManager.ProductsInfoReceived -= new EventHandler<ProductInfoReceivedEventArgs>(OnProductsInfoReceived);
            _objServiceManager.OnExploreSynchronizeComplete -= new EventHandler(OnExploreSynchronizeComplete);
        }

        /// <summary>
        /// Adds one key-sync handler, which removes itself when it runs.
        /// </summary>
        public virtual void PrepareView()
        {
            SecurityVM.Instance.KeySyncProcessComplete += new EventHandler(OnKeySyncProcessComplete);
        }

        /// <summary>
        /// To be called when Explore library is loaded after login
        /// </summary>
        /// 
        public virtual void Sync()
        {
            // Same one-time key-sync subscription as PrepareView, for the explore library loaded
            // after login.
            SecurityVM.Instance.KeySyncProcessComplete += new EventHandler(OnKeySyncProcessComplete);
        }

        /// <summary>
        /// Empty virtual hook; derived classes may override it.
        /// </summary>
        public virtual void LibraryLoaded()
        {

        }

        /// <summary>
        /// Loads products for the current view straight from the database, then raises
        /// ProductsAdded, with no sync.
        /// </summary>
        public void GetOfflineProducts()
        {
            LoadDownloadedThumbnails();
            DispatchProductsAddedEvent();
        }


        #endregion Protected methods
        #endregion Methods

        #region Private methods

        /// <summary>
        /// Returns the input unchanged when SecurityVM has no ContentSecurer. Otherwise it returns
        /// that object's DecryptString result.
        /// </summary>
        private string DecodeData(string strData)
        {
            csecure.com.security.SecurityManager objContentSecurer = SecurityVM.Instance.ContentSecurer;
            if (objContentSecurer == null)
            {
                return strData;
            }
            return objContentSecurer.DecryptString(strData);
        }
        #endregion Private methods

        #region Event handlers

        private void OnProductAdded(object sender, ProductAddedEventArgs e)
        {
            // Dispatcher.Invoke runs the add on the application's UI thread and blocks the caller
            // until it finishes.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => _objProductsVM.AddProduct(e.Data)));

        }

        private void OnProductsInfoReceived(object sender, ProductInfoReceivedEventArgs e)
        {
            // The "content being populated" popup, with its animation, is shown only outside the
            // explore view.
            if (!ComponentVisibilityManager.Instance.ExploreViewVisibility)
            {
                PopupViewModel.Instance.PopupMessage = CommonUtil.GetActualText("LIBRARY_CONTENT_BEING_POPULATED_MSG");
                PopupViewModel.Instance.DisplayMessagePopup = true;
                PopupViewModel.Instance.ShowAnimation = true;
            }
        }



        #endregion Event handlers

    }
}
