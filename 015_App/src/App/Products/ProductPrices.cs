/*
 * Holds a product's two prices and turns them into display text: single formatted prices, a
 * combined non-pro/pro text, and a split of such text into primary and secondary styled parts. A
 * missing price is NaN and is shown as the translated free text. When a currency asset is present,
 * it does the number formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Controls2;
using Resources;
using com.TalnoNor.Trading.cache;

namespace App.Products
{
    public class ProductPrices : ILocalizable
    {
        private string freeText;
        private string separator;
        private double proPrice;
        private double nonProPrice;
        private Asset currency;

        public string ProPriceText => FormatPrice(proPrice);
        public string NonProPriceText => FormatPrice(nonProPrice);
        public string CombinedPriceText => BuildCombinedPriceText();
        public bool HasNoPrice => Double.IsNaN(proPrice) && Double.IsNaN(nonProPrice);
        public ProductPrices(double proPrice, double nonProPrice, Asset currency)
        {
            this.proPrice = proPrice;
            this.nonProPrice = nonProPrice;
            this.currency = currency;
            Localize();
        }
        /// <summary>
        /// Splits on each character of the separator and puts the separator back as a secondary
        /// part between the pieces. Example with a '.' decimal separator and no currency:
        /// "12.50/15.00" becomes "12", ".50", "/", "15" and ".00", alternating primary and
        /// secondary.
        /// </summary>
        public List<PriceTextPart> SplitPriceText(string priceText)
        {
            List<PriceTextPart> parts = new List<PriceTextPart>();
            string[] priceParts = priceText.Split(separator.ToCharArray());
            for (int i = 0; i < priceParts.Length; i++)
            {
                if (i != 0)
                {
                    parts.Add(new PriceTextPart(separator, PriceTextStyle.Secondary));
                }
                parts.AddRange(SplitSinglePrice(priceParts[i]));
            }
            return parts;
        }

        /// <summary>
        /// The free text stays whole as one primary part. Otherwise the text is split at the first
        /// currency decimal separator of the current culture, else at the first space, else kept
        /// whole.
        /// </summary>
        List<PriceTextPart> SplitSinglePrice(string singlePriceText)
        {
            if(singlePriceText == freeText)
            {
                return new List<PriceTextPart>() {
                    new PriceTextPart(singlePriceText, PriceTextStyle.Primary) 
                };
            }

            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            List<PriceTextPart> result = SplitAtSeparator(singlePriceText, decimalSeparator);
            if (result != null) 
                return result;
            List<PriceTextPart> resultWithSpace = SplitAtSeparator(singlePriceText, " ");
            if (resultWithSpace != null)
                return resultWithSpace;

            return new List<PriceTextPart>() { new PriceTextPart(singlePriceText, PriceTextStyle.Primary) };
        }
        /// <summary>
        /// Returns null when the separator is absent. Otherwise the first part ends just before the
        /// first occurrence, and the second part starts with it.
        /// </summary>
        List<PriceTextPart> SplitAtSeparator(string price, string separator)
        {
            if (!price.Contains(separator)) 
                return null;
            return new List<PriceTextPart>() { 
                new PriceTextPart(price.Substring(0, price.IndexOf(separator)), PriceTextStyle.Primary),
                new PriceTextPart(price.Substring(price.IndexOf(separator)), PriceTextStyle.Secondary) 
            };
        }

        /// <summary>
        /// Both prices missing gives the free text alone. A missing pro price gives the non-pro
        /// text, the separator and the free text. Otherwise the non-pro price without currency
        /// comes first, followed by the separator and the pro price with currency.
        /// </summary>
        string BuildCombinedPriceText()
        {
            if (HasNoPrice)
            {
                return freeText;
            }
            else if (!HasNoPrice && Double.IsNaN(proPrice))
            {
                return NonProPriceText + separator + FormatPrice(proPrice, false);
            }
            else if (!HasNoPrice)
            {
                return FormatPrice(nonProPrice, true) + separator + FormatPrice(proPrice, false);
            }
            else
            {
                return FormatPrice(nonProPrice, false) + separator + FormatPrice(proPrice, false);
            }
        }

        /// <summary>
        /// The NaN check comes before the currency check. With no currency asset, the number gets
        /// two decimals in the current culture, and withoutCurrency has no effect.
        /// </summary>
        string FormatPrice(double price, bool withoutCurrency = false)
        {
            if (Double.IsNaN(price))
                return freeText;
            if (currency == null)
                return price.ToString("N2");
            if (!withoutCurrency)
            {
                return currency.formatPrice(price);
            }
            else
            {
                return currency.formatPriceWithOutAssetCurrency(price);
            }
        }

        #region Localize
        /// <summary>
        /// The free text is upper-cased invariantly. SplitSinglePrice compares against this same
        /// value, so a free piece is never split.
        /// </summary>
        public void Localize()
        {
            freeText = global::Charting.Localization2.Translate("AdditionalProperty.free").ToUpperInvariant();
            separator = "/";
        }
        #endregion
    }
}
