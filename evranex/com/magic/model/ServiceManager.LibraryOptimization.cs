/*
 * Loads one page of library products. The first page clears the accumulated _objList, and every
 * page clears currentProductList. It then requests the page and passes in a local action that
 * counts remote records plus local uploads in CommonUtil.TotalProducts, merges both into the
 * master list, and then hides the popup, calls OnJSONReceived, or signals that synchronizing is
 * complete.
 */
using evranex.com.magic.config;
using evranex.com.magic.enums;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using Newtonsoft.Json;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        public void ProcessLibraryOptimizationFlow(string token, int offset, ResourceType resourceType, SortType sortType, string Ids = null)
        {
            try
            {
                void action(dynamic dynObj)
                {
                    try
                    {
                        // The total is reset for each response, so a bad or empty response leaves
                        // only the local resources counted.
                        CommonUtil.TotalProducts = 0;
                        if (!string.IsNullOrEmpty(Convert.ToString(dynObj)) && dynObj.response.code == 200 && dynObj.response.totalRecord > 0)
                        {
                            CommonUtil.TotalProducts = (int)dynObj.response.totalRecord;
                            AddProductsToMasterList(dynObj.response.productdetail);
                        }
                        if (myResourcesDict != null)
                        {
                            // Local resources are added to the remote count. For example, 40
                            // remote records plus 3 entries in myResourcesDict give a total of 43.
                            CommonUtil.TotalProducts += myResourcesDict.Count;
                        }
                        AddMyUploadsToMasterList();
                        // This page added nothing, but earlier pages did, so the popup is hidden
                        // and no other event is raised.
                        if (currentProductList.Count == 0 && _objList.Count > 0)
                        {
                            HidePopUp?.Invoke(null, EventArgs.Empty);
                            return;
                        }
                        if (_objList.Count > 0)
                        {
                            OnJSONReceived(false);
                        }
                        else
                        {
                            SendSynchronizeCompleteEvent();
                        }

                    }
                    catch (Exception e)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "ProcessLibraryOptimizationFlow()1 " + e.Message, e.StackTrace, Config.WriteLog);
                        // After a failure, OnJSONReceived gets true where the normal path passes
                        // false.
                        OnJSONReceived(true);
                    }
                }
                // An offset of 1 means the first page; any other offset keeps the products
                // gathered so far in _objList.
                if (offset == 1)
                {
                    _objList.Clear();
                }
                currentProductList.Clear();
                GetLibraryProductsUsingLibraryOptimizationNewApi(token, offset, resourceType, Ids, sortType, false, action);
            }
            catch (Exception e)
            {
                // This catch only logs errors raised while setting up or making the request,
                // because the action handles its own errors.
                HandleException.ExceptionLogging(Config.LogFile, "ProcessLibraryOptimizationFlow()2" + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
    }
}
