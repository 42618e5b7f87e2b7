// Stands in for the publisher's REST server: its data (the files in data/, see data/README.md),
// the tokens it issues and what clients post, kept in memory while it runs.
using Newtonsoft.Json.Linq;
using System.IO.Compression;

/// <summary>
/// What one user has posted: favourites, read marks, annotations, filters, choices, recordings,
/// statements and the assessments they started.
/// </summary>
class UserState
{
    public HashSet<string> Favourites = new HashSet<string>();
    public HashSet<string> ReadNotifications = new HashSet<string>();
    public Dictionary<string, JToken> Annotations = new Dictionary<string, JToken>();
    public Dictionary<string, JObject> PdfAnnotations = new Dictionary<string, JObject>();
    public Dictionary<string, JToken> Pss = new Dictionary<string, JToken>();
    public List<JToken> Statements = new List<JToken>();
    public Dictionary<string, string> AssessmentOrders = new Dictionary<string, string>();
    public JToken UserFilters = new JArray();
    public JToken PersistentFilters = new JArray();
    public string PdfUserConfig = "{\"layoutMode\":\"single\"}";
    public bool PrivacyAccepted;
}

class Store
{
    public readonly string Dir = Path.Combine(AppContext.BaseDirectory, "data");
    public readonly JObject Users;
    public readonly List<JObject> Recordings = new List<JObject>();
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    public readonly Dictionary<string, byte[]> Zips = new Dictionary<string, byte[]>();
    public readonly Dictionary<string, byte[]> Modules;
    public readonly Dictionary<string, byte[]> Themes;
    public readonly Dictionary<string, byte[]> Readers;
    private readonly Dictionary<string, JObject> _tokens = new Dictionary<string, JObject>();
    private readonly Dictionary<string, UserState> _states = new Dictionary<string, UserState>();

    public Store()
    {
        Users = JObject.Parse(File.ReadAllText(Path.Combine(Dir, "users.json")));
        // Every product and course artifact with a key and a content folder gets its zip now.
        foreach (JToken item in Data("products.json", "")["products"].Concat(Data("course.json", "").SelectTokens("$..assetCourse[*]")))
        {
            string strId = (string)item["productId"];
            string strFolder = Path.Combine(Dir, "content", strId);
            if (!string.IsNullOrEmpty((string)item["contentAesKey"]) && Directory.Exists(strFolder))
            {
                Zips[strId] = Crypt.BuildZip(strFolder, strId, (string)item["contentAesKey"]);
            }
        }
        // Each nuclei module and reader theme gets a plain zip of its folder (a module's version.json
        // at the root); each reader engine a zip that holds its folder, as the reader unzips it.
        Modules = FolderZips("nuclei", false);
        Themes = FolderZips("themes", false);
        Readers = FolderZips("readers", true);
        foreach (JObject seed in Data("resources.json", "").Children<JObject>())
        {
            AddRecording(seed, File.ReadAllBytes(Path.Combine(Dir, (string)seed["file"])));
        }
    }

    private Dictionary<string, byte[]> FolderZips(string strDir, bool bWithFolder)
    {
        Dictionary<string, byte[]> zips = new Dictionary<string, byte[]>();
        foreach (string strFolder in Directory.GetDirectories(Path.Combine(Dir, strDir)))
        {
            using MemoryStream zip = new MemoryStream();
            ZipFile.CreateFromDirectory(strFolder, zip, CompressionLevel.Optimal, bWithFolder);
            zips[Path.GetFileName(strFolder)] = zip.ToArray();
        }
        return zips;
    }

    /// <summary>
    /// A data file with [HOST] replaced by the host and port the request came to.
    /// </summary>
    public JToken Data(string strFile, string strHost)
    {
        return JToken.Parse(File.ReadAllText(Path.Combine(Dir, strFile)).Replace("[HOST]", strHost));
    }

    /// <summary>
    /// Request bodies as the reader writes them (unquoted keys are read as they are); an empty
    /// body is an empty object.
    /// </summary>
    public static JToken Parse(string strBody)
    {
        return string.IsNullOrWhiteSpace(strBody) ? new JObject() : JToken.Parse(strBody);
    }

    public IEnumerable<JObject> AllUsers => Users["users"].Children<JObject>();

    public JObject FindUser(string strUserName)
    {
        return AllUsers.FirstOrDefault(u => string.Equals((string)u["userName"], strUserName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A new token of the given kind (prefix) for the user.
    /// </summary>
    public string Issue(JObject user, string strPrefix)
    {
        string strToken = strPrefix + Guid.NewGuid().ToString("N");
        _tokens[strToken] = user;
        return strToken;
    }

    /// <summary>
    /// The user a token, JWT or Kea token was issued to; null for anything else.
    /// </summary>
    public JObject User(string strToken)
    {
        JObject user;
        return strToken != null && _tokens.TryGetValue(strToken.Replace("Bearer ", ""), out user) ? user : null;
    }

    public UserState State(JObject user)
    {
        string strName = (string)user["userName"];
        if (!_states.ContainsKey(strName))
        {
            _states[strName] = new UserState();
        }
        return _states[strName];
    }

    /// <summary>
    /// The products with the given ids (all when null), as product details carry them for this user.
    /// </summary>
    public JArray Products(JObject user, string strHost, IEnumerable<string> ids)
    {
        JArray result = new JArray();
        foreach (JObject product in Data("products.json", strHost)["products"].Children<JObject>())
        {
            if (ids == null || ids.Contains((string)product["productId"]))
            {
                product["sysDate"] = DateTime.UtcNow;
                product["favourite"] = State(user).Favourites.Contains((string)product["productId"]);
                result.Add(product);
            }
        }
        return result;
    }

    public string AddRecording(JObject recording, byte[] content)
    {
        string strFile = "rec-" + Files.Count + ".wav";
        Files[strFile] = content;
        recording["file"] = strFile;
        Recordings.Add(recording);
        return strFile;
    }
}
