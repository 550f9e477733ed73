using LorbeVik.Cache.Instruments;

namespace ChartStyles
{
    /// <summary>
    /// The session's price rounding for a drawing, which knows its instrument only by description:
    /// the trading data manager looks the instrument up and rounds to its tick.
    /// </summary>
    public static class UserSessionNames
    {
        public static double RoundPrice(this Charting.UserSession session, InstrumentDescription instrument, double price)
        {
            var manager = session.Manager;
            return manager != null ? manager.RoundPrice(instrument, price) : price;
        }
    }
}
