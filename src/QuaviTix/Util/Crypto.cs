/*
 * Encrypts byte arrays with Rijndael using 128-bit blocks and a fresh random IV. The output is one
 * IV-length byte, then the IV, then the ciphertext, and TryDecrypt reads that same layout back.
 * Decryption reports failure through its return value for empty input, an IV length that leaves no
 * room, or a CryptographicException.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace QuaviTix.Util {
    /// <summary>
    /// Utility class for encrypting and decrypting objects.
    /// </summary>
    public static class Crypto {
        public static byte[] Encrypt(byte[] key, byte[] o) {
            using(var cryptoProvider = new RijndaelManaged {BlockSize = 128})
            {
                // Because a new IV is generated on every call, encrypting the same bytes twice
                // gives different output.
                cryptoProvider.GenerateIV();
                cryptoProvider.Key = key;
                using (var encryptor = cryptoProvider.CreateEncryptor())
                {
                    byte[] cipherBytes = encryptor.TransformFinalBlock(o, 0, o.Length);

                    // With a 16-byte IV and 32 bytes of ciphertext, the result is 49 bytes: the
                    // value 16, then the IV, then the ciphertext.
                    return CombineArrays(new[] { (byte)cryptoProvider.IV.Length }, cryptoProvider.IV, cipherBytes);
                }
            }
        }

        public static bool TryDecrypt(byte[] key, byte[] encrypted, out byte[] o)
        {
            try
            {
                if (encrypted == null || encrypted.Length == 0)
                {
                    o = null;
                    return false;
                }

                var ivLength = encrypted[0];

                // The length byte must point inside the array. For example, an IV length of 16
                // needs at least 17 bytes in total.
                if (ivLength >= encrypted.Length)
                {
                    o = null;
                    return false;
                }

                var iv = new byte[ivLength];

                Array.Copy(encrypted, 1, iv, 0, iv.Length);
                
                using (var cryptoProvider = new RijndaelManaged
                {
                    IV = iv,
                    Key = key,
                    BlockSize = 128
                })
                {
                    // The ciphertext begins after the length byte and the IV, so with a 16-byte IV
                    // it starts at offset 17.
                    var dataStart = ivLength + 1;

                    using (var decryptor = cryptoProvider.CreateDecryptor())
                    {
                        var decrypted = decryptor.TransformFinalBlock(encrypted, dataStart, encrypted.Length - dataStart);

                        o = decrypted;
                        return true;
                    }
                }
            }
            catch (CryptographicException)
            {
                // Only CryptographicException is turned into false here; other exception types are
                // not caught.
                o = null;
                return false;
            }
        }

        private static T[] CombineArrays<T>(params T[][] arrays)
        {
            // The total length is summed first so the output is allocated once; each array is then
            // copied at the running offset.
            var length = arrays.Sum(a => a.Length);

            var combined = new T[length];

            var index = 0;

            foreach (var array in arrays)
            {
                Array.Copy(array, 0, combined, index, array.Length);
                index += array.Length;
            }

            return combined;
        }
    }
}
