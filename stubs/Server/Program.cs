// Stands in for the publisher's REST server, which the reader cannot reach here. It serves the paths
// Config composes (ServerURL, AuthServer, CoursePrimaryDomain, KeaTenantUrl, the explore and nuclei
// hosts: all point back at this one host) with the replies the reader reads. The licence parts
// always refuse. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
WebApplication app = builder.Build();
Store store = new Store();
SemaphoreSlim gate = new SemaphoreSlim(1);

// One request at a time, so the in-memory state needs no further locking.
app.Use(async (c, next) =>
{
    await gate.WaitAsync();
    try
    {
        // DomainURL ends with "/" and some paths start with one: "//api/..." reaches "/api/...".
        c.Request.Path = new PathString(Regex.Replace(c.Request.Path.Value, "/{2,}", "/"));
        await next();
    }
    finally
    {
        gate.Release();
    }
});
app.UseRouting();
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(store.Dir, "static")), RequestPath = "/static" });

IResult Json(object o, int iStatus = 200) => Results.Content(JsonConvert.SerializeObject(o), "application/json", null, iStatus);
IResult Denied() => Json(new { code = 10000, diagMessage = "Token not valid" }, 401);
// Calls that carry a token (query, header or body) are answered only for a token this server issued.
IResult Auth(string strToken, Func<JObject, IResult> reply) => store.User(strToken) is JObject user ? reply(user) : Denied();
string Q(HttpContext c, string strName) => c.Request.Query[strName];
string Host(HttpContext c) => c.Request.Host.Value;
string Header(HttpContext c, string strName) => c.Request.Headers[strName];
async Task<JToken> Body(HttpContext c) => Store.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync());
JToken Tenant(HttpContext c) => store.Data("tenant.json", Host(c));
JToken AppConfig() => store.Data("appConfig.json", "");
JObject UserData(JObject u) => new JObject { ["userLanguages"] = u["languages"], ["userGrade"] = u["grades"], ["userSubjects"] = u["subjects"] };
JArray Ids(string strIds) => new JArray(strIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())));
string DecryptOrNull(JToken cipher, JToken iv)
{
    try
    {
        return Crypt.DecryptSignIn((string)cipher, (string)iv);
    }
    catch (Exception)
    {
        return null;
    }
}
// A version of data/ is newer than the one asked about, or none was asked about (such as "0").
bool Newer(string strData, string strAsked) => !Version.TryParse(strAsked, out Version asked) || Version.Parse(strData) > asked;
object KeaTokens(JObject u) => new { accessToken = store.Issue(u, "kea-"), refreshToken = store.Issue(u, "ref-") };
// Teacher hotspots show for a user who has a list of users whose hotspots they see.
object Hotspots(JObject u) => new { teacherHotspotVisibility = u["hotspotUsers"] != null, hotspotUserList = u["hotspotUsers"] ?? new JArray() };
// The user's assignments or assessments (assignments.json); an assessment's status is the one the
// user's saved order gave it, else its own (none: not started).
IEnumerable<JToken> Assignments(JObject u, string strType) => store.Data("assignments.json", "").Where(a => (string)a["userName"] == (string)u["userName"] && (string)a["type"] == strType);
JToken Assignment(JObject u, string strType, string strId) => Assignments(u, strType).FirstOrDefault(a => (string)a["assignmentId"] == strId);
string AssessmentStatus(JObject u, JToken a) => store.State(u).AssessmentOrders.GetValueOrDefault((string)a["assignmentId"]) ?? (string)a["status"];
int PendingAssignments(JObject u) => Assignments(u, "assignment").Count(a => (string)a["homeworkStatus"] is "assigned" or "draft");
int PendingAssessments(JObject u) => Assignments(u, "assessment").Count(a => AssessmentStatus(u, a) is null or "NEW" or "IN_PROGRESS");
IResult AssignmentFeedback(JObject u, string strId) => Assignment(u, "assignment", strId) is JToken a
    ? Json(new { code = "200", assignmentDetailVOList = new[] { a } })
    : Json(new { code = "404", diagMessage = "No such assignment" });
// An assessment's status as AssessmentManager and the course view read it.
IResult AssessmentReply(JToken a, string strStatus) => Json(new { code = "200", assignmentId = a["assignmentId"], status = strStatus, title = a["title"], assessmentSummaryPageV2 = false });
JToken Tool(HttpContext c, string strId) => Tenant(c)["externalTools"].FirstOrDefault(t => (string)t["toolId"] == strId);
JToken Product(HttpContext c, JObject u) => store.Products(u, Host(c), new[] { Q(c, "productId") }).FirstOrDefault();
IEnumerable<JToken> ProductAnnotations(JObject u, string strId) => store.State(u).Annotations.Values.Where(a => (string)a["content_id"] == strId);
// LRS details: this server's statements resource, with the user's name and a key of theirs.
IResult Lrs(HttpContext c, JObject u) => Json(new { code = 200, endpoint = "http://" + Host(c) + "/lrs/", username = u["userName"], password = store.Issue(u, "lrs-") });
// A plain page saying at its top what it stands in for; the values are HTML-encoded.
IResult Page(string strStandsFor, string strTitle, params string[] lines) => Results.Content("<!-- Stand-in page of the publisher's server: " + strStandsFor + ". -->\n<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>"
    + WebUtility.HtmlEncode(strTitle) + "</title></head>\n<body><p>Stands in for " + strStandsFor + ".</p><h1>" + WebUtility.HtmlEncode(strTitle) + "</h1>"
    + string.Concat(lines.Select(l => "<p>" + WebUtility.HtmlEncode(l) + "</p>")) + "</body></html>\n", "text/html");
