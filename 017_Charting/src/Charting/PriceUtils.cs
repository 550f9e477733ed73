using System;
using com.TalnoNor.Trading.util;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// Price arithmetic of the chart's SL/TP lines: the price of a stop-loss / take-profit at an
    /// offset from an order's price (the offset a price distance, a number of ticks or a percent),
    /// the distance between two prices in ticks or points, and its text in the user's offset mode
    /// (ticks or points, as the instrument's formatOffset writes it).
    /// </summary>
    public static class PriceUtils
    {
        /// <summary>An offset of kind <paramref name="kind"/> as a price distance from <paramref name="basePrice"/>.</summary>
        public static double ToPriceDistance(IInstrument instrument, double basePrice, double offset, SlTpValueType kind)
        {
            switch (kind)
            {
                case SlTpValueType.PriceIncrement:
                    return instrument != null ? (double)instrument.CalculateOffset(basePrice, (decimal)offset) : offset;
                case SlTpValueType.Percent:
                    return Math.Abs(basePrice) * offset / 100d;
                default:
                    return offset;
            }
        }

        /// <summary>
        /// The price of a stop-loss (<paramref name="isSl"/>) or take-profit of a buy or sell at
        /// <paramref name="distance"/> from <paramref name="basePrice"/>: a buy's stop-loss lies below,
        /// its take-profit above; a sell's the other way round. Rounded to the instrument's tick.
        /// </summary>
        public static double CalculateSlTpPrice(IInstrument instrument, bool isBuy, bool isSl, double basePrice, double distance, SlTpValueType kind)
        {
            double d = Math.Abs(ToPriceDistance(instrument, basePrice, distance, kind));
            bool below = isBuy == isSl;
            double price = below ? basePrice - d : basePrice + d;
            return instrument != null ? instrument.roundPrice(price) : price;
        }

        /// <summary>The limit price of a stop-limit stop-loss: the stop-loss price moved on by the stop-to-limit gap.</summary>
        public static double CalculateSllPrice(IInstrument instrument, bool isBuy, double basePrice, double slDistance, double sllDistance, SlTpValueType kind)
        {
            double sl = CalculateSlTpPrice(instrument, isBuy, true, basePrice, slDistance, kind);
            double gap = Math.Abs(ToPriceDistance(instrument, basePrice, sllDistance, kind) - ToPriceDistance(instrument, basePrice, slDistance, kind));
            double price = isBuy ? sl - gap : sl + gap;
            return instrument != null ? instrument.roundPrice(price) : price;
        }

        /// <summary>How offsets are shown for the instrument: in ticks.</summary>
        public static OffsetModeView GetOffsetMode(IInstrument instrument) => OffsetModeView.Ticks;

        /// <summary>
        /// The mode an order's stop-loss / take-profit offset is kept in, as the orders table formats it: a distance in
        /// ticks (also a trailing one) in ticks, in points in points, a percent in percent; a leg kept as a price has no
        /// offset mode (null: the table then takes the instrument's mode).
        /// </summary>
        public static OffsetModeView? GetStopLossOffsetMode(IInstrument instrument, HistoryRequests2.OrderTriggerState holder)
        {
            return holder == null ? (OffsetModeView?)null : ToOffsetMode(holder.StopTriggerType);
        }

        public static OffsetModeView? GetTakeProfitOffsetMode(IInstrument instrument, HistoryRequests2.OrderTriggerState holder)
        {
            return holder == null ? (OffsetModeView?)null : ToOffsetMode(holder.LimitTriggerType);
        }

        private static OffsetModeView? ToOffsetMode(App.Alerts.OffsetType kind)
        {
            switch (kind)
            {
                case App.Alerts.OffsetType.Ticks:
                case App.Alerts.OffsetType.Trailing:
                    return OffsetModeView.Ticks;
                case App.Alerts.OffsetType.Points:
                    return OffsetModeView.Points;
                case App.Alerts.OffsetType.Percent:
                    return OffsetModeView.Percent;
                default:
                    return null;
            }
        }

        /// <summary>The number of ticks between two prices.</summary>
        public static decimal GetTickDistance(double basePrice, double price, IInstrument instrument)
        {
            if (instrument == null) return (decimal)Math.Abs(price - basePrice);
            return instrument.CaclulateTicks(basePrice, (decimal)Math.Abs(price - basePrice));
        }

        public static double GetPriceDistance(double basePrice, double price) => Math.Abs(price - basePrice);

        /// <summary>A tick count in the given mode: ticks as they are, points as the price distance.</summary>
        public static double ConvertOffset(double ticks, IInstrument instrument, OffsetModeView mode)
        {
            if (mode == OffsetModeView.Points && instrument != null)
                return (double)((decimal)ticks * instrument.PipsSize);
            return ticks;
        }

        public static string FormatOffset(double value, IInstrument instrument, OffsetModeView mode)
        {
            if (mode == OffsetModeView.Points)
                return instrument != null ? instrument.formatPrice(value, true) : value.ToString("0.#####");
            return instrument != null ? instrument.formatOffset(value, mode == OffsetModeView.TicksFractionalForForex, true) : value.ToString("0.#");
        }

        public static string GetOffsetSuffix(OffsetModeView mode) => mode == OffsetModeView.Points ? " pts" : " ticks";
    }

    /// <summary>The same arithmetic under the names the SL/TP tool uses (SlTpOrderTool).</summary>
    public static class OffsetModeUtils
    {

        /// <summary>The take-profit price at <paramref name="tpOffset"/> from the order's price.</summary>
        public static double CalculateTakeProfitPrice(IInstrument instrument, bool buyTrade, double orderPoint, double slOffset, double tpOffset, SlTpValueType kind)
            => PriceUtils.CalculateSlTpPrice(instrument, buyTrade, false, orderPoint, tpOffset, kind);

        /// <summary>The price distance between two prices.</summary>
        public static double Difference(double basePrice, double price) => Math.Abs(price - basePrice);
    }
}
