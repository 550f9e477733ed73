using System.Collections.Generic;
using av;
using com.TalnoNor.Trading.cash;
using LorbeVik.Cache.Instruments;
using Charting3;
using TradeHistory;

namespace Trading.Orders
{
    internal class SeriesRegistry
    {
        private readonly QuoteCache marketDataSource;

        public Dictionary<string, ChartHost> SeriesByKey;

        public void RenameSeries(string oldName, string newName)
        {
            //  Rename quote and all related resources
            List<string> keys = new List<string>();
            // Matches keys whose part before the first '$' equals oldName.
            foreach (var key in SeriesByKey.Keys)
                if (key.StartsWith(oldName + "$"))
                    keys.Add(key);

            if (keys.Count == 0)
                return;

            for (int i = 0; i < keys.Count; ++i)
            {
                // Only the leading part before the first '$' is swapped for the new name.
                string newKey = newName + keys[i].Substring(oldName.Length);

                lock (SeriesByKey)
                {
                    // Copies the entry under the new key and then drops the old one. An existing
                    // entry under the new key is overwritten.
                    SeriesByKey[newKey] = SeriesByKey[keys[i]];
                    SeriesByKey.Remove(keys[i]);
                }

                // Only portfolio instruments' series are told the new name.
                var newConvQuote = (SeriesByKey[newKey] as MultiInstrumentChart);
                if (newConvQuote != null)
                    newConvQuote.RenameInstrument(newName);
            }
        }

        internal bool IsKnownInstrument(InstrumentDescription instDescr)
        {
            return marketDataSource.DataProvider.PortfolioLookup.Contains(instDescr);
        }

        internal ChartHost GetOrCreateSeries(InstrumentDescription symbol, TimeFrameInfo timeFrameInfo)
        {
            // The cache key comes from QuoteCache.BuildCacheKey, so series that map to the same key
            // share one entry.
            string quoteName = (QuoteCache.BuildCacheKey(symbol, timeFrameInfo, false));
            if (!SeriesByKey.TryGetValue(quoteName, out var quote))
            {
                var instr2 = marketDataSource.DataProvider.PortfolioLookup.FindByDescription(symbol);

                // Both branches build a portfolio series from a derived time frame that is not
                // stored or returned here. The stored series comes from
                // ForwardingChart.CreateChartSource for time frames other than a price range
                // (period 2011); a price range is the range series.
                if (timeFrameInfo.Period != 2011)
                {
                    TimeFrameInfo orbt = timeFrameInfo.CopyWith(ChartDataType.Default, "");
                    MultiInstrumentChart conv = new MultiInstrumentChart(instr2, marketDataSource, orbt, true);

                    // instr2 may be null; the null is then passed on as the instrument
                    // description.
                    quote = ForwardingChart.CreateChartSource(instr2?.InstrumentDescription, marketDataSource, timeFrameInfo, true);
                }
                else
                {
                    TimeFrameInfo df = timeFrameInfo.CopyWith(0, ChartDataType.Default, "");
                    MultiInstrumentChart conv = new MultiInstrumentChart(instr2, marketDataSource, df, true);

                    quote = new PointAndFigureSeries(instr2?.InstrumentDescription, marketDataSource, timeFrameInfo, true);
                }

                SeriesByKey[quoteName] = quote;
            }

            return quote;
        }

        internal SeriesRegistry(QuoteCache qc)
        {
            SeriesByKey = new Dictionary<string, ChartHost>();

            marketDataSource = qc;
        }
    }
}
