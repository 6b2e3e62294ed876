using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Static;

namespace SelvoVel
{
    /// <summary>
    /// A media set's list of media (IML) read into media records. Only the entries of this
    /// platform's compression types are read, and of language media only the student's
    /// languages, English and the cached language packs.
    /// </summary>
    public class IMLFile
    {
        private readonly List<ImlEntry> _entries;

        /// <summary>
        /// The stub is not needed to read the list; the stub-file entries the list may hold are
        /// left out by the reader.
        /// </summary>
        public IMLFile(byte[] bytes, ILogger logger, IMLFileReader imlFileReader, IStub stub, IPreferences preferences, string mediaSetName)
        {
            MediaSetName = mediaSetName;
            using (var stream = new MemoryStream(bytes))
            {
                _entries = imlFileReader.ReadIMLFile(stream, GetLanguages(preferences), false, mediaSetName).ToList();
            }
            logger.DebugFormat("Read {0} media entries for {1}", _entries.Count, mediaSetName);
        }

        public static CompressionType AudioCompressionType
        {
            get { return CompressionType.OGG; }
        }

        public static CompressionType VideoCompressionType
        {
            get { return CompressionType.OGV; }
        }

        public static CompressionType AssetBundleCompressionType
        {
            get { return CompressionType.WAB; }
        }

        public string MediaSetName { get; private set; }

        /// <summary>
        /// The "CachedLanguages" preference holds the language packs on this machine as a JSON
        /// list of names.
        /// </summary>
        private static HashSet<Language> GetLanguages(IPreferences preferences)
        {
            var languages = new HashSet<Language> { Language.English, Student.L1, Student.L2 };
            var cachedLanguages = preferences.GetString("CachedLanguages");
            if (!string.IsNullOrEmpty(cachedLanguages))
            {
                foreach (var language in JsonConvert.DeserializeObject<List<string>>(cachedLanguages))
                {
                    languages.Add((Language)Enum.Parse(typeof(Language), language));
                }
            }
            return languages;
        }

        /// <summary>
        /// The records of the data set, with the media every data set shares; null gives the
        /// records of all data sets. Records without their files load as blank placeholders.
        /// </summary>
        public IEnumerable<MediaRecord> GetMediaRecords(int? dataSet, bool withFiles = true)
        {
            return _entries
                .Where(e => !e.DataSet.HasValue || !dataSet.HasValue || e.DataSet.Value == dataSet.Value)
                .Select(e => CreateRecord(e, withFiles))
                .Where(r => r != null)
                .ToList();
        }

        /// <summary>
        /// Each record names its file as the media cache keeps it, e.g. "ab12cd.PNG", or none.
        /// Entries of other kinds, such as PDF, give no record.
        /// </summary>
        private static MediaRecord CreateRecord(ImlEntry entry, bool withFile)
        {
            var file = withFile ? entry.MD5 + "." + entry.CompressionType : string.Empty;
            switch (entry.CompressionType)
            {
                case CompressionType.PNG:
                case CompressionType.JPG:
                case CompressionType.JPEG:
                    return new GraphicRecord(entry.Priority, entry.MediaName, file, entry.FileSize, entry.Width, entry.Height);
                case CompressionType.OGG:
                case CompressionType.MP3:
                case CompressionType.SIL:
                    return new AudioRecord(entry.Priority, entry.MediaName, file, entry.FileSize, entry.Language);
                case CompressionType.OGV:
                case CompressionType.MP4:
                case CompressionType.MPD:
                    return new VideoRecord(entry.Priority, entry.MediaName, file, entry.FileSize, entry.Width, entry.Height);
                case CompressionType.TAR:
                    return new AnimationRecord(entry.Priority, entry.MediaName, file, entry.FileSize, entry.Width, entry.Height);
                case CompressionType.SAB:
                case CompressionType.MAB:
                case CompressionType.NAB:
                case CompressionType.WPAB:
                case CompressionType.OAB:
                case CompressionType.WAB:
                case CompressionType.IAB:
                case CompressionType.AAB:
                    return new AssetBundleRecord(entry.Priority, entry.MediaName, file, entry.FileSize);
                default:
                    return null;
            }
        }
    }
}
