/*
 * Sets the reader feature flags from a dynamic settings object and the logged-in user's details,
 * then rewrites the stored ReaderConfig.json so that the current tenant's Collaboration switch
 * matches the passed flag. The file keeps a second JSON document as a string, so that string is
 * parsed, edited, serialized again and stored back before the file is recreated. Failures are
 * logged, not thrown.
 */
namespace evranex.com.magic.vm
{
    using evranex.com.magic.config;
    using evranex.com.utils;
    using Microsoft.Win32;
    using MvvmFoundation.Wpf;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Windows;

    public partial class ReaderConfig
    {
        private void UpdateReaderConfigJson(dynamic objDynamic, bool a)
        {
            try
            {
                Config.NucleiBundleAccess = a;
                // Flip-to-share and self-assessment need the flag true, a non-empty external user
                // id and the role "STUDENT" in any letter case, so a role of "student" also
                // passes.
                Config.LTFlipToShareEnable = objDynamic.ltFlipToShare != null && objDynamic.ltFlipToShare.Value && !string.IsNullOrEmpty(LoginVM.Instance.UserInfo.OtherSystemUserId) && LoginVM.Instance.UserInfo.OtherSystemUserRole.ToUpper() == "STUDENT";
                Config.LTSelfAssessmentEnable = objDynamic.ltSelfAssessment != null && objDynamic.ltSelfAssessment.Value && !string.IsNullOrEmpty(LoginVM.Instance.UserInfo.OtherSystemUserId) && LoginVM.Instance.UserInfo.OtherSystemUserRole.ToUpper() == "STUDENT";
                // Glossary keeps the external user id check but not the role check.
                Config.LTGlossaryEnable = objDynamic.ltGlossary != null && objDynamic.ltGlossary.Value && !string.IsNullOrEmpty(LoginVM.Instance.UserInfo.OtherSystemUserId);
                // A missing key yields null here, which falls back to false.
                Config.LTExplorationEnable = objDynamic.ltExploration ?? false;
                Config.LTAssessmentEnable = objDynamic.ltAssessment ?? false;
                Config.LTImageLibrary = objDynamic.imageLibrary ?? false;

                // Without the file, only the in-memory Config flags change.
                if (System.IO.File.Exists(Config.ReaderConfigFilePath + "ReaderConfig.json"))
                {
                    dynamic readerConfigJsonObj = JsonConvert.DeserializeObject(File.ReadAllText(Config.ReaderConfigFilePath + "ReaderConfig.json"));
                    // configReaderJson holds JSON text rather than an object, so it needs a second
                    // deserialization.
                    dynamic configReaderJson = JsonConvert.DeserializeObject(readerConfigJsonObj.configReaderJson.Value);
                    // Any other tenant leaves the content unchanged, but the file is still
                    // rewritten.
                    switch (Config.Tenant)
                    {
                        case "magic":
                            configReaderJson[0].magic.Collaboration.enabled.Value = a;
                            break;
                        case "myconnect":
                            configReaderJson[0].myconnect.Collaboration.enabled.Value = a;
                            break;
                    }

                    dynamic str = JsonConvert.SerializeObject(configReaderJson);
                    // Storing the edit as a string keeps the file's original shape of nested JSON
                    // text.
                    readerConfigJsonObj.configReaderJson.Value = str;
                    File.Delete(Config.ReaderConfigFilePath + "ReaderConfig.json");
                    using (FileStream fs = File.Create(Config.ReaderConfigFilePath + "ReaderConfig.json"))
                    {
                        byte[] info = new UTF8Encoding(true).GetBytes(readerConfigJsonObj.ToString());
                        fs.Write(info, 0, info.Length);
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception at any step, such as reading a property the dynamic object lacks,
                // lands here after the flags set before it have already been changed.
                HandleException.ExceptionLogging(Config.LogFile, "ReaderConfig ==> UpdateReaderConfigJson() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }
    }
}
