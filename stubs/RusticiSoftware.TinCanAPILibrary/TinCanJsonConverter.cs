// Stand-in for TinCanJsonConverter of the TinCan (xAPI) library RusticiSoftware.TinCanAPILibrary (not
// served by any registry here): writes a statement as xAPI JSON (camel-case names, unset members
// left out) with Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RusticiSoftware.TinCanAPILibrary.Model;

namespace RusticiSoftware.TinCanAPILibrary
{
    public class TinCanJsonConverter
    {
        private static readonly TinCanJsonConverter _objInstance = new TinCanJsonConverter();

        private readonly JsonSerializerSettings _objSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore
        };

        public static TinCanJsonConverter Instance
        {
            get { return _objInstance; }
        }

        /// <summary>
        /// With bIndented the JSON is written on indented lines, otherwise on one line.
        /// </summary>
        public string SerializeToJSON(Statement objStatement, bool bIndented)
        {
            return JsonConvert.SerializeObject(objStatement, bIndented ? Formatting.Indented : Formatting.None, _objSettings);
        }
    }
}
