/*
 * Applies a hotspot response to shared Config: on code 200 it stores the teacher hotspot
 * visibility flag and, when a user list is present, a JSON map of distinct users to true.
 */
using MvvmFoundation.Wpf;
using System;
using System.Collections.Generic;
using evranex.com.magic.model;
using System.Windows;
using evranex.com.utils;
using evranex.com.magic.config;
using Ionic.Zip;
using System.Diagnostics;
using FocusVMLib;
using System.Reflection.Emit;
using Newtonsoft.Json;

namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        private bool UpdateHotspotVisibleUserList(dynamic dynObj)
        {

            // Set to true before the Config writes, so an exception thrown by them still returns
            // true after logging.
            bool response = false;
            try
            {
                if (dynObj != null && !string.IsNullOrEmpty(dynObj.ToString()) && dynObj.hotspotDetails != null)
                {
                    int code = 0;
                    // A non-numeric code leaves code at 0, so the response is not accepted.
                    Int32.TryParse(dynObj.code.ToString(), out code);
                    if (code == 200)
                    {
                        response = true;
                        Config.TeacherHotspotVisibility = dynObj.hotspotDetails.teacherHotspotVisibility;

                        if (dynObj.hotspotDetails.hotspotUserList != null)
                        {
                            Dictionary<string, bool> userList = new Dictionary<string, bool>();
                            foreach (var user in dynObj.hotspotDetails.hotspotUserList)
                            {
                                // Repeated users are skipped, since Dictionary.Add would throw on
                                // a duplicate key.
                                if (!userList.ContainsKey(user.ToString()))
                                {
                                    userList.Add(user.ToString(), true);
                                }
                            }
                            // For users u1, u1 and u2 this stores {"u1":true,"u2":true}. Without a
                            // list, the earlier stored value is kept.
                            Config.HotspotUserList = JsonConvert.SerializeObject(userList);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed.
                utils.HandleException.ExceptionLogging(Config.LogFile, "LoginVM ==> UpdateHotspotVisibleUserList() :: " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return response;
        }
    }
}
