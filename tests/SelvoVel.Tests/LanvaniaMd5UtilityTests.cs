/*
 * Compares LanvaniaMd5Utility with .NET's MD5. A file's digest must be the lowercase hex MD5 of
 * its bytes. A folder's digest must be the MD5 of its files' hex digests, joined in name order and
 * hashed as ASCII.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using QuaviTix;
using Xunit;

namespace SelvoVel.Tests
{
    public class LanvaniaMd5UtilityTests
    {
        private readonly LanvaniaMd5Utility _md5 = new LanvaniaMd5Utility(new FileWrapper(), new DirectoryWrapper());

        private static string Md5Hex(byte[] bytes)
        {
            // Gives 32 lowercase hex digits, the form both tests expect from the utility.
            return Convert.ToHexStringLower(MD5.HashData(bytes));
        }

        [Fact]
        public void FileDigestIsTheMd5OfItsBytes()
        {
            var path = Path.GetTempFileName();
            var bytes = Encoding.UTF8.GetBytes("The quick brown fox");
            File.WriteAllBytes(path, bytes);

            Assert.Equal(Md5Hex(bytes), _md5.File(path));
            File.Delete(path);
        }

        [Fact]
        public void DirectoryDigestHashesTheFileDigestsInNameOrder()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "b.ogg"), "bee");
            File.WriteAllText(Path.Combine(folder, "a.ogg"), "ay");
            // The files are written b first and a second, but a's digest leads the joined 64
            // characters, so the order comes from the names and not from creation.
            var joined = Md5Hex(Encoding.ASCII.GetBytes("ay")) + Md5Hex(Encoding.ASCII.GetBytes("bee"));

            Assert.Equal(Md5Hex(Encoding.ASCII.GetBytes(joined)), _md5.Directory(folder));
            Directory.Delete(folder, true);
        }
    }
}
