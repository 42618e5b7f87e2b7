/*
 * Saves a course LRS response into CourseLRSConfig as JSON text, but only when the response is
 * non-null, non-empty and has code 200.
 */
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.IO.Ports;

namespace evranex.com.magic.vm
{
    public partial class ReaderConfig
    {
        private void ProcessCourseLRSJSON(dynamic objDynamic)
        {
            try
            {
                // The checks stop at the first false one, so code.Value is read only when code is
                // non-null; a response with code 404 leaves CourseLRSConfig unchanged.
                if (objDynamic != null && !string.IsNullOrEmpty(objDynamic.ToString())
                                        && objDynamic.code != null
                                        && objDynamic.code.Value == 200)
                {
                    this.CourseLRSConfig = JsonConvert.SerializeObject(objDynamic);
                }
            }
            catch (Exception objEx)
            {
                // Errors are only logged, so callers never see an exception and CourseLRSConfig
                // keeps its earlier value.
                evranex.com.utils.HandleException.ExceptionLogging(evranex.com.magic.config.Config.LogFile, "ReaderConfig ==> ProcessCourseLRSJSON() ::: " + objEx.Message,
                                                                    string.Empty, evranex.com.magic.config.Config.WriteLog);
            }
        }
    }
}