// The school sign-in page (SAML), with a message above its form.
IResult SamlPage(string strMessage, int iStatus = 200) => Results.Content("<!-- Stand-in page of a school's identity provider (SAML). -->\n<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>School sign-in</title></head>\n"
    + "<body><p>Stands in for a school's identity provider (SAML).</p><h1>School sign-in</h1><p>" + strMessage + "</p><form method=\"post\"><p><label>User name <input name=\"username\"></label></p>"
    + "<p><label>Password <input name=\"password\" type=\"password\"></label></p><p><button type=\"submit\">Sign in</button></p></form></body></html>\n", "text/html", null, iStatus);
// The user's notifications: a notification with a userName goes to that user only.
IEnumerable<JToken> Notifications(JObject u, string strHost) => store.Data("notifications.json", strHost).Where(n => n["userName"] == null || (string)n["userName"] == (string)u["userName"]);
// The user's recordings of a product, of one resource type (1 own, 2 teacher submission).
IResult Audio(JObject u, HttpContext c, string strType) => Json(new
{
    audio = new
    {
        code = 200,
        diagMessage = "Success",
        pageLevelResponseSOList = store.Recordings
            .Where(r => (string)r["userName"] == (string)u["userName"] && (string)r["productId"] == Q(c, "productId") && (string)r["resourceType"] == strType)
            .Select(r => new
            {
                audioPath = "http://" + Host(c) + "/services/productResource/file/" + r["file"],
                checksum = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(store.Files[(string)r["file"]])).ToLower(),
                object_id = r["objectId"], page_title = r["pageTitle"], product_id = r["productId"], userName = r["userName"], hotspotId = r["hotspotId"], status = r["status"]
            })
    }
});
// A zip of the store by its name (a product's content, a theme, a reader engine, a nuclei module); 404 for one it doesn't hold.
IResult Zip(Dictionary<string, byte[]> zips, string strName) => zips.TryGetValue(strName ?? "", out byte[] zip) ? Results.File(zip, "application/zip", strName + ".zip", enableRangeProcessing: true) : Results.NotFound();

// Tenant domain config, by appId or by company name.
app.MapGet("/services/configuration/getDeviceConfigInfo.json", (HttpContext c) =>
{
    JToken tenant = Tenant(c);
    string strCompany = Q(c, "companyName");
    bool bKnown = strCompany == null || string.Equals(strCompany, (string)tenant["companyName"], StringComparison.OrdinalIgnoreCase) || string.Equals(strCompany, (string)tenant["tenatName"], StringComparison.OrdinalIgnoreCase);
    return bKnown ? Json(tenant) : Json(new { code = 3505, diagMessage = "Company not found" });
});
// Tenant module config; configDeviceJson goes as a string of JSON.
app.MapGet("/services/configuration/getDeviceConfigAppInfo.json", () =>
{
    JToken config = AppConfig();
    return Json(new { code = 200, gdprEnabled = config["gdprEnabled"], ignore781and783 = config["ignore781and783"], configDeviceJson = config["configDeviceJson"].ToString(Formatting.None) });
});
// The Campion sign-in's first check: a user of users.json signs in here with the password form
// (3); any other name is not found (2).
app.MapGet("/api/campionsso/security/usercheck.json", (HttpContext c) => store.FindUser(Q(c, "username")) != null
    ? Json(new { Code = 3, diagMessage = "Sign in with your password" }) : Json(new { Code = 2, diagMessage = "User not found" }));
// Sign-in; user name and password as GetToken encrypts them, the IV sent as "key"; or, from a
// school's sign-in (SAML), the plain user name with the code the sign-in page issued to that user.
app.MapPost("/services/user/getToken.json", async (HttpContext c) =>
{
    JToken o = (await Body(c))["object"];
    string strCode = (string)o?["samlSO"]?["code"];
    JObject user = strCode == null ? store.FindUser(DecryptOrNull(o?["userName"], o?["key"]))
        : strCode.StartsWith("saml-") && store.User(strCode) is JObject named && (string)named["userName"] == (string)o["userName"] ? named : null;
    if (user == null)
    {
        return Json(new { code = 3003, diagMessage = "User name not found" });
    }
    if (strCode == null && DecryptOrNull(o["password"], o["key"]) != (string)user["password"])
    {
        return Json(new { code = 3004, diagMessage = "Password is not correct" });
    }
    return Json(new
    {
        code = 200,
        token = store.Issue(user, "tok-"),
        keaTokenVO = KeaTokens(user),
        userdetail = new
        {
            firstName = user["firstName"], lastName = user["lastName"], title = user["title"], guid = user["guid"], tenantId = user["tenantId"],
            otherSystemUserId = user["otherSystemUserId"], otherSystemUserRole = user["otherSystemUserRole"], type = user["type"],
            userName = user["userName"], id = user["id"], userAttribute = new { deviceViewName = user["deviceViewName"] }
        },
        hotspotDetails = Hotspots(user)
    });
});
// Anything but 200 makes the reader sign in again.
app.MapGet("/services/user/validateToken.json", (HttpContext c) => store.User(Q(c, "token")) is JObject user
    ? Json(new { code = 200, keaTokenVO = KeaTokens(user), hotspotDetails = Hotspots(user) })
    : Json(new { code = 10000, diagMessage = "Session expired" }));
