using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using evranex.com.magic.config;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    // Config is static; its tests run one after another in this class.
    public class ConfigTests
    {
        private static void LoadTenantDomainConfig()
        {
            JArray serviceUrls = JArray.Parse("[{key:'auth-server',value:'127.0.0.1:5080/auth'},{key:'course-service',value:'127.0.0.1:5080/course'},{key:'assignment-service',value:'127.0.0.1:5080/assign'}]");
            JObject kea = JObject.Parse("{tenantName:'kea',tenantUrl:'http://127.0.0.1:5080/kea',tenantId:'7'}");
            // No content meta filters: that list lives in CommonUtil, not in Config.
            Config.UpdateTenantDomainConfigInfo("127.0.0.1:5080", "127.0.0.1:5080/s3", "ck", "lanlaria", "http://127.0.0.1:5080/nuclei", false, false,
                null, "127.0.0.1:5080/explore", "apitoken", kea, serviceUrls, "s3path", true, "lic", "00ff");
        }

        // Writes the settings file where Config reads it, runs the check and puts back what was there.
        private static void WithTenantUISettings(string strJson, Action check)
        {
            string path = Config.TenantUISettings;
            string before = File.Exists(path) ? File.ReadAllText(path) : null;
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, strJson);
            try { check(); }
            finally { if (before == null) File.Delete(path); else File.WriteAllText(path, before); }
        }

        [Fact]
        public void TenantDomainConfigLands()
        {
            LoadTenantDomainConfig();
            Assert.Equal("http://", Config.HttpStatus);
            Assert.Equal("http://127.0.0.1:5080/", Config.ServerURL);
            Assert.Equal(Config.ServerURL, Config.DomainURL);
            Assert.Equal("https://127.0.0.1:5080/s3/", Config.AssignmentsImageURL);
            Assert.Equal("lanlaria", Config.Tenant);
            Assert.Equal("ck", Config.ConsumerKey);
            Assert.Equal("http://127.0.0.1:5080/explore/", Config.ExploreServicePrimaryDomain);
            Assert.Equal("127.0.0.1:5080/auth/", Config.AuthServer);
            Assert.Equal("127.0.0.1:5080/course", Config.CoursePrimaryDomain);
            Assert.Equal("http://127.0.0.1:5080/kea", Config.KeaTenantUrl);
            Assert.StartsWith(Config.ServerURL, Config.GetTokenURL);
            Assert.StartsWith(Config.ExploreServicePrimaryDomain, Config.ExploreURL);
        }

        [Fact]
        public void ServiceAddressesFilledByTheirCallersAreWellFormed()
        {
            LoadTenantDomainConfig();
            string auth = Config.HttpStatus + Config.AuthServer;
            string[] urls = typeof(Config).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && (p.Name.Contains("URL") || p.Name.Contains("Url")))
                .Select(p => (string)p.GetValue(null))
                .Where(v => v != null && v.StartsWith("http")).Concat(new[]
                {
                    Config.KeyServer, Config.GetAssessmentAssignmentCount, Config.NotificationreadAllUnreadNotifications,
                    Config.DownloadPath.Replace("[DOWNLOADSERVERPATH]", "http://127.0.0.1:5080/content"),
                    auth + Config.JWTTokenURL, auth + Config.JWTValidateTokenURL, auth + Config.LocalizationURL,
                    auth + Config.GetAnnotationsPDFTronURL + "&productId=1", auth + Config.SyncAnnotationsPDFTronURL, auth + Config.PDFTronUserConfigURL,
                    Config.HttpStatus + Config.AssignmentV2CountURL, Config.HttpStatus + Config.AssignmentV2FeedbackURL,
                    Config.HttpStatus + Config.CoursePrimaryDomain + "/" + Config.CourseURL,
                    Config.KeaTenantUrl + "/" + Config.CourseDownloadURL, Config.KeaTenantUrl + "/" + Config.CourseLRSDetailsURL,
                    Config.DomainURL + Config.RedeemCodeURL
                }).ToArray();
            Assert.True(urls.Length > 60);
            foreach (string url in urls)
            {
                string filled = Regex.Replace(url, @"\[[^\]]*\]|\{[^}]*\}", "v1");
                Assert.True(Uri.IsWellFormedUriString(filled, UriKind.Absolute), filled);
            }
        }

        [Fact]
        public void TenantUISettingsLandAndAMissingKeyStopsTheRest()
        {
            string shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "resources", "TenantUISettings.json"));
            WithTenantUISettings(shipped, Config.InitializeValuesFromJson);
            Assert.Equal("LANLARIA Press", Config.CompanyName);
            Assert.Equal("lanlaria", Config.Tenant);
            Assert.Equal("LANLARIA Press", Config.CustomerName);

            WithTenantUISettings("{companyName:'C2',supportEmailId:'s2@example.org',tenantName:'t2',aboutUs:{Link:'http://a2'}}", Config.InitializeValuesFromJson);
            Assert.Equal("C2", Config.CompanyName);
            Assert.Equal("t2", Config.Tenant);
            // customerName is missing: it and everything after it keep their values.
            Assert.Equal("LANLARIA Press", Config.CustomerName);
            Assert.Equal("http://127.0.0.1:5080/static/about-us.html", Config.AboutUsUrl);
        }

        // The server addresses the sign-in brings are kept in the whitelist file, written the
        // first time too.
        [Fact]
        public void WhitelistFileIsWrittenOnTheFirstRun()
        {
            FieldInfo path = typeof(Config).GetField("_strWhiteListPath", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo folder = typeof(Config).GetField("_strUserResourcePath", BindingFlags.NonPublic | BindingFlags.Static);
            object oldPath = path.GetValue(null), oldFolder = folder.GetValue(null);
            string strFolder = Path.Combine(Path.GetTempPath(), "wl-" + Guid.NewGuid().ToString("N"));
            path.SetValue(null, Path.Combine(strFolder, "WhiteListURL.txt"));
            folder.SetValue(null, strFolder);
            try
            {
                ServiceManager manager = (ServiceManager)RuntimeHelpers.GetUninitializedObject(typeof(ServiceManager));
                manager.CreateUpdatedWhiteListURLFile(new WhiteListURLVO { tenantVersion = "1", schoolVersion = "2", urls = "http://127.0.0.1/" });

                Assert.Contains("http://127.0.0.1/", File.ReadAllText(Config.WhiteListPath));
            }
            finally
            {
                path.SetValue(null, oldPath);
                folder.SetValue(null, oldFolder);
                if (Directory.Exists(strFolder)) Directory.Delete(strFolder, true);
            }
        }
    }
}
