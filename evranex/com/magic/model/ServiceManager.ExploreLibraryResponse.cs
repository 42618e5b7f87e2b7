/*
 * Processes a service response listing explore-library products. On a 200 code, each converted
 * product goes into the shared _objList and through AddUpdateExploreUserProductInfo, then
 * ExploreLibraryProductResponse runs even when no products came back. Exceptions are logged, not
 * rethrown.
 */
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.utils;
using System;
using System.Collections.Generic;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {

        void OExploreLibraryProductsResponse(dynamic dynObj, string strUserName)
        {
            try
            {
                // A null response or non-200 code makes the method do nothing.
                if (dynObj != null && Convert.ToInt32(dynObj.response.responseCode.Value) == 200)
                { 
                    // Products are added only when totalCount is positive and data exists.
                    if (dynObj.totalCount != null && dynObj.totalCount > 0 && dynObj.data != null)
                        AddExploreLibraryProducts(dynObj);

                    ExploreLibraryProductResponse(dynObj, strUserName);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OExploreLibraryProductsResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        void AddExploreLibraryProducts(dynamic dynObj)
        {
            foreach (dynamic objProduct in dynObj.data)
            {
                Product objDBProduct = ConvertJsonToProduct(objProduct, false);
                // ConvertJsonToProduct may return null, and such entries are skipped.
                if (objDBProduct != null)
                {
                    _objList.Add(new KeyValuePair<string, Product>(objDBProduct.ID, objDBProduct));
                    AddUpdateExploreUserProductInfo(objDBProduct);
                }
            }
        }
    }
}
