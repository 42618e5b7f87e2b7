/*
 * Processes a product-list sync response and sends two user-level service requests. The response's
 * data is parsed into a comma-separated product ID string, or the list cached in
 * CommonUtil._strProducts is used instead. A leading negative ID is reported as a sync failure.
 * Otherwise the login screen is hidden, local products whose grid thumbnail file is missing are
 * deleted, and the IDs are stepped through in batches of Config.ProductMetadataChunkSize until a
 * final batch calls OnExploreLibraryJSONReceived. State is shared through CommonUtil statics and
 * the ServiceManager fields _strDownloadedProducts, _objList and _strUserName.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Threading;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.vo;


namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        #region explore library code
        /// <summary>
        /// Ends in exactly one outcome on the normal path: a failure report, batch processing of
        /// the IDs, or the synchronize-complete event. For example, a parsed list of "-2" reports
        /// failure -2, "12,15" goes on to thumbnail processing, and an empty list with no cached
        /// list completes at once.
        /// </summary>
        private void ExploreLibraryProductResponse(dynamic dynObj, string strUserName)
        {
            try
            {
                string strExploreProducts = string.Empty;
                // Convert.ToString gives an empty string for null data, so only a response that
                // carries data is parsed.
                if (!string.IsNullOrEmpty(Convert.ToString(dynObj.data)))
                {
                    strExploreProducts = ParseExploreProductsResponse(dynObj);
                }
                if (!string.IsNullOrEmpty(strExploreProducts))
                {
                    CommonUtil._strProducts = strExploreProducts;
                    // _strProducts was assigned a non-empty value just above, so this test passes
                    // here and the save event fires whenever a handler is attached.
                    if (!string.IsNullOrEmpty(CommonUtil._strUserDetails) || !string.IsNullOrEmpty(CommonUtil._strProducts) || !string.IsNullOrEmpty(CommonUtil._strNotificationsResponse))
                    {
                        if (SavePersistentLogInData != null)
                            SavePersistentLogInData(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // An empty parse result falls back to the last saved product list.
                    strExploreProducts = CommonUtil._strProducts;
                }

                if (!string.IsNullOrEmpty(strExploreProducts))
                {
                    int iProductID;
                    var arrStrings = strExploreProducts.Split(',');
                    string str = arrStrings.FirstOrDefault();
                    // Only the first token is checked, so a list such as "-1,5" is still treated
                    // as failure code -1.
                    if (int.TryParse(str, out iProductID) && iProductID < 0)
                    {
                        OnSynchronizeFailure(iProductID);
                    }
                    else
                        ExploreLibraryThumbnailDownload(strExploreProducts, strUserName);
                }
                else
                {
                    SendSynchronizeCompleteEvent();                    
                }
            }
            catch (Exception ex)
            {
                // On any error the complete event is raised first, then a failure with code 0.
                HandleException.ExceptionLogging(Config.LogFile, "OnProductActivationResponse() " + ex.Message,
                                            ex.StackTrace, Config.WriteLog);
                SendSynchronizeCompleteEvent();
                OnSynchronizeFailure(0);
            }
        }

        #region Explore Downloads Related Methods
        /// <summary>
        /// The filtering step is outside this try, so its exceptions reach the catch in
        /// ExploreLibraryProductResponse; batching always receives the unfiltered strIDs.
        /// </summary>
        private void ExploreLibraryThumbnailDownload(string strIDs, string strUserName)
        {            
            HideLogInScreen();
            //Filter Out already downloaded Thumbnails
            ExploreLibraryFilterOutDownloadedProducts(strIDs);
            try
            {
                ProcessExploreLibraryProductIDs(strIDs, strUserName, 0);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSkiptThumbnailDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }


        /// <summary>
        /// Rebuilds _strDownloadedProducts from the incoming IDs that exist in the products table
        /// and still have a thumbnail. For example, with IDs "4,9,11", rows for 4 and 11, and only
        /// 4.png present, product 11 is deleted, 9 is skipped, and the result is "4".
        /// </summary>
        private void ExploreLibraryFilterOutDownloadedProducts(string strIDs)
        {
            var productIds = new StringBuilder();
            var ds = DatabaseManager.Instance.FetchAllProducts();
            var dbproductids = new int[ds.Tables["products"].Rows.Count];                              

            int i = 0, length;
            string[] splittedids = strIDs.Split(',');
            var rows = ds.Tables["products"].Rows;
            for (length = 0; length < splittedids.Length; length++)
            {
                bool exists = false;
                for (i = 0; i < rows.Count; i++)
                {
                    // The match is by string equality, so an ID with extra spaces or leading zeros
                    // does not match its row.
                    var dbproductId = rows[i]["productId"].ToString();
                    if (dbproductId.Equals(splittedids[length]))
                    {
                        dbproductids[i] = Convert.ToInt32(dbproductId);
                        exists = true;
                        break;
                    }
                }
                //Delete the product If it is in the database and the file does not exists
                if (!File.Exists(Config.GridThumbnailPath + splittedids[length] + CommonUtil.ConcatenateString(".", "png")) & exists)
                {
                    DeleteExploreProduct(int.Parse(splittedids[length]));
                }
                else
                {
                    // Kept IDs keep the order of the incoming list, joined with commas and no
                    // leading comma.
                    if (exists && (string.IsNullOrEmpty(productIds.ToString())))
                    {
                        productIds.Append(splittedids[length]);
                    }
                    else if (exists && !(string.IsNullOrEmpty(productIds.ToString())))
                    {
                        productIds.Append("," + splittedids[length]);
                    }
                }
            }           
            _strDownloadedProducts = productIds.ToString();
        }

        /// <summary>
        /// Errors are logged and swallowed so one failed delete does not stop the filtering loop.
        /// </summary>
        private void DeleteExploreProduct(int id)
        {
            try
            {
                DatabaseManager.Instance.DeleteProduct(id);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteExploreProduct() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Works through the ID list from iStartIndex in batches of
        /// Config.ProductMetadataChunkSize. When the whole list fits in one batch, for example 30
        /// IDs with a size of 50, it is sent as is and marked final.
        /// </summary>
        private void ProcessExploreLibraryProductIDs(string idsToGetProcessed, string strUserName, int iStartIndex)
        {
            string[] idArr = idsToGetProcessed.Split(',');
            if (idArr.Length <= Config.ProductMetadataChunkSize)
            {
                ExploreLibraryGetJSONfromService(idsToGetProcessed, strUserName, true, idsToGetProcessed, idArr.Length);
            }
            else if (idArr.Length > iStartIndex + Config.ProductMetadataChunkSize - 1)
            {
                string iDs = string.Empty;
                var sb = new StringBuilder();
                for (int i = iStartIndex; i <= iStartIndex + Config.ProductMetadataChunkSize - 1; i++)
                {
                    sb.Append(idArr[i] + ",");
                }
                iDs = sb.ToString();
                // Removes the trailing comma added by the loop.
                iDs = (iDs.Substring(0, iDs.Length - 1));
                ExploreLibraryGetJSONfromService(iDs, strUserName, false, idsToGetProcessed, iStartIndex + Config.ProductMetadataChunkSize - 1);
            }
            else if (idArr.Length <= iStartIndex + Config.ProductMetadataChunkSize - 1)
            {
                string iDs = string.Empty;
                var sb = new StringBuilder();
                for (int i = iStartIndex; i < idArr.Length; i++)
                {
                    sb.Append(idArr[i] + ",");
                }
                iDs = sb.ToString();
                iDs = (iDs.Substring(0, iDs.Length - 1));
                ExploreLibraryGetJSONfromService(iDs, strUserName, true, idsToGetProcessed, idArr.Length);
            }
        }
        #endregion
        /// <summary>
        /// Inserts or updates the info row for _strUserName and this product, copying its
        /// downloaded, assigned and favourite values. A null product or empty user name leaves the
        /// database untouched.
        /// </summary>
        private void AddUpdateExploreUserProductInfo(Product objProduct)
        {
            try
            {
                if (objProduct != null && !String.IsNullOrEmpty(_strUserName))
                {
                    if (DatabaseManager.Instance.IsProductExistForUserInExploreProductInfo(_strUserName, objProduct.ID))
                        DatabaseManager.Instance.UpdateExploreProductInfo(new ExploreUserProductInfo(_strUserName,
                                   objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, true, objProduct.Favourite, String.Empty));
                    else
                        DatabaseManager.Instance.AddExploreProductInfo(new ExploreUserProductInfo(_strUserName,
                                    objProduct.ID, objProduct.IsDownloaded, objProduct.Assigned, true,
                                    objProduct.Favourite, String.Empty));
                }
            }
            catch (Exception ex)
            {

             HandleException.ExceptionLogging(Config.LogFile, "AddUpdateExploreUserProductInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Continues the batch loop: a non-final batch calls back into
        /// ProcessExploreLibraryProductIDs with iIndex, and a final batch raises
        /// OnExploreLibraryJSONReceived(false). Nothing happens when the batch string is empty or
        /// _objList is empty.
        /// </summary>
        private void ExploreLibraryGetJSONfromService(string idsToGetdownloaded, string strUserName, bool bProcessJSON, string strAllIDs, int iIndex)
        {
            try
            {
                if (!String.IsNullOrEmpty(idsToGetdownloaded))
                {
                    if (_objList.Count > 0 & bProcessJSON)
                    {
                        OnExploreLibraryJSONReceived(false);
                    }
                    else if (_objList.Count > 0 && !bProcessJSON)
                    {
                        ProcessExploreLibraryProductIDs(strAllIDs, strUserName, iIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreGetJSONfromService() " + ex.Message, ex.StackTrace, Config.WriteLog);
                // Errors anywhere in the chain, including the recursive calls, end with
                // OnExploreLibraryJSONReceived(true).
                OnExploreLibraryJSONReceived(true);
            }
        }

        #endregion

        #region User Product Filter
        public void AddUpdateUserProductFilter(string strToken, UserFilter[] userFilters)
        {
            try
            {
                // Returns without any request or callback while offline.
                if (!Network.IsAvailable) return;

                // A null filter array is sent as an empty JSON array rather than omitted.
                string requestBody = userFilters == null ? "[]" : JsonConvert.SerializeObject(userFilters);

                var sb = new StringBuilder();
                // Produces a body such as {"userToken":"abc","userFilters":[...]}; the user token
                // goes in the body, while the URL placeholder takes Config.ApiAccessToken.
                sb.Append("{\"userToken\":\"");
                sb.Append(strToken);
                sb.Append("\",\"userFilters\":");
                sb.Append(requestBody);
                sb.Append("}");

                var strURL = Config.AddUpdateUserProductFilterURL.Replace("[TOKEN]", Config.ApiAccessToken);
                GetResponseFromRESTServicesWithPostData(strURL, sb.ToString(), OnAddUpdateUserProductFilterResponseReceived, null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager::AddUpdateUserProductFilter() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The response is received and ignored.
        /// </summary>
        private void OnAddUpdateUserProductFilterResponseReceived(object obj)
        {
        }
        #endregion

        #region Save Time Related Methods

        public void GetWhiteListURL(string strToken, string tenantVersion, string schoolVersion)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // Unlike the filter request, the [TOKEN] placeholder here takes the caller's
                    // token.
                    string strURL = Config.GetWhiteListURL.Replace("[TOKEN]", strToken).Replace("[TENANTVERSION]", tenantVersion).Replace("[SCHOOLVERSION]", schoolVersion);
                    GetResponseFromRESTServices(strURL, OnGetWhiteListURlResponseReceived(), null);
                }

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetWhiteListURL() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Wraps OnGetWhiteListResponse in a delegate so it can be passed as the response callback.
        /// </summary>
        private Action<dynamic> OnGetWhiteListURlResponseReceived()
        {
            return (dynObj) =>
            {
                OnGetWhiteListResponse(dynObj);
            };
        }

        #endregion
    }
}
