/*
 * Turns an item name and an error kind into a translated import-validation message by picking the
 * first matching key from a fixed list and passing it to Charting.Localization2.Translate.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace App.Localization
{
    static class ValidationMessages
    {
        /// <summary>
        /// Array order matters, because GetErrorMessage takes the first key that matches, so a
        /// shorter item name can resolve to an earlier entry.
        /// </summary>
        private static readonly string[] abnr = new string[]
        {
            "screen.Import.SavedOrders.ValidationError.Account.NotExist",
            "screen.Import.SavedOrders.ValidationError.Symbol.NotExist",
            "screen.Import.SavedOrders.ValidationError.Side.NotExist",
            "screen.Import.SavedOrders.ValidationError.Side.Incorrect",
            "screen.Import.SavedOrders.ValidationError.OrderType.NotExist",
            "screen.Import.SavedOrders.ValidationError.OrderType.Incorrect",
            "screen.Import.SavedOrders.ValidationError.Price.Incorrect",
            "screen.Import.SavedOrders.ValidationError.Quantity.NotExist",
            "screen.Import.SavedOrders.ValidationError.Quantity.Incorrect",
            "screen.Import.SavedOrders.ValidationError.StopPrice.NotInteger",
            "screen.Import.SavedOrders.ValidationError.StopPrice.Incorrect",
            "screen.Import.SavedOrders.ValidationError.TIF.NotExist",
            "screen.Import.SavedOrders.ValidationError.TIF.Incorrect",
            "screen.Import.SavedOrders.ValidationError.TradingExchange.NotExist",
            "screen.Import.SavedOrders.ValidationError.TrailingStop.Incorrect",
            "screen.Import.SavedOrders.ValidationError.SlPrice.CantUse",
            "screen.Import.SavedOrders.ValidationError.SlPrice.Incorrect",
            "screen.Import.SavedOrders.ValidationError.SlOffset.CantUse",
            "screen.Import.SavedOrders.ValidationError.SlOffset.Incorrect",
            "screen.Import.SavedOrders.ValidationError.TpPrice.CantUse",
            "screen.Import.SavedOrders.ValidationError.TpPrice.Incorrect",
            "screen.Import.SavedOrders.ValidationError.TpOffset.CantUse",
            "screen.Import.SavedOrders.ValidationError.TpOffset.Incorrect",
            "screen.Import.SavedOrders.ValidationError.ProductType.Incorrect",
        };

        /// <summary>
        /// Whitespace is stripped from itemName and it is lower-cased, then it is matched as a
        /// substring of each whole lower-cased key, prefix included. The error kind's name must
        /// appear in the key with exact case. For example, "Stop Price" with Incorrect becomes
        /// "stopprice" and resolves to StopPrice.Incorrect, while "Price" with CantUse resolves to
        /// SlPrice.CantUse because that entry comes first. An empty itemName matches every key, and
        /// a null one makes Regex.Replace throw.
        /// </summary>
        public static string GetErrorMessage(string itemName, ErrorType errorType)
        {
            return global::Charting.Localization2.Translate(abnr.FirstOrDefault(s => s.ToLower().Trim().Contains(Regex.Replace(itemName, @"\s+", "").ToLower())
                                                    && s.Contains(errorType.ToString())));
        }

        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        public enum ErrorType
        {
            /// <summary>
            /// No key contains "None", so this kind makes FirstOrDefault pass null to Translate.
            /// </summary>
            None,
            NotExist,
            Incorrect,
            CantUse,
            NotInteger
        }
    }
}
