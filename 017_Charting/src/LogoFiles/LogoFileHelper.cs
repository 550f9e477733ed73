using System.Security.Cryptography;
using System.Text;

namespace LogoFiles
{
    /// <summary>
    /// A logo's file id joins the TradableId with a hash of its address, so a changed address
    /// produces a new file name and triggers a fresh download.
    /// </summary>
    public static class LogoFileHelper
    {
        public static bool HasLogo(IAddressRegistry instrumentsLogoProvider, IInstrument instrument)
        {
            string instrumentLogoId = GetInstrumentLogoId(instrument);
            return instrumentsLogoProvider.Exists(instrumentLogoId);
        }

        public static string GetLogoPath(IAddressRegistry instrumentsLogoProvider, IInstrument instrument)
        {
            string instrumentLogoId = GetInstrumentLogoId(instrument);
            return instrumentsLogoProvider.GetAddress(instrumentLogoId);
        }

        /// <summary>
        /// Old files are removed before the download so that logos from earlier addresses do not
        /// pile up. This matches on the TradableId followed by the separator, so only this
        /// instrument's files are removed.
        /// </summary>
        public static void RefreshLogo(IAddressRegistry instrumentsLogoProvider, IInstrument instrument)
        {
            string logoId = GetInstrumentLogoId(instrument);
            instrumentsLogoProvider.RemoveByPrefix(instrument.TradableId + "_");
            instrumentsLogoProvider.SetAddress(logoId, instrument.LogoAddress);
        }

        private static string GetInstrumentLogoId(IInstrument instrument)
        {
            return $"{instrument.TradableId}_{ComputeSHA256HashFrom(instrument.LogoAddress)}";
        }

        /// <summary>
        /// Lower-case hex of the SHA-256 of the UTF-8 text, always 64 characters. A null address
        /// would throw here.
        /// </summary>
        private static string ComputeSHA256HashFrom(string input)
        {
            var hash = sha256Provider.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// One shared instance is used for all hashing.
        /// </summary>
        private static SHA256 sha256Provider = SHA256.Create();
    }
}
