/*
 * XORs data with a repeating key combined with a fixed 16-byte array, so applying Xor twice with
 * the same key restores the original bytes. The string form returns Base64.
 */
using System.Text;

namespace Utilities
{
    public static class XorCipher
    {
        public static byte[] Xor(byte[] data, byte[] key)
        {
            byte[] result = new byte[data.Length];
            byte[] mixedKey = new byte[data.Length];
            byte[] salt = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };
            for (int i = 0; i < mixedKey.Length; i++)
            {
                // Key and array both wrap by modulo, so a 5-byte key repeats every 5 bytes under
                // the 16-byte cycle. An empty key throws DivideByZeroException for non-empty data.
                mixedKey[i] = (byte)(key[i % key.Length] ^ salt[i % salt.Length]);
            }

            for (int j = 0; j < data.Length; j++)
            {
                result[j] = (byte)(data[j] ^ mixedKey[j]);
            }

            return result;
        }

        /// <summary>
        /// The result is Base64 of the XORed bytes. Reversing it takes Convert.FromBase64String,
        /// the byte overload, and UTF-8 decoding.
        /// </summary>
        public static string Xor(string data, string key)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] result = Xor(dataBytes, keyBytes);
            return System.Convert.ToBase64String(result);
        }

        public static byte[] ApplyXor(byte[] data, byte[] key)
        {
            return Xor(data, key);
        }
    }
}
