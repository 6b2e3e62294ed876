using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaviTix;

namespace SelvoVel
{
    /// <summary>
    /// This allows for different IML files for different platforms.  At this point, we have a PC version and a Mobile version.
    /// </summary>
    public class IMLFileReader
    {
        /// <summary>
        /// Records whose type is not in this set are skipped by ReadIMLFile.
        /// </summary>
        private readonly HashSet<CompressionType> _compressionTypes;

        public IMLFileReader(CompressionType audioCompressionType, CompressionType videoCompressionType, CompressionType assetBundleCompressionType)
        {
            // Duplicates among the three arguments collapse into the set.
            _compressionTypes = new HashSet<CompressionType>{ audioCompressionType, videoCompressionType, assetBundleCompressionType };
            AddCommonCompressionTypes();
        }

        public IMLFileReader(IEnumerable<CompressionType> systemCompressionTypes)
        {
            _compressionTypes = new HashSet<CompressionType>(systemCompressionTypes);
            AddCommonCompressionTypes();
        }

        /// <summary>
        /// These types are accepted on every platform, in addition to the types given to the
        /// constructor.
        /// </summary>
        private void AddCommonCompressionTypes()
        {
            _compressionTypes.Add(CompressionType.PNG);
            _compressionTypes.Add(CompressionType.JPG);
            _compressionTypes.Add(CompressionType.SIL); // The silent audio is used as a place holder to align the media to the UI.
            _compressionTypes.Add(CompressionType.TAR);
            _compressionTypes.Add(CompressionType.PDF);
            _compressionTypes.Add(CompressionType.MPD); //the fallback video compression type for ios
        }

        /// <summary>
        /// This is for powershell scripts to use with ImlEntry
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public IEnumerable<ImlEntry> ReadIMLFileForPowershell(Stream stream)
        {
            // Returns language-neutral media plus English and Spanish media, and closes the
            // stream.
            return ReadIMLFile(stream, EnglishAndSpanish);
        }

        /// <summary>
        /// Used in the programs destroyer.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="keepOpenStream"></param>
        /// <returns></returns>
        public IEnumerable<ImlEntry> ReadIMLFileForPowershellAllLanguages(Stream stream, bool keepOpenStream)
        {
            return ReadIMLFile(stream, AllLanguages, keepOpenStream);
        }

        /// <summary>
        /// This reads the entire file as ImlEntry records.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<ImlEntry> ReadIMLFile(Stream stream, HashSet<Language> languages, bool keepOpenStream = false, string mediaSetName = "", bool onlyReturnLanguageMedia = false)
        {
            if (stream.Position != 0)
            {
                // The read occasionally fails when it hasn't started at the beginning of the stream (first IML file?);
                // resetting before starting the read should help.
                stream.Seek(0, SeekOrigin.Begin);
            }

            // With keepOpenStream the reader is never disposed, so the caller can reuse the stream
            // for a second read, as SplitFile does.
            if (keepOpenStream)
            {
                var binaryReader = new BinaryReader(stream);
                return ReadIMLFile(binaryReader, languages, mediaSetName, onlyReturnLanguageMedia);
            }
            else
            {
                // The inner method builds a complete list before returning, so disposing the
                // reader afterwards loses nothing.
                using (var binaryReader = new BinaryReader(stream))
                {
                    return ReadIMLFile(binaryReader, languages, mediaSetName, onlyReturnLanguageMedia);
                }
            }
        }

