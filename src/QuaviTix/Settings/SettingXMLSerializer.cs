/*
 * Converts an ObjectValue to and from an XML string with XmlSerializer. It registers
 * ObjectValue.KnownTypes so that derived value types can round-trip, and it builds a new
 * serializer on each call.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using QuaviTix.Settings.Data;

namespace QuaviTix.Settings
{
    public static class SettingXmlSerializer
    {
        public static string Serialize(ObjectValue objectToSerialize)
        {
            // Serialize and Deserialize must pass the same known types, or derived types written
            // here will not read back.
            var serializer = new XmlSerializer(typeof(ObjectValue), ObjectValue.KnownTypes.ToArray());
            var sWriter = new StringWriter();
            serializer.Serialize(sWriter, objectToSerialize);
            return sWriter.ToString();
        }

        public static ObjectValue Deserialize(string serializedXml)
        {
            var serializer = new XmlSerializer(typeof(ObjectValue), ObjectValue.KnownTypes.ToArray());
            var sReader = new StringReader(serializedXml);
            // DTD processing is prohibited and no resolver is set, so the input cannot pull in
            // external entities or documents.
            using (var xmlReader = XmlReader.Create(sReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return serializer.Deserialize(xmlReader) as ObjectValue;
            }
        }
    }
}
