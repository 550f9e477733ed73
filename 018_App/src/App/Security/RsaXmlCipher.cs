/*
 * Encrypts XML documents, strings and byte arrays with RSA using OAEP padding, splitting plaintext
 * into chunks small enough for one RSA block each and concatenating the encrypted blocks. Saving
 * encrypts a document's InnerXml with the public key and writes it as text. Loading decrypts with
 * the private key and parses the result, returning null on any failure so a caller trying several
 * stores can move on. String forms encode text as UTF-32 and join Base64 blocks, while byte forms
 * join raw fixed-size blocks, each block's bytes reversed after encryption and reversed back
 * before decryption.
 */
namespace App.Security
{
   using System;
   using System.Collections;
   using System.Linq;
   using System.IO;
   using System.Security.Cryptography;
   using System.Text;
   using System.Xml;

   /// <summary>
   /// CryptoStorage class to encrypt config and save it to file
   /// </summary>
   public class RsaXmlCipher : IXmlStore
   {
      /// <summary>
      /// Modulus size in bits; 1024 gives 128-byte RSA blocks, from which every chunk size and
      /// block length below is derived.
      /// </summary>
      private int keySizeBits = 1024;
      private string privateKeyXml = "<RSA_PRIVATE_KEY_XML>";
      private string publicKeyXml = "<RSA_PUBLIC_KEY_XML>";

      public void SaveXmlDocument(string fileName, XmlDocument xmlDoc, string method)
      {
         try
         {
            // encrypt config file with RSA before save to file
            string xmlEncrypted = this.EncryptRsa(xmlDoc.InnerXml, this.keySizeBits, this.publicKeyXml);
            File.WriteAllText(fileName, xmlEncrypted);
         }
         catch (Exception)
         {
            // The exception is rethrown unchanged, so encryption or write failures reach the
            // caller, unlike in LoadXmlDocument.
            throw;
         }
      }

      /// <summary>
      /// get XML from file and decrypt it
      /// </summary>
      /// <param name="fileName"></param>
      /// <returns></returns>
      public XmlDocument LoadXmlDocument(string fileName)
      {
         try{
            string xmlEncrypted = File.ReadAllText(fileName);
            if (xmlEncrypted.Length == 0)
            {
               return(null);
            }
            string decrypted = this.DecryptRsa(xmlEncrypted, this.keySizeBits, this.privateKeyXml);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // A null resolver keeps the parser from fetching external DTDs or entities referenced
            // in the decrypted text.
            doc.XmlResolver = null;
            doc.LoadXml(decrypted);
            return (doc);

         }
         catch (Exception)
         {
            // A missing file, bad Base64, a failed decryption or malformed XML all end here as
            // null.
            return null;
         }
      }


      public string CipherName {
              get
              {
                       return( "RSA" );
              }
      }

      /// <summary>
      /// RSA Data Encryption 
      /// </summary>
      /// <param name="inputString">inputString</param>
      /// <param name="dwKeySize">dwKeySize</param>
      /// <param name="xmlString">xmlString</param>
      /// <returns>returns</returns>
      public string EncryptRsa(string inputString, int dwKeySize, string xmlString)
      {
         using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(dwKeySize))
         {
         rsaCryptoServiceProvider.FromXmlString(xmlString);
         int keySize = dwKeySize / 8;
         byte[] bytes = Encoding.UTF32.GetBytes(inputString);

         // OAEP with SHA-1 reserves 42 bytes per block, so with 1024 bits each chunk holds 128 -
         // 42 = 86 plaintext bytes.
         int bufferSize = keySize - 42;
         int dataLength = bytes.Length;
         int iterations = dataLength / bufferSize;



         StringBuilder sb = new StringBuilder();
         // The loop runs iterations + 1 times, so 200 bytes give chunks of 86, 86 and 28; when the
         // length is an exact multiple, such as 172, the final pass encrypts an empty chunk,
         // adding a block that decrypts to nothing.
         for (int index = 0; index <= iterations; index++)
         {
            byte[] tempBytes = new byte[(
                (dataLength - bufferSize * index) > bufferSize) ? bufferSize : (dataLength - bufferSize * index)];
            Buffer.BlockCopy(bytes, bufferSize * index, tempBytes, 0, tempBytes.Length);
            byte[] encryptedBytes = rsaCryptoServiceProvider.Encrypt(tempBytes, true);
            Array.Reverse(encryptedBytes);
            // Each 128-byte block becomes 172 Base64 characters, the fixed width DecryptRsa slices
            // by.
            sb.Append(Convert.ToBase64String(encryptedBytes));
         }
         return sb.ToString();
         }
      }

