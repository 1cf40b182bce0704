/*
 * JSON cache entry for an act, holding the products sent, the cache guid as text and the send
 * time, with equality defined by guid and product count.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public class NewActCache
    {
        [JsonProperty("products")]
        public List<Product> Products { get; set; }
        [JsonProperty("guid")]
        public string GuidCache { get; set; }
        [JsonProperty("sendDateTime")]
        public DateTime SendDateTime { get; set; }

        /// <summary>
        /// Entries with the same guid and the same number of products are equal even if their
        /// product ids or counts differ; Guid.Parse throws on a malformed GuidCache.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as NewActCache;
            if (other == null) return false;
            return Guid.Parse(other.GuidCache).Equals(Guid.Parse(GuidCache)) && other.Products.Count.Equals(Products.Count);
        }
    }
}