// JWT for the user named in the body; an empty data means "not valid".
app.MapPost("/api/jwt/token", async (HttpContext c) =>
{
    JToken b = await Body(c);
    JObject user = store.FindUser((string)b["userName"]);
    return user != null && (string)user["guid"] == (string)b["userGuid"]
        ? Json(new { code = 200, data = new { token = store.Issue(user, "jwt-") } })
        : Json(new { code = 401, diagMessage = "Unknown user" });
});
app.MapGet("/api/jwt/validate", (HttpContext c) => Json(new { code = 200, data = store.User(Q(c, "token")) is JObject user ? (object)new { userName = user["userName"] } : "" }));
// The tenant's localization file (English and Spanish), served at /static/.
app.MapGet("/api/localization", (HttpContext c) => Auth(Header(c, "Authorization"), u => Json(new { code = 200, data = new[] { Tenant(c)["localization"] } })));
app.MapGet("/services/user/forgotPassword.json", (HttpContext c) => Json(new { userAccSrvRes = new { code = store.FindUser(Q(c, "userName")) != null ? 200 : 705 } }));
// The menu links of the user's type (tenant.json's userTypeLinks).
app.MapGet("/services/user/getExternalLinks.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    userTypeUrlLinkSrvRes = new { code = 200, menuNameAndUrl = Tenant(c)["userTypeLinks"][(string)u["type"]] ?? new JArray() }
})));
// The master key is this server's own data key; 7004 for another tenant or app.
app.MapGet("/services/security/getMasterKey.json", (HttpContext c) =>
{
    JToken tenant = Tenant(c);
    return Q(c, "tenant") == (string)tenant["tenatName"] && Q(c, "appId") == (string)tenant["appId"]
        ? Json(new { code = 200, publicKey = (string)store.Data("security.json", "")["masterKey"] })
        : Json(new { code = 7004, diagMessage = "No key" });
});
// Version 1 of the white list holds this host.
app.MapGet("/services/configuration/getWhiteListUrls.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    data = new { code = 200, changed = Q(c, "tenantVersion") != "1" || Q(c, "schoolVersion") != "1", tenantVersion = "1", schoolVersion = "1" },
    urlDetail = new { data = c.Request.Host.Host }
})));

// Product activation always refuses (779: licence suspended / product not available).
app.MapPost("/services/licensing/activateProducts.json", () => Json(new { licensingSrvRes = new { code = 779, diagMessage = "The stand-in server grants no licences" } }));
// Details of known products.
app.MapGet("/services/product/getProductDetails.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { code = 200, productdetail = store.Products(u, Host(c), (Q(c, "productIds") ?? "").Split(',')) })));
// The user's own uploads (products.json's uploads they created).
app.MapGet("/services/product/getMyResources.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    productLibraryServResponse = new { code = 200, products = store.Data("products.json", Host(c))["uploads"].Where(p => (string)p["createdBy"] == (string)u["userName"]) }
})));
// The library list holds only the products asked for by id; no licence adds any.
app.MapPost("/services/product/filterProductList.json", async (HttpContext c) =>
{
    JToken ids = (await Body(c))["object"]?["productIds"];
    return Auth(Q(c, "token"), u =>
    {
        JArray products = ids == null ? new JArray() : store.Products(u, Host(c), ids.Select(i => (string)i));
        return Json(new { response = new { code = 200, totalRecord = products.Count, productdetail = products } });
    });
});
// Explore search over the catalogue (the "library" tab without ids lists nothing).
app.MapPost("/api/explore/search", async (HttpContext c) =>
{
    JToken b = await Body(c);
    if (Q(c, "token") != (string)Tenant(c)["apiAccessToken"])
    {
        return Denied();
    }
    return Auth((string)b["userToken"], u =>
    {
        JArray ids = b["productIds"] as JArray;
        IEnumerable<JToken> found = ids != null && ids.Count > 0 ? store.Products(u, Host(c), ids.Select(i => (string)i))
            : (string)b["searchTab"] == "library" ? new JArray()
            : store.Products(u, Host(c), null).Where(p => ((string)p["title"]).Contains((string)b["searchText"] ?? "", StringComparison.OrdinalIgnoreCase));
        int iLimit = (int?)b["limit"] ?? 0;
        IEnumerable<JToken> page = found.Skip((int?)b["offset"] ?? 0);
        return Json(new { response = new { responseCode = 200 }, data = iLimit > 0 ? page.Take(iLimit) : page, totalCount = found.Count() });
    });
});
// The user's favourites (nothing is assigned here).
app.MapPost("/api/explore/favouriteOrAssigned", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth((string)b["userToken"], u => Json(new { response = new { responseCode = 200, data = store.State(u).Favourites } }));
});
// The user's explore filters.
app.MapGet("/api/explore/userFilter", (HttpContext c) => Auth(Q(c, "userToken"), u => Json(new { code = 200, data = store.State(u).UserFilters })));
app.MapPost("/api/explore/saveUserFilter", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth((string)b["userToken"], u =>
    {
        store.State(u).UserFilters = b["userFilters"];
        return Json(new { code = 200 });
    });
});
app.MapGet("/services/product/getContentFilters.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { userAccSrvRes = new { code = 200, contentFilter = store.Data("products.json", "")["contentFilter"] } })));
// Persistent filters.
app.MapGet("/services/product/getPersistentFilter.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { code = 200, data = store.State(u).PersistentFilters })));
app.MapPost("/services/product/savePersistentFilter.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        store.State(u).PersistentFilters = b["userFilters"];
        return Json(new { code = 200 });
    });
});
// Favourites.
app.MapPost("/services/product/addUpdateFavourite.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        foreach (JToken activity in b["object"]["userProductActivities"].Where(a => string.Equals((string)a["action"], "FAVOURITE", StringComparison.OrdinalIgnoreCase)))
        {
            if ((bool)activity["actionValue"])
            {
                store.State(u).Favourites.Add((string)activity["productId"]);
            }
            else
            {
                store.State(u).Favourites.Remove((string)activity["productId"]);
            }
        }
        return Json(new { code = 200 });
    });
});
app.MapPost("/services/product/removeFavourite.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        store.State(u).Favourites.Remove((string)b["object"]["productId"]);
        return Json(new { code = 200 });
    });
});

