/*
 * Encodes a request as its type's full name, a plus sign and the Base64 of its binary-XML data
 * contract, and decodes strings of that form back into a Request.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Agatha.Common;

namespace QuaviTix.Network
{
	//used to discover engine on local network
	public class PingRequest : Request
	{
		public string Serialize()
		{
			var s = new DataContractSerializer(GetType());

			using (var mem = new MemoryStream())
			using (var writer = XmlDictionaryWriter.CreateBinaryWriter(mem))
			{
				s.WriteObject(writer, this);
				writer.Flush();
				// Rewinds the stream before reading it back, so the Base64 covers every written
				// byte.
				mem.Seek(0, SeekOrigin.Begin);

				using (BinaryReader reader = new BinaryReader(mem))
				{
					return GetType().FullName + "+" + Convert.ToBase64String(reader.ReadBytes((int)mem.Length));
				}
			}
		}

		public static Request Deserialize(string s)
		{
			// The split is made at the first plus sign; everything after it is treated as Base64.
			var typeFinderIndex = s.IndexOf("+");
			var classType = s.Substring(0, typeFinderIndex);
			var data = Convert.FromBase64String(s.Substring(typeFinderIndex + 1));

			// Types are resolved only in the assembly that defines Request, and any type not
			// assignable to Request is rejected before deserialization.
			var requestType = typeof(Request).Assembly.GetType(classType);
			if (requestType == null || !typeof(Request).IsAssignableFrom(requestType))
				throw new SerializationException("Unknown request type: " + classType);

			var serializer = new DataContractSerializer(requestType);
			using (var reader = XmlDictionaryReader.CreateBinaryReader(data, XmlDictionaryReaderQuotas.Max))
			{
				return (Request)serializer.ReadObject(reader, true);
			}
		}
	}
}
