/*
 * Holds pretrade price bands and uses them to build a localized error for limit orders priced too
 * far from a reference price. Each PretradeRiskInfo is a half-open price range with a change
 * percent. GetErrorByPretradeRisk takes the last price, or the previous close when there is no
 * last price, and finds the first band containing it. It returns a message when a buy limit is at
 * or below that price lowered by the percent, or a sell limit is at or above it raised by the
 * percent; otherwise it returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class PretradeRiskInfo
    {
        /// <summary>
        /// The order side is compared only against these two values, so any other side produces no
        /// error.
        /// </summary>
        private const int OrderSideBuy = 10000;
        private const int OrderSideSell = 10001;

        public readonly double LeftPrice;
        public readonly double RightPrice;
        public readonly double LastChangePercent;

        public PretradeRiskInfo(double leftPrice, double rightPrice, double lastChangePercent)
        {
            LeftPrice = leftPrice;
            RightPrice = rightPrice;
            LastChangePercent = lastChangePercent;
        }

        public bool CheckPrice(double price)
        {
            // The range is half-open: with bands 10 <= x < 20 and 20 <= x < 30, a price of 10 is
            // in the first band and 20 is in the second.
            return price >= LeftPrice && price < RightPrice;
        }

        public override string ToString()
        {
            return string.Format("{0} <= x < {1} ({2})", LeftPrice, RightPrice, LastChangePercent);
        }

        /// <summary>
        /// Returns the percent of the first band that contains the price, so overlapping bands
        /// resolve to the earlier one. NaN means no band matched, and the caller treats that as
        /// nothing to check.
        /// </summary>
        private static double GetChangePercentByPrice(IEnumerable<PretradeRiskInfo> pretradeRiskInfos, double lastPrice)
        {
            foreach (var risk in pretradeRiskInfos)
            {
                if (risk.LeftPrice <= lastPrice && lastPrice < risk.RightPrice)
                    return risk.LastChangePercent;
            }
            return double.NaN;
        }

        /// <summary> Получить текст ошибки, которая возникает от проверки pretrade риска </summary>
        /// <param name="instrument"> Инструмент </param>
        /// <param name="account"> Счет </param>
        /// <param name="orderSide"> Сторона </param>
        /// <param name="limitPrice"> Лимитная цена </param>
        /// <returns> Текст ошибки, которая возникает от проверки pretrade риска </returns>
        public static string GetErrorByPretradeRisk(IInstrument instrument, Account account, int orderSide, double limitPrice)
        {
            // A null instrument, or one with no bands, always yields an empty string.
            if (instrument?.PretradeRiskInfos == null)
                return string.Empty;

            var lastPrice = instrument.Level1.getLastPrice(account);
            var prevClosePrice = instrument.InstrumentDayInfo.GetPrevClosePrice(account);
            // The last price is preferred, and the previous close is used only when the last price
            // is NaN. When both are NaN, no check is made.
            var currentPrice = !double.IsNaN(lastPrice) ? lastPrice : prevClosePrice;
            if (double.IsNaN(currentPrice))
                return string.Empty;

            var changePercent = GetChangePercentByPrice(instrument.PretradeRiskInfos, currentPrice);
            if (double.IsNaN(changePercent))
                return string.Empty;

            // Example: a reference of 100 with 5 percent gives 100 - 5 * 100 / 100 = 95, so a buy
            // limit of 95 or lower returns the error and 95.01 does not.
            if (orderSide == OrderSideBuy && limitPrice <= currentPrice - changePercent * currentPrice / 100)
            {
                // The message shows whichever price served as the reference, formatted by the
                // instrument.
                if (!double.IsNaN(lastPrice))
                    return Charting.Localization2.TranslateWithParams("general.trading.ReferencePrice.LimitPriceLessThanLastPrice", new[] { instrument.formatPrice(lastPrice, true) }, null);
                else
                    return Charting.Localization2.TranslateWithParams("general.trading.ReferencePrice.LimitPriceLessThanBasePrice", new[] { instrument.formatPrice(prevClosePrice, true) }, null);
            }
            // Mirrors the buy check: with a reference of 100 and 5 percent, a sell limit of 105 or
            // higher returns the error.
            if (orderSide == OrderSideSell && limitPrice >= currentPrice + changePercent * currentPrice / 100)
            {
                if (!double.IsNaN(lastPrice))
                    return Charting.Localization2.TranslateWithParams("general.trading.ReferencePrice.LimitPriceGreaterThanLastPrice", new [] { instrument.formatPrice(lastPrice, true) }, null);
                else
                    return Charting.Localization2.TranslateWithParams("general.trading.ReferencePrice.LimitPriceGreaterThanBasePrice", new[] { instrument.formatPrice(prevClosePrice, true) }, null);
            }

            return string.Empty;
        }
    }
}
