/*
 * XML binding for a list of corporate items, where a corporateItemDtoes root holds
 * corporateItemDto elements that each carry only an id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    [XmlRoot(ElementName = "corporateItemDto")]
    public class CorporateItemDto
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName = "corporateItemDtoes")]
    public class CorporateItemDtoes
    {
        /// <summary>
        /// XmlElement on a list means there is no wrapper element, so each corporateItemDto child
        /// of the root becomes one list entry.
        /// </summary>
        [XmlElement(ElementName = "corporateItemDto")]
        public List<CorporateItemDto> CorporateItemDto { get; set; }
    }
}
