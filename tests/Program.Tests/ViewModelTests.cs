using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vm;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    // View-model rules of the jobs, run without WPF: where the way in touches WPF (ServiceManager,
    // LoginVM, the product lists), the rule below it is run and the test's name says which part.
    public class ViewModelTests
    {
        private static object Call(Type type, object target, string strMethod, params object[] args)
        {
            return type.GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);
        }

        private static JObject Notification(string strId, string strGroup, bool bRead, string strCreated)
        {
            return new JObject
            {
                ["notificationId"] = strId, ["notificationGroup"] = strGroup, ["isread"] = bRead, ["createdOn"] = DateTime.Parse(strCreated).ToUniversalTime(),
                ["title"] = "Welcome", ["message"] = "m", ["description"] = "d", ["creatorUserName"] = "admin1",
                ["notificationType"] = "product-assign", ["notificationCategory"] = "PRODUCT"
            };
        }

        // The listing part of ProcessNotificationsResponse (its repeater and the
        // NotificationItemsVM constructor need WPF).
        [Fact]
        public void NotificationsReply_ListsTheExternalOnesAndCountsUnread_BelowProcessNotificationsResponse()
        {
            NotificationItemsVM vm = (NotificationItemsVM)RuntimeHelpers.GetUninitializedObject(typeof(NotificationItemsVM));
            typeof(NotificationItemsVM).GetField("<Notifications>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, new ObservableCollection<NotificationItemVM>());
            JObject reply = new JObject
            {
                ["notifications"] = new JArray(
                    Notification("1", "EXTERNAL", false, "2020-03-02T10:00:00Z"),
                    Notification("2", "external", true, "2020-03-02T11:00:00Z"),
                    Notification("3", "SYSTEM", false, "2020-03-02T12:00:00Z"),
                    Notification("4", "External", false, "2020-04-02T10:00:00Z"))
            };

            Call(typeof(NotificationItemsVM), vm, "HandleNotificationsResponseWhenCountNotNull", reply);

            Assert.Equal(new[] { "1", "2", "4" }, new[] { vm.Notifications[0].ID, vm.Notifications[1].ID, vm.Notifications[2].ID });
            Assert.Equal(2, vm.UnreadNotifications);
            // The date shows once per day: 2 March twice, then 2 April.
            Assert.Equal(new[] { true, false, true }, new[] { vm.Notifications[0].DateVisibility, vm.Notifications[1].DateVisibility, vm.Notifications[2].DateVisibility });
            Assert.True(vm.Notifications[0].ActionVisibility);
        }

        // A recording's local path is built from the product, user and file names; each must
        // be one folder or file name (the copy of IsSinglePathSegment kept).
        [Fact]
        public void RecordingPathParts_MustEachBeOneName()
        {
            Func<string, bool> ok = s => (bool)Call(typeof(ExploreProductResourcesManager), null, "IsSinglePathSegment", s);

            Assert.True(ok("learner1"));
            Assert.True(ok("take1.wav"));
            foreach (string bad in new[] { null, "", ".", "..", "a/b", "a\\b" + (Path.DirectorySeparatorChar == '/' ? "/" : ""), "a\0b" })
            {
                Assert.False(ok(bad));
            }
        }

        // A chosen language is saved, and sent to the reader, as the culture code found for the
        // name of its Languages value.
        [Fact]
        public void ChosenLanguage_GetsItsCultureCode()
        {
            MultiLanguageViewModel vm = (MultiLanguageViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MultiLanguageViewModel));

            Assert.Equal("de-DE", vm.GetLanguageCode(Languages.German.ToString()));
        }

        // The LAN server settings saved from the popup are read back at start, and only a
        // file with all three values replaces them.
        [Fact]
        public void LanSettings_AreReadBackFromTheSavedFile()
        {
            FieldInfo path = typeof(Config).GetField("_strLANContentServerFilePath", BindingFlags.NonPublic | BindingFlags.Static);
            object old = path.GetValue(null);
            string strFile = Path.Combine(Path.GetTempPath(), "lan-" + Guid.NewGuid().ToString("N") + ".txt");
            path.SetValue(null, strFile);
            LanConfigurationInfoViewModel vm = LanConfigurationInfoViewModel.Instance;
            try
            {
                vm.LocalContentPath = "\\\\server\\content";
                vm.UserName = "lan";
                vm.Password = "secret";
                vm.CreateUpdatedUserLanConfigurationFile(vm);
                vm.UserName = vm.Password = vm.LocalContentPath = "changed";

                vm.ReadLanConfigurationFile(vm);
                Assert.Equal(new[] { "\\\\server\\content", "lan", "secret" }, new[] { vm.LocalContentPath, vm.UserName, vm.Password });

                File.WriteAllText(strFile, "{\"LocalContentPath\":\"x\",\"UserName\":\"y\"}");
                vm.ReadLanConfigurationFile(vm);
                Assert.Equal("lan", vm.UserName);
            }
            finally
            {
                path.SetValue(null, old);
                File.Delete(strFile);
            }
        }

        // Download progress kept per product; the product lists it is passed on to need WPF,
        // so it runs with neither list shown.
        [Fact]
        public void DownloadProgress_IsTheShareDownloaded_WithoutTheProductLists()
        {
            bool bOldExplore = ComponentVisibilityManager.Instance.ExploreViewVisibility;
            string strOldTab = Config.ExploreCurrentTab;
            ComponentVisibilityManager.Instance.ExploreViewVisibility = true;
            Config.ExploreCurrentTab = "none";
            try
            {
                DownloadInfo info = new DownloadInfo { Id = "1001" };
                info.DownloadedSize = 50;
                info.TotalSize = 200;
                Assert.Equal(25, info.DownLoadedPercentage);

                // A total not yet known changes nothing; a computed 100 is left to the completion.
                info.DownloadedSize = 80;
                info.TotalSize = 0;
                Assert.Equal(25, info.DownLoadedPercentage);
                info.DownloadedSize = 200;
                info.TotalSize = 200;
                Assert.Equal(25, info.DownLoadedPercentage);
            }
            finally
            {
                ComponentVisibilityManager.Instance.ExploreViewVisibility = bOldExplore;
                Config.ExploreCurrentTab = strOldTab;
            }
        }
    }
}
