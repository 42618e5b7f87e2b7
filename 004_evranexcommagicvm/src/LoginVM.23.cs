using Newtonsoft.Json;
using FocusVMLib;
using FocusVMLib.Generic;
using MvvmFoundation.Wpf;
using System;
using System.Security.Cryptography;
using System.Windows;
using cyteno.com.apisecure;
using evranex.com.magic.config;
using evranex.com.magic.utils;
using evranex.com.magic.model;
using evranex.com.messageboxmanager;
using evranex.com.data.encrypt;
using magic.webapp.com.generic;
using evranex.com.magic;
using evranex.com.magic.vm;
using evranex.com.magic.vm.commands;
using evranex.com.magic.widget;
using evranex.com.model;
using evranex.com.model.barcode;
using evranex.com.utils;
using localhost;
using evranex.com.configMgt;
using evranex.com.watchdog;
using System.Windows.Controls;
using evranex.com.model.ChangeUserPassword;
using evranex.com.model.ResetPassword;
using evranex.com.magic.view.generic;
using Microsoft.Win32;
using System.IO.Pipes;
using Utils;
using DongleSecurity;
using evranex.com.performance;
using evranex.com.performance.APM;
using evranex.com.magic.view;
using magic.vm;
using magic.common;
using HtmlAgilityPack;
using evranex.com.magic.view.offlineclient;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using evranex.com.offlineclientapi;
using magic.webapp.offlinemodule.model.Synchronization.StudentCount;
using magic.webapp.com.download;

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
            // Dynamic parse of the tenant config. A missing key comes back null, and the next
            // member access on it throws at runtime.
            dynamic loginDataValues = JsonConvert.DeserializeObject(CommonUtil._strTenantConfigInfo);
            var appObject = loginDataValues.AppSettings.APP_OBJECT;

            // Each flag needs both the tenant switch and a matching role. Role names are compared
            // exactly.
            AssessmentVisibility = appObject.visibilty.AssessmentVisibilty.Value && (UserTypeInJSON.Equals("LEARNER") || UserTypeInJSON.Equals("IND_USER") || UserTypeInJSON.Equals("IND_LEARNER"));

            var get = appObject.visibilty.AssignmentViewVisibilty.Value;
            AssignmentVisibility = get && (UserTypeInJSON.Equals("LEARNER") || UserTypeInJSON.Equals("IND_LEARNER"));
            // Either notification switch is enough. Admin roles never see notifications.
            var NotificationVis = appObject.visibilty.NotificationsVisibilty.Value ||
                appObject.visibilty.TeacherNotificationsVisibilty.Value;
            NotificationVisibility = NotificationVis && (UserTypeInJSON.Equals("TEACHER") || UserTypeInJSON.Equals("IND_TEACHER") || UserTypeInJSON.Equals("LEARNER") || UserTypeInJSON.Equals("IND_LEARNER"));
            // No tenant switch here: administration depends on role alone.
            AdminVisibility = UserTypeInJSON.Equals("IND_TEACHER") || UserTypeInJSON.Equals("TEACHER") || UserTypeInJSON.Equals("SCHOOL_ADMIN") || UserTypeInJSON.Equals("DISTRICT_ADMIN");
            // The ?. and ?? false hide the support link when the Zendeskhelp block is absent. A
            // present block still needs its visibilty value.
            Config.ShowZendeskSupport = appObject.Zendeskhelp?.visibilty.Value ?? false;
            UpdateRedeemBoxVisibility(appObject);
            UpdateJoinClassVisibility(appObject);
        }
    }
}
