/*
 * Turns the product library reply for a user's resources into MyResource entries. When the reply's
 * code is 200, it keys them by productId into myResourcesDict and updates the activation list from
 * them. Afterwards it always posts the teacher product activation request with the same token and
 * post data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using evranex.com.magic.config;
using evranex.com.utils;

using Newtonsoft.Json.Linq;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private void OnMyResourcesResponse(dynamic dynObj, string strToken, string postData, string strUserName)
        {
                try
                {
                    if ((dynObj != null))
                    {

                        if ((dynObj.ToString() != "") && ((int)Convert.ToInt32(dynObj.productLibraryServResponse.code.Value) == 200))
                        {
                                List<MyResource> myResources = new List<MyResource>();
                                foreach (var eachProduct in dynObj.productLibraryServResponse.products)
                                {
                                    myResources.Add(AddMyResourceProduct(eachProduct));

                                }
                                // Duplicate productId values make ToDictionary throw, so the catch
                                // logs it and myResourcesDict keeps its earlier value.
                                myResourcesDict = myResources.ToDictionary(res => res.productId);
                                AddMyResoucreInProductActivationList();
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OnMyResourcesResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
                }
            finally
            {
                // Sits in finally so the activation request is sent even when the reply was null,
                // not 200, or threw.
                GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, postData, OnTeacherProductActivationResponse(strUserName, strToken), null);

            }

        }

    }
}
