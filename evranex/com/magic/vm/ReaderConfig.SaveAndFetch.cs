/*
 * Writes a dynamic reader configuration to a JSON file and reloads it, and starts remote fetches
 * of reader, nuclei, LRS and course LRS JSON. Each fetch passes ServiceManager a callback that
 * hands the response to a matching Process method on this instance.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using evranex.com.magic.config;
using evranex.com.magic.model;
using Microsoft.CSharp.RuntimeBinder;

namespace evranex.com.magic.vm
{
    public partial class ReaderConfig
    {
	    #region Config JSON

	    private void SaveReaderConfigJSON(dynamic objDynamic)
        {
            // The file name is appended straight onto this path, so the path must end with a
            // directory separator.
            if (!Directory.Exists(Config.ReaderConfigFilePath))
            {
                Directory.CreateDirectory(Config.ReaderConfigFilePath);
            }
            // Any old file is deleted first, so the new content fully replaces it.
            if (File.Exists(Config.ReaderConfigFilePath + "ReaderConfig.json"))
            {
                File.Delete(Config.ReaderConfigFilePath + "ReaderConfig.json");
            }


            using (FileStream fs = File.Create(Config.ReaderConfigFilePath + "ReaderConfig.json"))
            {

                // GetBytes adds no byte-order mark, so the file holds only the UTF-8 text from
                // ToString.
                byte[] info = new UTF8Encoding(true).GetBytes(objDynamic.ToString());

                fs.Write(info, 0, info.Length);
                fs.Close();

            }
            // Reloading after the write brings the in-memory configuration in line with the saved
            // file.
            ReadReaderConfig();
        }

        public void FetchReaderConfigJSON()
        {
            Action<dynamic> actionToPass = (dynObj) => { this.ProcessResponse(dynObj); };
            ServiceManager.Instance.FetchReaderConfigJSON(LoginVM.Instance.Token, actionToPass);
        }

        public void DecideNucleiVisibility()
        {
            Action<dynamic> actionDetails = (dynObj) => { this.ProcessNucleiResponse(dynObj); };
            ServiceManager.Instance.FetchNucleiConfigJSON(LoginVM.Instance.UserName, LoginVM.Instance.Token, actionDetails);
        }
        public void FetchLRSDetails()
        {
            Action<dynamic> actionDetails = (dynObj) => { this.ProcessLRSJSON(dynObj); };
            ServiceManager.Instance.FetchLRSDetailsJSON(LoginVM.Instance.Token, actionDetails);
        }
        public void FetchCourseLRSDetails()
        {
            Action<dynamic> actionDetails = (dynObj) => { this.ProcessCourseLRSJSON(dynObj); };
            WebHeaderCollection additionalHeader = new WebHeaderCollection();
            additionalHeader.Add("Authorization", "Bearer "+LoginVM.Instance.KeaAccessToken);
            additionalHeader.Add("X-TENANT-ID", Config.KeaTenantID);
            additionalHeader.Add("X-TENANT-NAME", Config.KeaTenantName);
            // The headers are always built, but without this flag no request is sent and
            // ProcessCourseLRSJSON is never called.
            if (Config.KeaScormEnable)
            {
                ServiceManager.Instance.FetchCourseLRSDetailsJSON(additionalHeader, actionDetails);
            }
        }
        #endregion
    }
}
