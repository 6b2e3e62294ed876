/*
 * Encrypts an object by XML-serializing it to binary XML and passing those bytes to
 * Crypto.Encrypt; TryDecryptObject reverses the steps. On the way back it tries XmlSerializer
 * first and falls back to DataContractSerializer over the same decrypted bytes. Any failure leaves
 * the out value at its default and returns false.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviTix.Util
{
    /// <summary>
    /// Utility class for encrypting and decrypting objects.
    /// </summary>
    public static class CryptoUtil
    {
        /// <summary>
        /// The serializer is built from the runtime type of o, so a null o throws before anything
        /// is encrypted.
        /// </summary>
        public static byte[] EncryptObject(byte[] key, object o)
        {
            // Create serializer
            var xmlSer = new XmlSerializer(o.GetType());

            using (var mem = new MemoryStream())
            {
                // Serialize object to memory stream as binary xml
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(mem))
                {
                    xmlSer.Serialize(writer, o);
                    // The flush must come before ToArray, or buffered binary XML would be missing
                    // from the encrypted bytes.
                    writer.Flush();

                    // Encrypt
                    mem.Seek(0, SeekOrigin.Begin);
                    // ToArray copies the whole buffer whatever the stream position is, so the Seek
                    // above does not change what gets encrypted.
                    return Crypto.Encrypt(key, mem.ToArray());
                }
            }
        }

        public static bool TryDecryptObject<TOut>(byte[] key, byte[] encrypted, out TOut o)
        {
            try
            {
                // Decrypt
                byte[] decrypted;
                if (Crypto.TryDecrypt(key, encrypted, out decrypted) == false)
                {
                    o = default(TOut);
                    return false;
                }

                // Deserialize from xml
                var ser = new XmlSerializer(typeof(TOut));
                // Max quotas lift the reader's size limits so that large payloads can be read.
                using (var reader = XmlDictionaryReader.CreateBinaryReader(
                    decrypted, XmlDictionaryReaderQuotas.Max))
                {
                    try
                    {
                        o = (TOut)ser.Deserialize(reader);
                        return true;
                    }
                    catch (Exception ex1)
                    {
                        try
                        {
                            // A fresh reader is created because the first one may have stopped
                            // partway through the data.
                            var serializer = new DataContractSerializer(typeof(TOut));
                            using (var reader2 = XmlDictionaryReader.CreateBinaryReader(decrypted, XmlDictionaryReaderQuotas.Max))
                            {
                                o = (TOut)serializer.ReadObject(reader2, true);
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                            // If the fallback also fails, the original XmlSerializer exception is
                            // rethrown, and the outer handler turns it into false.
                            throw ex1;
                        }
                    }
                }
            }
            catch (Exception)
            {
                o = default(TOut);
                return false;
            }
        }
    }
}
