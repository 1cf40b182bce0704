/*
 * Act not yet delivered to the server: its cache guid, the production document to post and its
 * line items, which SendActsTimer retries until the server accepts it.
 */
using System.Collections.Generic;
namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    internal class NotSendedAct
    {
        public string CacheGuid { get; set; }
        public ProductionDocumentModel ProductionDocument { get; set; }
        public List<Item> Items { get; set; }

        public NotSendedAct() { }

        public NotSendedAct(string cacheGuid, ProductionDocumentModel productionDocument, List<Item> items)
        {
            CacheGuid = cacheGuid;
            ProductionDocument = productionDocument;
            Items = items;
        }
    }
}