// Product zips (token in the query), course artifacts, the reader themes of data/themes.
app.MapGet("/services/download/product", (HttpContext c) => Auth(Q(c, "token"), u => Zip(store.Zips, Q(c, "productId"))));
app.MapGet("/api/course/artifact/{id}/download", (string id) => Zip(store.Zips, id));
app.MapGet("/services/reader/downloadTheme.json", (HttpContext c) => Zip(store.Themes, Q(c, "readerThemeId")));
app.MapPost("/services/download/updateStatus.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth((string)b["object"]?["token"], u => Json(new { code = 200 }));
});
// Recordings (product resources).
app.MapGet("/services/productResource/getResources.json", (HttpContext c) => Auth(Q(c, "token"), u => Audio(u, c, "1")));
app.MapGet("/services/productResource/getTeacherSubmissions.json", (HttpContext c) => Auth(Q(c, "token"), u => Audio(u, c, "2")));
app.MapGet("/services/productResource/file/{name}", (string name) => store.Files.ContainsKey(name) ? Results.File(store.Files[name], "audio/x-wav") : Results.NotFound());
foreach (string strUpload in new[] { "/services/productResource/upload.json", "/services/productResource/uploadTeacherSubmission.json" })
{
    app.MapPost(strUpload, async (HttpContext c) =>
    {
        IFormFileCollection files = (await c.Request.ReadFormAsync()).Files;
        return Auth(Q(c, "token"), u =>
        {
            JObject recording = new JObject
            {
                ["userName"] = u["userName"], ["productId"] = Q(c, "productId"), ["objectId"] = Q(c, "objectId"), ["pageTitle"] = Q(c, "pageTitle"),
                ["resourceType"] = Q(c, "resourceType"), ["hotspotId"] = Q(c, "hotspotId"), ["status"] = Q(c, "status")
            };
            using MemoryStream content = new MemoryStream();
            files[0].CopyTo(content);
            string strFile = store.AddRecording(recording, content.ToArray());
            return Json(new { @object = new { code = 200, fileURL = "http://" + Host(c) + "/services/productResource/file/" + strFile } });
        });
    });
}
foreach (string strDelete in new[] { "/services/productResource/delete.json", "/services/productResource/deleteTeacherSubmission.json" })
{
    app.MapPost(strDelete, (HttpContext c) => Auth(Q(c, "token"), u =>
    {
        store.Recordings.RemoveAll(r => (string)r["userName"] == (string)u["userName"] && (string)r["productId"] == Q(c, "productId") && (string)r["objectId"] == Q(c, "objectId")
            && (string)r["resourceType"] == Q(c, "resourceType") && (Q(c, "hotspotId") == null || (string)r["hotspotId"] == Q(c, "hotspotId")));
        return Json(new { code = 200 });
    }));
}

