/*
 * Adds notification, offline-content and PDF web-detail operations to the shared service manager.
 * Notification ids are fetched through the library-optimization request, and any product details
 * in the response are written to the database. Offline keys are merged into a shared list, and a
 * clear call empties the three in-memory product lists. Errors in the two fetch methods are logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vo;
using System.Net;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        public void ProcessNotificationIds(string token, int offset, ResourceType resourceType, string Ids = null)
        {
            try
            {
                // Products are saved only when the response is non-empty, has code 200 and a
                // totalRecord above zero; errors while reading the dynamic response are caught and
                // logged inside the callback itself.
                Action<dynamic> onResponseReceived = delegate (dynamic dynObj)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(dynObj)) &&
                            dynObj.response.code == 200 &&
                            dynObj.response.totalRecord > 0)
                        {
                            AddProductsToDB(dynObj.response.productdetail);
                        }

                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ProcessNotificationIds()" + ex.Message, ex.StackTrace, Config.WriteLog);
                    }
                };
                // Ids may be null and is passed through unchanged, with prompt sorting and the
                // flag set to true.
                GetLibraryProductsUsingLibraryOptimizationNewApi(token, offset, resourceType, Ids, SortType.SortedByPrompt, true, onResponseReceived);
            }
            catch (Exception error)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ProcessLibraryOptimizationFlow()2" + error.Message, error.StackTrace, Config.WriteLog);
            }
        }

        public void UpdateOfflineContentCount(List<KeyValuePair<string, Product>> productsList)
        {
            foreach (KeyValuePair<string, Product> kvp in productsList)
            {
                // The check keeps each key once: if the list holds A and the input has A and B,
                // only B is added.
                if (!OfflineContentList.Contains(kvp.Key))
                {
                    OfflineContentList.Add(kvp.Key);
                }
            }
        }

        public void ClearProductsList()
        {
            _objList.Clear();
            OfflineContentList.Clear();
            currentProductList.Clear();
        }

        public void GetPDFTronProductWebDetails(string token, string jwtToken, string productId)
        {
            try
            {
                // Without a network, no request is sent and no response handler runs.
                if (!Network.IsAvailable)
                {
                    return;
                }

                // The product id fills the [PRODUCT_ID] placeholder in the configured URL
                // template.
                string RESTUrl = Config.PDFTronProductWebDetailsURL.Replace("[PRODUCT_ID]", productId);
                WebHeaderCollection Headers = new WebHeaderCollection();
                Headers.Add("token", token);
                Headers.Add("jwttoken", jwtToken);
                GetResponseFromRESTServices(RESTUrl, OnResponseReceived(OnPDFTronProductWebDetailsResponseReceived), Headers);
            }
            catch (Exception error)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetPDFTronProductWebDetails() " + error.Message, error.StackTrace, Config.WriteLog);
            }
        }
    }
}
