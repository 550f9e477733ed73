using System;
using System.Globalization;
using com.TalnoNor.Trading.cache;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// Quantities of an instrument as the chart shows them: a volume as text (in lots or in
    /// units), an order size, an amount of money, and the default, minimal, maximal quantity and
    /// its step for an account.
    /// </summary>
    public static class AccountMetrics
    {
        /// <summary>
        /// A volume as text, with as many decimals as the lot step has in lots, and whole units
        /// otherwise.
        /// </summary>
        public static string GetVolumeUnit(IInstrument instrument, double volume, bool inLots, ProductType productType)
        {
            int decimals = inLots && instrument != null ? Decimals((double)instrument.LotStep) : 0;
            return Math.Round(volume, decimals).ToString("N" + decimals, CultureInfo.CurrentCulture);
        }

        public static string FormatQuantity(IInstrument instrument, double quantity, bool inLots, Account account)
        {
            return GetVolumeUnit(instrument, quantity, inLots, ProductType.General);
        }

        /// <summary>
        /// An order size; a currency order shows the currency after the amount.
        /// </summary>
        public static string FormatOrderSize(IInstrument instrument, double quantity, bool isFxOrder, string currency)
        {
            string text = GetVolumeUnit(instrument, quantity, !isFxOrder, ProductType.General);
            return isFxOrder && !string.IsNullOrEmpty(currency) ? text + " " + currency : text;
        }

        public static string FormatMoney(IInstrument instrument, double amount, string currencyCode, ProductType productType)
        {
            string text = amount.ToString("N2", CultureInfo.CurrentCulture);
            return string.IsNullOrEmpty(currencyCode) ? text : text + " " + currencyCode;
        }

        public static decimal GetMaximumAmount(IInstrument instrument, ProductType productType)
        {
            return instrument?.MaximalLot ?? int.MaxValue;
        }

        public static decimal GetMinimalQuantity(IInstrument instrument, Account account, ProductType productType)
        {
            return instrument?.MinimalLot ?? GetQuantityStep(instrument, account, productType);
        }

        public static decimal GetQuantityStep(IInstrument instrument, Account account, ProductType productType)
        {
            return instrument != null && instrument.LotStep > 0 ? instrument.LotStep : 1m;
        }

        /// <summary>
        /// The number of decimals of a step (0.01 gives 2, 5 gives 0).
        /// </summary>
        internal static int Decimals(double step)
        {
            int decimals = 0;
            while (step > 0 && decimals < 10 && Math.Abs(step - Math.Round(step)) > 1e-10)
            {
                step *= 10;
                decimals++;
            }
            return decimals;
        }
    }
}
