using App.Alerts;

namespace Trading.Orders
{
    /// <summary>
    /// The stop-loss and take-profit levels and distances of a paper order from its price and the
    /// SL/TP settings, with the rules of the built protective order (OrderTypes.ProtectiveOrder's
    /// StopLossLevel, StopLossLimitLevel, TakeProfitLevel and the *Ticks figures): a Price or Offset
    /// type holds the level itself, any other type a distance in ticks from the price, below a buy's
    /// price for a stop loss and above it for a take profit (the other way round for a sell). A NaN
    /// value (not set) gives NaN.
    /// </summary>
    public static class OffsetModeCalculator
    {
        /// <summary>The stop-loss (isStopLoss) or take-profit level.</summary>
        public static double aefh(IInstrument instrument, bool isBuy, bool isStopLoss, double price, double value, OffsetType type)
        {
            if (double.IsNaN(value))
                return double.NaN;
            if (type == OffsetType.Price || type == OffsetType.Offset)
                return value;
            int direction = isStopLoss ? (isBuy ? -1 : 1) : (isBuy ? 1 : -1);
            return (double)instrument.CalculatePrice(price, (decimal)value * direction, true);
        }

        /// <summary>
        /// The stop-limit level of a stop loss: a Price type holds it, any other type is a distance
        /// in ticks from the stop-loss level.
        /// </summary>
        public static double aefi(IInstrument instrument, bool isBuy, double price, double stopLoss, double stopLimit, OffsetType type)
        {
            if (double.IsNaN(stopLimit))
                return double.NaN;
            if (type == OffsetType.Price)
                return stopLimit;
            double stopLevel = aefh(instrument, isBuy, true, price, stopLoss, type);
            return (double)instrument.CalculatePrice(stopLevel, (decimal)stopLimit * (isBuy ? -1 : 1), true);
        }

        /// <summary>
        /// The distance in ticks of a stop-loss or take-profit value from the price: a Price type is
        /// converted, any other type already holds the ticks.
        /// </summary>
        public static double aefj(IInstrument instrument, double price, double value, OffsetType type)
        {
            if (double.IsNaN(value))
                return double.NaN;
            if (type != OffsetType.Price)
                return value;
            return (double)instrument.CaclulateTicks(price, (decimal)value - (decimal)price, true);
        }

        /// <summary>
        /// The distance in ticks of the stop limit from the stop loss: with a Price type both are
        /// levels and their distance is converted, any other type already holds the ticks.
        /// </summary>
        public static double aefk(IInstrument instrument, double stopLoss, double stopLimit, OffsetType type)
        {
            if (double.IsNaN(stopLimit))
                return double.NaN;
            if (type != OffsetType.Price)
                return stopLimit;
            return (double)instrument.CaclulateTicks(stopLoss, (decimal)stopLoss - (decimal)stopLimit, true);
        }
    }
}
