/*
 * Reads the reader configuration JSON from the configured folder, picks one tenant's settings and
 * passes its audio-recording enabled flag to Config; any failure is logged rather than thrown.
 */
using evranex.com.magic.config;
using Newtonsoft.Json;
using System;
using System.IO;

namespace evranex.com.magic.vm
{
    public partial class ReaderConfig
    {
        public void ReadReaderConfig()
        {
            try
            {
                // A missing file is not an error; the method returns and leaves Config unchanged.
                if (!File.Exists(Config.ReaderConfigFilePath + "ReaderConfig.json"))
                {
                    return;
                }

                dynamic obj = JsonConvert.DeserializeObject(File.ReadAllText(Config.ReaderConfigFilePath + "ReaderConfig.json"));
                // configReaderJson holds JSON as a string, so its value is parsed a second time.
                obj = JsonConvert.DeserializeObject(obj.configReaderJson.Value);

                dynamic tenantConfig = null;
                if (obj.Count > 0)
                {
                    tenantConfig = GetTenantConfig(obj);
                }
                else
                {
                    tenantConfig = obj[Config.Tenant];
                    if (tenantConfig == null)
                    {
                        // Falls back to the "default" entry when no entry matches Config.Tenant.
                        tenantConfig = obj["default"];
                    }
                }

                if (tenantConfig != null)
                {
                    Config.UpdateSyncProductResourcesStatus(tenantConfig.AudioRecording.enabled.Value);
                }
            }
            catch (Exception exception)
            {
                utils.HandleException.ExceptionLogging(Config.LogFile, "ReaderConfig ==> ReadReaderConfig() ::: " + exception.Message, string.Empty, Config.WriteLog);
            }
        }
    }
}
