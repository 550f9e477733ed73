using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;

namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>
        /// The risk texts of an order's SL/TP (the idea card's name): UpdatePriceRiskTexts, keeping its two risk texts and
        /// dropping the price texts the card builds itself. The tail (the current price, cross price, relative view, the
        /// advanced parameters, the last price and the two trigger kinds) has no counterpart in that calculation.
        /// </summary>
        public static void CalculateSlTpRisks(bool updateSL, bool updateTP, int orderType, bool isBuy, bool slInOffset, bool tpInOffset, decimal slValue, decimal tpValue, IInstrument instrument, Account account, AssetBalance assetBalance, decimal price, decimal stopPrice, decimal volume, ProductType productType, out string slRiskText, out string tpRiskText, decimal optionsPipsSize = -1m, bool addCurrencyForkRiskText = true, object currentPrice = null, double crossPrice = -1.0, bool relativeView = true, object advancedParams = null, double? lastPrice = null, TriggerPrice? slTrigger = null, TriggerPrice? tpTrigger = null)
        {
            UpdatePriceRiskTexts(updateSL, updateTP, orderType, isBuy, slInOffset, tpInOffset, slValue, tpValue, instrument, account, assetBalance, price, stopPrice, volume, out string slPriceText, out slRiskText, out string tpPriceText, out tpRiskText, productType, optionsPipsSize, addCurrencyForkRiskText);
        }

        /// <summary>
        /// An address as the browser panel opens it: trimmed, with "http://" put in front when it names no scheme (a bare
        /// "www.example.com"); null or empty as given.
        /// </summary>
        public static string CorrectUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return url;
            string trimmed = url.Trim();
            if (trimmed.IndexOf("://", StringComparison.Ordinal) > 0 || trimmed.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return trimmed;
            return "http://" + trimmed;
        }

        /// <summary>
        /// A news story's link or text as the browser panel opens it: the server sends it HTML-escaped, so its
        /// entities are decoded (&amp;amp; back to &amp;); null or empty as given.
        /// </summary>
        public static string DecodeFilePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            return System.Net.WebUtility.HtmlDecode(path);
        }
    }
}
