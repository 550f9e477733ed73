namespace App.Security
{
   public partial class CryptoHelper
   {
      /// <summary>
      /// The entropy the protected (DPAPI) values are sealed with: the program's salt, the one the
      /// salted codec encodes its files with, so a value protected by one run opens in the next.
      /// </summary>
      private static string ReadEntropySeed()
      {
         return SaltedHashCodec.Instance.SaltGuid.ToString("N");
      }
   }
}
