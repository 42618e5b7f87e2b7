using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using csecure.com.security;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vo;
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

        private static dynamic Rest(string strURL)
        {
            return Wait<object>(back => new AccessRestService(HttpRequestMethods.GET).StartTask(new AccessRestServiceVO { URL = strURL, ContentType = "application/json" }, back));
        }

        // The tenant domain config from the tenant's primary domain, through
        // ServiceManager.GetTenantDomainConfigInfo as the reader takes it; then learner1's sign-in
        // through ServiceManager.GetToken, its reply read as LoginVM reads it (code, then token).
        private static string SignIn(string strBase)
        {
            Config.DomainURL = strBase;
            dynamic tenant = Wait<object>(back => { Manager.OnTenantDomainConfigInfoReceived += (s, e) => back(e.Response); Manager.GetTenantDomainConfigInfo(null); });
            // No content meta filters: that list lives in CommonUtil (see ConfigTests).
            Config.UpdateTenantDomainConfigInfo((string)tenant.tenantPrimaryDomain, (string)tenant.homeWorkS3Path, (string)tenant.consumerKey, (string)tenant.tenatName, (string)tenant.nucleiDomain, (bool)tenant.httpsEnabled, false,
                null, (string)tenant.apiHostName, (string)tenant.apiAccessToken, tenant.keaTenantConfig, tenant.serviceUrls, (string)tenant.amzS3UrlPath, false, "", "");
            Assert.Equal(strBase, Config.ServerURL);

            dynamic signIn = Wait<object>(back => { Manager.OnGetTokenResponseReceived += (s, e) => back(e.Response); Manager.GetToken("learner1", "Learner#1"); });
            Assert.Equal("200", signIn.code.ToString());
            return signIn.token;
        }

        private static dynamic ProductDetail(string strId, string strToken)
        {
            return Rest(Config.ProductDetailURL.Replace("[productids]", strId).Replace("[tenant]", Config.Tenant).Replace("[USERNAME]", "learner1").Replace("[TOKEN]", strToken)).productdetail[0];
        }

        [Fact]
        public void SignInAndProductDetailsBelowServiceManagerThenDownloadUnzipAndDecrypt()
        {
            Process process = Loopback.StartServer(out string strBase, out string server);
            string dir = Path.Combine(Path.GetTempPath(), "e2e-" + Guid.NewGuid().ToString("N"));
            try
            {
                string strToken = SignIn(strBase);

                // GetProductData makes a Product, whose Visibility member needs WPF: its URL goes here
                // through AccessRestService, the download address through ServiceManager's own builder.
                dynamic detail = ProductDetail("1001", strToken);
                string strContentKey = detail.contentAesKey;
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
                Assert.False(File.Exists(zip));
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

        // The favourite request as ServiceManager writes it is JSON the server takes (its bool was
        // written True/False): the next product details carry the favourite.
        [Fact]
        public void AFavouriteMarkedThroughServiceManagerComesBackInTheProductDetails()
        {
            Process process = Loopback.StartServer(out string strBase, out _);
            try
            {
                string strToken = SignIn(strBase);
                dynamic reply = Wait<object>(back => { Manager.AddFavoriteResponseReceived += (s, e) => back(e.Response); Manager.AddUpdateFavoriteToProduct(1002, "FAVOURITE", true, "1767225600000", "learner1", Config.Tenant, strToken); });

                Assert.Equal(200, (int)reply.code);
                Assert.True((bool)ProductDetail("1002", strToken).favourite);
            }
            finally
            {
                process.Kill(true);
                process.WaitForExit(10000);
            }
        }

        // Two recordings deleted at once, one refused: each FileDeleter tells only its own outcome.
        [Fact]
        public void EachFileDeleterReportsItsOwnReply()
        {
            Process process = Loopback.StartServer(out string strBase, out _);
            FieldInfo instance = typeof(ServiceManager).GetField("_objInstance", BindingFlags.NonPublic | BindingFlags.Static);
            object old = instance.GetValue(null);
            instance.SetValue(null, Manager);
            try
            {
                string strURL = strBase + "services/productResource/delete.json?productId=1001&objectId=1&resourceType=1&token=";
                FileDeleter kept = new FileDeleter(strURL + SignIn(strBase), "1", "", "1", "", "1001");
                FileDeleter refused = new FileDeleter(strURL + "expired", "1", "", "1", "", "1001");
                var said = new System.Collections.Concurrent.ConcurrentQueue<string>();
                ManualResetEventSlim refusedDone = new ManualResetEventSlim();
                kept.DeleteComplete += (s, e) => said.Enqueue("kept done");
                kept.DeleteError += (s, e) => said.Enqueue("kept failed");
                refused.DeleteComplete += (s, e) => { said.Enqueue("refused done"); refusedDone.Set(); };
                refused.DeleteError += (s, e) => { said.Enqueue("refused failed"); refusedDone.Set(); };

                kept.DeleteFile();
                refused.DeleteFile();

                Assert.True(refusedDone.Wait(8000));
                Assert.True(SpinWait.SpinUntil(() => said.Contains("kept done"), 8000));
                Assert.Equal(new[] { "kept done", "refused failed" }, said.OrderBy(x => x));
            }
            finally
            {
                instance.SetValue(null, old);
                process.Kill(true);
                process.WaitForExit(10000);
            }
        }

        // Points the Config address strProperty at a loopback listener (strPath under it), runs
        // call, and hands back the body of the request that arrives, answered with a 500. For
        // requests whose content the stand-in doesn't check.
        private static async Task<string> RequestBody(string strProperty, string strPath, Action call)
        {
            string strPrefix = Loopback.FreeBaseUrl();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(strPrefix);
            listener.Start();
            PropertyInfo url = typeof(Config).GetProperty(strProperty);
            object old = url.GetValue(null);
            url.SetValue(null, strPrefix + strPath);
            try
            {
                Task<HttpListenerContext> got = listener.GetContextAsync();
                call();
                HttpListenerContext request = await got.WaitAsync(TimeSpan.FromSeconds(8));
                string strBody = new StreamReader(request.Request.InputStream).ReadToEnd();
                request.Response.StatusCode = 500;
                request.Response.Close();
                return strBody;
            }
            finally
            {
                url.SetValue(null, old);
                listener.Close();
            }
        }

        // With the LTI sign-in shown, a GG4L sign-in still sends its code, and a password sign-in
        // sends no LTI token.
        [Fact]
        public async Task ShowingTheLtiSignInKeepsTheOtherSignIns()
        {
            FieldInfo lti = typeof(Config).GetField("_bKnimbusLtiSSOLogInVisibility", BindingFlags.NonPublic | BindingFlags.Static);
            lti.SetValue(null, true);
            try
            {
                Assert.Contains("\"gg4lSo\": {\"code\":\"gg4l-code\"}", await RequestBody("GetTokenURL", "services/user/getToken.json", () => Manager.GetToken("", "", strGG4L: "gg4l-code")));
                Assert.DoesNotContain("appLinkSO", await RequestBody("GetTokenURL", "services/user/getToken.json", () => Manager.GetToken("learner1", "Learner#1")));
            }
            finally
            {
                lti.SetValue(null, false);
            }
        }

        // The library search sends the filters the user selected (the stand-in keeps no filter
        // rules).
        [Fact]
        public async Task TheLibrarySearchSendsTheSelectedFilters()
        {
            bool bOnline = Network.IsAvailable;
            Network.IsAvailable = true;
            try
            {
                string strBody = await RequestBody("ExploreURL", "api/explore/search?token=[TOKEN]",
                    () => Manager.GetExploreLibraryProducts(0, 10, "", "library", "all", "token", new[] { new UserFilter("grade", new[] { "3" }) }, "Title", "", true, "learner1"));

                Assert.Equal("grade", (string)Newtonsoft.Json.Linq.JObject.Parse(strBody)["userFilters"][0]["categoryid"]);
            }
            finally
            {
                Network.IsAvailable = bOnline;
            }
        }
    }
}
