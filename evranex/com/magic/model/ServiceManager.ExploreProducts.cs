/*
 * Handles the explore-products reply from the service. ExploreProductResponse pulls the
 * comma-joined product IDs out of the reply's data array and appends them to the shared CommonUtil
 * explore string and product list. A negative leading value is treated as an error code; otherwise
 * it marks every ID as downloaded and passes the IDs to ProcessExploreProductIDs. That method
 * sends them to ExploreGetJSONfromService in chunks of Config.ProductMetadataChunkSize, with a
 * flag set on the final request.
 */
using evranex.com.magic.config;
using evranex.com.utils;
using System;
using System.Text;
using System.Linq;
using evranex.com.magic.vo;
using System.Collections.Generic;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// Converts each entry of dynObj.data with ConvertJsonToProduct, skips entries that convert
        /// to null, and adds the rest to _objExploreProductsList keyed by product ID.
        /// </summary>
        private void AddProductsToExploreList(dynamic dynObj)
        {
            foreach (var tmpProduct in dynObj.data)
            {
                Product p = ConvertJsonToProduct(tmpProduct, false);

                if (p != null)
                {
                    _objExploreProductsList.Add(new KeyValuePair<string, Product>(p.ID, p));
                }
            }
        }
        private void ExploreProductResponse(dynamic dynObj, string strUserName)
        {
            try
            {
                var strExploreProductIDs = string.Empty;
            
                    if (!string.IsNullOrEmpty(Convert.ToString(dynObj.data)))
                    {
                        strExploreProductIDs = ParseExploreProductsResponse(dynObj);
                    }

                    // An empty ID string means the reply had no data or no productId fields, so
                    // the login screen is hidden and synchronization completes at once.
                    if (!string.IsNullOrEmpty(strExploreProductIDs))
                    {
                        // Appends with a comma separator so repeated replies build one list, for
                        // example "A,B" then "C" gives "A,B,C".
                        if (string.IsNullOrEmpty(CommonUtil._strExploreProducts))
                        {
                            CommonUtil._strExploreProducts = strExploreProductIDs;
                        }
                        else
                        {
                            CommonUtil._strExploreProducts = CommonUtil._strExploreProducts + "," + strExploreProductIDs;
                        }

                        foreach (var kvp in _objExploreProductsList)
                        {
                            CommonUtil._objExploreProductsList.Add(kvp.Value);
                        }
                        int iErrorCode;
                        // A reply whose first ID parses as an integer below zero is an error code,
                        // for example "-2" calls OnSynchronizeFailure(-2), and no products are
                        // fetched.
                        if (int.TryParse(strExploreProductIDs.Split(',').FirstOrDefault(), out iErrorCode))
                        {
                            if (iErrorCode < 0)
                            {
                                OnSynchronizeFailure(iErrorCode);
                                SendSynchronizeCompleteEvent();
                                return;
                            }
                        }
                        ExploreSkipThumbnailDownload(strExploreProductIDs, strUserName);
                    }
                    else
                    {
                        HideLogInScreen();
                        SendSynchronizeCompleteEvent();
                    }
                
            
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnProductActivationResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
                SendSynchronizeCompleteEvent();
                OnSynchronizeFailure(0);
            }
        }
        /// <summary>
        /// Works on the data array only, and only when its text contains "productId", otherwise
        /// returns an empty string. The StringBuilder being empty decides whether a comma goes
        /// first, so IDs A and B give "A,B".
        /// </summary>
        private string ParseExploreProductsResponse(dynamic dynObj)
        {
            dynObj = dynObj.data;

            var strExploreProductIds = string.Empty;
            if (dynObj != null && dynObj.ToString().Contains("productId"))
            {
                var sb = new StringBuilder();
                foreach (var data in dynObj)
                {
                    if (string.IsNullOrEmpty(Convert.ToString(sb)))
                    {
                        sb.Append(data.productId);
                    }
                    else
                    {
                        sb.Append(",");
                        sb.Append(data.productId);
                    }
                }
                strExploreProductIds = Convert.ToString(sb);
            }
            return strExploreProductIds;
        }
        private void ExploreSkipThumbnailDownload(string strIDs, string strUserName)
        {
            try
            {
                HideLogInScreen();

                ExploreFilterOutDownloadedProducts(strIDs);

                ProcessExploreProductIDs(strIDs, strUserName);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ExploreSkiptThumbnailDownload() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Nothing is filtered here: the undownloaded set is cleared and every ID is recorded as
        /// downloaded.
        /// </summary>
        private void ExploreFilterOutDownloadedProducts(string strIDs)
        {
                StrExploreUndownloadedProducts = string.Empty;
            StrExploreDownloadedProducts = strIDs;
        }
        /// <summary>
        /// Three cases. If all IDs fit in one chunk, they go out in one final request. If at least
        /// a full chunk remains from iStartIndex, that chunk goes out as non-final, with
        /// iStartIndex plus chunk size minus one as the last argument. Otherwise the rest goes out
        /// as final. With chunk size 10 and 25 IDs from index 0, IDs 0 to 9 go out non-final with 9
        /// as the last argument.
        /// </summary>
        private void ProcessExploreProductIDs(string idsToGetProcessed, string strUserName, int iStartIndex = 0)
        {
            var data = idsToGetProcessed.Split(',');

            if (data.Length <= Config.ProductMetadataChunkSize)
            {
                ExploreGetJSONfromService(idsToGetProcessed, strUserName, true, idsToGetProcessed, data.Length);
            }
            else if (data.Length > iStartIndex + Config.ProductMetadataChunkSize - 1)
            {
                var strIDs = string.Empty;
                var sb = new StringBuilder();
                for (int i = iStartIndex; i <= iStartIndex + Config.ProductMetadataChunkSize - 1; i++)
                {
                    sb.Append(data[i] + ",");
                }

                strIDs = sb.ToString();
                // Drops the trailing comma left by the loop.
                strIDs = strIDs.Substring(0, strIDs.Length - 1);
            

                ExploreGetJSONfromService(strIDs, strUserName, false, idsToGetProcessed, iStartIndex + Config.ProductMetadataChunkSize - 1);
            }
            else if (data.Length <= iStartIndex + Config.ProductMetadataChunkSize - 1)
            {
                var strIDs = string.Empty;
                var sb = new StringBuilder();
                for (int i = iStartIndex; i < data.Length; i++)
                {
                    sb.Append(data[i] + ",");
                }

                strIDs = sb.ToString();
                strIDs = strIDs.Substring(0, strIDs.Length - 1);

                // The final flag is set and the total ID count is passed as the last argument.
                ExploreGetJSONfromService(strIDs,strUserName, true, idsToGetProcessed, data.Length);
            }
        }
    }
}
