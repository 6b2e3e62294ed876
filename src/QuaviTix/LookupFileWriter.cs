/*
 * Writes media lookup records as binary IML4 files or as CSV. The instance Write methods build
 * each file in a DAM folder under the system temp path, then copy it over the destination only
 * when that file is missing or its MD5 differs, all under a per-instance lock. The static Write
 * turns ImlEntry objects into MediaLookupRecord and streams them after the IML4 header into a
 * caller's BinaryWriter. Binary records use the field order IMLFileReader reads for version 4.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace QuaviTix
{
    public class LookupFileWriter
    {
        /// <summary>
        /// Serializes the instance Write overloads, so two calls on one writer never use the temp
        /// file at the same time.
        /// </summary>
        private readonly object _writeLock = new object();
        private readonly IMd5Utility _md5Utility;
        private readonly IDirectory _directory;
        private readonly IFile _file;

        public LookupFileWriter(IMd5Utility md5Utility, IDirectory directory, IFile file)
        {
            _md5Utility = md5Utility;
            _directory = directory;
            _file = file;
        }

        public static byte[] ConvertHexStringToByteArray(string hex)
        {
            // Two hex digits make one byte and an odd trailing digit is dropped; e.g. "0aff" gives
            // 0A FF and "abc" gives AB. Non-hex characters throw FormatException.
            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < (hex.Length >> 1); ++i)
            {
                string hexString = hex.Substring(i * 2, 2);
                arr[i] = byte.Parse(hexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return arr;
        }

        private static void Write(BinaryWriter binaryWriter, MediaLookupRecord mediaLookupRecord)
        {
            // A record without an MD5 is skipped, not written.
            if (mediaLookupRecord == null || mediaLookupRecord.Md5 == null)
            {
                return;
            }

            // Layout: Int16 dataset, type byte, length-prefixed name and skill strings, Int32
            // priority, Int16 width and height, 16 MD5 bytes, language byte, Int32 file size.
            binaryWriter.Write(mediaLookupRecord.DataSet);

            binaryWriter.Write((byte)mediaLookupRecord.CompressionType);

            binaryWriter.Write(mediaLookupRecord.MediaName);

            // Skill is always written, as an empty string when missing, so the reader's field
            // order holds.
            binaryWriter.Write(string.IsNullOrEmpty(mediaLookupRecord.Skill) ? "" : mediaLookupRecord.Skill);

            binaryWriter.Write(mediaLookupRecord.Priority);

            // -32768 marks a missing width or height, and the reader maps it back to null.
            binaryWriter.Write(mediaLookupRecord.Width ?? -32768);
            binaryWriter.Write(mediaLookupRecord.Height ?? -32768);

            // Md5 must be 32 hex digits to fill the 16 bytes the reader expects.
            binaryWriter.Write(ConvertHexStringToByteArray(mediaLookupRecord.Md5));

            // Was Mediacode, will always be present.
            binaryWriter.Write((byte)(mediaLookupRecord.Language.HasValue ? mediaLookupRecord.Language.Value : 0));

            binaryWriter.Write(mediaLookupRecord.FileSize);

        }

        private static void Write(StreamWriter streamWriter, MediaLookupRecord mediaLookupRecord)
        {
            if (mediaLookupRecord == null
                || mediaLookupRecord.Md5 == null)
            {
                return;
            }

            // Writes ten columns in header order; a -32768 dataset and null values print as empty
            // fields, and type and language print as enum names.
            streamWriter.WriteLine("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                (mediaLookupRecord.DataSet == -32768) ? "" : mediaLookupRecord.DataSet.ToString(),
                Enum.GetName(typeof(CompressionType), mediaLookupRecord.CompressionType),
                mediaLookupRecord.MediaName,
                mediaLookupRecord.Priority,
                mediaLookupRecord.Md5,
                (!mediaLookupRecord.Language.HasValue) ? "" : Enum.GetName(typeof(Language), mediaLookupRecord.Language),
                mediaLookupRecord.FileSize,
                mediaLookupRecord.Width,
                mediaLookupRecord.Height,
                mediaLookupRecord.Skill);
        }

        /// <summary>
        /// Used by the server side system, which has an open stream it uses to write lookup files.
        /// </summary>
        /// <param name="streamWriter"></param>
        /// <param name="mediaRecords"></param>
        public void WriteLookupFileToStream(StreamWriter streamWriter, IEnumerable<MediaLookupRecord> mediaRecords)
        {
            streamWriter.WriteLine("DataSet,CompressionType,MediaName,Priority,MD5,Language,FileSize,Width,Height,Skill");

            foreach (var mediaRecord in mediaRecords)
            {
                Write(streamWriter, mediaRecord);
            }
        }

        #region Static writers w/BinaryWriter

        private static void WriteFileHeader(BinaryWriter binaryWriter)
        {
            // Writes the four characters with no length prefix; the reader takes the first three
            // as the file type and the fourth as the version digit.
            binaryWriter.Write("IML4".ToCharArray());
        }

        #endregion

        private void WriteLookupFile(IEnumerable<MediaLookupRecord> mediaRecords, IEnumerable<int> completedDatasets, LookupFileType lookupFileType, string destFile)
        {
            // Files are built here first so the destination changes only when its content would
            // change.
            var lanvaniaArtifactsFolderPath = Path.Combine(Path.GetTempPath(), "DAM");

            _directory.Create(lanvaniaArtifactsFolderPath);

            // The temp file reuses the destination's file name.
            var tempDestFileName = Path.Combine(lanvaniaArtifactsFolderPath, Path.GetFileName(destFile));

            // OpenWrite does not truncate, so remove any leftover temp file before writing.
            if (_file.Exists(tempDestFileName))
            {
                _file.Delete(tempDestFileName);
            }


            if (lookupFileType == LookupFileType.IML)
            {
                // Makeing this a class variable prevents deleting the file.
                using (var binaryWriter = new BinaryWriter(_file.OpenWrite(tempDestFileName)))
                {
                    WriteFileHeader(binaryWriter);

                    foreach (var mediaRecord in mediaRecords)
                    {
                        Write(binaryWriter, mediaRecord);
                    }
                }
            }
            else if (lookupFileType == LookupFileType.CSV)
            {
                using (var streamWriter = new StreamWriter(_file.OpenWrite(tempDestFileName)))
                {
                    WriteLookupFileToStream(streamWriter, mediaRecords);

                    // add the completed datasets within the csv
                    streamWriter.WriteLine();
                    // Completed datasets follow a blank line as one comma-joined line; e.g. 3 and
                    // 7 give "3,7".
                    streamWriter.WriteLine(string.Join(",", completedDatasets.Select(num => num.ToString()).ToArray()));
                }
            }

            // Overwrite the old.

            if (!_file.Exists(destFile) || !_md5Utility.File(tempDestFileName).Equals(_md5Utility.File(destFile)))
            {
                // Copying only on a missing or different destination leaves identical output
                // untouched.
                _file.Copy(tempDestFileName, destFile, overwrite: true);
            }

            // The temp file is removed whether or not it was copied.
            _file.Delete(tempDestFileName);
        }

        public void Write(string activityName, IEnumerable<int> completedDatasets, IEnumerable<MediaLookupRecord> mediaRecords, string location)
        {
            // mediaRecords is enumerated once for each of the two files, so it has to be
            // re-enumerable.
            lock (_writeLock)
           {
               // e.g. activityName "Farm" with location "out" produces out/Farm.iml and
               // out/Farm.csv.
               var destinationIml = Path.Combine(location, activityName + ".iml");
               var destinationCsv = Path.Combine(location, activityName + ".csv");

               // write an IML.
               WriteLookupFile(mediaRecords, completedDatasets, LookupFileType.IML, destinationIml);

               // As well as a CSV.
               WriteLookupFile(mediaRecords, completedDatasets, LookupFileType.CSV, destinationCsv);
           }
        }

        public void Write(string activityName, IEnumerable<int> completedDatasets, IEnumerable<MediaLookupRecord> mediaRecords, LookupFileType lookupFileType, string destFile)
        {
            lock (_writeLock)
            {
                WriteLookupFile(mediaRecords, completedDatasets, lookupFileType, destFile);
            }
        }

        /// <summary>
        /// This is the server-version of write do not use.
        /// </summary>
        /// <param name="binaryWriter"></param>
        /// <param name="completedDatasets"></param>
        /// <param name="imlEntries"></param>
        public static void Write(BinaryWriter binaryWriter, IEnumerable<short> completedDatasets, IEnumerable<ImlEntry> imlEntries)
        {
            // After the header, each entry is converted: a null DataSet becomes -32768 and a null
            // Language becomes 0, matching the binary sentinels.
            WriteFileHeader(binaryWriter);

            foreach (var iml in imlEntries)
            {
                // Convert iml to mediaLookupRecord

                var mediaLookupRecord = new MediaLookupRecord()
                {
                    DataSet = iml.DataSet ?? -32768,
                    CompressionType = iml.CompressionType,
                    MediaName = iml.MediaName,
                    Priority = iml.Priority,
                    Md5 = iml.MD5,
                    Language = (int)iml.Language.GetValueOrDefault(),
                    HasCuePoints = false,
                    FileSize = iml.FileSize,
                    Width = iml.Width,
                    Height = iml.Height,
                    Skill = iml.Skill
                };

                Write(binaryWriter, mediaLookupRecord);
            }
        }
    }
}
