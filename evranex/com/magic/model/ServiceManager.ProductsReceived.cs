/*
 * Reacts to a product list fetched from the service and syncs it with the local product database.
 * OnJSONReceived and OnExploreLibraryJSONReceived are the two entry points. Each drops
 * already-downloaded products from the shared _objList once their stored rows are refreshed. Then
 * it either writes the remaining entries straight to the database or raises ProductsInfoReceived
 * and starts a background StartDownload thread. The _iTotalThumbnailsToDownload and
 * _iTotalDownloadedThumbnails counters are reset before that thread starts. Afterwards the code
 * raises DeleteExpiredProducts, and OnJSONReceived also runs the clock-tamper and auto-logout
 * checks, which can raise LogOut.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using System.Threading;
using evranex.com.magic.vo;
using evranex.com.magic.events;
using System.Windows.Controls;
using System.Text;
using System.Globalization;
using System.Linq;
using evranex.com.magic.enums;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// Marks a product as having an optional or forced update, but only when its stored row
        /// says it is downloaded and the stored version differs from the incoming one. The update
        /// kind comes from the service data's forceUpdate flag.
        /// </summary>
        private void UpdateOptionalAndForceUpdate(Product objProduct, dynamic data)
        {
            // A null DataSet or an empty Products table leaves both flags untouched.
            DataSet objDSAddDownload = DatabaseManager.Instance.FetchProductInfo(objProduct.ID);
            if (objDSAddDownload != null && objDSAddDownload.Tables.Count > 0 && objDSAddDownload.Tables["Products"].Rows.Count > 0)
            {
                // A null or blank Version cell becomes an empty string, so a product with no
                // stored version counts as changed whenever its incoming Version is not empty.
                string dbVersion = (string.IsNullOrEmpty(Convert.ToString(objDSAddDownload.Tables["Products"].Rows[0]["Version"]).Trim()) ? string.Empty : Convert.ToString(objDSAddDownload.Tables["Products"].Rows[0]["Version"]).Trim());
                // Convert.ToString of the bool result yields "True" or "False". A missing
                // forceUpdate property short-circuits to false, so it ends up as "False".
                string strForceUpdate = Convert.ToString(HasProperty(data, "forceUpdate") && data.forceUpdate);
                // The downloaded check trims the cell and ignores case, so " yes " matches. The
                // version comparison is exact and case-sensitive.
                if (objDSAddDownload.Tables["Products"].Rows[0]["IsProductDownloaded"].ToString().Trim().ToUpper().Equals("YES") && !Convert.ToString(objProduct.Version).Equals(dbVersion))
                {
                    if (strForceUpdate.ToLower().Trim().Equals("false") || string.IsNullOrEmpty(strForceUpdate.Trim()))
                    {
                        objProduct.OptionalUpdate = true;
                        objProduct.ForceUpdate = false;
                    }
                    else if (strForceUpdate.ToLower().Trim().Equals("true"))
                    {
                        objProduct.OptionalUpdate = false;
                        objProduct.ForceUpdate = true;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the given time converted to UTC as "MM-dd-yyyy HH:mm:ss" text, using the
        /// invariant culture so the separators do not depend on the machine's locale.
        /// </summary>
        private string GetFormatedDateTimeString(DateTime objDateTime)
        {
            // The invariant format fixes the layout, so splitting on the space always gives a date
            // part and a time part.
            string[] dateAndTime = objDateTime.ToUniversalTime().ToString("MM-dd-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).Split(' ');
            string[] date = dateAndTime[0].Split('-');
            string[] time = dateAndTime[1].Split(':');
            // The date pieces are reordered from month-day-year into the year, month, day order
            // the DateTime constructor expects, and the value is tagged as UTC.
            DateTime dateTime = new DateTime(int.Parse(date[2]), int.Parse(date[0]), int.Parse(date[1]), int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]), DateTimeKind.Utc);

            return dateTime.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Maps a service type string to ProductType, ignoring case. Several aliases share one
        /// value, for example "docx", "word" and "DOC" all give WORD. Any string not listed gives
        /// INVALID, and a null string throws on ToLower.
        /// </summary>
        private ProductType GetProductType(string strProductType)
        {
            switch (strProductType.ToLower())
            {
                case "books":
                case "ebook":
                case "epub":
                    return ProductType.BOOK;
                case "audio":
                    return ProductType.AUDIO;
                case "video":
                    return ProductType.VIDEO;
                case "game":
                    return ProductType.GAME;
                case "simulation":
                    return ProductType.SIMULATION;
                case "pdf":
                    return ProductType.PDF;
                case "scorm":
                    return ProductType.SCORM;
                case "scorm_course":
                    return ProductType.SCORM_COURSE;
                case "ext_resource":
                    return ProductType.EXT_RESOURCE;
                case "doc":
                case "docx":
                case "word":
                    return ProductType.WORD;
                case "xls":
                case "xlsx":
                case "excel":
                    return ProductType.EXCEL;
                case "ppt":
                case "pptx":
                case "power_point":
                    return ProductType.PPT;
                case "course":
                    return ProductType.COURSE;
                case "assessment":
                    return ProductType.ASSESSMENT;
                case "folder":
                    return ProductType.FOLDER;
                case "link":
                    return ProductType.LINK;
                case "web_link":
                    return ProductType.WEB_LINK;
                case "lti_tool":
                    return ProductType.LTI_TOOL;
                case "kea_course":
                    return ProductType.KEA_COURSE;
                default:
                    return ProductType.INVALID;
            }
        }

        /// <summary>
        /// Maps a subject name to SubjectType, ignoring case but not surrounding spaces. For
        /// example "Maths" gives MATH and " math" gives BLANK. Note that "general knowledge" maps
        /// to GENERAL_STUDIES.
        /// </summary>
        private SubjectType GetSubjectType(string strSubject)
        {
            switch (strSubject.ToLower())
            {
                case "language arts":
                    return SubjectType.LANGUAGE_ARTS;
                case "science":
                    return SubjectType.SCIENCE;
                case "general knowledge":
                    return SubjectType.GENERAL_STUDIES;
                case "social studies":
                    return SubjectType.SOCIAL_STUDIES;
                case "health & sports":
                    return SubjectType.HEALTH_SPORTS;
                case "math":
                case "maths":
                case "mathematic":
                case "mathematics":
                    return SubjectType.MATH;
                default:
                    return SubjectType.BLANK;
            }
        }
        /// <summary>
        /// Handles the end of a library fetch. On success it strips products that are already
        /// stored and processes what is left. On failure it completes the sync, adding a 500 error
        /// only when no sync is in progress. In every case it then runs the clock checks.
        /// </summary>
        private void OnJSONReceived(bool bHasServiceError)
        {
            if (!bHasServiceError)
            {
                // This must run before the count check, because it shrinks _objList. If every
                // product was already downloaded, the sync completes without a download.
                RemoveAlreadyDownloadedProductsFromMasterList();
                if (_objList.Count > 0)
                {
                    // The counters are reset before the event and the thread start, so listeners
                    // and StartDownload see a fresh total of the products still to fetch.
                    _iTotalThumbnailsToDownload = _objList.Count;
                    _iTotalDownloadedThumbnails = 0;
                    CallProductsInfoReceivedEvent();
                    // With library optimisation on and the get-all option not chosen, products are
                    // only written to the database from currentProductList and nothing is
                    // downloaded. Otherwise downloading runs on a named background thread so the
                    // caller is not blocked.
                    if (Config.LibraryOptimizationEnable && !Config.GetAllContentClicked)
                    {
                        PerformDbOperation();
                        UpdateOfflineContentCount(currentProductList);
                        SendSynchronizeCompleteEvent();
                    }
                    else
                    {
                        Thread objThread = new Thread(new ThreadStart(StartDownload));
                        objThread.Name = "StartDownload";
                        objThread.Start();
                    }
                }
                else
                {
                    SendSynchronizeCompleteEvent();
                }
            }
            else if (!Syncing)
            {
                SendSynchronizeCompleteEvent();
                SendServiceError(Errors.ERROR_500, "COD500: ", false);
            }
            else
            {
                SendSynchronizeCompleteEvent();
            }
            // The clock checks run after both the success and the error paths. An exception there
            // is logged rather than propagated to the caller.
            try
            {
                HandleClockTampering();
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnJSONReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Raises ProductsInfoReceived with the number of products queued for download.
        /// </summary>
        private void CallProductsInfoReceivedEvent()
        {

            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler<ProductInfoReceivedEventArgs> objProductInfoReceivedEvent = ProductsInfoReceived;

            if (objProductInfoReceivedEvent != null)
            {
                ProductInfoReceivedEventArgs objProductInfoReceivedEventArgs = new ProductInfoReceivedEventArgs() { ProductsCount = _iTotalThumbnailsToDownload };
                objProductInfoReceivedEvent(this, objProductInfoReceivedEventArgs);
            }
        }

        /// <summary>
        /// Inserts or updates every non-null product in currentProductList, in list order. Entries
        /// whose Value is null are skipped.
        /// </summary>
        private void PerformDbOperation()
        {
            for (int i = 0; i < currentProductList.Count; i++)
            {
                KeyValuePair<string, Product> objProductInfo = currentProductList[i];
                if (objProductInfo.Value != null)
                {
                    AddOrUpdateProduct(objProductInfo);
                }
            }
        }
        /// <summary>
        /// Removes from _objList each product whose ID appears in the comma-separated
        /// _strDownloadedProducts and that already has a Products row. Each such product's stored
        /// data and filters are refreshed first. This is skipped entirely when optimisation is on
        /// and get-all was not chosen.
        /// </summary>
        private void RemoveAlreadyDownloadedProductsFromMasterList()
        {
            // Iterating a copy lets entries be removed from _objList inside the loop without
            // invalidating the enumerator.
            List<KeyValuePair<string, Product>> lstTemp = new List<KeyValuePair<string, Product>>();
            foreach (KeyValuePair<string, Product> objKP in _objList)
            {
                lstTemp.Add(objKP);
            }
            if (!Config.LibraryOptimizationEnable || Config.GetAllContentClicked)
            {
                string[] strMainIdList = null;
                if (!string.IsNullOrEmpty(_strDownloadedProducts))
                {
                    // IDs are matched exactly after splitting, so a list like "12, 13" yields "
                    // 13" and product 13 would not match.
                    strMainIdList = _strDownloadedProducts.Split(',');
                }

                foreach (KeyValuePair<string, Product> objProductInfo in lstTemp)
                {
                    if (strMainIdList != null && strMainIdList.Contains(objProductInfo.Key))
                    {
                        DataSet objProductData = DatabaseManager.Instance.FetchProductInfo(objProductInfo.Key);
                        // An ID that is listed as downloaded but has no database row stays in
                        // _objList and is downloaded again.
                        if (objProductData.Tables["Products"].Rows.Count > 0)
                        {
                            UpdateProductAndFilterInfo(objProductInfo);
                            _objList.Remove(objProductInfo);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Raises DeleteExpiredProducts, then replaces the auto-logout table's contents with the
        /// server date. It then forces a logout when ClockTamper.IsClockTampered reports true. For
        /// the "ftk" tenant it also forces a logout when CheckForAutoLogout reports more than 30
        /// days since the server date.
        /// </summary>
        private void HandleClockTampering()
        {
            if (DeleteExpiredProducts != null)
                DeleteExpiredProducts(this, new EventArgs());
            // The table is cleared before the insert so only the latest server date is kept. The
            // same formatted server time is stored in both columns.
            DatabaseManager.Instance.DeleteDataFromAutoLogoutInfoTable();
            string sDeviceTimeDateOnServer = serverDate.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            DatabaseManager.Instance.InsertDataInAutoLogoutInfoTable(sDeviceTimeDateOnServer, sDeviceTimeDateOnServer);
            if (global::model.com.magic.model.ClockTamper.IsClockTampered())
            {
                CommonUtil.ShowMessage(CommonUtil.GetActualText("LOGIN_CORRECT_CLOCK_MSG"), MessageBoxButton.OK, null);
                var args = new LogOutEventArgs();
                LogOut?.Invoke(this, args);
                // Returning here prevents the tenant check from showing a second message and
                // raising LogOut twice.
                return;
            }

            // The tenant comparison ignores case.
            if (Config.Tenant.ToLower() == "ftk")
            {
                bool autoLogout = CheckForAutoLogout();
                if (autoLogout)
                {
                    CommonUtil.ShowMessage(CommonUtil.GetActualText("LOGIN_APP_AGAIN_ALERT_MESSAGE"), MessageBoxButton.OK, null);
                    var args = new LogOutEventArgs();
                    LogOut?.Invoke(this, args);
                    return;
                }
            }

        }

        /// <summary>
        /// Updates the stored product and its filters when a Products row with this key exists, and
        /// inserts it otherwise.
        /// </summary>
        private void AddOrUpdateProduct(KeyValuePair<string, Product> objProductInfo)
        {
            DataSet objProductData = DatabaseManager.Instance.FetchProductInfo(objProductInfo.Key);
            if (objProductData.Tables["Products"].Rows.Count > 0)
            {
                UpdateProductAndFilterInfo(objProductInfo);
            }
            else
            {
                //INSERT
                AddProductAndFilterInfoToDB(objProductInfo.Value);
            }
        }

        /// <summary>
        /// Returns true when the local clock is more than 30 whole days past serverDate. Both
        /// values are formatted and re-parsed through CommonUtil.GetFormatedDateTime so they are
        /// compared with whole-second precision. For example, 30 days and 23 hours gives ts.Days of
        /// 30 and no logout, while 31 days gives a logout. A local clock behind the server gives a
        /// negative span and never logs out.
        /// </summary>
        private bool CheckForAutoLogout()
        {
            bool tLogout = false;
            DateTime tNow = CommonUtil.GetFormatedDateTime(DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            DateTime sTime = CommonUtil.GetFormatedDateTime(serverDate.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture));

            TimeSpan ts = tNow - sTime;
            if (ts.Days > 30)
            {
                tLogout = true;
            }

            return tLogout;
        }

        /// <summary>
        /// Explore-library counterpart of OnJSONReceived. For each downloaded product that is
        /// already stored, it writes new filter rows, updates the product row with its update
        /// flags, and rebuilds the product from the database through AddUpdatedProduct. It then
        /// removes the product from _objList. The rest go to HandleExploreDownload. It does not
        /// check optimisation settings or run the clock checks.
        /// </summary>
        private void OnExploreLibraryJSONReceived(bool bHasServiceError)
        {
            if (!bHasServiceError)
            {
                // Iterating a copy allows _objList to be changed inside the loop.
                List<KeyValuePair<string, Product>> lstTemp = new List<KeyValuePair<string, Product>>();
                foreach (KeyValuePair<string, Product> objKP in _objList)
                {
                    lstTemp.Add(objKP);
                }

                string[] strMainIdList = GetArrayOfDownloadedProducts();

                foreach (KeyValuePair<string, Product> objProductInfo in lstTemp)
                {
                    if (strMainIdList != null && strMainIdList.Contains(objProductInfo.Key))
                    {
                        DataSet objProductData = DatabaseManager.Instance.FetchProductInfo(objProductInfo.Key);
                        if (objProductData.Tables["Products"].Rows.Count > 0)
                        {
                            // GetFilterInfo updates any changed existing filter rows itself and
                            // returns only the rows that are new, as SQL value tuples.
                            string strFilterValues = GetFilterInfo(objProductInfo);
                            InsertProductFilterInfo(strFilterValues);
                            DatabaseManager.Instance.UpdateProductInfo(objProductInfo.Value, objProductInfo.Value.OptionalUpdate, objProductInfo.Value.ForceUpdate);
                            // AddUpdatedProduct rereads the row just written, so the product it
                            // builds reflects this update.
                            AddUpdatedProduct(objProductInfo.Key, objProductInfo.Value.ReaderThemeVersion, objProductInfo.Value.ThumbnailVersion.ToString());
                            _objList.Remove(objProductInfo);
                        }
                    }
                }
                HandleExploreDownload();
            }
            else
            {
                HandleSyncEventExplore();
            }
            try
            {
                // This runs after both the success and error paths. A handler's exception is
                // logged and not rethrown.
                if (DeleteExpiredProducts != null)
                    DeleteExpiredProducts(this, new EventArgs());
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnExploreLibraryJSONReceived() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Completes the sync after a failed explore fetch, adding a 500 service error only when no
        /// sync is in progress.
        /// </summary>
        private void HandleSyncEventExplore()
        {
            if (!Syncing)
            {
                SendSynchronizeCompleteEvent();
                SendServiceError(Errors.ERROR_500, "COD500: ", false);
            }
            else
            {
                SendSynchronizeCompleteEvent();
            }
        }

        /// <summary>
        /// Starts downloading whatever is left in _objList on a background thread, after resetting
        /// the thumbnail counters and raising ProductsInfoReceived. An empty list just completes
        /// the sync.
        /// </summary>
        private void HandleExploreDownload()
        {
            if (_objList.Count > 0)
            {
                _iTotalThumbnailsToDownload = _objList.Count;
                _iTotalDownloadedThumbnails = 0;
                EventHandler<ProductInfoReceivedEventArgs> objProductInfoReceivedEvent = ProductsInfoReceived;
                if (objProductInfoReceivedEvent != null)
                {
                    ProductInfoReceivedEventArgs objProductInfoReceivedEventArgs = new ProductInfoReceivedEventArgs() { ProductsCount = _iTotalThumbnailsToDownload };
                    objProductInfoReceivedEvent(this, objProductInfoReceivedEventArgs);
                }
                Thread objThread = new Thread(new ThreadStart(StartDownload));
                objThread.Name = "StartDownload";
                objThread.Start();
            }
            else
            {
                SendSynchronizeCompleteEvent();
            }
        }

        /// <summary>
        /// Drops the trailing comma that GetFilterInfo leaves after its last tuple before
        /// inserting. For example, "('7', 'Grade', '3-5')," is passed as "('7', 'Grade', '3-5')".
        /// Null or empty input inserts nothing.
        /// </summary>
        private void InsertProductFilterInfo(string strValues)
        {
            if (!string.IsNullOrEmpty(strValues))
            {
                DatabaseManager.Instance.InsertProductFilterInfo(strValues.Substring(0, strValues.Length - 1));
            }
        }

        /// <summary>
        /// Splits _strDownloadedProducts on commas. It returns null rather than an empty array when
        /// there are none, so callers must check for null before calling Contains.
        /// </summary>
        private string[] GetArrayOfDownloadedProducts()
        {
            string[] strMainIdList = null;
            if (!string.IsNullOrEmpty(_strDownloadedProducts))
            {
                strMainIdList = _strDownloadedProducts.Split(',');
            }

            return strMainIdList;
        }

        /// <summary>
        /// Builds a comma-terminated list of SQL value tuples for the filters of this product that
        /// have no stored row and a non-empty Range. For example, ID 7 with filter Grade and range
        /// 3-5 adds "('7', 'Grade', '3-5'),". Filters that already have a row are updated on the
        /// spot instead, and filters with an empty Range and no row are skipped.
        /// </summary>
        private string GetFilterInfo(KeyValuePair<string, Product> objKP)
        {
            string strResult;
            StringBuilder objStrBuilder = new StringBuilder();
            foreach (ProductFilters objPF in objKP.Value.ListProductFilters)
            {
                DataSet objDataSet = DatabaseManager.Instance.FetchProductFilterInfo(objKP.Value.ID, objPF.Name);
                if (objDataSet != null)
                {
                    if (objDataSet.Tables["ProductFilters"].Rows.Count > 0)
                    {
                        UpdateProductFilterInfo(objPF, objDataSet, objKP);
                    }
                    else if (!string.IsNullOrEmpty(objPF.Range))
                    {
                        // Each value is quote-escaped before being placed inside single quotes.
                        objStrBuilder.Append("('" + EscapeSqlText(objKP.Value.ID) + "', " + "'" + EscapeSqlText(objPF.Name) + "', " + "'" + EscapeSqlText(objPF.Range) + "'),");
                    }
                }
                else if (!string.IsNullOrEmpty(objPF.Range))
                {
                    // A null DataSet is treated the same as no stored row.
                    objStrBuilder.Append("('" + EscapeSqlText(objKP.Value.ID) + "', " + "'" + EscapeSqlText(objPF.Name) + "', " + "'" + EscapeSqlText(objPF.Range) + "'),");
                }

            }

            strResult = objStrBuilder.ToString();
            return strResult;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a single-quoted SQL literal. For
        /// example, "it's" becomes "it''s". Null stays null, which concatenates as empty text.
        /// </summary>
        private static string EscapeSqlText(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Rewrites the stored filter only when its FilterRange differs from the incoming Range. It
        /// reads only the first returned row.
        /// </summary>
        private void UpdateProductFilterInfo(ProductFilters objProductFilters, DataSet objDataSetFilter, KeyValuePair<string, Product> objKP)
        {
            // object.Equals is true only when the cell holds an equal string, so a DBNull cell or a
            // null range counts as changed and is rewritten.
            if (!object.Equals(objProductFilters.Range, objDataSetFilter.Tables["ProductFilters"].Rows[0]["FilterRange"]))
            {
                DatabaseManager.Instance.UpdateProductFilterInfo(objKP.Value.ID, objProductFilters);
            }
        }

        /// <summary>
        /// Rebuilds a Product from its stored Products row and filter rows, then hands it on
        /// through UpdateThumbnailVersion. Callers check that a row exists, since Rows[0] would
        /// otherwise throw. If any field fails to convert, the catch deletes the stored product by
        /// its numeric ID instead.
        /// </summary>
        private void AddUpdatedProduct(string strID, string strReaderThemeVersion, string strThumbnailVersion)
        {
            DataSet objData;
            ProductFilters objProductFilters = null;
            DataRow objRow = DatabaseManager.Instance.FetchProductInfo(strID).Tables["Products"].Rows[0];
            if (objRow["PRODUCTID"] != null)
            {
                try
                {
                    // Text fields are decoded with DecodeData, and the free-text ones turn doubled
                    // single quotes back into one, undoing the escaping used when they were
                    // written.
                    Product objProduct = new Product()
                    {
                        ID = objRow["PRODUCTID"].ToString(),
                        Name = DecodeData(objRow["Title"].ToString()).Replace("''", "'")
                    };
                    objProduct.Author = DecodeData(objRow["Author"].ToString()).Replace("''", "'");
                    objProduct.ListImagePath = DecodeData(objRow["ListThumbnailPath"].ToString());
                    objProduct.GridImagePath = DecodeData(objRow["GridThumbnailPath"].ToString());
                    objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objRow["ThumbnailHeight"].ToString()));
                    objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objRow["ThumbnailWidth"].ToString()));
                    objProduct.Description = DecodeData(objRow["MetaData"].ToString()).Replace("''", "'");
                    objProduct.ISBN10 = DecodeData(objRow["ISBN10"].ToString());
                    objProduct.ISBN13 = DecodeData(objRow["ISBN13"].ToString());
                    objProduct.ReadingLevel = DecodeData(objRow["ReadingLevel"].ToString()).Replace("''", "'");
                    objProduct.ShowReadingLevelInfo = objProduct.ReadingLevel != null && objProduct.ReadingLevel.Trim() != string.Empty;
                    objProduct.UDID = DecodeData(objRow["UDID"].ToString());
                    objProduct.ProductServerPath = DecodeData(objRow["ProductServerPath"].ToString());
                    objProduct.Subject = DecodeData(objRow["Subject"].ToString());
                    objProduct.Subject2 = DecodeData(objRow["Subject2"].ToString());
                    objProduct.RenderMetadata = DecodeData(objRow["RenderMetadata"].ToString());
                    objProduct.IsDownloaded = objRow["isProductDownloaded"].ToString().ToLower() == "yes";
                    objProduct.IsProductExtracted = objRow["isProductExtracted"].ToString().ToLower() == "yes";
                    objProduct.ProductPath = DecodeData(objRow["ProductPath"].ToString());
                    // The product menu is shown only when the stored ProductPath is "unzipped" or
                    // "themed", ignoring case.
                    objProduct.ProductMenuVisibility = DecodeData(objRow["ProductPath"].ToString()).ToLower() == "unzipped" || DecodeData(objRow["ProductPath"].ToString()).ToLower() == "themed";
                    objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objRow["downloaded"].ToString()));
                    objProduct.TotalSize = Convert.ToDouble(objRow["totalSize"]);
                    objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objRow["ProductType"].ToString()));
                    UpdateLaunchToolIdAndType(objProduct, objRow);
                    // LaunchToolType is set just above, so this must come after
                    // UpdateLaunchToolIdAndType.
                    objProduct.PssUpdatePswdVisibility = objProduct.Type.Equals(ProductType.EXT_RESOURCE) && !objProduct.LaunchToolType.ToLower().Equals("sso tile");
                    objProduct.BookInfoAnalyticsVisbility = objProduct.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;
                    objProduct.BookInfoAnnotationVisbility = objProduct.Type.Equals(ProductType.BOOK) && ComponentVisibilityManager.Instance.AnnotationStatsVisibility;
                    objProduct.ModifiedDate = DecodeData(objRow["modified_date"].ToString());
                    objProduct.IsArchivable = true;
                    objProduct.ManageSessionData = true;
                    objProduct.CollectionChangable = true;
                    objProduct.SysDate = DecodeData(objRow["SysDate"].ToString());
                    objProduct.SubStartDate = DecodeData(objRow["SubStartDate"].ToString());
                    objProduct.SubExpiryDate = DecodeData(objRow["SubExpiryDate"].ToString());
                    objProduct.Key = DecodeData(objRow["ProductAuth"].ToString());
                    // TotalSize and DownloadedSize must already be set, as the percentage is
                    // computed from them.
                    UpdateDownloadedPercentage(objProduct);
                    objProduct.ProductOrder = objRow["ProductOrder"].ToString();
                    // Update flags stored as "true" only take effect when
                    // Config.ContentUpdateNotification is on. Otherwise both read false.
                    objProduct.OptionalUpdate = DecodeData(objRow["OptionalUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.ForceUpdate = DecodeData(objRow["ForceUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.UpdateType = ContentUpdateType.DOWNLOADED;
                    objProduct.Version = objRow["Version"].ToString();
                    objProduct.KeyWords = DecodeData(objRow["KeyWords"].ToString());
                    objProduct.ReaderThemeID = objRow["ReaderThemeID"].ToString();
                    // The reader theme version comes from the caller's fresh data, not from the
                    // stored row.
                    objProduct.ReaderThemeVersion = strReaderThemeVersion;
                    // An empty filter name is passed so that all filter rows for this product can
                    // be read. A null DataSet leaves ListProductFilters unchanged.
                    objData = DatabaseManager.Instance.FetchProductFilterInfo(objProduct.ID, string.Empty);
                    if (objData != null)
                    {
                        objProduct.ListProductFilters = new List<ProductFilters>();
                        foreach (DataRow objDataRow in objData.Tables["ProductFilters"].Rows)
                        {
                            objProductFilters = new ProductFilters(objDataRow["FilterName"].ToString(), objDataRow["FilterRange"].ToString());
                            objProduct.ListProductFilters.Add(objProductFilters);
                        }
                    }
                    UpdateProductResourceType(objRow, objProduct);
                    // Every other field must be filled before this call, because it passes the
                    // product on, either to OnProductDataRetrieved or to the thumbnail update.
                    UpdateThumbnailVersion(objRow, objProduct, strThumbnailVersion);
                    objProduct.Folder = Convert.ToBoolean(objRow["Folder"]);
                    objProduct.Parent = objRow["Parent"].ToString();
                    objProduct.Favourite = Convert.ToBoolean(objRow["Favourite"]);
                    objProduct.Assigned = Convert.ToBoolean(objRow["Assigned"]);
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
                    objProduct.IsPrintable = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["IsPrintable"].ToString()));
                    objProduct.IsDownloadable = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objRow["IsDownloadable"].ToString()));
                }
                catch
                {
                    // Convert.ToInt32 throws here if the ID is not numeric, and that exception
                    // leaves this method.
                    DatabaseManager.Instance.DeleteProduct(Convert.ToInt32(strID));
                }
            }
        }
        /// <summary>
        /// When the stored thumbnail version matches the incoming one, the product goes straight to
        /// OnProductDataRetrieved. Otherwise it is queued in _lstThumbailUpdate, takes the new
        /// version, and is passed to ProcessThumbnailUpdate. Either way the product ends with the
        /// incoming version.
        /// </summary>
        private void UpdateThumbnailVersion(DataRow objRow, Product objProduct, string strThumbnailVersion)
        {
            if (DecodeData(objRow["ThumbnailVersion"].ToString()).Equals(strThumbnailVersion))
            {
                objProduct.ThumbnailVersion = strThumbnailVersion;
                OnProductDataRetrieved(objProduct);
            }
            else
            {
                KeyValuePair<string, Product> objKP = new KeyValuePair<string, Product>(objProduct.ID, objProduct);
                _lstThumbailUpdate.Add(objKP);
                objProduct.ThumbnailVersion = strThumbnailVersion;
                ProcessThumbnailUpdate(objKP.Value);
            }
        }
        /// <summary>
        /// Sets ResourceType only when the decoded stored text exactly matches one of the three
        /// enum names. Any other text leaves the property as it was.
        /// </summary>
        private void UpdateProductResourceType(DataRow objRow, Product objProduct)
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
        /// Sets DownloadedPercentage to the floor of downloaded over total times 100. For example,
        /// 37.5 of 150 gives 25, and 149 of 150 gives 99.33, so 99. A total of zero gives 0 and
        /// avoids dividing by zero. A negative total leaves the percentage unchanged.
        /// </summary>
        private void UpdateDownloadedPercentage(Product objProduct)
        {
            if (objProduct.TotalSize > 0)
            {
                objProduct.DownloadedPercentage = Convert.ToInt32(Math.Floor((objProduct.DownloadedSize / objProduct.TotalSize) * 100));
            }
            else if (objProduct.TotalSize == 0)
            {
                objProduct.DownloadedPercentage = 0;
            }
        }
    }
}
