// Stand-in for the media pipeline behind a media server: from a folder of media it builds, with the program's own IML
// build tools (LookupFileWriter, then SplitIML for the PC), each media set's media list, and lays out the folder that
// the media server serves, every file under its MD5 as the program asks for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Lanvania.BuildTools;
using QuaviTix;
using QuaviTix.Enums;

namespace MediaServer
{
    public static class MediaListBuilder
    {
        /// <summary>
        /// The media folder holds a folder per media set, its files named after their media, e.g.
        /// "SayWhat/background.png". Each file goes to the served folder as "ab/ab12...ef.PNG" (its MD5
        /// and type), each set's media list as "cd/cd34...ef.iml" (the MD5 of the list). Returns the
        /// program's IML file list entries: media set name, path of its list on the server.
        /// </summary>
        public static SortedDictionary<string, string> Build(string mediaFolder, string servedFolder)
        {
            var file = new FileWrapper();
            var directory = new DirectoryWrapper();
            var md5Utility = new LanvaniaMd5Utility(file, directory);
            var unsplitFolder = Path.Combine(servedFolder, "unsplit");
            var splitFolder = Path.Combine(servedFolder, "split");
            directory.Create(unsplitFolder);
            directory.Create(splitFolder);

            var writer = new LookupFileWriter(md5Utility, directory, file);
            foreach (var setFolder in Directory.GetDirectories(mediaFolder).OrderBy(x => x, StringComparer.Ordinal))
            {
                var records = new List<MediaLookupRecord>();
                foreach (var mediaFile in Directory.GetFiles(setFolder).OrderBy(x => x, StringComparer.Ordinal))
                {
                    var md5 = md5Utility.File(mediaFile);
                    var compressionType = CompressionTypeUtil.GetCompressionType(mediaFile);
                    var size = ImageSize(mediaFile);
                    records.Add(new MediaLookupRecord
                    {
                        DataSet = -32768,
                        CompressionType = compressionType,
                        MediaName = Path.GetFileNameWithoutExtension(mediaFile),
                        Md5 = md5,
                        FileSize = (int)new FileInfo(mediaFile).Length,
                        Width = size == null ? (short?)null : size.Item1,
                        Height = size == null ? (short?)null : size.Item2
                    });
                    var served = Path.Combine(servedFolder, md5.Substring(0, 2), md5 + compressionType.FileExtension());
                    directory.Create(Path.GetDirectoryName(served));
                    File.Copy(mediaFile, served, true);
                }
                writer.Write(Path.GetFileName(setFolder), new int[0], records, unsplitFolder);
            }

            new SplitIML(file, directory).SplitIMLFiles(unsplitFolder, splitFolder, Platform.PC);

            var lists = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var list in Directory.GetFiles(splitFolder, "*.iml.bytes"))
            {
                var md5 = md5Utility.File(list);
                var served = Path.Combine(servedFolder, md5.Substring(0, 2), md5 + ".iml");
                directory.Create(Path.GetDirectoryName(served));
                File.Copy(list, served, true);
                lists[Path.GetFileName(list).Replace(".iml.bytes", string.Empty)] = md5.Substring(0, 2) + "\\" + md5 + ".iml";
            }
            directory.Delete(unsplitFolder, true);
            directory.Delete(splitFolder, true);
            return lists;
        }

        /// <summary>
        /// Puts the lists into the program's IML file list ({"IMLS":[{"ActivityName":..,"Md5":..}]}),
        /// in place of the entries of the same sets; one entry a line.
        /// </summary>
        public static void WriteImlFileList(string path, IDictionary<string, string> lists)
        {
            var entries = new SortedDictionary<string, string>(StringComparer.Ordinal);
            if (File.Exists(path))
            {
                foreach (var entry in JsonNode.Parse(File.ReadAllText(path))["IMLS"].AsArray())
                {
                    entries[(string)entry["ActivityName"]] = (string)entry["Md5"];
                }
            }
            foreach (var list in lists)
            {
                entries[list.Key] = list.Value;
            }

            var lines = entries.Select(x => "  {\"ActivityName\":" + JsonSerializer.Serialize(x.Key) + ",\"Md5\":" + JsonSerializer.Serialize(x.Value) + "}");
            File.WriteAllText(path, "{\"IMLS\":[\n" + string.Join(",\n", lines) + "\n]}\n");
        }

        /// <summary>
        /// A PNG's width and height (from its header); null for other files.
        /// </summary>
        private static Tuple<short, short> ImageSize(string path)
        {
            var bytes = File.ReadAllBytes(path);
            if (bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G')
            {
                return null;
            }
            return Tuple.Create((short)(bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19]),
                (short)(bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]));
        }
    }
}
