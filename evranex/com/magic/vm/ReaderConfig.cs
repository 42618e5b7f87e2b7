/*
 * Holds one shared ReaderConfig, created lazily on first access, with two string settings. Each
 * private handler takes a dynamic response, unwraps its "object" member and hands it to
 * SaveReaderConfigJSON or UpdateReaderConfigJson. Any exception is logged, not rethrown.
 */
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.utils;
using Newtonsoft.Json;
using System;
using System.Resources;
using System.Windows;

namespace evranex.com.magic.vm
{
    public partial class ReaderConfig
    {
        #region Variables

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static ReaderConfig _objReaderConfig;

        public static ReaderConfig Instance
        {
            get
            {
                // The first read creates the object, and every later read returns that same
                // object.
                if (_objReaderConfig == null)
                {
                    _objReaderConfig = new ReaderConfig();
                }
                return _objReaderConfig;
            }
        }

        public string LRSCOnfig { get; set; }

        public string CourseLRSConfig { get; set; }
        #endregion
        private void ProcessResponse(dynamic objDynamic)
        {
            try
            {
                int status;
                // Later reads here use the inner payload, not the outer envelope.
                objDynamic = objDynamic["object"];
                // A non-numeric code leaves status at 0, so nothing is saved.
                int.TryParse(objDynamic.code.ToString(), out status);
                // Any status other than 200 is dropped without logging.
                if (status == 200)
                {
                    SaveReaderConfigJSON(objDynamic);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ReaderConfig ==> ProcessResponse() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }

        private void ProcessNucleiResponse(dynamic objDynamic)
        {
            try
            {
                objDynamic = objDynamic["object"];

                if (!string.IsNullOrEmpty(objDynamic.ToString()))
                {
                    bool OldLicenceStatus = false;
                    // When NucleiVisibility is absent, OldLicenceStatus stays false.
                    if (objDynamic.NucleiVisibility != null)
                    {
                        // A non-bool Value throws here and is caught below.
                        OldLicenceStatus = (bool)objDynamic.NucleiVisibility.visibilty.Value;
                    }

                    UpdateReaderConfigJson(objDynamic, OldLicenceStatus);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ReaderConfig ==> ProcessResponse() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }
    }
}
