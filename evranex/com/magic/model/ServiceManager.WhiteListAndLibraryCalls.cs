/*
 * Keeps the white-listed URL set and sends token-based REST requests for library products,
 * auto-assign data, DRM filter persistence, heartbeat and moby read details. Each request method
 * returns early when Network.IsAvailable is false. It puts the token into a Config URL template at
 * "[TOKEN]" and passes the URL, plus a hand-built JSON body for posts, to
 * GetResponseFromRESTServices or GetResponseFromRESTServicesWithPostData with a callback. Shared
 * state read here includes CommonUtil.UserSelectedFilters, CommonUtil.SearchText and _objUserType,
 * and the white-list reset writes CommonUtil.WhiteListURLVO. Exceptions are logged through
 * HandleException.ExceptionLogging instead of propagating, so callers get no error signal.
 */
#region Namespace References
using System;
using System.Linq;
using System.Text;
using System.IO;
#endregion

#region Other References
using evranex.com.magic.config;
using evranex.com.utils;
using Newtonsoft.Json;
using evranex.com.magic.vo;
using evranex.com.magic.enums;
#endregion

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        #region Protected Methods
        /// <summary>
        /// Method to get the URL value from detail
        /// </summary>
        /// <param name="dynObj"></param>
        /// <returns></returns>
        string GetURLValue(dynamic dynObj)
        {
            // Convert.ToString turns a null data value into an empty string, so both null and
            // empty fall back to CommonUtil.DefaultWhiteListURLs; because dynObj is dynamic, a
            // missing urlDetail member fails at runtime rather than at compile time.
            return !string.IsNullOrEmpty(Convert.ToString(dynObj.urlDetail.data)) ? dynObj.urlDetail.data : CommonUtil.DefaultWhiteListURLs;
        }

        /// <summary>
        /// Method to fetch urls with default urls
        /// </summary>
        /// <param name="urls"></param>
        /// <returns></returns>
        string GetUrls(string urls)
        {
            // Merges the default URLs into the given comma-separated list, appending each default
            // that is not already present; for example urls "a.com" with defaults "A.com,b.com"
            // returns "a.com,b.com".
            string[] defaultUrl = CommonUtil.DefaultWhiteListURLs.Split(',');
            string[] matchUrl;
            // A null urls throws here, and that is not caught in this method; an empty urls
            // becomes a single empty entry, so every default is appended after a leading comma,
            // giving ",a.com,b.com".
            if (urls.Contains(","))
                matchUrl = urls.Split(',');
            else
            {
                matchUrl = new string[1];
                matchUrl[0] = urls;
            }
            foreach (string mainURL in defaultUrl)
            {
                bool isUrlExists = false;
                foreach (string url in matchUrl)
                {
                    // Matching is whole-entry and case-insensitive through ToLower, with no
                    // trimming, so " b.com" with a space does not match "b.com".
                    if (string.Equals(mainURL.ToLower(), url.ToLower()))
                    {
                        isUrlExists = true;
                        break;
                    }
                }
                if (!isUrlExists)
                    urls = urls + "," + mainURL;
            }
            return urls;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Method to reset the white-list urls into default urls set
        /// </summary>
        public void SetToDefaultWhiteListURL()
        {
            // Both versions are "1" and urls is empty, which is the reset state.
            WhiteListURLVO whiteListURLVO = new WhiteListURLVO()
            { tenantVersion = "1", schoolVersion = "1", urls = "" };
            // The reset object becomes the shared white-list state before anything is handed to
            // the file writer.
            CommonUtil.WhiteListURLVO = whiteListURLVO;
            // The writer's guard decides whether a file is produced from this object.
            CreateUpdatedWhiteListURLFile(whiteListURLVO);
        }

        /// <summary>
        /// Method to create a whitelisted URL file which gets the urls from server
        /// </summary>
        /// <param name="whiteListURLVO"></param>
        public void CreateUpdatedWhiteListURLFile(WhiteListURLVO whiteListURLVO)
        {
            try
            {
                // All three string fields must be non-empty; if any is empty, nothing is written
                // and any existing file on disk stays as it was.
                if (null != whiteListURLVO && !string.IsNullOrEmpty(whiteListURLVO.tenantVersion) && !string.IsNullOrEmpty(whiteListURLVO.schoolVersion) && !string.IsNullOrEmpty(whiteListURLVO.urls))
                {
                    //Create a Directory
                    if (!Directory.Exists(Config.UserResourcePath))
                    {
                        // Ensures the parent folder exists so the file write below cannot fail for
                        // a missing directory.
                        Directory.CreateDirectory(Config.UserResourcePath);
                    }
                    // The whole object, versions included, is stored as JSON.
                    string updatedResult = JsonConvert.SerializeObject(whiteListURLVO);
                    if (!string.IsNullOrEmpty(updatedResult))
                    {
                        //First Delete the file and then overwrite
                        if (File.Exists(Config.WhiteListPath))
                        {
                            File.Delete(Config.WhiteListPath);
                        }
                        //Write the downloaded file onto folder.
                        File.WriteAllText(Config.WhiteListPath, updatedResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from directory creation, deletion, serialization or writing all end
                // here and are only logged, so the file may be missing or stale afterwards.
                string strErrorMessage = "LoginVM ==> CreateUpdatedWhiteListURLFile() ::: " + ex.Message;
                HandleException.ExceptionLogging(Config.LogFile, strErrorMessage, string.Empty, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to fetch moby read details
        /// </summary>
        /// <param name="strToken"></param>
        public void GetMobyReadDetails(string strToken)
        {
            try
            {
                // When offline the method returns without calling the service, so no callback ever
                // fires.
                if (!Network.IsAvailable)
                    return;
                // Replace substitutes every "[TOKEN]" occurrence, and there is no empty-token
                // check here, unlike the auto-assign and DRM methods.
                string strURL = Config.MobyReadURL.Replace("[TOKEN]", strToken);
                GetResponseFromRESTServices(strURL, OnResponseReceived(OnMobyReadResponseReceived), null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetMobyReadDetails() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to check network connection & end-to-end wcf connection status
        /// </summary>
        /// <param name="strToken"></param>
        public void CheckHeartbeat(string strToken)
        {
            try
            {
                if (!Network.IsAvailable)
                    return;
                // Same request pattern as GetMobyReadDetails, differing only in the URL template
                // and the callback.
                string strURL = Config.CheckHeartbeatURL.Replace("[TOKEN]", strToken);
                GetResponseFromRESTServices(strURL, OnResponseReceived(OnHeartbeatResponseReceived), null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: CheckHeartbeat() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to get auto assign data
        /// </summary>
        /// <param name="token"></param>
        public void GetAutoAssignData(string token)
        {
            try
            {
                // Both an offline network and a null or empty token skip the request silently.
                if (!Network.IsAvailable || string.IsNullOrEmpty(token))
                    return;
                string apiUrl = Config.AutoAssignDataURL.Replace("[TOKEN]", token);
                GetResponseFromRESTServices(apiUrl, OnResponseReceived(OnAutoAssignDataInfoReceived), null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetAutoAssignData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to save auto assign persitence info
        /// </summary>
        /// <param name="token"></param>
        /// <param name="gradeIds"></param>
        /// <param name="subjectIds"></param>
        /// <param name="languageIds"></param>
        public void SaveAutoAssignData(string token, string gradeIds, string subjectIds, string languageIds)
        {
            try
            {
                if (!Network.IsAvailable || string.IsNullOrEmpty(token))
                    return;
                string apiUrl = Config.AutoAssignSaveProductURL.Replace("[TOKEN]", token);
                StringBuilder criteria = new StringBuilder();
                // The JSON is built by hand and each value is inserted verbatim, so the ID strings
                // must not contain quotes or backslashes; gradeIds "1,2" gives
                // {"gradeIdString":"1,2",...}.
                criteria.Append("{\"gradeIdString\":\"");
                criteria.Append(gradeIds);
                criteria.Append("\",\"subjectIdString\":\"");
                criteria.Append(subjectIds);
                criteria.Append("\",\"languageIdString\":\"");
                criteria.Append(languageIds);
                criteria.Append("\"}");
                GetResponseFromRESTServicesWithPostData(apiUrl, criteria.ToString(), OnResponseReceived(OnAutoAssignSaveProductResponseReceived), null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: SaveAutoAssignData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to get persistent filter info from server
        /// </summary>
        /// <param name="token"></param>
        public void GetDRMPersistentFilterInfo(string token)
        {
            try
            {
                if (!Network.IsAvailable || string.IsNullOrEmpty(token))
                    return;
                string apiUrl = Config.DRMGetPersistentFilterURL.Replace("[TOKEN]", token);
                GetResponseFromRESTServices(apiUrl, OnResponseReceived(OnDRMGetPersistentFilterInfoReceived), null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetDRMPersistentFilterInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to save DRM persistent filter info to Server
        /// </summary>
        /// <param name="token"></param>
        public void SaveDRMPersistentFilterInfo(string token)
        {
            try
            {
                if (!Network.IsAvailable || string.IsNullOrEmpty(token))
                    return;
                string apiUrl = Config.DRMSavePersistentFilterURL.Replace("[TOKEN]", token);
                // A null or empty filter list becomes null here and is sent as an empty array
                // "[]".
                UserFilter[] userFilterArr = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ? CommonUtil.UserSelectedFilters.ToArray() : null;
                string strUserFilters = string.Empty;
                if (userFilterArr == null)
                {
                    strUserFilters = "[]";
                }
                else
                {
                    //by default it derives filter based on download status, for persistence we are filtering it.
                    userFilterArr = userFilterArr.Where(x => x.categoryid != "DownloadStatus").ToArray();
                    // If every selected filter is in the "DownloadStatus" category, the filtered
                    // array is empty and serializes to "[]".
                    strUserFilters = JsonConvert.SerializeObject(userFilterArr);
                }
                StringBuilder criteria = new StringBuilder();
                // The server receives a body of the form { "userFilters":[...]}.
                criteria.Append("{ \"userFilters\":");
                criteria.Append(strUserFilters);
                criteria.Append("}");
                GetResponseFromRESTServicesWithPostData(apiUrl, criteria.ToString(), OnResponseReceived(OnDRMSavePersistentFilterInfoReceived), null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: SaveDRMPersistentFilterInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to fetch the products as per the filters applied
        /// </summary>
        /// <param name="token"></param>
        /// <param name="offset"></param>
        /// <param name="resourceType"></param>
        /// <param name="Ids"></param>
        /// <param name="sortType"></param>
        private void GetLibraryProductsUsingLibraryOptimizationNewApi(string token, int offset, ResourceType resourceType, string Ids, SortType sortType, bool fetchNotifications, Action<object> OnResponseReceived)
        {
            // This network check sits outside the try block, so offline calls return before any
            // request body is built.
            if (!Network.IsAvailable)
                return;
            try
            {
                // Unlike SaveDRMPersistentFilterInfo, this keeps "DownloadStatus" filters in what
                // it sends.
                UserFilter[] userFilterArr = CommonUtil.UserSelectedFilters != null && CommonUtil.UserSelectedFilters.Count > 0 ? CommonUtil.UserSelectedFilters.ToArray() : null;
                string strUserFilters = userFilterArr == null ? "[]" : JsonConvert.SerializeObject(userFilterArr);
                // The search text goes into the JSON without escaping, so a quote in it would
                // produce an invalid body.
                string strSearchText = string.IsNullOrEmpty(CommonUtil.SearchText) ? "" : CommonUtil.SearchText;
                StringBuilder sbResult = new StringBuilder();
                //Request Object
                sbResult.Append("{ \"object\":");
                sbResult.Append("{\"offset\":");
                // offset is the starting position and 50 is the fixed page size, so the second
                // page uses offset 50.
                sbResult.Append(offset);
                sbResult.Append(",\"limit\":");
                sbResult.Append(50);
                sbResult.Append(",\"searchText\":\"");
                sbResult.Append((strSearchText));
                sbResult.Append("\",\"searchTab\":\"");
                sbResult.Append("library");
                sbResult.Append("\",\"subTab\":\"");
                sbResult.Append("all");
                sbResult.Append("\",\"userFilters\":");
                sbResult.Append((strUserFilters));
                sbResult.Append(",\"isDevice\":");
                sbResult.Append("true");
                sbResult.Append(",\"orderBy\":\"");
                sbResult.Append((GetSorting(sortType)));
                // The quote that closes the orderBy string comes from whichever branch runs. For
                // learners and parents without notifications, the leading \" of isAvlToTeachers
                // closes it, giving "orderBy":"author","isAvlToTeachers":1. Every other case
                // appends a lone '"'.
                if (_objUserType == UserType.LEARNER || _objUserType == UserType.Parent)
                {
                    if (!fetchNotifications)
                    {
                        sbResult.Append("\",\"isAvlToTeachers\":");
                        sbResult.Append((GetResourceType(resourceType)));
                    }
                    else
                    {
                        sbResult.Append('"');
                    }
                }
                else
                {
                    sbResult.Append('"');
                }
                if (!string.IsNullOrEmpty(Ids))
                {
                    sbResult.Append(",\"productIds\":");
                    // Ids is a comma-separated list placed inside brackets without quoting;
                    // "12,15" becomes [12,15], so each ID must be a valid JSON value on its own.
                    sbResult.Append("[" + Ids + "]");
                }
                sbResult.Append(",\"notPersistUserFilter\":");
                sbResult.Append("false");
                // This brace closes the inner request object, and the one after the end marker
                // closes the outer wrapper.
                sbResult.Append("}");
                //Request Object End.
                sbResult.Append("}");
                string strProducts = Convert.ToString(sbResult);
                // The builder is cleared only after its text has been copied into strProducts.
                sbResult.Clear();
                string apiUrl = Config.FilterProductListURL.Replace("[TOKEN]", token);
                // Here OnResponseReceived is the Action parameter, which hides the wrapper method
                // of the same name, so the caller's callback is passed through unwrapped.
                GetResponseFromRESTServicesWithPostData(apiUrl, strProducts, OnResponseReceived, null);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetLibraryProductsUsingLibraryOptimizationNewApi() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Method to get sorting filter type
        /// </summary>
        /// <param name="sortType"></param>
        /// <returns></returns>
        string GetSorting(SortType sortType)
        {
            // "title" is the starting value, so any SortType other than the three tested also
            // sorts by title.
            string strResult = "title";
            if (sortType == SortType.TITLE)
                strResult = "title";
            else if (sortType == SortType.AUTHOR)
                strResult = "author";
            else if (sortType == SortType.Theme)
                strResult = "theme";
            return strResult;
        }

        /// <summary>
        /// Method to get frequency resource type filter
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        int GetResourceType(ResourceType resourceType)
        {
            // Teacher resources (isAvlToTeachers) send 1; every other resource type sends 0.
            int iResult = 0;
            // CLASS_RESOURCE explicitly maps to the same 0 as the default.
            if (resourceType == ResourceType.CLASS_RESOURCE)
                iResult = 0;
            else if (resourceType == ResourceType.TEACHER_RESOURCE)
                iResult = 1;
            return iResult;
        }
        #endregion
    }
}
