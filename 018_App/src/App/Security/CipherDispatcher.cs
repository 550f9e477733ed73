/*
 * Routes XML document saving and loading across an ordered list of IXmlStore back ends. Saving
 * goes to the store whose CipherName matches the requested method, and loading tries each store
 * until one returns a document.
 */
namespace App.Security
{
   using System.Security;
   using System.Xml;
   using System.Collections.Generic;

   internal class CipherDispatcher : IXmlStore
   {
      private List<IXmlStore> stores;

      void IXmlStore.SaveXmlDocument(string fileName, XmlDocument xmlDoc, string method)
      {
         foreach(IXmlStore cryptoStorage in this.stores)
         {
            if (cryptoStorage.CipherName == method)
            {
               cryptoStorage.SaveXmlDocument(fileName, xmlDoc, method);
               return;
            }

         }
         // With no name match, the first store takes the save; with an empty list, the save does
         // nothing.
         if (this.stores.Count > 0)
         {
            this.stores[0].SaveXmlDocument(fileName, xmlDoc, method);  // default as first

               return;
         }
      }

      XmlDocument IXmlStore.LoadXmlDocument(string fileName)
      {
         XmlDocument document = null;
         foreach(IXmlStore cryptoStorage in this.stores)
         {
             document = cryptoStorage.LoadXmlDocument(fileName);
            if (document != null)
            {
                 break;
            }
         }
         return document;
      }
      string IXmlStore.CipherName
      {
         get
         {
            return "DEFAULT";
         }
      }
      internal CipherDispatcher(SaltedHashCodec pr)
      {
         this.stores = new List<IXmlStore>();

            // Store order sets load priority and the save fallback, so the first entry added acts
            // as the default.
            this.stores.Add(new DefaultProvider());
            this.stores.Add(new ConfigProvider(pr));
            this.stores.Add(new RsaXmlCipher());


      }
   }

}
