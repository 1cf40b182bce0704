/*
 * XML shapes for a production act sent to the server and for the server's verdict on it.
 * XmlSerializer maps each property to the element named in its attribute, and Items wraps the
 * act's repeated item elements inside one items element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    [XmlRoot(ElementName = "items")]
    public class Items
    {
        /// <summary>
        /// XmlElement on a list writes each entry as an item element directly inside items, with no
        /// extra wrapper element around them.
        /// </summary>
        [XmlElement(ElementName = "item")]
        public List<Item> Item { get; set; }
    }

    [XmlRoot(ElementName = "document")]
    public class ProductionDocumentModel
    {
        [XmlElement(ElementName = "storeFrom")]
        public string StoreFrom { get; set; }

        [XmlElement(ElementName = "storeTo")]
        public string StoreTo { get; set; }

        /// <summary>
        /// XmlSerializer writes a DateTime in xs:dateTime form, not as a culture-formatted string.
        /// </summary>
        [XmlElement(ElementName = "dateIncoming")]
        public DateTime DateIncoming { get; set; }

        [XmlElement(ElementName = "status")]
        public string Status { get; set; }

        [XmlElement(ElementName = "comment")]
        public string Comment { get; set; }

        [XmlElement(ElementName = "conception")]
        public string Conception { get; set; }

        [XmlElement(ElementName = "items")]
        public Items Items { get; set; }
    }

    [XmlRoot(ElementName = "documentValidationResult")]
    public class DocumentValidationResult
    {
        [XmlElement(ElementName = "valid")]
        public bool Valid { get; set; }

        /// <summary>
        /// If the reply has no documentNumber element, this stays null after deserialization.
        /// </summary>
        [XmlElement(ElementName = "documentNumber")]
        public string DocumentNumber { get; set; }
    }
}
