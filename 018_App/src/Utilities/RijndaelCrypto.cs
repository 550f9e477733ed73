/*
 * Encrypts and decrypts with Rijndael.Create() in its default mode and padding, writing through a
 * CryptoStream into a MemoryStream. The string overloads encode text and password as UTF-8, use
 * the password bytes directly as the key and a fixed 16-byte array as the IV, and carry the
 * ciphertext as Base64. Decrypt(string) reverses Encrypt(string) when given the same password.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace Utilities
{
    public static class RijndaelCrypto
    {
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream memoryStream = new MemoryStream();
            using (Rijndael rijndael = Rijndael.Create())
            {
                // Key must be 16, 24 or 32 bytes and IV must match the 16-byte block, or setting
                // them throws.
                rijndael.Key = Key;
                rijndael.IV = IV;

                using (ICryptoTransform transform = rijndael.CreateEncryptor())
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(clearData, 0, clearData.Length);
                    // Closing flushes the final padded block into memoryStream before ToArray
                    // reads it; ToArray still works on the closed stream.
                    cryptoStream.Close();
                }
            }

            return memoryStream.ToArray();
        }

        public static string Encrypt(string clearText, string Password)
        {
            byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
            // The password's UTF-8 byte count decides the key size, so a 16-character ASCII
            // password gives a 128-bit key and a 10-character one throws.
            byte[] passwordBytes = Encoding.UTF8.GetBytes(Password);
            byte[] iv = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };
            byte[] cipherBytes = Encrypt(clearBytes, passwordBytes, iv);
            string cipherText = Convert.ToBase64String(cipherBytes);
            return cipherText;
        }

        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream memoryStream = new MemoryStream();
            using (Rijndael rijndael = Rijndael.Create())
            {
                rijndael.Key = Key;
                rijndael.IV = IV;

                using (ICryptoTransform transform = rijndael.CreateDecryptor())
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(cipherData, 0, cipherData.Length);
                    // A wrong key or altered data can make the padding check on the final block
                    // throw here.
                    cryptoStream.Close();
                }
            }

            return memoryStream.ToArray();
        }

        public static string Decrypt(string cipherText, string Password)
        {
            // Invalid Base64 throws FormatException. The IV bytes must stay identical to those in
            // Encrypt(string).
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            byte[] padded = Encoding.UTF8.GetBytes(Password);
            byte[] salt = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };
            byte[] clear = Decrypt(cipherBytes, padded, salt);
            return Encoding.UTF8.GetString(clear);
        }
    }
}
