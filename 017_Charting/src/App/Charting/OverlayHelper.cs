namespace App.Charting
{
    /// <summary>Prices read off the chart's bars for the chart panel.</summary>
    public static class OverlayHelper
    {
        /// <summary>
        /// The current price a bar gives for the chart's history type: a quote tick (two slots, bid and ask) gives
        /// its bid for history type 1 and its ask for 1000; a bar gives its close. NaN without a bar.
        /// </summary>
        public static double GetCurrentPrice(Charting3.BaseInterval quote, int historyType)
        {
            if (quote == null || quote.Values == null || quote.Values.Length == 0)
                return double.NaN;
            if (quote.Values.Length == 2)
                return historyType == 1000 ? quote.Values[1] : quote.Values[0];
            return quote.Values[Charting3.BaseInterval.IndexClose];
        }
    }
}
