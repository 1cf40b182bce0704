/*
 * JSON shape of the price listing reply. Json.NET maps result to Result and each entry of response
 * to a ProductByDepartment that keeps only the product id; other fields in the reply are ignored.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class ProductByDepartment
    {
        [JsonProperty("productId")]
        public string ProductId { get; set; }
    }

    public class ProductsResponse
    {
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("response")]
        public List<ProductByDepartment> Response { get; set; }
    }
}
