/*
 * Holds the layoutMode setting, mapped to JSON by Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace model.com.magic.model
{
    public class Configs
    {
        [JsonProperty("layoutMode")]
        public string LayoutMode { get; set; }
    }
}
