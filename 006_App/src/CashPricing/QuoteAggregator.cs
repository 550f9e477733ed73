/*
 * Merges quote streams from several candle-series groups into one stream ordered by time.
 * GroupCashItems buckets series by symbol and chart type. The constructor parses the modelling
 * schema once and builds one HistoricalQuoteSource per group. GetNewQuote draws from the active
 * source with the earliest current time. Sources that return null move to a finished list, and
 * Reset brings them back before rewinding every source.
 */
using System;
using System.Collections.Generic;
using HistoryData;
using AdditionalProperties;
using com.TalnoNor.Trading.cash;
using CandleSeries = Charting3.ChartHost;
using Quote = Charting.QuoteSnapshot;

namespace CashPricing
{
    class QuoteAggregator : ICounter, IDisposable
    {
        /// <summary>
        /// Sources still yielding quotes; those that have returned null sit in finishedSources
        /// until Reset moves them back.
        /// </summary>
        List<ITimeSource> activeSources;
        List<ITimeSource> finishedSources;

        /// <summary>
        /// Groups come back ordered by key, because a SortedDictionary holds them. A new group's
        /// driving slot comes from the first series seen for that key.
        /// </summary>
        internal static CashItemGroup[] GroupCashItems(List<CandleSeries> cashitems)
        {
            SortedDictionary<string, CashItemGroup> dict = new SortedDictionary<string, CashItemGroup>();
            foreach (CandleSeries cashitem in cashitems)
            {
                string k = CashItemGroup.BuildKey(cashitem);
                CashItemGroup group = null;
                if (!dict.TryGetValue(k, out group))
                {
                    dict[k] = group = new CashItemGroup();
                    group.currentSlot = CashItemGroup.GetPriority(cashitem);
                }
                group.AddItem(cashitem);
            }
            CashItemGroup[] groups = new CashItemGroup[dict.Count];
            dict.Values.CopyTo(groups, 0);
            return groups;
        }

        /// <summary>
        /// Leaves finishedSources null, which the null check in Dispose allows for.
        /// </summary>
        protected QuoteAggregator()
        {
            activeSources = new List<ITimeSource>();
        }

        protected HistoricalQuoteSource CreateSource(CashItemGroup cashItemGroup, int count, com.TalnoNor.Trading.cash.PriceType[][] prices, DateTime start, DateTime end)
        {
            return new HistoricalQuoteSource(cashItemGroup, count, prices, start, end);
        }
        internal QuoteAggregator(CashItemGroup[] groups, string modellingShema, DateTime start, DateTime end)
        {
            activeSources = new List<ITimeSource>(groups.Length);
            finishedSources = new List<ITimeSource>(groups.Length);

            com.TalnoNor.Trading.cash.PriceType[][] prices = ParseModellingSchema(modellingShema);
            // Every source is told the total number of groups.
            for (int i = 0; i < groups.Length; i++)
            {
                ITimeSource fr = CreateSource(groups[i], groups.Length, prices, start, end);
                activeSources.Add(fr);
            }
        }

        protected com.TalnoNor.Trading.cash.PriceType[][] ParseModellingSchema(string modellingShema)
        {
            // Each space-separated token gives one price list. Letters after the first '/' are
            // ignored, and unknown letters keep the enum's default value. Example: "OHLC c/w"
            // gives {Open, High, Low, Close} and {Close}.
            string[] split = modellingShema.Split(' ');
            PriceType[][] prices = new PriceType[split.Length][];
            for (int i = 0; i < split.Length; i++)
            {
                string m = split[i];
                int count = m.IndexOf("/") == -1 ? m.Length : m.IndexOf("/");
                prices[i] = new PriceType[count];
                for (int j = 0; j < count; j++)
                {
                    switch (m[j])
                    {
                        case 'O':
                        case 'o':
                            prices[i][j] = PriceType.Open;
                            break;
                        case 'H':
                        case 'h':
                            prices[i][j] = PriceType.High;
                            break;
                        case 'L':
                        case 'l':
                            prices[i][j] = PriceType.Low;
                            break;
                        case 'C':
                        case 'c':
                            prices[i][j] = PriceType.Close;
                            break;
                        case 'M':
                        case 'm':
                            prices[i][j] = PriceType.Medium;
                            break;
                        case 'T':
                        case 't':
                            prices[i][j] = PriceType.Typical;
                            break;
                        case 'W':
                        case 'w':
                            prices[i][j] = PriceType.Weihgted;
                            break;
                    }
                }
            }

            return prices;
        }
        public virtual Quote GetNewQuote()
        {
            if (activeSources.Count == 0) { return null; }

            DateTime dt = activeSources[0].CurTime;
            int prov = 0;

            // Strict less-than keeps ties on the lowest index; e.g. times 10:00, 09:59, 09:59 pick
            // source 1.
            for (int j = 1; j < activeSources.Count; j++)
                if (activeSources[j].CurTime < dt) { dt = activeSources[j].CurTime; prov = j; }

            Quote q = activeSources[prov].GetNewQuote();
            // An exhausted source is parked and the search repeats, so the call returns null only
            // once no active source is left.
            if (q == null && activeSources.Count > 0)
            {
                finishedSources.Add(activeSources[prov]);
                activeSources.RemoveAt(prov);
                return GetNewQuote();
            }
            return q;
        }
        public virtual int GetCount()
        {
            // Uses the first active source's count, or 0 once all sources are finished.
            return activeSources.Count > 0 ? activeSources[0].GetCount() : 0;
        }
        public virtual void Reset()
        {
            // Finished sources are appended after the active ones, so the list order may change
            // across a reset.
            activeSources.AddRange(finishedSources);
            finishedSources.Clear();
            for (int i = 0; i < activeSources.Count; i++)
                activeSources[i].Reset();
        }
        public virtual void Dispose()
        {
            // Both active and finished sources are disposed here.
            for (int i = 0; i < activeSources.Count; i++)
                activeSources[i].Dispose();
            if (finishedSources != null)
                for (int i = 0; i < finishedSources.Count; i++)
                    finishedSources[i].Dispose();
        }
    }
}
