/*
 * Helpers for the ServiceManager partial class that read product fields from a data row, refresh a
 * product's cached thumbnail, fill a download URL template, and send GET or POST requests through
 * AccessRestService with a callback. Both REST entry points return without sending anything when
 * Config.ReadOnlyMode is set, and they log exceptions instead of rethrowing them.
 * ProcessThumbnailUpdate first copies download state onto the matching entry in _objList and then
 * replaces the cached PNG. If the old file cannot be deleted, it drops the product from
 * _lstThumbailUpdate and reports it on the UI thread without downloading. Activation responses are
 * reduced to a status string in which error codes are negative.
 */
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vo;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Threading;


namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// Both launch-tool fields are decrypted from the row; if either column read or decryption
        /// throws, the catch sets both to "0", so a partial result never survives.
        /// </summary>
        private void UpdateLaunchToolIdAndType(Product objProduct, DataRow objRow)
        {
            try
            {
                objProduct.LaunchToolId = DecodeData(objRow["LaunchToolId"].ToString());
                objProduct.LaunchToolType = DecodeData(objRow["LaunchToolType"].ToString());
            }
            catch
            {

                objProduct.LaunchToolId = "0";
                objProduct.LaunchToolType = "0";
            }
        }

        private void ProcessThumbnailUpdate(Product objProduct)
        {
            // Only the first _objList entry whose key equals the product ID is updated, because
            // the loop breaks after it; the copy writes onto the stored Value object itself.
            for (int i = 0; i < _objList.Count; i++)
            {
                var objData = _objList[i];
                if (objData.Key == objProduct.ID)
                {
                    objData.Value.DownloadedPercentage = objProduct.DownloadedPercentage;
                    objData.Value.DownloadedSize = objProduct.DownloadedSize;
                    objData.Value.IsArchivable = objProduct.IsArchivable;
                    objData.Value.IsDownloaded = objProduct.IsDownloaded;
                    objData.Value.IsProductExtracted = objProduct.IsProductExtracted;
                    break;
                }
            }
            // The content folder is created on demand so that the later delete and download have a
            // directory to work in.
            if (!System.IO.Directory.Exists(Config.EvraNexContent))
            {
                System.IO.Directory.CreateDirectory(Config.EvraNexContent);
            }
            string destpath = Config.EvraNexContent + "\\" + objProduct.ID + CommonUtil.ConcatenateString(".", "png");
            if (System.IO.File.Exists(destpath))
            {
                try
                {
                    // The existing image is deleted before the download starts, so the new file is
                    // written to the same path.
                    System.IO.File.Delete(destpath);
                }
                catch (Exception)
                {
                    // If the delete fails, for example because the file is still open, the pair is
                    // rebuilt from the ID and product and removed from _lstThumbailUpdate. The
                    // product is then handed to OnProductDataRetrieved on the dispatcher thread,
                    // and the old image is kept.
                    KeyValuePair<string, Product> objProductInfo = new KeyValuePair<string, Product>(objProduct.ID, objProduct);
                    _lstThumbailUpdate.Remove(objProductInfo);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        OnProductDataRetrieved(objProductInfo.Value);
                    }));
                    return;
                }
            }
            StartAsynchronousDownload(objProduct.GridImagePath, destpath, objProduct.ID, true);
        }

        private string DecodeData(string strData) {
            return _objContentSecurer.DecryptString(strData);
        }

        
        private string CreateProductDownloadPath(string productId, string MacId, string DownloadServerUrl, string APP_ID, string deviceType, string tenantId, string DOWNLOADURL)
        {
            // Each Replace swaps every occurrence of its token, so the template
            // "[DOWNLOADSERVERPATH]/[PRODUCTID]/[APPID]" with server "srv", product "7" and app
            // "app" becomes "srv/7/app". The order matters: if a substituted value contains a
            // token handled by a later Replace, that token is replaced too.
            return DOWNLOADURL.Replace("[DOWNLOADSERVERPATH]", DownloadServerUrl)
                                                                        .Replace("[PRODUCTID]", productId.ToString())
                                                                        .Replace("[DEVICETYPE]", deviceType)
                                                                        .Replace("[UUID]", MacId)
                                                                        .Replace("[TENANT]", tenantId)
                                                                        .Replace("[APPID]", APP_ID);
        }

        /// <summary>
        /// connects with REST Webservice :POST method
        /// </summary>
        private void GetResponseFromRESTServicesWithPostData(string strURL, string strParams,Action<object> OnResponseReceived, WebHeaderCollection headers=null)
        {
            try
            {
                if (Config.ReadOnlyMode)
                {
                    return;
                }
                // The headers may be null; the callback is passed to StartTask, which handles the
                // response.
                AccessRestServiceVO objDataItem = new AccessRestServiceVO { URL = strURL, Params = strParams, Headers=headers };
                AccessRestService objAccessRestService = new AccessRestService(HttpRequestMethods.POST);
                objAccessRestService.StartTask(objDataItem, OnResponseReceived);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager ==> GetResponseFromRESTServices() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// connects with REST Webservice :GET method
        /// </summary>
        public void GetResponseFromRESTServices(string strURL, Action<object> OnResponseReceived, WebHeaderCollection headers=null)
        {
            if (Config.ReadOnlyMode)
            {
                return;
            }
            // This overload defaults the content type to "application/json"; the overload it calls
            // repeats the ReadOnlyMode check.
            GetResponseFromRESTServices(strURL, OnResponseReceived,"application/json",headers);
        }

        public void GetResponseFromRESTServices(string strURL, Action<object> OnResponseReceived, string strContentType, WebHeaderCollection headers=null)
        {
            try
            {
                if (Config.ReadOnlyMode)
                {
                    return;
                }
                AccessRestServiceVO objDataItem = new AccessRestServiceVO { URL = strURL ,ContentType=strContentType, Headers = headers };
                AccessRestService objAccessRestService = new AccessRestService(HttpRequestMethods.GET);
                objAccessRestService.StartTask(objDataItem, OnResponseReceived);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager ==> GetResponseFromRESTServices() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        private void HideLogInScreen()
        {
            // The event is raised only when no sync is running and only if a handler is attached.
            if (Syncing==false)
                HideLogInScreenEvent?.Invoke(this, new EventArgs());
        }

        private string ParseProductActivationResponse(dynamic dynObj)
        {
            // The argument is replaced by its licensingSrvRes member; when that member is null,
            // the method returns an empty string.
            dynObj = dynObj.licensingSrvRes;
            string strStatus = string.Empty;
          
            Int32 iValue;
            if (dynObj != null)
            {

                // If the code cannot be parsed, iValue stays 0, which is neither 200 nor positive,
                // so the status becomes "0".
                Int32.TryParse(dynObj.code.ToString(), out iValue);
                
                    if (iValue != 200)
                    {
                        // Positive non-200 codes are negated, so 404 yields "-404", while a code
                        // of -5 stays "-5".
                        if (iValue > 0) //Let error code always in -ve
                        {
                            iValue = iValue * -1;
                        }
                        strStatus = iValue.ToString();
                    }
                    else if (iValue == 200)
                    {
                        // A 200 response is passed to HandleCase200ProductActivation, and its
                        // string is returned as is.
                        strStatus =  HandleCase200ProductActivation(dynObj);


                    }
                    else
                    {
                        strStatus = "-18";
                    }
                
               
            }
            return strStatus;
        }
    }

    }
