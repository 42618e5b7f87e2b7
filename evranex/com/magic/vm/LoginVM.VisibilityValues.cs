/*
 * Reads feature flags from the tenant configuration JSON and combines each with the user type from
 * UserTypeInJSON to set the view model's visibility properties and support settings.
 */
using Newtonsoft.Json;
using FocusVMLib;
using MvvmFoundation.Wpf;
using System;
using System.Security.Cryptography;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic;
using evranex.com.magic.vm;
using evranex.com.utils;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO.Pipes;
using HtmlAgilityPack;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using System.Net.NetworkInformation;
using System.Windows.Threading;

// ReSharper disable InconsistentNaming
// ReSharper disable ArrangeThisQualifier
namespace evranex.com.magic.vm
{
    public partial class LoginVM : ObservableObject, IFocusMover
    {
        /// <summary>
        /// Method To get the Visibilty
        /// </summary>
        public void GetVisibilityvalues()
        {
            // The config string is parsed dynamically on each call, so the flag paths below are
            // resolved at runtime.
            dynamic loginDataValues = JsonConvert.DeserializeObject(CommonUtil._strTenantConfigInfo);
            var appObject = loginDataValues.AppSettings.APP_OBJECT;

            // For example, an IND_USER sees assessments when the flag is on, but not assignments
            // below.
            AssessmentVisibility = appObject.AssessmentVisibilty.visibilty.Value && (UserTypeInJSON.Equals("LEARNER") || UserTypeInJSON.Equals("IND_USER") || UserTypeInJSON.Equals("IND_LEARNER"));

            var get = appObject.AssignmentViewVisibilty.visibilty.Value;
            AssignmentVisibility = get && (UserTypeInJSON.Equals("LEARNER") || UserTypeInJSON.Equals("IND_LEARNER"));
            // Either the general or the teacher notification flag is enough to turn notifications
            // on.
            var NotificationVis = appObject.NotificationsVisibilty.visibilty.Value ||
                appObject.TeacherNotificationsVisibilty.visibilty.Value;
            NotificationVisibility = NotificationVis && (UserTypeInJSON.Equals("TEACHER") || UserTypeInJSON.Equals("IND_TEACHER") || UserTypeInJSON.Equals("LEARNER") || UserTypeInJSON.Equals("IND_LEARNER"));
            // Admin visibility depends only on the user type, not on any tenant flag.
            AdminVisibility = UserTypeInJSON.Equals("IND_TEACHER") || UserTypeInJSON.Equals("TEACHER") || UserTypeInJSON.Equals("SCHOOL_ADMIN") || UserTypeInJSON.Equals("DISTRICT_ADMIN");
            // A missing Zendeskhelp section falls back to false through the null-conditional
            // chain.
            Config.ShowZendeskSupport = appObject.Zendeskhelp?.visibilty.Value ?? false;
            UpdateRedeemBoxVisibility(appObject);
            UpdateJoinClassVisibility(appObject);
        }
    }
}
