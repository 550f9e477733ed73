namespace App.Security
{
   using System;
   using System.IO;
   using System.Text;
   using System.Xml;

   /// <summary>
   /// The store of XML files encoded with the program's salted codec (SaltedHashCodec).
   /// </summary>
   internal class ConfigProvider : IXmlStore
   {
      private readonly SaltedHashCodec codec;

      internal ConfigProvider(SaltedHashCodec codec)
      {
         this.codec = codec;
      }

      public void SaveXmlDocument(string fileName, XmlDocument xmlDoc, string method)
      {
         try
         {
            File.WriteAllBytes(fileName, this.codec.EncodeWithSalt(Encoding.UTF8.GetBytes(xmlDoc.OuterXml)));
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// The decoded document, or null when the file is missing or is not of this codec.
      /// </summary>
      public XmlDocument LoadXmlDocument(string fileName)
      {
         try
         {
            if (!File.Exists(fileName))
            {
               return null;
            }
            byte[] data = this.codec.DecodeVerified(File.ReadAllBytes(fileName));
            if (data == null || data.Length == 0)
            {
               return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(Encoding.UTF8.GetString(data));
            return doc;
         }
         catch (Exception)
         {
            return null;
         }
      }

      public string CipherName
      {
         get
         {
            return "CONFIG";
         }
      }
   }
}
