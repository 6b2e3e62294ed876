/*
 * Checks that splitting media lookup files from a temporary source folder into a temporary
 * destination keeps only the platform's media and replaces an earlier split's output. Each test
 * writes its source files, calls SplitIMLFiles, then reads the destination's .iml.bytes file back.
 * The two folders are created with each test-class instance and deleted recursively by Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Lanvania.BuildTools;
using QuaviTix;
using SelvoVel;
using Xunit;

namespace SelvoVel.Tests
{
    public class SplitIMLTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so no test sees another's files.
        /// </summary>
        private readonly string _source = Directory.CreateTempSubdirectory().FullName;
        private readonly string _destination = Directory.CreateTempSubdirectory().FullName;
        private readonly SplitIML _splitter = new SplitIML(new FileWrapper(), new DirectoryWrapper());

        public void Dispose()
        {
            Directory.Delete(_source, true);
            Directory.Delete(_destination, true);
        }

        /// <summary>
        /// MediaName is the type's own name, so the names read back after a split spell out which
        /// types were kept.
        /// </summary>
        private static MediaLookupRecord Record(CompressionType type, string md5)
        {
            return new MediaLookupRecord { DataSet = 1, CompressionType = type, MediaName = type.ToString(), Md5 = md5 };
        }

        [Theory]
        [InlineData(Platform.PC, "OGG PNG")]
        [InlineData(Platform.Android, "MP3 PNG")]
        public void SplitKeepsThePlatformsMedia(Platform platform, string expected)
        {
            // For Platform.PC the split keeps OGG and PNG and drops MP3, so the joined names read
            // "OGG PNG".
            var records = new[] { Record(CompressionType.OGG, new string('1', 32)), Record(CompressionType.MP3, new string('2', 32)), Record(CompressionType.PNG, new string('3', 32)) };
            new LookupFileWriter(new LanvaniaMd5Utility(new FileWrapper(), new DirectoryWrapper()), new DirectoryWrapper(), new FileWrapper()).Write("Reading", new int[0], records, _source);

            _splitter.SplitIMLFiles(_source, _destination, platform);

            using (var stream = File.OpenRead(Path.Combine(_destination, "Reading.iml.bytes")))
            {
                // The reader accepts every compression type, so it filters nothing itself and any
                // type missing was dropped by the split.
                var everyType = new IMLFileReader(Enum.GetValues<CompressionType>());
                Assert.Equal(expected, string.Join(" ", everyType.ReadIMLFileForPowershellAllLanguages(stream, false).Select(e => e.MediaName)));
            }
        }

        [Fact]
        public void CommonMediaSplitReplacesAnEarlierSplit()
        {
            WriteCommonMedia(CompressionType.PNG, CompressionType.OGG, CompressionType.JPG);
            _splitter.SplitIMLFiles(_source, _destination, Platform.PC);
            // The rewritten CommonMedia.iml holds only PNG, so finding OGG or JPG afterwards would
            // mean the second split kept the first one's entries.
            WriteCommonMedia(CompressionType.PNG);

            _splitter.SplitIMLFiles(_source, _destination, Platform.PC);

            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(_destination, "CommonMedia.iml.bytes"))))
            {
                Assert.Equal(new[] { CompressionType.PNG }, CommonMediaFile.Read(reader).Select(e => e.CompressionType));
            }
        }

        [Fact]
        public void ASplitWithNoDestinationFolderWritesNothing()
        {
            WriteCommonMedia(CompressionType.PNG);

            // The destination folder is still checked afterwards, so nothing may be written there
            // when none is given.
            _splitter.SplitIMLFiles(_source, null, Platform.PC);

            Assert.Empty(Directory.GetFiles(_destination));
        }

        private void WriteCommonMedia(params CompressionType[] types)
        {
            using (var writer = new BinaryWriter(File.Create(Path.Combine(_source, "CommonMedia.iml"))))
            {
                CommonMediaFile.Write(types.Select(t => new ImlEntry { CompressionType = t, MD5 = new string('a', 32) }), writer);
            }
        }
    }
}
