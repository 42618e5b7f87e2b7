using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.view.PDFTron;
using evranex.com.magic.vo;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.utils;
using model.com.magic.model;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    // The jobs the server stand-in (stubs/Server) answers from its data and from what clients post,
    // through the reader's own ServiceManager calls, each reply read as its handler reads it.
    // learner1 is signed in once; Config statics are set, so this runs in the "Database" collection.
    [Collection("Database")]
    public class ServerStandInTests : IClassFixture<ServerStandInTests.SignedIn>
    {
        public sealed class SignedIn : IDisposable
        {
            public readonly string Token;
            public readonly string JWT;
            private readonly Process _process;

            // The stand-in from its own output folder on a free loopback port, the tenant config as
            // LoginVM takes it, the sign-in as GetToken sends it (CryptLib, which CommonUtil wraps)
            // and the JWT through ServiceManager.GetJWTToken.
            public SignedIn()
            {
                _process = Loopback.StartServer(out string strBase, out _);

                Config.DomainURL = strBase;
                dynamic tenant = Reply((m, back) => { m.OnTenantDomainConfigInfoReceived += (s, e) => back(e.Response); m.GetTenantDomainConfigInfo(null); });
                Config.UpdateTenantDomainConfigInfo((string)tenant.tenantPrimaryDomain, (string)tenant.homeWorkS3Path, (string)tenant.consumerKey, (string)tenant.tenatName, (string)tenant.nucleiDomain, (bool)tenant.httpsEnabled, false,
                    null, (string)tenant.apiHostName, (string)tenant.apiAccessToken, tenant.keaTenantConfig, tenant.serviceUrls, (string)tenant.amzS3UrlPath, (bool)tenant.autoAssignWithMeta, "", "");

                string strIV = CryptLib.GenerateRandomIV(16);
                string strKey = CryptLib.getHashSha256(strIV, 32);
                CryptLib lib = new CryptLib();
                Token = Post(Config.GetTokenURL, "{\"object\": {\"userName\":\"" + lib.encrypt("learner1", strKey, strIV) + "\",\"password\":\"" + lib.encrypt("Learner#1", strKey, strIV)
                    + "\",\"tenant\":\"" + Config.Tenant + "\",\"key\":\"" + strIV + "\",\"device\":\"" + Config.DeviceType + "\"}}").token;
                JWT = Reply((m, back) => { m.OnGetJWTTokenResponseReceived += (s, e) => back(e.Response); m.GetJWTToken("{\"userName\":\"learner1\",\"userGuid\":\"u-learner-0001\"}"); }).data.token;
            }

            public void Dispose()
            {
                _process.Kill(true);
                _process.WaitForExit(10000);
            }
        }

        private readonly SignedIn _user;

        public ServerStandInTests(SignedIn user)
        {
            _user = user;
        }

        // A ServiceManager call and the reply its event or callback hands on.
        private static dynamic Reply(Action<ServiceManager, Action<dynamic>> call)
        {
            dynamic reply = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            call((ServiceManager)RuntimeHelpers.GetUninitializedObject(typeof(ServiceManager)), r => { reply = r; done.Set(); });
            Assert.True(done.Wait(8000));
            return reply;
        }

        private static dynamic Post(string strURL, string strBody)
        {
            return Reply((m, back) => new AccessRestService(HttpRequestMethods.POST).StartTask(new AccessRestServiceVO { URL = strURL, Params = strBody, ContentType = "application/json" }, back));
        }

        private static string Get(string strURL)
        {
            using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
            {
                try { return http.GetStringAsync(strURL).Result; } catch (Exception) { return null; }
            }
        }

        // DownloadFileAsyncExtended and Unzip, as the nuclei updater and the language download run them.
        private static string Download(string strURL, string strFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strFile));
            FileDownloadCompletedEventArgs downloaded = Reply((m, back) =>
            {
                DownloadFileAsyncExtended client = new DownloadFileAsyncExtended();
                client.DownloadCompleted += (s, e) => back(e);
                client.DowloadFileAsync(strURL, strFile, new DownloadParams { Path = strFile }, false, true);
            });
            Assert.Null(downloaded.ErrorMessage);
            return strFile;
        }

        // AssessmentManager and AssignmentsVM read the counts; the notification's feedback opens the
        // assignment with the first detail's homeworkStatus.
        [Fact]
        public void PendingCountsAndAssignmentFeedbackComeFromTheUsersAssignments()
        {
            dynamic counts = Reply((m, back) => { m.GetAssessmentAssignmentCountResponseReceived += (s, e) => back(e.Response); m.GetAssessmentAssignmentCount(_user.Token); });
            Assert.Equal(2, Convert.ToInt32(counts.pendingAssignmentCount.ToString()));
            Assert.Equal(1, Convert.ToInt32(counts.pendingAssessmentCount.ToString()));
            dynamic v2 = Reply((m, back) => { m.GetAssignmentV2CountResponseReceived += (s, e) => back(e.Response); m.GetAssignmentV2Count("learner1", Config.Tenant, _user.JWT); });
            Assert.Equal(2, Convert.ToInt32(v2.pendingCount));

            dynamic feedback = Reply((m, back) => { m.OnAssignmentV1FeedbackResponseReceived += (s, e) => back(e.Response); m.GetAssignmentV1Feedback(_user.Token, Config.Tenant, _user.JWT, "A-201"); });
            Assert.True(feedback.code == "200");
            Assert.Equal("evaluated", feedback.assignmentDetailVOList[0].homeworkStatus.ToString());
            dynamic unknown = Reply((m, back) => { m.OnAssignmentV2FeedbackResponseReceived += (s, e) => back(e.Response); m.GetAssignmentV2Feedback("learner1", Config.Tenant, _user.JWT, "A-999"); });
            Assert.False(unknown.code == "200");
        }

        // Feedback of an assessment not started answers errorCode 2, on which AssessmentManager saves
        // its order; the status saved is what the next feedback gives.
        [Fact]
        public void AnAssessmentsSavedOrderIsTheStatusItsNextFeedbackGives()
        {
            Func<dynamic> feedback = () => Reply((m, back) => { m.OnAssessmentV2FeedbackResponseReceived += (s, e) => back(e.Response); m.GetAssessmentV2Feedback(_user.JWT, "S-301", "u-learner-0001"); });
            dynamic first = feedback();
            Assert.True(first.errorCode == "2");
            dynamic saved = Reply((m, back) => { m.OnSaveAssessmentOrderForUserResponseReceived += (s, e) => back(e.Response); m.SaveAssessmentOrderForUser(_user.Token, "S-301", "learner1"); });
            Assert.True(saved.code == "200");
            dynamic next = feedback();
            Assert.True(next.code == "200");
            Assert.Equal("IN_PROGRESS", next.status.ToString());
            Assert.Equal("Tides Quiz", next.title.ToString());
            Assert.Equal("S-301", next.assignmentId.ToString());
        }

        // A time-spent statement as StatementGenerator writes it and annotations synced through
        // UpdateProductDataOnServer make the read status and counts BookInfoViewModel shows.
        [Fact]
        public void ReadStatusAndCountsComeFromTheStatementsAndAnnotationsPosted()
        {
            Post(Config.AnalyticsURL.Replace("[TOKEN]", _user.Token), "{\"id\":\"st-1\",\"verb\":{\"id\":\"http://www.analytics-vendor.example/mAnalytics/verbs/read\"},\"object\":{\"id\":\"http://www.analytics-vendor.example/mAnalytics/books/1002\","
                + "\"definition\":{\"extensions\":{\"http://www.analytics-vendor.example/mAnalytics/timeSpent\":\"95\"}}}}");
            Reply((m, back) => { m.UpdateProductDataResponseRecieved += (s, e) => back(e.Response); m.UpdateProductDataOnServer("[{\"transactionId\":\"tr-1\",\"content_id\":\"1002\",\"object_id\":\"1\",\"type_id\":1,\"type\":\"highlight\"},"
                + "{\"transactionId\":\"tr-2\",\"content_id\":\"1002\",\"object_id\":\"1\",\"type_id\":2,\"type\":\"stickynote\"}]", _user.Token, Config.Tenant, null); });

            Func<string, string> url = strTemplate => strTemplate.Replace("[USER_NAME]", "learner1").Replace("[PRODUCT_ID]", "1002").Replace("[CONSUMER_KEY]", Config.ConsumerKey).Replace("[TOKEN]", _user.Token);
            dynamic status = Reply((m, back) => { m.OnAnalyticsBookReadStatusReceived += (s, e) => back(e.Response); m.GetAnalyticsBookReadStatusFromServer(url(Config.AnalyticsBookReadStatusURL)); });
            Assert.Equal(200, (int)status.status.code);
            Assert.Equal(1, (int)status.data.productInfo[0].totalpagesread);
            Assert.Equal(1, (int)status.data.productInfo[0].totalpages);
            Assert.Equal(100m, (decimal)status.data.productInfo[0].percentcompletion);
            Assert.Equal(95, (int)status.data.productInfo[0].timespentonpages);
            dynamic details = Reply((m, back) => { m.OnAnalyticsDetailsReceived += (s, e) => back(e.Response); m.GetAnalyticsDetailsFromServer(url(Config.AnalyticsDetailsURL)); });
            Assert.Equal(1, (int)details.data[0].productInfo.highlightcount);
            Assert.Equal(1, (int)details.data[0].productInfo.stickynotecount);
        }

        // NucleiBundleVM downloads each module from NucleiServerURL + path, unzips it and later
        // compares the version.json inside with the info's version.
        [Fact]
        public void TheNucleiModuleDownloadsAndUnzipsWithTheVersionItsInfoGives()
        {
            dynamic module = Reply((m, back) => m.GetNucleiInfoFromServer(back)).module[0];
            string dir = Path.Combine(Path.GetTempPath(), "nuclei-" + Guid.NewGuid().ToString("N"));
            string strName = module.name;
            try
            {
                string zip = Download(Config.NucleiServerURL + module.path, Path.Combine(dir, strName + ".zip"));
                Assert.True(Reply((m, back) => new Unzip().StartTask(new UnzipTaskVO { ZipFilePath = zip, UnzipPath = Path.Combine(dir, strName), DeleteZipAfterExtraction = true }, () => back(true))));
                dynamic version = JsonConvert.DeserializeObject(File.ReadAllText(Path.Combine(dir, strName, "version.json")));
                Assert.Equal(module.version.ToString(), version.version.ToString());
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        // PssViewModel saves the partner credentials as OnSave writes them and reads them back with
        // the tool's name and type, which pick its popup.
        [Fact]
        public void PartnerCredentialsSavedComeBackWithTheToolsNameAndType()
        {
            dynamic saved = Reply((m, back) => m.SavePssUserNamePassword(Config.SavePssUrl, "{data:{providerUserPassword:\"Tide#1\",providerUserName:\"lena@tides\",toolId:\"T-1\",token:\"" + _user.Token + "\"}}", back));
            Assert.Equal(200, (int)saved.externalToolValueServiceRes.code);
            dynamic user = Reply((m, back) => m.GetuserProviderInfo(Config.GetPssURL.Replace("[TOOLID]", "T-1").Replace("[TOKEN]", _user.Token), back)).externalToolValueServiceRes;
            Assert.Equal("lena@tides", user.thirdPartyUserInfoVO.providerUserName.Value.ToString());
            Assert.Equal("pss", user.thirdPartyUserInfoVO.toolType.Value.ToString());
            Assert.Equal("Tide Study Space", user.thirdPartyUserInfoVO.toolName.Value.ToString());
        }

        // LibrarySection downloads the file the localization reply names; the language popup offers
        // its languages.
        [Fact]
        public void LocalizationOffersSpanishBesideEnglish()
        {
            dynamic reply = Reply((m, back) => { m.OnLozalizationResponseReceived += (s, e) => back(e.Response); m.GetLocalization(_user.JWT, "7"); });
            string dir = Path.Combine(Path.GetTempPath(), "localization-" + Guid.NewGuid().ToString("N"));
            try
            {
                string file = Download(Convert.ToString(reply.data[0].resourcePath.Value), Path.Combine(dir, "localization.json"));
                Assert.Equal(new[] { "en", "es" }, JsonConvert.DeserializeObject<LocalizationData>(File.ReadAllText(file)).Language);
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        // MobyReadManager navigates to the launch URL when MobyRead is enabled.
        [Fact]
        public void MobyReadIsEnabledWithALaunchPageItServes()
        {
            dynamic reply = Reply((m, back) => { m.OnMobyReadResponseReceived += (s, e) => back(e.Response); m.GetMobyReadDetails(_user.Token); });
            Assert.True((bool)reply.mobyRead.mobyReadEnabled);
            Assert.Contains("Stands in for", Get((string)reply.mobyRead.mobyReadLaunchURL));
        }

        // ReaderConfig keeps a 200 reply as the LRS configuration content posts its statements with.
        [Fact]
        public void LrsDetailsPointAtThisServerWithTheUsersCredentials()
        {
            dynamic lrs = Reply((m, back) => m.FetchLRSDetailsJSON(_user.Token, back));
            Assert.Equal(200, (int)lrs.code.Value);
            Assert.StartsWith(Config.ServerURL, (string)lrs.endpoint);
            Assert.Equal("learner1", (string)lrs.username);
        }

        // PDFTronView turns on each feature whose property name the list gives.
        [Fact]
        public void PdfTronFeaturesNameTheViewersFeatures()
        {
            dynamic reply = Reply((m, back) => { m.OnPDFTronFeaturesResponseReceived += (s, e) => back(e.Response); m.GetPDFTronFeatures(Config.KeaTenantID); });
            string[] features = reply.enabledElements.ToObject<string[]>();
            Assert.NotEmpty(features);
            Assert.Subset(typeof(PDFTronFeatures).GetProperties().Select(p => p.Name).ToHashSet(), features.ToHashSet());
        }

        // The platform's pages (homework, account, admin, dashboards), sign-up, the LTI tool and
        // partner-tool launches, and the pages TenantUISettings.json points at.
        [Fact]
        public void ThePagesTheReaderOpensAnswer()
        {
            foreach (string strURL in new[]
            {
                Config.PlatformLoginURL.Replace("[TOKEN]", _user.Token), Config.ServerURL + "register.htm",
                Config.LTIToolURL.Replace("[PRODUCT_ID]", "1008").Replace("[TOKEN]", _user.Token), Config.ExternalURL.Replace("[TOKEN]", _user.Token).Replace("[PRODUCT_ID]", "1006"),
                Config.ServerURL + "static/about-us.html", Config.ServerURL + "static/privacy-policy.html", Config.ServerURL + "static/terms-of-use.html", Config.ServerURL + "static/copyright.html"
            })
            {
                Assert.Contains("Stands in for", Get(strURL));
            }
        }
    }
}
