namespace App.Security
{
   using System;
   using System.IO;
   using System.Security.Cryptography;
   using System.Text;
   using System.Xml;
   using com.TalnoNor.Trading.util;

   public partial class CryptoHelper
   {

      private static string entropySeed;

      internal const ProtectionScope DefaultScope = ProtectionScope.CurrentUser;


      static CryptoHelper() { entropySeed = ReadEntropySeed(); }




      /// <summary>
      /// Encode string.
      /// </summary>
      /// <param name="val">raw string for hash function</param>
      /// <returns>encoded hash</returns>
      internal static string HashText(string val)
      {
         string hashType = "";
         object valCurrentObj = TradeHistory.TradeApplication.Instance.TradeManager.GetRuleValue("HASH_FUNCTION", null);
         if (valCurrentObj != null)
            hashType = valCurrentObj.ToString();

         XmlFormat type = XmlFormat.Md5;
         if (hashType == "2")
         {
            type = XmlFormat.Sha256;
         }
         else
         {
            type = XmlFormat.Md5;
         }

          
         return HashText(val, System.Text.Encoding.ASCII, type);
      }



      public static string HashText(string val, System.Text.Encoding encoding, XmlFormat cryptType)
      {
         byte[] data = encoding.GetBytes(val);
         try
         {
            switch(cryptType)
            {
               case XmlFormat.Md5:
                     // Create a new instance of the MD5CryptoServiceProvider object.
                     using(System.Security.Cryptography.MD5 valBuilder = System.Security.Cryptography.MD5.Create())
                     {
                        // Convert the input string to a byte array and compute the hash.
                        byte[] hashBytes = valBuilder.ComputeHash(data);

                        // Create a new Stringbuilder to collect the bytes
                        // and create a string.
                        StringBuilder valSb = new StringBuilder();

                        // Loop through each byte of the hashed data 
                        // and format each one as a hexadecimal string.
                        for (int i = 0; i < hashBytes.Length; i++)
                        {
                           valSb.Append(hashBytes[i].ToString("x2"));
                        }
                        // Return the hexadecimal string.
                     return valSb.ToString();
                     }
               case XmlFormat.Sha256:
                     using (var sha256 = new System.Security.Cryptography.SHA256Managed())
                     {
                        return BitConverter.ToString(sha256.ComputeHash(data)).Replace("-", "").ToLower();
                     }
            }
         }
         catch (Exception)
         {
         }
         return string.Empty;
      }


      internal static string EncryptToHex(string toSave)
      {
         byte[] source = SaltedHashCodec.Instance.EncodeWithSalt(System.Text.Encoding.Default.GetBytes(toSave));
         string sourceHex = "";
         for (int i = 0; i < source.Length; i++)
            if (source[i] < 0x10)
               sourceHex = sourceHex + "0" + source[i].ToString("x");
            else sourceHex = sourceHex + source[i].ToString("x");
         return (sourceHex);
      }

      internal static byte[] Encrypt(byte[] toSave)
      {
         byte[] source = SaltedHashCodec.Instance.EncodeWithSalt(toSave);
         return source;
      }



      /// <summary>
      /// Encode string.
      /// </summary>
      /// <param name="Message">string to encode</param>
      /// <returns>encoded hash</returns>
      public static string EncryptTripleDes(string Message, bool isVeldeLix)
      {
         string Passphrase = isVeldeLix ? "<TRIPLE_DES_PASSPHRASE_PRODUCT>" : "<TRIPLE_DES_PASSPHRASE_DEFAULT>";

         byte[] Results;
         System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();

         // Step 1. We hash the passphrase using MD5
         // We use the MD5 hash generator as the result is a 128 bit byte array
         // which is a valid length for the TripleDES encoder we use below

         System.Security.Cryptography.MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
         byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));

         // Step 2. Create a new TripleDESCryptoServiceProvider object
         System.Security.Cryptography.TripleDESCryptoServiceProvider TDESAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

