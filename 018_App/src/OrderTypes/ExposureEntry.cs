/*
 * Works out what an asset quantity is worth in the account's currency, and reports how much of an
 * exposure amount is available or counted in total after a signed adjustment.
 */
using AlertLevel = com.TalnoNor.Trading.cache.AlertLevel;
using TradeHistory;
using System;

namespace OrderTypes
{
    public class ExposureEntry
    {
        public String AssetName;
        public double Amount;
        public double Threshold;
        public ViewMode ViewMode;
        public SwitchMode SwitchMode;
        public double Adjustment;

        /// <summary>
        /// Multiplies qty by the asset instrument's last price and by the cross price into
        /// account.Currency. It returns -1 when the asset or its instrument can't be found, or when
        /// either price is NaN. For example, qty 10, price 5 and cross price 1.2 give 60.
        /// </summary>
        public double CalculateValue(double qty, IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
        {
            com.TalnoNor.Trading.cache.Asset asset = TradeApplication.Instance.TradeManager.DCache.FindAssetByName(AssetName);
            double price = asset?.Instrument != null ? asset.Instrument.Level1.getLastPrice(account) : Double.NaN;
            double crossPrice = asset?.Instrument != null ? asset.Instrument.DataCache.CrossPrices.GetCrossPrice(asset.Instrument.Exp2, account.Currency, AlertLevel.LAST) : Double.NaN;
            if (double.IsNaN(price) || double.IsNaN(crossPrice))
            {
                return -1;
            }
            return qty * price * crossPrice;
        }

        /// <summary>
        /// Only a negative Adjustment reduces the result. Amount 100 with Adjustment -30 gives 70,
        /// while Adjustment +30 still gives 100.
        /// </summary>
        public double GetAvailableAmount() {
            if (Adjustment >= 0) {
                return Amount;
            }
            return Amount - Math.Abs(Adjustment);
        }

        /// <summary>
        /// Adds the signed adjustment, so Amount 100 with Adjustment +30 gives 130.
        /// </summary>
        public double GetTotalAmount() {
            return Amount + Adjustment;
        }
    }
}
