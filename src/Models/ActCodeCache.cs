/*
 * Pairs a document number returned by the server with the act's local cache guid, serialized under
 * the JSON keys code and guid.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class ActCodeCache
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("guid")]
        public string GuidCache { get; set; }
    }
}
