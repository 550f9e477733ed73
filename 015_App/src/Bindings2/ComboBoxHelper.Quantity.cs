using System;
using com.TalnoNor.Trading.cache;

namespace Bindings2
{
    public static partial class ComboBoxHelper
    {
        /// <summary>
        /// Applies an instrument's quantity format to a quantity box (the chart's quantity bar, before its value is
        /// put back and its step set): the decimals of the instrument's lot amounts for the account, and the smallest
        /// and largest order amount (in lots, or times the lot size when quantities are shown in units).
        /// </summary>
        public static void ProcessCodeParams(OrderEntry2.NumericComboCtrl box, Trading.Orders.IInstrument instrument, TradeHistory.SessionSettings settings, Account account)
        {
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric numeric = box?.GetNumericControl();
            if (numeric == null || instrument == null)
            {
                return;
            }
            bool inLots = settings == null || settings.IsQuantityInLots;
            double factor = inLots ? 1.0 : instrument.LotSize;
            numeric.DecimalPlaces = Math.Max(0, Math.Min(99, Trading.Orders.LotLimits.GetRoundedLotAmount(instrument, inLots, ProductType.General, account)));
            decimal minimum = ToDecimal(Trading.Orders.LotLimits.GetMinOrderLots(instrument, account, ProductType.General) * factor);
            decimal maximum = ToDecimal(Trading.Orders.LotLimits.GetMaxOrderLots(instrument, account, ProductType.General) * factor);
            if (maximum < minimum)
            {
                maximum = minimum;
            }
            numeric.Minimum = minimum;
            numeric.Maximum = maximum;
        }

        private static decimal ToDecimal(double value)
        {
            const double limit = 7.9e27;
            if (double.IsNaN(value))
            {
                return 0m;
            }
            return (decimal)Math.Max(-limit, Math.Min(limit, value));
        }
    }
}