        public IEnumerable<ImlEntry> ReadIMLFile(BinaryReader binaryReader, HashSet<Language> languages, string mediaSetName = "", bool onlyReturnLanguageMedia = false)
        {
            var results = new List<ImlEntry>();

            // readIML //
            // The reading we use when reading the iml for the server and debuging.
            // Starts at the beginning of the file, not the middle. 
            // This is the full version of readIML("myFile");
            binaryReader.BaseStream.Seek(0, SeekOrigin.Begin);

            // The header is "IML" followed by one version digit. ReadChars decodes with the
            // reader's default UTF-8 encoding.
            char[] fileTypeLetters = binaryReader.ReadChars(3);
            string fileType = new string(fileTypeLetters);

            if (fileType.Equals("IML") == false)
            {
                throw new Exception("Invalid IML loaded.");
            }

            // A non-digit version character makes int.Parse throw FormatException before the
            // version check runs.
            int version = int.Parse(binaryReader.ReadChar().ToString());
            if ((version != 1 && version != 2 && version != 3 && version != 4))
            {
                throw new Exception(string.Format("Unknown IML version: {0}", version));
            }

            // Version 3 stores an int16 count followed by that many int16 completed datasets. For
            // example, a count of 2 skips 4 bytes.
            if (version == 3)
            {
                var setsLength = binaryReader.ReadInt16();
                binaryReader.ReadBytes(setsLength * 2);
            }

            // There is no record count, so records run to the end of the stream. A truncated last
            // record throws EndOfStreamException.
            var fileLength = binaryReader.BaseStream.Length;
            while (binaryReader.BaseStream.Position < fileLength)
            {
                // -32768 (short.MinValue) is the sentinel for no dataset.
                short? dataset = binaryReader.ReadInt16();
                if (dataset == -32768 && dataset != null)
                {
                    dataset = null;
                }

                CompressionType assetType = (CompressionType)binaryReader.ReadByte();
                // This is a length-prefixed string, as written by BinaryWriter.Write(string).
                string name = binaryReader.ReadString();
                string mediaSkill = null;

                // Only version 4 has skill, width and height. Older versions leave them null.
                if (version == 4)
                {
                    var skill = binaryReader.ReadString();
                    if (!string.IsNullOrEmpty(skill))
                    {
                        mediaSkill = skill;
                    }
                }

                int priority = binaryReader.ReadInt32();

                short? mediaWidth = null;
                short? mediaHeight = null;
                if (version == 4)
                {
                    var width = binaryReader.ReadInt16();
                    // -32768 marks an absent width or height, matching what LookupFileWriter
                    // writes for null.
                    if (width != -32768)
                    {
                        mediaWidth = width;
                    }

                    var height = binaryReader.ReadInt16();
                    if (height != -32768)
                    {
                        mediaHeight = height;

                    }
                }

                // The 16 raw bytes become 32 lowercase hex characters, e.g. bytes 0A 1B give
                // "0a1b".
                byte[] md5Bytes = binaryReader.ReadBytes(16);
                string md5 = BitConverter.ToString(md5Bytes).Replace("-", "").ToLowerInvariant();

                Language? language = null;
                // 0 means not language-specific. Any other byte is cast to Language without a
                // range check.
                var languageByte = binaryReader.ReadByte();
                if (languageByte != 0)
                {
                    language = (Language)languageByte;
                }

                // Version 1 records have no size field, so FileSize is 0.
                var fileSize = version == 1 ? 0 : binaryReader.ReadInt32();

                // Every field is read before any continue, which keeps the stream aligned on the
                // next record. In language-only mode, neutral media are dropped too. Otherwise
                // neutral media always pass and only localized media are filtered.
                if (onlyReturnLanguageMedia)
                {
                    if (!language.HasValue)
                    {
                        continue; // This is for spanish-only or arabic-only runs.
                    }
                    else if (!languages.Contains(language.Value))
                    {
                        continue; // Only pull back the spanish or arabic media.
                    }
                }
                else if (language.HasValue)
                {
                    if (!languages.Contains(language.Value))
                    {
                        continue; // Don't add the none English media if it's not in the requested language.
                    }
                }

                // The type filter applies after the language filter and has the same effect on
                // alignment.
                if (_compressionTypes.Contains(assetType))
                {
                    results.Add(new ImlEntry
                    {
                        MediaSetName = mediaSetName,
                        CompressionType = assetType,
                        DataSet = dataset,
                        Language = language,
                        MD5 = md5,
                        MediaName = name,
                        Priority = priority,
                        FileSize = fileSize,
                        Width = mediaWidth,
                        Height = mediaHeight,
                        Skill = mediaSkill,
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Reads the completed datasets from an IML stream.
        /// </summary>
        /// <returns>A short[] of completed datasets that are applicable for use.  Null if none</returns>
        public short[] RetrieveCompletedDatasetsFromIML(Stream stream, bool keepOpenStream = false)
        {
            if (keepOpenStream)
            {
                var binaryReader = new BinaryReader(stream);


                return RetrieveCompletedDatasetsFromIML(binaryReader);
            }
            else
            {
                using (var binaryReader = new BinaryReader(stream))
                {
                    return RetrieveCompletedDatasetsFromIML(binaryReader);
                }
            }

        }

        /// <summary>
        /// This parses the header separately from ReadIMLFile. Both seek to 0, so they can run on
        /// one stream in either order.
        /// </summary>
        public short[] RetrieveCompletedDatasetsFromIML(BinaryReader binaryReader)
        {
            // readIML //
            // The reading we use when reading the iml for the server and debuging.
            // Starts at the beginning of the file, not the middle. 
            // This is the full version of readIML("myFile");
            binaryReader.BaseStream.Seek(0, SeekOrigin.Begin);

            char[] fileTypeLetters = binaryReader.ReadChars(3);
            string fileType = new string(fileTypeLetters);

            if (fileType.Equals("IML") == false)
            {
                throw new Exception("Invalid IML loaded.");
            }

            int version = int.Parse(binaryReader.ReadChar().ToString());
            if ((version != 1 && version != 2 && version != 3 && version != 4))
            {
                throw new Exception(string.Format("Unknown IML version: {0}", version));
            }

            // Only version 3 stores completed datasets. Every other version returns null, not an
            // empty array.
            if (version == 3)
            {
                short completeDatasetLength = binaryReader.ReadInt16();
                short[] completeDatasets = new short[completeDatasetLength];

                for (int i = 0; i < completeDatasetLength; i++)
                {
                    completeDatasets[i] = binaryReader.ReadInt16();
                }
                return completeDatasets;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Language filters for the wrappers above. Neutral media pass them regardless of language.
        /// </summary>
        private static HashSet<Language> EnglishAndSpanish = new HashSet<Language> { Language.English, Language.Spanish };

        private static HashSet<Language> AllLanguages = new HashSet<Language> { Language.English, Language.Spanish, Language.Arabic, Language.Cantonese, Language.French, Language.HaitianCreole, Language.Hmong, Language.Japanese, Language.Korean, Language.Mandarin, Language.Marshallese, Language.PortugueseBrazil, Language.Russian, Language.Somali, Language.Tagalog, Language.Vietnamese };
    }
}
