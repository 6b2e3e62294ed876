/*
 * Writes two media lookup records and a data set list with LookupFileWriter into a new temporary
 * folder, then reads the .iml back with IMLFileReader and the .csv as text, checking the round
 * trip field by field.
 */
using System.IO;
using System.Linq;
using QuaviTix;
using SelvoVel;
using Xunit;

namespace SelvoVel.Tests
{
    public class LookupFileWriterTests
    {
        [Fact]
        public void WrittenImlIsReadBack()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var writer = new LookupFileWriter(new LanvaniaMd5Utility(new FileWrapper(), new DirectoryWrapper()), new DirectoryWrapper(), new FileWrapper());
            // The second record sets only its type, name and hash; with a DataSet of -32768 it is
            // expected to read back with an empty data set, language, width and skill, and 0 for
            // priority and size.
            var records = new[]
            {
                new MediaLookupRecord { DataSet = 3, CompressionType = CompressionType.OGG, MediaName = "cat", Priority = 2, Md5 = "00112233445566778899aabbccddeeff", Language = (int)Language.Spanish, FileSize = 1234, Width = 64, Skill = "Phonics" },
                new MediaLookupRecord { DataSet = -32768, CompressionType = CompressionType.PNG, MediaName = "dog", Md5 = "ffeeddccbbaa99887766554433221100" }
            };

            writer.Write("Rhymes", new[] { 1, 2 }, records, folder);

            using (var stream = File.OpenRead(Path.Combine(folder, "Rhymes.iml")))
            {
                // The reader is given OGG only, yet the PNG entry is still expected among its
                // results.
                var entries = new IMLFileReader(new[] { CompressionType.OGG }).ReadIMLFileForPowershellAllLanguages(stream, false);
                Assert.Equal(new[]
                {
                    "3 OGG cat 2 00112233445566778899aabbccddeeff Spanish 1234 64x Phonics",
                    " PNG dog 0 ffeeddccbbaa99887766554433221100  0 x "
                }, entries.Select(e => string.Join(" ", e.DataSet, e.CompressionType, e.MediaName, e.Priority, e.MD5, e.Language, e.FileSize, e.Width + "x" + e.Height, e.Skill)));
            }
            // The .csv's last line holds the data set list joined with commas, here 1 and 2.
            Assert.Equal("1,2", File.ReadAllLines(Path.Combine(folder, "Rhymes.csv")).Last());
            Directory.Delete(folder, true);
        }
    }
}
