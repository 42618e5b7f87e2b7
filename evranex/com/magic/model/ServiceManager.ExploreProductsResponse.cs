using System;
using evranex.com.magic.config;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private void OnExploreProductsResponse(dynamic dynObj, string strUserName)
        {
            try
            {
                if (dynObj != null && !string.IsNullOrEmpty(Convert.ToString(dynObj)))
                {
                    if (Convert.ToInt32(dynObj.response.responseCode.Value) == 200)
                    {
                        if (dynObj.data != null)
                        {
                            // A zero count leaves the previous browse list and total untouched.
                            if (dynObj.totalCount > 0)
                            {
                                CommonUtil.ExploreProductsTotalCount = dynObj.totalCount;
                                // Cleared first so the list holds only this reply's products.
                                _objExploreProductsList.Clear();

                                AddProductsToExploreList(dynObj);
                               
                                ExploreProductResponse(dynObj, strUserName);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // A failed reply ends the sync as ExploreProductResponse ends it on an error.
                        SendSynchronizeCompleteEvent();
                        OnSynchronizeFailure(0);
                        return;
                    }
                }
                // A reply with no products ends the sign-in and the sync as an empty list does.
                HideLogInScreen();
                SendSynchronizeCompleteEvent();
            }
            catch (Exception ex)
            {
                // Any failure while reading the reply is logged here and not passed back, so the
                // caller gets no signal.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OnExploreProductsResponse() " + ex.Message,
                                                    ex.StackTrace, Config.WriteLog);
            }
        }
    }
}
