/*
 * Holds one chart's image location, time horizon and support and resistance levels, all fixed once
 * the constructor sets them.
 */
using com.TalnoNor.Trading.TradingCentral;

namespace TradingCentralClient
{
    public class ChartInfo
    {
        public readonly string ImageUrl;
        public readonly Term Horizon;
        public readonly ChartLevels Levels;

        public ChartInfo(string imageUrl, Term term, ChartLevels chartLevels)
        {
            ImageUrl = imageUrl;
            Horizon = term;
            Levels = chartLevels;
        }
    }
}