// An app update or a reader engine download when the version tenant.json holds for the
// app or the reader type is newer than the one the reader sends (kept equal to what ships); the
// reader engine downloads as the stand-in that ships, and no installer is served.
app.MapGet("/services/app/checkUpgrade.json", (HttpContext c) =>
{
    JToken release = Tenant(c)["appVersion"];
    bool bNewer = Q(c, "appId") == (string)Tenant(c)["appId"] && Newer((string)release["version"], Q(c, "version"));
    return Json(new { status = new { code = 200 }, data = new { updaterequire = bNewer.ToString().ToLower(), downloadurl = bNewer ? (string)release["downloadurl"] : "" } });
});
app.MapPost("/services/reader/getReader.json", async (HttpContext c) =>
{
    JToken a = (await Body(c))["downloadSrvArg"];
    string strType = (string)a?["readerType"] ?? "";
    bool bNewer = Tenant(c)["readerVersions"][strType] != null && store.Readers.ContainsKey(strType) && Newer((string)Tenant(c)["readerVersions"][strType], (string)a["readerVersion"]);
    return Json(new { downloadServiceResponse = new { code = 200, isDownloadable = bNewer, readerPath = bNewer ? "http://" + Host(c) + "/services/reader/download/" + strType + ".zip" : "" } });
});
app.MapGet("/services/reader/download/{name}.zip", (string name) => Zip(store.Readers, name));
// Reader and school config.
app.MapGet("/services/reader/getReaderConfig.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { @object = new { code = 200, configReaderJson = AppConfig()["readerConfig"].ToString(Formatting.None) } })));
app.MapGet("/services/configuration/getSchoolConfig.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { @object = AppConfig()["schoolConfig"] })));
// LRS details for the library's and the course's content.
app.MapGet("/api/admin/scrom/getLRSDetails.json", (HttpContext c) => Auth(Q(c, "userToken"), u => Lrs(c, u)));
app.MapGet("/api/course/lrsDetails", (HttpContext c) => Auth(Header(c, "Authorization"), u => Lrs(c, u)));
// xAPI statements (one or a list) under Basic user name and key; they join the user's statements.
app.MapPost("/lrs/statements", async (HttpContext c) =>
{
    JToken b = await Body(c);
    string[] basic = Encoding.UTF8.GetString(Convert.FromBase64String((Header(c, "Authorization") ?? "").Replace("Basic ", ""))).Split(':', 2);
    return Auth(basic.Length == 2 ? basic[1] : null, u =>
    {
        JArray statements = b as JArray ?? new JArray(b);
        foreach (JToken statement in statements)
        {
            statement["id"] ??= Guid.NewGuid().ToString();
            store.State(u).Statements.Add(statement);
        }
        return Json(statements.Select(st => st["id"]));
    });
});
// The nuclei modules held in data/nuclei, each a plain zip.
app.MapGet("/nuclei/info.json", () => Json(new
{
    version = "1",
    module = store.Modules.Keys.Select(n => new { name = n, version = store.Data(Path.Combine("nuclei", n, "version.json"), "")["version"], path = "/nuclei/" + n + ".zip", structure = n })
}));
app.MapGet("/nuclei/{name}.zip", (string name) => Zip(store.Modules, name));
// No PDFTron web viewer here.
app.MapGet("/services/pdftron/getProductWebDetails.json", (HttpContext c) => Auth(Header(c, "token"), u => Json(new { productWebDetailServiceResponse = new { code = "404", diagMessage = "No web viewer" } })));
// The course (JWT in Authorization, token in the query).
app.MapGet("/api/course/{courseId}", (HttpContext c, string courseId) => Auth(Header(c, "Authorization"), u => Auth(Q(c, "token"), v =>
{
    JToken course = store.Data("course.json", Host(c));
    return (string)course["courseId"] == courseId ? Json(new { code = 200, data = new { userCourseRender = course["userCourseRender"] } }) : Json(new { code = 404, data = new { } });
})));

// Notifications and read marks.
app.MapGet("/services/notification/getNotifications.json", (HttpContext c) => Auth(Q(c, "token"), u =>
{
    JArray notifications = new JArray(Notifications(u, Host(c)));
    foreach (JToken n in notifications)
    {
        n["isread"] = store.State(u).ReadNotifications.Contains((string)n["notificationId"]);
    }
    return Json(new { code = 200, notifications });
}));
app.MapPost("/services/notification/updateReadStatus.json", async (HttpContext c) =>
{
    JToken o = (await Body(c))["object"];
    return Auth(Q(c, "token"), u =>
    {
        if ((string)o["isRead"] == "true")
        {
            store.State(u).ReadNotifications.Add((string)o["notificationId"]);
        }
        else
        {
            store.State(u).ReadNotifications.Remove((string)o["notificationId"]);
        }
        return Json(new { code = 200 });
    });
});
app.MapPost("/services/notification/readAllNotifications.json", (HttpContext c) => Auth(Q(c, "token"), u =>
{
    store.State(u).ReadNotifications.UnionWith(Notifications(u, "").Select(n => (string)n["notificationId"]));
    return Json(new { code = 200 });
}));
// The user's pending assignments (assigned or draft) and assessments (not submitted or
// graded), feedback of an assignment, and an assessment's status; one not started answers
// errorCode 2, and saving its order starts it.
app.MapGet("/services/assignment/getPendingCount.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { code = 200, pendingAssessmentCount = PendingAssessments(u), pendingAssignmentCount = PendingAssignments(u) })));
app.MapGet("/api/assignment/pendingCount", (HttpContext c) => Auth(Header(c, "Authorization"), u => Json(new { code = 200, pendingCount = PendingAssignments(u) })));
app.MapPost("/services/assessment/v2/getPendingCount.json", (HttpContext c) => Auth(Q(c, "jwtToken"), u => Json(new { code = 200, pendingAssessmentCount = PendingAssessments(u) })));
app.MapGet("/api/assignment/feedback", (HttpContext c) => Auth(Header(c, "Authorization"), u => AssignmentFeedback(u, Q(c, "assignmentId"))));
app.MapGet("/services/assignment/getFeedback.json", (HttpContext c) => Auth(Q(c, "token"), u => AssignmentFeedback(u, Q(c, "assignmentId"))));
app.MapPost("/services/assessment/v2/getFeedback.json", async (HttpContext c) =>
{
    string strId = (string)(await Body(c))["object"]?["assignmentId"];
    return Auth(Q(c, "jwtToken"), u => Assignment(u, "assessment", strId) is not JToken a
        ? Json(new { code = "404", errorCode = "1", diagMessage = "No such assessment" })
        : AssessmentStatus(u, a) is string strStatus ? AssessmentReply(a, strStatus)
        : Json(new { code = "404", errorCode = "2", diagMessage = "Assessment not started" }));
});
app.MapPost("/services/assessment/saveAssessmentOrder.json", async (HttpContext c) =>
{
    JToken o = (await Body(c))["object"];
    return Auth(Q(c, "token"), u =>
    {
        if (Assignment(u, "assessment", (string)o?["assignmentId"]) is not JToken a)
        {
            return Json(new { code = "404", diagMessage = "No such assessment" });
        }
        store.State(u).AssessmentOrders[(string)o["assignmentId"]] = (string)o["status"];
        return AssessmentReply(a, (string)o["status"]);
    });
});
// The privacy choice.
app.MapGet("/services/user/getUserPrivacy.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    code = 200,
    gdprApproval = "pending",
    userPrivacy = store.State(u).PrivacyAccepted ? new[] { new { accept = true, privacyType = "privacy" } } : new object[0]
})));
app.MapPost("/services/user/saveUserPrivacy.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        store.State(u).PrivacyAccepted = (bool?)b["accept"] ?? false;
        return Json(new { code = 200 });
    });
});
// Profile (Kea token as Bearer), password change (encrypted like sign-in), profile image.
app.MapGet("/api/profile/{guid}", (HttpContext c, string guid) => Auth(Header(c, "Authorization"), u => (string)u["guid"] != guid ? Denied() : Json(new
{
    code = 200,
    data = new
    {
        userGuid = u["guid"], firstName = u["firstName"], lastName = u["lastName"], userName = u["userName"], userData = UserData(u),
        masterData = store.Users["masterData"], gradeRequired = false, subjectRequired = false, languageRequired = false
    }
})));
app.MapPost("/api/profile/{guid}/update", async (HttpContext c, string guid) =>
{
    JToken b = await Body(c);
    return Auth(Header(c, "Authorization"), u =>
    {
        if ((string)u["guid"] != guid)
        {
            return Denied();
        }
        u["firstName"] = b["firstName"];
        u["lastName"] = b["lastName"];
        u["grades"] = b["userGrade"] ?? u["grades"];
        u["subjects"] = b["userSubject"] ?? u["subjects"];
        u["languages"] = b["userLanguage"] ?? u["languages"];
        return Json(new { code = 200, data = new { firstName = u["firstName"], lastName = u["lastName"] } });
    });
});
app.MapPost("/api/profile/changePassword", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Header(c, "Authorization"), u =>
    {
        string strCurrent = DecryptOrNull(b["currentPassword"], b["key"]);
        string strNew = DecryptOrNull(b["newPassword"], b["key"]);
        if (strCurrent != (string)u["password"] || strNew == null)
        {
            return Json(new { code = 609, diagMessage = "Current password is not correct" });
        }
        if (strNew == strCurrent)
        {
            return Json(new { code = 3007, diagMessage = "New password is the old one" });
        }
        u["password"] = strNew;
        return Json(new { code = 200 });
    });
});
app.MapGet("/services/user/getProfileImage.json", () => Results.File(Path.Combine(store.Dir, "static", "blank.png"), "image/png"));
// Auto-assign keeps the same grade, subject and language choices as the profile.
app.MapGet("/services/autoAssign/getData.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { code = 200, success = true, masterData = store.Users["masterData"], userData = UserData(u) })));
app.MapPost("/services/autoAssign/saveProducts.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        u["grades"] = Ids((string)b["gradeIdString"] ?? "");
        u["subjects"] = Ids((string)b["subjectIdString"] ?? "");
        u["languages"] = Ids((string)b["languageIdString"] ?? "");
        return Json(new { code = 200, success = true });
    });
});
// PDFTron annotations, user config and features (JWT in Authorization); no licence key anywhere.
app.MapGet("/api/pdftron/annotations", (HttpContext c) => Auth(Header(c, "Authorization"), u => Json(new
{
    code = 200,
    data = new
    {
        annotations = store.State(u).PdfAnnotations.Values.Where(a => Q(c, "productId") != null ? (string)a["productId"] == Q(c, "productId")
            : (string)a["courseId"] == Q(c, "courseId") && (string)a["courseArtifactId"] == Q(c, "courseArtifactId"))
    }
})));
app.MapPost("/api/pdftron/annotations/sync", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Header(c, "Authorization"), u =>
    {
        foreach (JToken a in b["annotations"])
        {
            string strId = (string)a["annotationId"];
            store.State(u).PdfAnnotations.Remove(strId);
            if ((string)a["action"] != "DELETE")
            {
                store.State(u).PdfAnnotations[strId] = new JObject
                {
                    ["_id"] = strId, ["annotationObject"] = a["pdftronAnnotation"], ["annotationType"] = a["annotationType"], ["documentSource"] = a["documentSource"],
                    ["pageNumber"] = a["pageNumber"], ["productId"] = a["productId"], ["courseId"] = a["courseId"], ["courseArtifactId"] = a["courseArtifactId"],
                    ["createdAt"] = a["createdAt"], ["updatedAt"] = a["modifiedAt"]
                };
            }
        }
        return Json(new { code = 200, data = new { annotations = b["annotations"].Select(a => new { annotationId = a["annotationId"], isDirty = true }) } });
    });
});
app.MapMethods("/api/pdftron/userConfig", new[] { "GET", "POST" }, async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Header(c, "Authorization"), u =>
    {
        store.State(u).PdfUserConfig = (string)b["userConfiguration"] ?? store.State(u).PdfUserConfig;
        return Json(new { code = 200, data = new { userConfigurations = new { configurationObject = store.State(u).PdfUserConfig } } });
    });
});
app.MapGet("/services/pdftron/getFeatures.json", (HttpContext c) => Q(c, "tenantId") == (string)Tenant(c)["keaTenantConfig"]["tenantId"]
    ? Json(new { code = 200, enabledElements = Tenant(c)["pdftronFeatures"] })
    : Json(new { code = 404, diagMessage = "Unknown tenant" }));
