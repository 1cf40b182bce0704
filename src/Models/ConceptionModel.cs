/*
 * JSON shape of a conception record: id, code, name and rootType are strings, and Deleted is the
 * only boolean, read from the deleted key.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class ConceptionModel
    {
        [JsonProperty("rootType")]
        public string RootType { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("deleted")]
        public bool Deleted { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
