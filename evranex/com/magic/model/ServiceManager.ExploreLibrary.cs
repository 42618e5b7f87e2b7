/*
 * Fetches a user's explore library in two REST steps and reports progress through events.
 * GetSearchFavOrAssignedProducts posts the user token and asks for product ids only. Its callback
 * stores those ids in _strExploreLibraryProductIds and merges them with ids from the local
 * database. It then calls the GetExploreLibraryProducts overload that posts a full explore query
 * for those ids, whose response goes to OExploreLibraryProductsResponse before
 * OnExploreLibraryProductsInfoReceived is raised. When Network.IsAvailable is false, neither
 * request is sent and no event follows; caught exceptions are logged through HandleException and
 * not rethrown.
 */
namespace evranex.com.magic.model
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using vo;
    using config;
    using utils;

    public partial class ServiceManager
    {
        /// <summary>
        /// Only the emptiness of idsToGetdownloaded is checked; its contents are not otherwise
        /// used. When it is null or empty, nothing happens.
        /// </summary>
        private void ExploreGetJSONfromService(string idsToGetdownloaded, string strUserName, 
            bool bProcessJSON, string strAllIDs, int iIndex)
        {
            try
            {
                if (!string.IsNullOrEmpty(idsToGetdownloaded))
                {
                    // Only a non-empty product list with bProcessJSON false leads on to
                    // ProcessExploreProductIDs with strAllIDs; every other case raises the
                    // synchronize-complete event.
                    if (_objExploreProductsList.Count > 0 & bProcessJSON)
                    {
                        SendExploreSynchronizeCompleteEvent();
                    }
                    else if (_objExploreProductsList.Count > 0 && !bProcessJSON)
                    {
                        ProcessExploreProductIDs(strAllIDs, strUserName, iIndex);
                    }
                    else
                    {
                        SendExploreSynchronizeCompleteEvent();
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreGetJSONfromService() " + e.Message,
                    e.StackTrace, Config.WriteLog);
            }
        }

        private void SendExploreSynchronizeCompleteEvent()
        {
            // The null-conditional invoke makes this a no-op when nothing has subscribed.
            OnExploreSynchronizeComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts the two-step fetch and adds its own logging around it.
        /// </summary>
        private void GetExploreLibraryProducts(string strToken, string strUserName)
        {
            try
            {
                GetSearchFavOrAssignedProducts(strToken, strUserName);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetExploreLibraryBooks() " + e.Message,
                    e.StackTrace, Config.WriteLog);
            }
        }

        public void GetSearchFavOrAssignedProducts(string strToken, string strUserName)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // Builds the body by hand as
                    // {"userToken":"<token>","isDevice":1,"showOnlyProductIds":1};
                    // Convert.ToInt32(true) yields the 1.
                    var strInput = new StringBuilder();
                    strInput.Append("{\"userToken\":\"");
                    strInput.Append(strToken);
                    strInput.Append("\",\"isDevice\":");
                    strInput.Append(1);
                    strInput.Append(",\"showOnlyProductIds\":");
                    strInput.Append(Convert.ToInt32(true));
                    strInput.Append("}");

                    var strBody = Convert.ToString(strInput);

                    // The [TOKEN] placeholder in the configured URL takes the API access token,
                    // while the user token travels in the body.
                    var strUrl = Config.SearchFavOrAssignedProductsURL.
                        Replace("[TOKEN]", Config.ApiAccessToken);

                    // The callback closure carries strToken and strUserName forward so the
                    // response handler can issue the second request.
                    GetResponseFromRESTServicesWithPostData(strUrl, strBody,
                        OnSearchFavOrAssignedProductsResponseReceived(strToken, strUserName), null);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile,
                    "ServiceManager :: GetSearchFavOrAssignedProducts() " + e.Message,
                    e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The REST callback receives only the response object, so this closure captures the token
        /// and user name it also needs. Null is returned only if building the closure throws.
        /// </summary>
        private Action<object> OnSearchFavOrAssignedProductsResponseReceived(string strToken, string strUserName)
        {
            try
            {
                return dynObj => { OnSearchFavOrAssignedProductsResponse(dynObj, strToken, strUserName); };
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile,
                    "ServiceManager :: OnSearchFavOrAssignedProductsResponseReceived() " + e.Message,
                    e.StackTrace, Config.WriteLog);
                return null;
            }
        }

        private void OnSearchFavOrAssignedProductsResponse(dynamic dynObj, string strToken, string strUserName)
        {
            try
            {
                if (dynObj != null)
                {
                    // Only a 200 code continues; any other code ends the flow silently with no
                    // event raised.
                    int iResponseCode = Convert.ToInt32(dynObj.response.responseCode.Value);

                    if (iResponseCode == 200)
                    {
                        // idx counts only the ids from the server; the request limit below counts
                        // the merged ids, including those added from the local database.
                        int idx = 0;
                        // Cleared first so the list holds just this response's ids, not ids left
                        // from an earlier call.
                        _strExploreLibraryProductIds.Clear();
                        foreach (dynamic jsonData in dynObj.response.data)
                        {
                            _strExploreLibraryProductIds.Add(jsonData.ToString());
                            ++idx;
                        }

                        // With no selected filters this is null, which the request later sends as
                        // an empty array.
                        var userFilters =
                            CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0
                                ? CommonUtil.UserSelectedFilters.ToArray()
                                : null;
                        var productIds = GetUpdatedProductIds(_strExploreLibraryProductIds);
                        // If the server returns 3 ids and the database adds 2 more, productIds is
                        // "a,b,c,d,e" and the limit is 5, so one page covers every id. An empty
                        // merge falls back to idx.
                        var iLimit = string.IsNullOrEmpty(productIds) ? idx : productIds.Split(',').Length;
                        // Requests the first page at offset 0 on the "library" tab, ordered by
                        // Title, with notPersistUserFilter set.
                        GetExploreLibraryProducts(0, iLimit, CommonUtil.SearchText,
                            "library", Config.SubTab, strToken, userFilters, "Title",
                            productIds, true, strUserName);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile,
                    "ServiceManager :: OnSearchFavOrAssignedProductsResponse() " + e.Message,
                    e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Reads the _strUserName field rather than the caller's strUserName parameter.
        /// </summary>
        private string GetUpdatedProductIds(List<string> serverIds)
        {
            // Deleting first means the merge below only sees rows this call leaves in place.
            DatabaseManager.Instance.DeleteUnusedExploreUserProduct(_strUserName);

            var dsLocalIds = DatabaseManager.Instance.GetAllDistinctExploreUserProduct(_strUserName);

            var localIds = new List<string>();
            // A null dataset, a dataset without tables or an empty first table all leave localIds
            // empty.
            if (dsLocalIds != null && dsLocalIds.Tables.Count > 0 && dsLocalIds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsLocalIds.Tables[0].Rows)
                {
                    if (dr != null)
                    {
                        var id = Convert.ToString(dr["ProductId"]);
                        localIds.Add(id);
                    }
                }
            }

            // Union drops duplicates and keeps server order first: server [1,2] and local [2,3]
            // give "1,2,3".
            var lstIds = serverIds.Union(localIds);
            return string.Join(",", lstIds);
        }

        public void GetExploreLibraryProducts(int offset, int limit, string searchText,
            string exploreCurrentTab, string subTab, string strToken, UserFilter[] userFilters,
            string orderBy, string productIds, bool notPersistUserFilter, string strUserName)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // A null filter array is sent as "[]", so the userFilters key is always
                    // present.
                    var filtersList = userFilters == null ? "[]" : Newtonsoft.Json.JsonConvert.SerializeObject(userFilters);
     
                    // An empty subTab becomes "all" and a null searchText becomes "", so neither
                    // writes a missing value into the JSON.
                    subTab = string.IsNullOrEmpty(subTab) ? "all" : subTab;
                    searchText = string.IsNullOrEmpty(searchText) ? "" : searchText;
                    var strInput = new StringBuilder();
                    strInput.Append("{\"offset\":");
                    strInput.Append(offset.ToString());
                    strInput.Append(",\"limit\":");
                    strInput.Append(limit.ToString());
                    strInput.Append(",\"searchText\":\"");
                    strInput.Append(searchText);
                    // searchTab is sent only when no product ids are given. Otherwise the
                    // comma-separated ids are wrapped as a JSON array, so "12,15" becomes [12,15].
                    if(string.IsNullOrEmpty(productIds))
                    {
                        productIds = "[]";

                        strInput.Append("\",\"searchTab\":\"");
                        strInput.Append(exploreCurrentTab);
                    }
                    else
                    {
                        productIds = "[" + productIds + "]";
                    }
 
                    // Each appended key starts with a quote that closes the previous string value,
                    // so these appends must stay in this order.
                    strInput.Append("\",\"subTab\":\"");
                    strInput.Append(subTab);
                    strInput.Append("\",\"userToken\":\"");
                    strInput.Append(strToken);
 
                    strInput.Append("\",\"userFilters\":");
                    strInput.Append(filtersList);
                    strInput.Append(",\"isDevice\":");
                    strInput.Append(1);

                    strInput.Append(",\"orderBy\":\"");
                    strInput.Append(orderBy);

                    strInput.Append("\",\"productIds\":");
                    strInput.Append(productIds);
 
                    strInput.Append(",\"notPersistUserFilter\":");
                    // The flag is sent as 0 or 1.
                    strInput.Append(Convert.ToInt32(notPersistUserFilter));
                    strInput.Append("}");
 
                    var strBody = Convert.ToString(strInput);

                    // Uses the same [TOKEN] substitution as the id request, but on ExploreURL.
                    var strUrl = Config.ExploreURL.Replace("[TOKEN]", Config.ApiAccessToken);

                    GetResponseFromRESTServicesWithPostData(strUrl, strBody,
                        OnExploreLibraryProductsResponseReceived(strUserName), null);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, 
                    "ServiceManager :: GetExploreLibraryProducts() " + e.Message, e.StackTrace, 
                    Config.WriteLog);
            }
        }

        private Action<object> OnExploreLibraryProductsResponseReceived(string strUserName)
        {
            try
            {
                // The event is raised only after OExploreLibraryProductsResponse returns. If that
                // call throws, the event is skipped, and this try does not catch it because it
                // covers only creating the lambda.
                return (dynamic dynObj) =>
                {
                    OExploreLibraryProductsResponse(dynObj, strUserName);
                    OnExploreLibraryProductsInfoReceived?.Invoke(this, EventArgs.Empty);
                };
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile,
                    "ServiceManager :: OnExploreLibraryProductsResponseReceived() " + e.Message, e.StackTrace,
                    Config.WriteLog);
                return null;
            }
        }
    }
}