// Reader annotations, kept by transactionId.
app.MapPost("/services/annotation/syncAnnotations.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        foreach (JToken a in b.Children())
        {
            store.State(u).Annotations[(string)a["transactionId"]] = a;
        }
        return Json(new { @object = b.Children().Select(a => new { code = 200, dirty = true, transactionId = a["transactionId"] }) });
    });
});
app.MapGet("/services/annotation/getAnnotations.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    annotations = new { code = 200, @object = store.State(u).Annotations.Values.Where(a => (string)a["content_id"] == Q(c, "contentId")) }
})));
// Analytics statements are kept (one whose id is already held is a duplicate); the read
// status of a product is the pages of its totalPages that the user's annotations are on and the
// timeSpent of its statements; its details count the user's annotations by type; heartbeat tells
// whether the token stands.
app.MapPost("/services/analytics/saveStatements.json", async (HttpContext c) =>
{
    JToken b = await Body(c);
    return Auth(Q(c, "token"), u =>
    {
        if (b["id"] != null && store.State(u).Statements.Any(st => (string)st["id"] == (string)b["id"]))
        {
            return Json(new { @object = new { code = 1305, diagMessage = "Duplicate statement" } });
        }
        store.State(u).Statements.Add(b);
        return Json(new { @object = new { code = 200, diagMessage = "Statement saved" } });
    });
});
app.MapGet("/services/analytics/getBookReadStatus.json", (HttpContext c) => Auth(Q(c, "token"), u =>
{
    string strId = Q(c, "productId");
    int iTotal = (int?)Product(c, u)?["totalPages"] ?? 0;
    int iRead = Math.Min(iTotal, ProductAnnotations(u, strId).Select(a => (string)a["object_id"]).Distinct().Count());
    int iSeconds = store.State(u).Statements.Where(st => ((string)st["object"]?["id"] ?? "").EndsWith("/" + strId))
        .Sum(st => (st["object"]["definition"]?["extensions"] as JObject)?.Properties().Where(p => p.Name.EndsWith("/timeSpent")).Sum(p => (int)p.Value) ?? 0);
    return Json(new
    {
        status = new { code = 200 },
        data = new { productInfo = new[] { new { totalpagesread = iRead, totalpages = iTotal, percentcompletion = iTotal == 0 ? 0 : iRead * 100m / iTotal, timespentonpages = iSeconds } } }
    });
}));
app.MapGet("/services/analytics/getDetails.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    status = new { code = 200 },
    data = new[] { new { productInfo = ProductAnnotations(u, Q(c, "productId")).Where(a => a["type"] != null).GroupBy(a => (string)a["type"]).ToDictionary(g => g.Key + "count", g => g.Count()) } }
})));
app.MapGet("/services/user/checkHeartbeat.json", (HttpContext c) => Json(new { checkHeartbeat = new { sessionAlive = store.User(Q(c, "token")) != null } }));
// Redeem code and join class refuse every code.
foreach (string strCode in new[] { "/services/licensing/redeemCode.json", "/services/licensing/joinClass.json" })
{
    app.MapPost(strCode, () => Json(new { licensingSrvRes = new { responseCode = 3006, message = "This access code is not valid." } }));
}
// Personal study space credentials, per tool.
app.MapGet("/services/pss/validate.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new { externalToolValueServiceRes = new { code = 200, infoAvailable = store.State(u).Pss.ContainsKey(Q(c, "toolId")) } })));
app.MapGet("/services/pss/getUser.json", (HttpContext c) => Auth(Q(c, "token"), u =>
{
    JToken saved = store.State(u).Pss.GetValueOrDefault(Q(c, "toolId"));
    JToken tool = Tool(c, Q(c, "toolId"));
    return tool == null ? Json(new { externalToolValueServiceRes = new { code = 404, diagMessage = "Unknown tool" } }) : Json(new
    {
        externalToolValueServiceRes = new
        {
            code = 200,
            thirdPartyUserInfoVO = new { providerUserName = (string)saved?["providerUserName"] ?? "", providerUserPassword = (string)saved?["providerUserPassword"] ?? "", tenantId = u["tenantId"], toolName = tool["toolName"], toolType = tool["toolType"] }
        }
    });
}));
app.MapPost("/services/pss/saveUser.json", async (HttpContext c) =>
{
    JToken d = (await Body(c))["data"];
    return Auth((string)d?["token"], u =>
    {
        store.State(u).Pss[(string)d["toolId"]] = d;
        return Json(new { externalToolValueServiceRes = new { code = 200 } });
    });
});
// MobyRead as the tenant's module config has it, launched at the tenant's page.
app.MapGet("/services/mobyRead/getMobyRead.json", (HttpContext c) => Auth(Q(c, "token"), u => Json(new
{
    mobyRead = new { code = 200, mobyReadEnabled = (bool)AppConfig()["configDeviceJson"]["AppSettings"]["APP_OBJECT"]["MobyReadVisibility"]["visibilty"], mobyReadLaunchURL = Tenant(c)["mobyReadLaunchURL"] }
})));

// Pages the reader opens: the platform's pages (the landing page asked for in the query or in the
// posted data), sign-up, an LTI tool's launch, a partner tool's content and the assessment app.
app.MapMethods("/services/platform/login.htm", new[] { "GET", "POST" }, async (HttpContext c) =>
{
    string strAsked = c.Request.QueryString.Value.TrimStart('?') + "&" + await new StreamReader(c.Request.Body).ReadToEndAsync();
    string strLanding = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(strAsked).GetValueOrDefault("landingPage").ToString();
    return Auth(Q(c, "token"), u => Page("the publisher's web platform (portal, account, homework, assessment, admin and dashboard pages)", "Platform",
        "Signed in as " + u["userName"] + " (" + u["type"] + ").", "Landing page: " + strLanding));
});
app.MapGet("/register.htm", () => Page("the publisher's sign-up page", "Register", "Accounts of LANLARIA Press are made by their schools."));
// A school's identity provider (SAML), opened from the sign-in screen: a user of users.json with
// the right password goes on to an address whose path holds "saml", with ?username=...&code=..., as
// the reader's browser spots it; getToken takes that code as samlSO for that user.
app.MapGet("/school/idpSchool.htm", () => SamlPage(""));
app.MapPost("/school/idpSchool.htm", async (HttpContext c) =>
{
    IFormCollection form = await c.Request.ReadFormAsync();
    JObject user = store.FindUser(form["username"]);
    return user != null && (string)user["password"] == form["password"]
        ? Results.Redirect("/school/saml/signedIn.htm?username=" + Uri.EscapeDataString((string)user["userName"]) + "&code=" + store.Issue(user, "saml-"))
        : SamlPage("The user name or password is not correct.", 401);
});
app.MapGet("/school/saml/signedIn.htm", (HttpContext c) => Page("a school's identity provider (SAML)", "Signed in", Q(c, "username") + " is signed in to LANLARIA Press."));
app.MapGet("/services/lti/launchTool.htm", (HttpContext c) => Auth(Q(c, "token"), u => Product(c, u) is JToken p
    ? Page("the LTI tool a product launches", (string)p["title"], "Launched for " + u["userName"] + ".") : Results.NotFound()));
app.MapGet("/services/product/openExternalContent.htm", (HttpContext c) => Auth(Q(c, "token"), u =>
{
    JToken p = Product(c, u);
    JToken tool = Tool(c, (string)p?["launchToolId"]);
    return tool == null ? Results.NotFound() : Page("the partner tool a product opens", (string)tool["toolName"],
        (string)p["title"] + " for " + u["userName"] + ".", "Partner account: " + ((string)store.State(u).Pss.GetValueOrDefault((string)tool["toolId"])?["providerUserName"] ?? "none saved"));
}));
app.MapGet("/assessment-app/", (HttpContext c) => Auth(Q(c, "jwtToken"), u => Assignment(u, "assessment", Q(c, "assignmentId")) is JToken a
    ? Page("the online assessment app", (string)a["title"], "Status: " + AssessmentStatus(u, a) + ".") : Results.NotFound()));

app.Run();
