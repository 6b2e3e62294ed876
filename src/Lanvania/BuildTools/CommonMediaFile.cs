/*
 * Reads and writes a headerless list of 18-byte media records: 16 raw MD5 bytes, a
 * compression-type byte and a language byte where 0 means none. Write produces the layout Read
 * consumes, so MD5, type and language round-trip; no other ImlEntry field is stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuaviTix;

namespace Lanvania.BuildTools
{
    public class CommonMediaFile
    {
        public static IEnumerable<ImlEntry> Read(BinaryReader binaryReader)
        {
            // Capacity is estimated from the record size; e.g. a 180-byte stream presizes for 10
            // entries.
            var results = new List<ImlEntry>((int)(binaryReader.BaseStream.Length / 18));

            while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
            {
                byte[] md5Bytes = binaryReader.ReadBytes(16);

                byte compressionType = binaryReader.ReadByte();

                byte langCode = binaryReader.ReadByte();

                results.Add(new ImlEntry()
                {
                    MD5 = BitConverter.ToString(md5Bytes).Replace("-", "").ToLowerInvariant(),
                    CompressionType = (CompressionType)compressionType,
                    Language = (langCode != 0) ? (Language)langCode : (Language?)null
                });
            }

            return results;
        }

        public static void Write(IEnumerable<ImlEntry> medias, BinaryWriter binaryWriter)
        {
            foreach (var media in medias)
            {
                binaryWriter.Write(LookupFileWriter.ConvertHexStringToByteArray(media.MD5));
                binaryWriter.Write((byte)media.CompressionType);
                // A null Language is stored as 0, which Read turns back into null.
                binaryWriter.Write((byte)(media.Language.HasValue ? (int)media.Language.Value : 0));
            }
        }
    }
}
