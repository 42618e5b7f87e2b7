/*
 * Handles the white list URL API response and decides which URL list the program uses. A response
 * with code 200 and changed true becomes a WhiteListURLVO, which is stored in CommonUtil and
 * written to a file. A null, empty or non-200 response falls back to the default list. Listeners
 * are then notified through OnWhiteListURLsReceived.
 */
using System;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.com.magic.enums;
using System.Net.NetworkInformation;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        #region Response Methods

        /// <summary>
        /// Event handler for the white list URL API Response.
        /// </summary>
        /// <param name="dynObj">Server response in JSON object type. <see cref="dynamic"/></param>
        private void OnGetWhiteListResponse(dynamic dynObj)
        {
            try
            {
                // Stays true only for a null or empty response or a non-200 code. A 200 with
                // changed false keeps the current list.
                bool flag = true;
                if (dynObj != null && !string.IsNullOrEmpty(Convert.ToString(dynObj)))
                {
                    if (Convert.ToInt32(dynObj.data.code.Value) == 200)
                    {
                        bool changed = Convert.ToBoolean(dynObj.data.changed.Value);
                        // Set flag to false to check further
                        flag = false;

                        // Recorded even when false, so other code can tell whether the list was
                        // replaced.
                        CommonUtil.WhiteListURLChanged = changed;

                        // Save if it is changed
                        if (changed)
                        {
                            WhiteListURLVO whitelistURLVO = new WhiteListURLVO();

                            whitelistURLVO.tenantVersion = dynObj.data.tenantVersion;
                            whitelistURLVO.schoolVersion = dynObj.data.schoolVersion;
                            string urls = GetURLValue(dynObj);
                            // An empty URL value falls back to the default list rather than saving
                            // an empty whitelist.
                            if (!string.IsNullOrEmpty(urls))
                            {
                                urls = GetUrls(urls);
                            }
                            else
                            {
                                urls = CommonUtil.DefaultWhiteListURLs; // set to default
                            }
                            whitelistURLVO.urls = urls;

                            CommonUtil.WhiteListURLVO = whitelistURLVO;
                            CreateUpdatedWhiteListURLFile(whitelistURLVO);

                            // Set flag to false if no issues
                            flag = false;
                        }
                    }
                }

                if (flag)
                {
                    SetToDefaultWhiteListURL();
                }

                // Raised after both the server path and the default path, but not when an
                // exception occurs.
                OnWhiteListURLsReceived?.Invoke(null, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // Missing fields in the response also land here. The error is logged and
                // swallowed, so no event fires.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OnGetWhiteListResponse() " + e.Message, e.StackTrace, Config.WriteLog);

            }
        }
        #endregion
    }
}
