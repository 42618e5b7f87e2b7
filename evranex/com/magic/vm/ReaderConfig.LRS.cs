/*
 * Saves the serialized JSON of a dynamic LRS response into LRSCOnfig, but only when the response's
 * code is 200.
 */
using System;
using System.IO; //IO namespace
using System.Xml.Serialization;
using System.Windows;


using evranex.com.magic.config;
using evranex.com.utils;

namespace evranex.com.magic.vm
{
    public partial class ReaderConfig
    {
		
        private void ProcessLRSJSON(dynamic objDynamic)
        {
            try
            {
               // The && checks stop early, so code.Value is never read when the object or its code
               // is null; any other code, such as 404, leaves LRSCOnfig unchanged.
               if(objDynamic!=null && objDynamic.code != null && objDynamic.code.Value == 200)
               {
                   // convert the value to the string
                   LRSCOnfig =  Newtonsoft.Json.JsonConvert.SerializeObject(objDynamic);
               }
               

            }
            catch (Exception e)
            {
                // Any failure is logged under the method name and then swallowed, so callers never
                // see it and LRSCOnfig keeps its earlier value.
                HandleException.ExceptionLogging(Config.LogFile, "ReaderConfig ==> ProcessLRSJSON() ::: " + e.Message, string.Empty, Config.WriteLog);
                
            }
        }

    }
}
