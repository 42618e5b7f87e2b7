using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using csecure.com.security;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using model.com.magic.model;
using Xunit;

namespace Program.Tests
{
    // The reader's own calls against the server stand-in (stubs/Server). Config statics are set,
    // so this runs in the "Database" collection, after the parallel tests (ConfigTests sets them too).
    [Collection("Database")]
    public class ServerJobTests
    {
        private static readonly ServiceManager Manager = (ServiceManager)RuntimeHelpers.GetUninitializedObject(typeof(ServiceManager));

        private static T Wait<T>(Action<Action<T>> start)
        {
            T result = default(T);
            ManualResetEventSlim done = new ManualResetEventSlim();
            start(r => { result = r; done.Set(); });
            // Five steps of 8 s and a 20 s start: one minute at most.
            Assert.True(done.Wait(8000));
            return result;
        }

        private static dynamic Rest(HttpRequestMethods method, string strURL, string strParams = null)
        {
            return Wait<object>(back => new AccessRestService(method).StartTask(new AccessRestServiceVO { URL = strURL, Params = strParams, ContentType = "application/json" }, back));
        }

        // ServiceManager.GetToken builds its keys and ciphers through CommonUtil, whose type needs WPF:
        // the same request goes here with CryptLib (what CommonUtil wraps) through AccessRestService.
        // The tenant domain config goes through ServiceManager.GetTenantDomainConfigInfo itself.
        [Fact]
        public void SignInAndProductDetailsBelowServiceManagerThenDownloadUnzipAndDecrypt()
        {
            Process process = Loopback.StartServer(out string strBase, out string server);
            string dir = Path.Combine(Path.GetTempPath(), "e2e-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The tenant domain config from the tenant's primary domain, as the reader takes it.
                Config.DomainURL = strBase;
                dynamic tenant = Wait<object>(back => { Manager.OnTenantDomainConfigInfoReceived += (s, e) => back(e.Response); Manager.GetTenantDomainConfigInfo(null); });
                // No content meta filters: that list lives in CommonUtil (see ConfigTests).
                Config.UpdateTenantDomainConfigInfo((string)tenant.tenantPrimaryDomain, (string)tenant.homeWorkS3Path, (string)tenant.consumerKey, (string)tenant.tenatName, (string)tenant.nucleiDomain, (bool)tenant.httpsEnabled, false,
                    null, (string)tenant.apiHostName, (string)tenant.apiAccessToken, tenant.keaTenantConfig, tenant.serviceUrls, (string)tenant.amzS3UrlPath, false, "", "");
                Assert.Equal(strBase, Config.ServerURL);

                string strIV = CryptLib.GenerateRandomIV(16);
                string strKey = CryptLib.getHashSha256(strIV, 32);
                CryptLib lib = new CryptLib();
                dynamic signIn = Rest(HttpRequestMethods.POST, Config.GetTokenURL, "{\"object\": {\"userName\":\"" + lib.encrypt("learner1", strKey, strIV) + "\",\"password\":\"" + lib.encrypt("Learner#1", strKey, strIV)
                    + "\",\"tenant\":\"" + Config.Tenant + "\",\"key\":\"" + strIV + "\",\"device\":\"" + Config.DeviceType + "\"}}");
                Assert.Equal(200, (int)signIn.code);
                string strToken = signIn.token;

                // GetProductData makes a Product, whose Visibility member needs WPF: its URL goes here
                // through AccessRestService, the download address through ServiceManager's own builder.
                dynamic detail = Rest(HttpRequestMethods.GET, Config.ProductDetailURL.Replace("[productids]", "1001").Replace("[tenant]", Config.Tenant).Replace("[USERNAME]", "learner1").Replace("[TOKEN]", strToken)).productdetail[0];
                Assert.Equal("The Lantern Keeper", (string)detail.title);
                string strContentKey = detail.contentAesKey;
                Assert.Equal("ck-1001-lantern-keeper-7f3a", strContentKey);
                string strPath = (string)typeof(ServiceManager).GetMethod("CreateProductDownloadPath", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Manager, new object[] { "1001", Network.MACAddress, (string)detail.downloadPath, Config.AppID, Config.DeviceType, Config.Tenant, Config.DownloadPath });

                // [TOKEN] of the download address takes the sign-in token (the server asks for it).
                string zip = Path.Combine(dir, "1001.zip");
                Directory.CreateDirectory(dir);
                FileDownloadCompletedEventArgs downloaded = Wait<FileDownloadCompletedEventArgs>(back =>
                {
                    DownloadFileAsyncExtended client = new DownloadFileAsyncExtended();
                    client.DownloadCompleted += (s, e) => back(e);
                    client.DowloadFileAsync(strPath.Replace("[TOKEN]", strToken), zip, new DownloadParams { Path = zip }, false, true);
                });
                Assert.Null(downloaded.ErrorMessage);

                Assert.True(Wait<bool>(back => new Unzip().StartTask(new UnzipTaskVO { ZipFilePath = zip, UnzipPath = dir, DeleteZipAfterExtraction = true }, () => back(true))));
                string plain = Path.Combine(dir, "index.html");
                new SecurityManager(SecurityType.REPOSITORY).DeccryptFile(Path.Combine(dir, "1001", "index.html"), plain, strContentKey);
                Assert.Equal(File.ReadAllBytes(Path.Combine(server, "data", "content", "1001", "index.html")), File.ReadAllBytes(plain));
            }
            finally
            {
                process.Kill(true);
                process.WaitForExit(10000);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
