using System;
using System.Collections.Generic;
using System.IO;
using QuaviTix;

namespace SelvoVel
{
    /// <summary>
    /// Reads list of IML entries (as would normally be parsed from an IML file) the "common file"
    /// downloaded by the server during email activation
    /// </summary>
    public class CommonFileReader
    {
        /// <summary>
        /// Read a list of IML entries (as would normally be) parsed from an IML file, but from binary data downloaded
        /// by server during email activation
        /// </summary>
        /// <param name="stream">Stream that contains commonfile data </param>
        /// <returns>list of only the ImLEntries we need to copy out of the bundle (based on language)</returns>
        public IEnumerable<ImlEntry> Read(Stream stream)
        {
            // Disposing the BinaryReader also closes the stream passed in. The stream must support
            // Length and Position.
            using (var reader = new BinaryReader(stream))
            {
                List<ImlEntry> entries = new List<ImlEntry>();

                // Each record is 18 bytes: a 16-byte MD5, one compression type byte and one
                // language byte. A truncated last record makes ReadByte throw
                // EndOfStreamException.
                while (stream.Position < stream.Length)
                {
                    byte[] md5 = reader.ReadBytes(16); //md5 is 16 bytes
                    byte compressionTypeByte = reader.ReadByte();
                    byte languageByte = reader.ReadByte();

                    // The hash becomes 32 lowercase hex characters with BitConverter's dashes
                    // removed, e.g. "0A-1B-..." becomes "0a1b...".
                    CommonMedia commonMedia = new CommonMedia
                                  {
                                      MD5 = BitConverter.ToString(md5).Replace("-", string.Empty).ToLowerInvariant(),
                                      CompressionTypeID = compressionTypeByte,
                                      LanguageID = languageByte
                                  };

                    ImlEntry entry = commonMedia.ToIMLEntry();

                    //skipping entries of any other language
                    if (entry.Language.HasValue && entry.Language.Value != Language.NL) continue;

                    // Entries with no language pass the check above. Only these five compression
                    // types are returned, and any other record is read and discarded.
                    if (entry.CompressionType == CompressionType.JPEG ||
                        entry.CompressionType == CompressionType.PNG ||
                        entry.CompressionType == CompressionType.BinaryData ||
                        entry.CompressionType == IMLFile.AudioCompressionType ||
                        entry.CompressionType == IMLFile.VideoCompressionType)
                    {
                        entries.Add(entry);
                    }
                    
                }

                return entries;
            }
        }
    }
}
