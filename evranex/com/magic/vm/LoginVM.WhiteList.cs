/*
 * Loads and saves a JSON whitelist that maps onto WhiteListURLVO. The instance reader parses the
 * file at a given path and returns null when the file is missing, empty or unreadable, logging any
 * exception instead of throwing it. The static overload reads the configured whitelist path
 * through the shared LoginVM instance and caches the result in CommonUtil.
 * CreateUpdatedWhiteListURLFile writes a complete VO back to that same configured path, so a later
 * read picks it up.
 */
using MvvmFoundation.Wpf;
using System;
using System.IO;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.utils;
using FocusVMLib;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        public WhiteListURLVO GetWhiteListURL(string whiteListFilePath)
        {
            WhiteListURLVO whiteListURLVO = null;
            try
            {
                if (File.Exists(whiteListFilePath))
                {
                    string strContent = File.ReadAllText(whiteListFilePath);
                    if (!string.IsNullOrEmpty(strContent))
                    {
                        // JObject.Parse throws on malformed text or a top-level array, so the
                        // catch below logs it and null is returned. The parsed object is turned
                        // back into text, and that text is what gets deserialized.
                        dynamic whiteListJson = JObject.Parse(strContent);
                        var jsonStr = (whiteListJson != null) ? Convert.ToString(whiteListJson) : null;
                        if (!string.IsNullOrEmpty(jsonStr))
                        {
                            whiteListURLVO = JsonConvert.DeserializeObject<WhiteListURLVO>(Convert.ToString(whiteListJson));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetWhiteListURL(whiteListFilePath) " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return whiteListURLVO;
        }

        public static WhiteListURLVO GetWhiteListURL()
        {
            WhiteListURLVO whiteListVo = null;
            try
            {
                // The shared CommonUtil.WhiteListURLVO is overwritten even when the read returns
                // null, so a failed read clears any earlier cached value.
                CommonUtil.WhiteListURLVO = LoginVM.Instance.GetWhiteListURL(Config.WhiteListPath);
                if (CommonUtil.WhiteListURLVO!=null)
                {
                    whiteListVo = CommonUtil.WhiteListURLVO;
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetWhiteListURL() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return whiteListVo;
        }

        public void CreateUpdatedWhiteListURLFile(WhiteListURLVO whiteListURLVO)
        {
            try
            {
                // A VO missing any of these three strings is skipped silently, and the existing
                // file is left as it was.
                if (whiteListURLVO != null && !string.IsNullOrEmpty(whiteListURLVO.tenantVersion) && !string.IsNullOrEmpty(whiteListURLVO.schoolVersion) && !string.IsNullOrEmpty(whiteListURLVO.urls))
                {
                    /* Create the directory if not exists. */
                    if (!Directory.Exists(Config.UserResourcePath)) Directory.CreateDirectory(Config.UserResourcePath);
                    var jsonData = JsonConvert.SerializeObject(whiteListURLVO);
                    if (!string.IsNullOrEmpty(jsonData))
                    {
                        // If the write fails after this delete, no file remains, and the next read
                        // returns null.
                        if (File.Exists(Config.WhiteListPath)) File.Delete(Config.WhiteListPath);
                        File.WriteAllText(Config.WhiteListPath, jsonData);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> CreateUpdatedWhiteListURLFile() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }
    }
}
