using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace QuaviTix.Util
{
    /// <summary>
    /// Written as item elements holding key then value under a single root; WriteXml and ReadXml
    /// must keep that order.
    /// </summary>
    [XmlRoot(Namespace = "http://www.bridevik.com/xml/serialization",
        ElementName = "dictionary")]
    public class SerializableDictionary : Dictionary<string, string>, IXmlSerializable
    {
        /// <summary>
        /// This method is reserved and should not be used. When implementing 
        /// the IXmlSerializable interface, you should return null 
        /// (Nothing in Visual Basic) from this method, and instead, if specifying 
        /// a custom schema is required, apply the 
        /// <see cref="T:System.Xml.Serialization.XmlSchemaProviderAttribute"/> to the class.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object 
        /// that is produced by the 
        /// <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> 
        /// method and consumed by the 
        /// <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> method.
        /// </returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="r">The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.</param>
        public void ReadXml(XmlReader r)
        {
            // Read before advancing: after Read the reader has left the start tag, and an empty
            // dictionary element has no end tag to consume.
            var wasEmpty = r.IsEmptyElement;
            r.Read();
            if (wasEmpty) return;
            while (r.NodeType != XmlNodeType.EndElement)
            {
                r.ReadStartElement("item");
                var key = r.ReadElementContentAsString();
                var value = r.ReadElementContentAsString();
                // A repeated key makes Add throw, aborting the read.
                Add(key, value);
                r.ReadEndElement();

                // Skips whitespace between items so the loop test sees the next element or the
                // closing tag.
                r.MoveToContent();
            }
            //Just read the last element.
            r.ReadEndElement();
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="w">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        public void WriteXml(XmlWriter w)
        {
            // The root element is written by the serializer, not here.
            foreach (var key in Keys)
            {
                w.WriteStartElement("item");
                w.WriteElementString("key", key);
                w.WriteElementString("value", this[key]);
                w.WriteEndElement();
            }
        }
    }
}
