/*
 * Holds an account record exchanged as JSON, mapping the keys id, name and type onto string
 * properties.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class AccountEntity
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }

    }
}