      /// <summary>
      /// RSA Data Decryption
      /// </summary>
      /// <param name="inputString">inputString</param>
      /// <param name="dwKeySize">dwKeySize</param>
      /// <param name="xmlString">xmlString</param>
      /// <returns>returns</returns>
      public string DecryptRsa(string inputString, int dwKeySize, string xmlString)
      {

         using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(dwKeySize))
         {
         rsaCryptoServiceProvider.FromXmlString(xmlString);
         // Base64 length of one key-sized block: for 128 bytes, 128 % 3 is 2, so 42 * 4 + 4 = 172
         // characters including padding.
         int base64BlockSize = ((dwKeySize / 8) % 3 != 0) ?
             (((dwKeySize / 8) / 3) * 4) + 4 : ((dwKeySize / 8) / 3) * 4;
         // Only whole 172-character blocks are read; characters past the last full block are not
         // decrypted.
         int iterations = inputString.Length / base64BlockSize;
         var arrayList = new System.Collections.ArrayList();
         for (int i = 0; i < iterations; i++)
         {
            byte[] encryptedBytes = Convert.FromBase64String(
                inputString.Substring(base64BlockSize * i, base64BlockSize));
            Array.Reverse(encryptedBytes);
            arrayList.AddRange(rsaCryptoServiceProvider.Decrypt(encryptedBytes, true));
         }
         // Decrypted chunks are joined in order before UTF-32 decoding, so a character split
         // across two chunks is restored.
         return Encoding.UTF32.GetString(arrayList.ToArray(Type.GetType("System.Byte")) as byte[]);
         }
      }

      /// <summary>
      /// String encription
      /// </summary>
      /// <param name="inputString">inputString</param>
      /// <returns>returns</returns>
      public string Encrypt(string inputString)
      {
         return EncryptRsa(inputString, this.keySizeBits, this.publicKeyXml);

      }
      
      public string Decrypt(string inputString)
      {
         return DecryptRsa(inputString, this.keySizeBits, this.privateKeyXml);

      }


      public byte[] Encrypt(byte[] bytes)
      {
         RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(this.keySizeBits);
         rsaCryptoServiceProvider.FromXmlString(this.publicKeyXml);

         int keySize = this.keySizeBits / 8;
         int bufferSize = keySize - 42;
         int dataLength = bytes.Length;
         int iterations = dataLength / bufferSize;
         // Each block, including an empty final one, occupies exactly keySize bytes, so 200 input
         // bytes give 3 * 128 = 384 output bytes.
         byte[] output = new byte[keySize * (iterations + 1)];


         for (int index = 0; index <= iterations; index++)
         {
            byte[] tempBytes = new byte[(
                (dataLength - bufferSize * index) > bufferSize) ? bufferSize : (dataLength - bufferSize * index)];
            Buffer.BlockCopy(bytes, bufferSize * index, tempBytes, 0, tempBytes.Length);
            byte[] encryptedBytes = rsaCryptoServiceProvider.Encrypt(tempBytes, true);
            Array.Reverse(encryptedBytes);
            Buffer.BlockCopy(encryptedBytes, 0, output, keySize * index, encryptedBytes.Length);
         }
         return output;
      }


      public byte[] Decrypt(byte[] bytes)
      {
          RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(this.keySizeBits);
         rsaCryptoServiceProvider.FromXmlString(this.privateKeyXml);
          int base64BlockSize = this.keySizeBits / 8;
         int iterations = bytes.Length / base64BlockSize;

         byte[] decryptedBytes = new byte[base64BlockSize];
         byte[] output = new byte[(base64BlockSize - 42) * iterations];  // important - standard C# disregard leading  00.
                                                                         // bytes copy into output at once in order to preserve leading 00 bytes.
         int outIndex = 0;

         for (int i = 0; i < iterations; i++)
         {


            Buffer.BlockCopy(bytes, base64BlockSize * i, decryptedBytes, 0, decryptedBytes.Length);
            // decryptedBytes is reused as the ciphertext buffer on each pass and reversed in place
            // to undo the reversal done in Encrypt.
            Array.Reverse(decryptedBytes);
            byte[] buff = rsaCryptoServiceProvider.Decrypt(decryptedBytes, true);
            Buffer.BlockCopy(buff, 0, output, outIndex, buff.Length);
            outIndex += buff.Length;
         }
         // output is sized for full 86-byte chunks, so it is trimmed when the last chunk was
         // shorter or empty.
         if (outIndex != output.Length)
         {
            Array.Resize(ref output, outIndex);
         }
         return output;

      }

   }
}
