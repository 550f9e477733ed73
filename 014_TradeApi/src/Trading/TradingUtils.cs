using TradeApi.Connect;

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
                // Any unrecognised value falls back to Absolute rather than throwing.
                default:
                    return PositionPriceType.Absolute;
            }
        }

        /// <summary>
        /// TicksAbsolute maps to Ticks and TicksFromEntry to Absolute, so converting to the
        /// interface and back does not return the original value for these two.
        /// </summary>
        internal static SLTPPriceType ConvertToAPI(PositionPriceType slTpPRiceType)
        {
            switch (slTpPRiceType)
            {
                case PositionPriceType.Ticks:
                case PositionPriceType.TicksAbsolute:
                    return SLTPPriceType.Ticks;
                case PositionPriceType.Absolute:
                case PositionPriceType.TicksFromEntry:
                    return SLTPPriceType.Absolute;
                case PositionPriceType.Percent:
                    return SLTPPriceType.Percent;
                // Unlisted engine values also fall back to Absolute, matching the reverse
                // conversion's default.
                default:
                    return SLTPPriceType.Absolute;
            }
        }
    }
}
