/*
 * Round-trips a short UTF-8 phrase through Crypto.Encrypt and Crypto.TryDecrypt with a 32-byte key
 * holding the bytes 1 to 32, and expects the decryption to report success and give back the same
 * bytes.
 */
using System.Linq;
using System.Text;
using QuaviTix.Util;
using Xunit;

namespace SelvoVel.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptedBytesDecryptBack()
        {
            var key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
            var plain = Encoding.UTF8.GetBytes("the cat sat on the mat");

            var encrypted = Crypto.Encrypt(key, plain);

            Assert.True(Crypto.TryDecrypt(key, encrypted, out var decrypted));
            Assert.Equal(plain, decrypted);
        }
    }
}