         // Step 3. Setup the encoder
         TDESAlgorithm.Key = TDESKey;
         TDESAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
         TDESAlgorithm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

         // Step 4. Convert the input string to a byte[]
         byte[] DataToEncrypt = UTF8.GetBytes(Message);

         // Step 5. Attempt to encrypt the string
         try
         {
            Results = TDESAlgorithm.CreateEncryptor().TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
         }
         finally
         {
            // Clear the TripleDes and Hashprovider services of any sensitive information
            TDESAlgorithm.Clear();
            HashProvider.Clear();
         }

         // Step 6. Return the encrypted string as a base64 encoded string
         return Convert.ToBase64String(Results);
      }

      /// <summary>
      /// Decode string.
      /// </summary>
      /// <param name="Message">string to decode</param>
      /// <returns>encoded string decoded</returns>
       internal static string DecryptTripleDes(string Message, bool isVeldeLix, bool throwExcption = false)
       {
          string Passphrase = isVeldeLix ? "<TRIPLE_DES_PASSPHRASE_PRODUCT>" : "<TRIPLE_DES_PASSPHRASE_DEFAULT>";

          byte[] Result = null;
          System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();

          // Step 1. We hash the passphrase using MD5
          // We use the MD5 hash generator as the result is a 128 bit byte array
          // which is a valid length for the TripleDES encoder we use below

          System.Security.Cryptography.MD5CryptoServiceProvider HashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();
          byte[] bs = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));

          // Step 2. Create a new TripleDESCryptoServiceProvider object
          System.Security.Cryptography.TripleDESCryptoServiceProvider TDESAlgorithm = new System.Security.Cryptography.TripleDESCryptoServiceProvider();

          // Step 3. Setup the decoder
          TDESAlgorithm.Key = bs;
          TDESAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
          TDESAlgorithm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

          string res = string.Empty;
          // Step 4. Convert the input string to a byte[]
          try
          {
             byte[] DataToDecrypt = Convert.FromBase64String(Message);

             if (DataToDecrypt.Length == 0)
             {
                return(res);
             }

             // Step 5. Attempt to decrypt the string
             Result = TDESAlgorithm.CreateDecryptor().TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
             res = UTF8.GetString(Result);
          }
          catch (System.FormatException e)
          {
             Utils.LogException(e);
                 if (throwExcption)
                 {
                     throw;
                 }
          }
          finally
          {
             // Clear the TripleDes and Hashprovider services of any sensitive information
             TDESAlgorithm.Clear();
             HashProvider.Clear();
          }

          // Step 6. Return the decrypted string in UTF8 format
          return (res);
       }




      internal static string DecryptFromHex(string fromSaved)
      {
         string str1 = fromSaved;
         byte[] buff = new byte[str1.Length / 2];
         int j = 0;
         for (int i = 0; i < str1.Length - 1; i += 2)
         {
            buff[j++] = (byte)((HexDigitValue(str1[i]) * 16) + HexDigitValue(str1[i + 1]));
         }

         return (System.Text.Encoding.Default.GetString(SaltedHashCodec.Instance.DecodeVerified(buff)));
      }



      private static byte HexDigitValue(char hexDig)
      {
         switch (hexDig)
         {
            case '0':
               return (byte)0;
            case '1':
               return (byte)1;
            case '2':
               return (byte)2;
            case '3':
               return (byte)3;
            case '4':
               return (byte)4;
            case '5':
               return (byte)5;
            case '6':
               return (byte)6;
            case '7':
               return (byte)7;
            case '8':
               return (byte)8;
            case '9':
               return (byte)9;
            case 'a':
               return (byte)10;
            case 'A':
               return (byte)10;
            case 'b':
               return (byte)11;
            case 'B':
               return (byte)11;
            case 'C':
               return (byte)12;
            case 'c':
               return (byte)12;
            case 'D':
               return (byte)13;
            case 'd':
               return (byte)13;
            case 'E':
               return (byte)14;
            case 'e':
               return (byte)14;
            case 'F':
               return (byte)15;
            case 'f':
               return (byte)15;
            default:
               return (byte)0;
         }
      }



      private static byte[] GetEntropy()
      {
          if (string.IsNullOrEmpty(CryptoHelper.entropySeed))
          {
             return(null);
          }

         return System.Text.Encoding.UTF8.GetBytes(CryptoHelper.entropySeed);
      }

      /// <summary>
      /// Decrypt inputStr by windows DataProtect
      /// </summary>
      /// <param name="inputStr">input encrypted string</param>
      /// <returns>decrypted string</returns>
      internal static string UnprotectString(string inputStr, ProtectionScope scope = ProtectionScope.LocalMachine)
      {
         if (string.IsNullOrEmpty(inputStr))
         {
            return null;
         }

         try
         {
            byte[] encryptedData = Convert.FromBase64String(inputStr);
            var entropy = GetEntropy();
            if (entropy == null) return null;

            var protectionScope = scope == ProtectionScope.LocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
            byte[] decryptedData = ProtectedData.Unprotect(encryptedData, entropy, protectionScope);
            return (Encoding.UTF8.GetString(decryptedData));
         }
         catch (CryptographicException)
         {
            Utils.Log("CryptographicException: password didn't decrypt");

         }
         catch (Exception e)
         {
            Utils.LogException(e, "password didn't decrypt");
         }

         return null;
      }

      internal static bool IsWindows
      {
         get
         {
            return (Environment.OSVersion.Platform == PlatformID.Win32NT);

         }
      }

      internal static void WriteProtectedValue(XmlElement xml, string input)
      {
         xml.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("encodingType"));
         xml.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("encryptingSystem"));

         if (!File.Exists("System.Security.Cryptography.ProtectedData.dll"))
         {
            xml.Attributes["value"].Value = CryptoHelper.EncryptToHex(input==null ? null : input.ToString());
            xml.Attributes["encodingType"].Value = ((int)OutputEncoding.Encoded).ToString();
            xml.Attributes["encryptingSystem"].Value = 1.ToString();
         }
         else
         {
            xml.Attributes["value"].Value = CryptoHelper.ProtectString(input.ToString(), DefaultScope);
            xml.Attributes["encodingType"].Value = ((int)OutputEncoding.Encoded).ToString();
            xml.Attributes["encryptingSystem"].Value = (CryptoHelper.IsWindows ? 0 : 1).ToString();
         }
      }


      /// <summary>
      /// Encrypt string using DataProtect
      /// </summary>
      /// <param name="inputStr">input string</param>
      /// <param name="scope">user or machine</param>
      /// <returns>encrypted string in base64</returns>
      internal static string ProtectString(string inputStr, ProtectionScope scope)
      {
         if (string.IsNullOrEmpty(inputStr))
         {
            return null;
         }

         try
         {
            byte[] dataToEncrypt = Encoding.UTF8.GetBytes(inputStr);

            var entropy = GetEntropy();
            if (entropy == null) return null;

            var protectionScope = scope == ProtectionScope.LocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
            return Convert.ToBase64String(ProtectedData.Protect(dataToEncrypt, entropy, protectionScope));
         }
         catch (Exception e)
         {
            Utils.LogException(e, "password didn't encrypt");

            return String.Empty;
         }
      }





      /// <summary>
      /// Decode byte array.
      /// </summary>
      /// <param name="toSave">encoded byte array</param>
      /// <returns>decoded byte array</returns>
      internal static byte[] Decrypt(byte[] toSave)
      {
         byte[] source = SaltedHashCodec.Instance.DecodeVerified(toSave);
         return source;
      }

      internal enum ProtectionScope
      {
         LocalMachine = 0,
         CurrentUser = 1,
      }

      internal enum OutputEncoding
      {
         Plain = 0,
         Encoded = 1,
      }

   }

}
