/*
 * XML shape of the store operations report: a storeReportItemDtoes root holding repeated rows,
 * each with a date, document number, incoming flag and product id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    [XmlRoot(ElementName = "storeReportItemDto")]
    public class StoreReportItemDto
    {
        /// <summary>
        /// Kept as text, so reading the report does no date parsing.
        /// </summary>
        [XmlElement(ElementName = "date")]
        public string Date { get; set; }
        [XmlElement(ElementName = "documentNum")]
        public string DocumentNum { get; set; }
        /// <summary>
        /// XmlSerializer accepts only true, false, 1 or 0 here; any other text makes
        /// deserialization throw.
        /// </summary>
        [XmlElement(ElementName = "incoming")]
        public bool Incoming { get; set; }
        [XmlElement(ElementName = "product")]
        public string Product { get; set; }
    }

    [XmlRoot(ElementName = "storeReportItemDtoes")]
    public class StoreReportItemDtoes
    {
        [XmlElement(ElementName = "storeReportItemDto")]
        public List<StoreReportItemDto> StoreReportItemDto { get; set; }
    }
}
