namespace App.Security
{
   using System;
   using System.IO;
   using System.Xml;

   /// <summary>
   /// The store of plain XML files: the first store the dispatcher tries on load, and the one a save
   /// falls back to when no store answers to the method asked.
   /// </summary>
   internal class DefaultProvider : IXmlStore
   {
      public void SaveXmlDocument(string fileName, XmlDocument xmlDoc, string method)
      {
         try
         {
            xmlDoc.Save(fileName);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// The document, or null when the file is missing or is not plain XML (an encrypted file),
      /// so the dispatcher goes on to the next store.
      /// </summary>
      public XmlDocument LoadXmlDocument(string fileName)
      {
         try
         {
            if (!File.Exists(fileName))
            {
               return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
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
            return "DEFAULT";
         }
      }
   }
}
