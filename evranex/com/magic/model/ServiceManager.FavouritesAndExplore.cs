/*
 * Builds JSON request bodies by hand for adding and removing product favourites and for
 * explore-product searches, then posts them through GetResponseFromRESTServicesWithPostData with a
 * response callback. String fields pass through EscapeJsonString, while numbers, booleans and
 * pre-serialized arrays are appended raw. Each public request returns early without a callback
 * when the network is unavailable. Exceptions are logged, and the favourite calls also report a
 * runtime service error. Explore requests are skipped when DRM is enabled, and
 * OnExploreProductsInfoReceived is raised once the explore response has been handled.
 */
using System;
using System.Text;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using Newtonsoft.Json;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// JsonConvert.ToString returns a quoted JSON literal, so dropping the first and last
        /// characters leaves only the escaped body for callers to wrap in their own quotes; for
        /// example a"b becomes "a\"b" and then a\"b, and null is treated as an empty string.
        /// </summary>
        private static string EscapeJsonString(string value)
        {
            var quoted = JsonConvert.ToString(value ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }

        private string GetParentValue(dynamic item)
        {
            string parentValue = string.Empty;
            // parent.parentId is read only when HasJsonProperty reports a "parent" member whose
            // string form is non-empty; otherwise the empty string is returned.
            if (HasJsonProperty(item, "parent") && !string.IsNullOrEmpty(Convert.ToString(item.parent)))
            {
                parentValue = item.parent.parentId;
            }
            return parentValue;
        }
        public void GetCampionFirstCheck(string URL)
        {
            // The request carries no body, and the reply is routed to
            // GetGarletixCheckResponseReceived through the OnResponseReceived wrapper.
            GetResponseFromRESTServices(URL, OnResponseReceived(GetGarletixCheckResponseReceived), null);
        }

        public void GetCompanyCheck(string URL)
        {
            GetResponseFromRESTServices(URL, OnResponseReceived(GetCompanyResponseReceived), null);
        }

        public void AddUpdateFavoriteToProduct(int productId, string action, bool actionValue, string activityDate, string strUserName, string strTenant, string strToken)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    return;
                }

                var strReqData = new StringBuilder();
                // The resulting shape is {"object":{"userProductActivities":[{productId, action,
                // actionValue, activityDate}],"userName":…,"tenant":…}}, with exactly one activity
                // in the array.
                strReqData.Append("{ \"object\":{\"userProductActivities\":");
                strReqData.Append("[{");
                strReqData.Append("\"productId\":");
                strReqData.Append(productId);
                strReqData.Append(",\"action\":\"");
                strReqData.Append(EscapeJsonString(action));
                strReqData.Append("\",\"actionValue\":");
                // bool.ToString gives "True" or "False", so it is lowercased into the JSON
                // literals true and false.
                strReqData.Append(actionValue.ToString().ToLower());
                strReqData.Append(",\"activityDate\":");
                // activityDate goes in unquoted and unescaped, so the caller must pass text that
                // is already a valid JSON value.
                strReqData.Append(activityDate);
                strReqData.Append("}]");
                strReqData.Append(",\"userName\":\"");
                strReqData.Append(EscapeJsonString(strUserName));
                strReqData.Append("\",\"tenant\":\"");
                strReqData.Append(EscapeJsonString(strTenant));
                strReqData.Append("\"}}");

                var responseHandler = OnResponseReceived(AddFavoriteResponseReceived);
                // The user token replaces the [TOKEN] placeholder in the configured URL and is not
                // sent in the body.
                GetResponseFromRESTServicesWithPostData(Config.AddUpdateFavoriteURL.Replace("[TOKEN]", strToken), Convert.ToString(strReqData), responseHandler, null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "AddUpdateFavoriteToProduct() " + ex.Message, ex.StackTrace, Config.WriteLog);
                SendServiceError((int)ServiceErrorCode.RUNTIME_ERROR, "COD105: ", true);
            }
        }

        public void RemoveFavoriteFromProduct(int productId, string strUserName, string strTenant, string strToken)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    return;
                }

                var strReqData = new StringBuilder();
                // Here productId is written as a quoted string, whereas the add/update body writes
                // it as a bare number.
                strReqData.Append("{ \"object\":{\"productId\":\"");
                strReqData.Append(productId);
                strReqData.Append("\",\"userName\":\"");
                strReqData.Append(EscapeJsonString(strUserName));
                strReqData.Append("\",\"tenant\":\"");
                // The tenant comes from Config.Tenant because this method takes no tenant
                // argument.
                strReqData.Append(EscapeJsonString(Config.Tenant));
                strReqData.Append("\"}}");

                var responseHandler = OnResponseReceived(RemoveFavoriteResponseReceived);
                GetResponseFromRESTServicesWithPostData(Config.RemoveFavoriteURL.Replace("[TOKEN]", strToken), Convert.ToString(strReqData), responseHandler, null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "RemoveFavoriteFromProduct() " + ex.Message, ex.StackTrace, Config.WriteLog);
                SendServiceError((int)ServiceErrorCode.RUNTIME_ERROR, "COD105: ", true);
            }
        }

        public void GetExploreProducts(int offset, int limit, string searchText, string exploreCurrentTab, string subTab, string strToken, UserFilter[] userFilters, string orderBy, string productIds, bool notPersistUserFilter, string strUserName)
        {
            try
            {
                // With DRM enabled nothing is sent, so neither the response handler nor
                // OnExploreProductsInfoReceived runs.
                if (Config.DRMEnable || !Network.IsAvailable)
                {
                    return;
                }

                // Null filters become an empty JSON array so that the userFilters field is always
                // a valid array.
                var filtersJsonArray = userFilters == null ? "[]" : JsonConvert.SerializeObject(userFilters);
                // productIds is appended raw and must already be JSON array text such as [1,2];
                // null falls back to [].
                productIds = productIds ?? "[]";
                subTab = string.IsNullOrEmpty(subTab) ? "all" : subTab;
                searchText = string.IsNullOrEmpty(searchText) ? string.Empty : searchText;
                var exploreJsonRequestString = new StringBuilder();
                exploreJsonRequestString.Append("{\"offset\":");
                exploreJsonRequestString.Append(offset);
                exploreJsonRequestString.Append(",\"limit\":");
                exploreJsonRequestString.Append(limit);
                exploreJsonRequestString.Append(",\"searchText\":\"");
                exploreJsonRequestString.Append(EscapeJsonString(searchText));
                exploreJsonRequestString.Append("\",\"searchTab\":\"");
                exploreJsonRequestString.Append(EscapeJsonString(exploreCurrentTab));
                exploreJsonRequestString.Append("\",\"subTab\":\"");
                exploreJsonRequestString.Append(EscapeJsonString(subTab));
                exploreJsonRequestString.Append("\",\"userToken\":\"");
                exploreJsonRequestString.Append(EscapeJsonString(strToken));
                exploreJsonRequestString.Append("\",\"userFilters\":");
                exploreJsonRequestString.Append(filtersJsonArray);
                exploreJsonRequestString.Append(",\"isDevice\":");
                exploreJsonRequestString.Append(1);
                exploreJsonRequestString.Append(",\"orderBy\":\"");
                exploreJsonRequestString.Append(EscapeJsonString(orderBy));
                exploreJsonRequestString.Append("\",\"productIds\":");
                exploreJsonRequestString.Append(productIds);
                exploreJsonRequestString.Append(",\"notPersistUserFilter\":");
                // Convert.ToInt32 turns the flag into 1 or 0 rather than a JSON boolean.
                exploreJsonRequestString.Append(Convert.ToInt32(notPersistUserFilter));
                exploreJsonRequestString.Append("}");
                var jsonRequestData = Convert.ToString(exploreJsonRequestString);
                exploreJsonRequestString.Clear(); //clear the contents
                // The URL is authorised with Config.ApiAccessToken, while the caller's token
                // travels in the body as userToken.
                var url = Config.ExploreURL.Replace("[TOKEN]", Config.ApiAccessToken);
                // The callback captures strUserName so the response can be processed for that
                // user.
                var responseHandler = OnExploreProductsResponseReceived(strUserName);
                GetResponseFromRESTServicesWithPostData(url, jsonRequestData, responseHandler, null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetExploreProducts() " + ex.Message,
                    ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The try block only guards creation of the lambda; an exception thrown later inside
        /// OnExploreProductsResponse reaches whoever invokes the callback, and the event is then
        /// not raised.
        /// </summary>
        private Action<dynamic> OnExploreProductsResponseReceived(string strUserName)
        {
            try
            {
                return dynObj =>
                {
                    OnExploreProductsResponse(dynObj, strUserName);
                    // The event fires after the response has been processed, so subscribers see
                    // the updated state; the null-conditional call skips it when there are no
                    // subscribers.
                    OnExploreProductsInfoReceived?.Invoke(this, EventArgs.Empty);
                };
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OnExploreProductsResponseReceived() " + ex.Message, 
                    ex.StackTrace, Config.WriteLog);
            }
            // null is reached only after an exception has been logged while creating the lambda.
            return null;
        }

    }
}
