/*
 * XML line of a document with a position number, a product identifier and a decimal amount, plus a
 * weight flag kept only in memory.
 */
using System.Xml.Serialization;

namespace LormeDor.Plugins.Stickers4Kitchen.Models 
{
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        [XmlElement(ElementName = "num")]
        public int Num { get; set; }

        [XmlElement(ElementName = "product")]
        public string Product { get; set; }

        [XmlElement(ElementName = "amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Excluded from XML, so an Item read back from XML always has this flag false.
        /// </summary>
        [XmlIgnore]
        public bool IsWeightProduct { get; set; }
    }
    
}
