/*
 * JSON line of an act cache: the product id as text, a decimal count and a flag marking weighed
 * products.
 */
using Newtonsoft.Json;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class Product
    {
        [JsonProperty("productId")]
        public string ProductId { get; set; }
        [JsonProperty("count")]
        public decimal Count { get; set; }
        [JsonProperty("isWeightProduct")]
        public bool IsWeightProduct { get; set; }
    }
}
