using System.Collections.Generic;
using av;
using hv;
using com.TalnoNor.Trading.cash;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
    internal class SeriesRegistry
    {
        private readonly MarketDataSource marketDataSource;

        public Dictionary<string, cmj> SeriesByKey;

        public void RenameSeries(string oldName, string newName)
        {
            //  Rename quote and all related resources
            List<string> keys = new List<string>();
            // Matches by prefix, so renaming "AB" also takes keys that start with "ABC".
            foreach (var key in SeriesByKey.Keys)
                if (key.StartsWith(oldName))
                    keys.Add(key);

            if (keys.Count == 0)
                return;

            for (int i = 0; i < keys.Count; ++i)
            {
                // Keys must contain '$', otherwise IndexOf returns -1 and Substring throws.
                // Replace swaps every occurrence of the part before the first '$', not only the
                // leading one.
                string newKey = keys[i].Replace(keys[i].Substring(0, keys[i].IndexOf('$')), newName);

                lock (SeriesByKey)
                {
                    // Copies the entry under the new key and then drops the old one. An existing
                    // entry under the new key is overwritten.
                    SeriesByKey[newKey] = SeriesByKey[keys[i]];
                    SeriesByKey.Remove(keys[i]);
                }

                // Only cnq entries are told the new name through amcb.
                var newConvQuote = (SeriesByKey[newKey] as cnq);
                if (newConvQuote != null)
                    newConvQuote.amcb(newName);
            }
        }

        internal bool IsKnownInstrument(InstrumentDescription instDescr)
        {
            return marketDataSource.axvm.axnr.MwsB(instDescr);
        }

        internal cmj GetOrCreateSeries(InstrumentDescription symbol, cnv timeFrameInfo)
        {
            // The cache key comes from MarketDataSource.wga, so series that map to the same key
            // share one entry.
            string quoteName = (MarketDataSource.wga(symbol, timeFrameInfo, false));
            if (!SeriesByKey.TryGetValue(quoteName, out var quote))
            {
                var instr2 = marketDataSource.axvm.axnr.MAsB(symbol);

                // Both branches build a cnq from a derived time frame that is not stored or
                // returned here. The stored series comes from coj.amkq for normal time frames and
                // is a cou for the order book.
                if (timeFrameInfo.banu != (int)cni.BanuOrderBook)
                {
                    cnv orbt = timeFrameInfo.amgh(ChartDataType.Default, "");
                    cnq conv = new cnq(instr2, marketDataSource, orbt, true);

                    // instr2 may be null; the null is then passed on as the instrument
                    // description.
                    quote = coj.amkq(instr2?.InstrumentDescription, marketDataSource, timeFrameInfo, true);
                }
                else
                {
                    cnv df = timeFrameInfo.amgh(0, ChartDataType.Default, "");
                    cnq conv = new cnq(instr2, marketDataSource, df, true);

                    quote = new cou(instr2?.InstrumentDescription, marketDataSource, timeFrameInfo, true);
                }

                SeriesByKey[quoteName] = quote;
            }

            return quote;
        }

        internal SeriesRegistry(MarketDataSource qc)
        {
            SeriesByKey = new Dictionary<string, cmj>();

            marketDataSource = qc;
        }
    }
}
