/*
 * Converts between SLTPPriceType and the internal offset type in both directions, matching the
 * Absolute, Ticks and Percent members by name.
 */
using PositionPriceType = App.Alerts.OffsetType;

namespace TradeApi.Trading
{
    internal static class TradingUtils
    {
        internal static PositionPriceType ConvertFromAPI(SLTPPriceType sltpPriceType)
        {
            switch (sltpPriceType)
            {
                case SLTPPriceType.Absolute:
                    return PositionPriceType.Absolute;
                case SLTPPriceType.Ticks:
                    return PositionPriceType.Ticks;
                case SLTPPriceType.Percent:
                    return PositionPriceType.Percent;
                // Any value other than the three known members falls back to Absolute instead of
                // throwing, so an unrecognised input quietly becomes an absolute price.
                default:
                    return PositionPriceType.Absolute;
            }
        }

        internal static SLTPPriceType ConvertToAPI(PositionPriceType slTpPRiceType)
        {
            switch (slTpPRiceType)
            {
                case PositionPriceType.Ticks:
                    return SLTPPriceType.Ticks;
                case PositionPriceType.Absolute:
                    return SLTPPriceType.Absolute;
                case PositionPriceType.Percent:
                    return SLTPPriceType.Percent;
                // Same Absolute fallback as ConvertFromAPI, so an unknown value converted either
                // way comes back as Absolute.
                default:
                    return SLTPPriceType.Absolute;
            }
        }
    }
}
