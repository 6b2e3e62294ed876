/*
 * Turns request and response objects into XML strings and back, with either XmlSerializer or
 * DataContractSerializer chosen by a flag that defaults to XmlSerializer. GetRequest and
 * HandleResponse are thin wrappers over SerializeObject and Deserialize. Both of those share a
 * process-wide cache of XmlSerializer instances built by GetSerializer.
 */
namespace Lanvania.Services.RequestsAndResponses
{
    using System.Collections.Generic;
    using Agatha.Common;
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Collections;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.Linq;

    /// <summary>
    /// Conversions from native types to/from wire representation
    /// </summary>
    public class Serialization
    {
        /// <summary>
        /// The serializers
        /// </summary>
        private static readonly Hashtable Serializers = new Hashtable();

        /// <summary>
        /// The cache is keyed by type alone, so the known types passed on the first call for a type
        /// are built into its serializer. Later calls for that type reuse it, whatever known types
        /// they pass.
        /// </summary>
        private static XmlSerializer GetSerializer(Type type, IEnumerable<Type> knownTypes)
        {
            var serializer = Serializers[type] as XmlSerializer;
            if (serializer == null)
                Serializers[type] = serializer = new XmlSerializer(type, knownTypes.ToArray());
            return serializer;
        }

        /// <summary>
        /// Converts a list of requests into a string
        /// </summary>
        /// <param name="requests">The requests.</param>
        /// <param name="knownTypes"></param>
        /// <returns></returns>
        public static string GetRequest(IEnumerable<Request> requests, IEnumerable<Type> knownTypes, bool useXmlSerializer = true)
        {
            // The type serialized is the runtime type of requests, so an array and a list of
            // requests get separate cache entries.
            return SerializeObject(requests, knownTypes, useXmlSerializer);
        }

        /// <summary>
        /// Converts a string into a list of responses
        /// </summary>
        /// <param name="responseXml">The responseXml.</param>
        /// <param name="knownTypes"></param>
        /// <returns></returns>
        public static Response[] HandleResponse(string responseXml, IEnumerable<Type> knownTypes, bool useXmlSerializer = true)
        {
            return Deserialize<Response[]>(responseXml, knownTypes, useXmlSerializer);
        }


        /// <summary>
        /// Deserializes the specified type from XML
        /// </summary>
        /// <param name="responseXml"></param>
        /// <param name="knownTypes"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string responseXml, IEnumerable<Type> knownTypes, bool useXmlSerializer = true)
        {
            // A null responseXml throws from Encoding.GetBytes before either serializer is
            // reached.
            using (MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(responseXml)))
            {
                if (useXmlSerializer)
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // A document that carries a DTD makes the reader throw instead of being
                    // processed. With no resolver, no external entity is fetched.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    using (var reader = XmlReader.Create(stream, readerSettings))
                    {
                        return (T)GetSerializer(typeof(T), knownTypes.ToArray()).Deserialize(reader);
                    }
                }

                // This path reads the raw UTF-8 stream directly, without the reader settings
                // above.
                return (T)new DataContractSerializer(typeof(T), knownTypes).ReadObject(stream);
            }
        }

        /// <summary>
        /// Serializes the specified object
        /// </summary>
        /// <param name="o"></param>
        /// <param name="knownTypes"></param>
        /// <returns></returns>
        public static string SerializeObject(object o, IEnumerable<Type> knownTypes, bool useXmlSerializer = true)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.OmitXmlDeclaration = true;
                writerSettings.Encoding = Encoding.UTF8;
                // The writer is created without CloseOutput, so disposing it leaves the stream
                // open for the read below.
                using (var writer = XmlWriter.Create(stream, writerSettings))
                {
                    if (useXmlSerializer)
                        GetSerializer(o.GetType(), knownTypes.ToArray()).Serialize(writer, o);
                    else
                        new DataContractSerializer(o.GetType(), knownTypes).WriteObject(writer, o);
                    // Flush pushes buffered output into the stream before the rewind; without it
                    // the read could return a truncated or empty string.
                    writer.Flush();
                    stream.Position = 0;
                }

                // The reader detects and skips any UTF-8 byte-order mark, so the returned string
                // starts at the root element. Because the declaration is omitted, there is no XML
                // declaration before the root either.
                return new System.IO.StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }
    }
}
