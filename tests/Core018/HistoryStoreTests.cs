using System;
using System.Collections.Generic;
using System.IO;
using Charting3;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class HistoryStoreTests
    {
        /// <summary>
        /// Bars the history cache saves for a symbol are read back with their prices, volume and
        /// tick count after the database is opened again at the next start, and the ranges
        /// already fetched are remembered.
        /// </summary>
        [Fact]
        public void SavedBarsAndFetchedRangesAreReadBackAfterReopening()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core018-history-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "history.db");
            DbHistoryStore store = new DbHistoryStore();
            try
            {
                // a missing file is made anew (as HistoryDatabase.InitializeDatabase does)
                store.OpenDatabase(path);
                HistoryDescription description = new HistoryDescription { Symbol = "EUR/USD", Period = 1, PriceType = 0 };
                Assert.Equal(-1, store.GetCount(description));
                int id = store.GetMaxId(description);
                Assert.Equal(id, store.GetCount(description));

                long t0 = new DateTime(2026, 1, 5, 10, 0, 0).Ticks;
                long t1 = t0 + TimeSpan.FromMinutes(1).Ticks;
                // time, open, close, high, low, volume, ticks
                BaseInterval first = new BaseInterval(new double[] { t0, 1.10, 1.12, 1.13, 1.09, 500, 7 }, 1, 0);
                BaseInterval second = new BaseInterval(new double[] { t1, 1.12, 1.11, 1.125, 1.105, 300, 4 }, 1, 0);
                List<TimeRange> fetched = new List<TimeRange> { new TimeRange(t0, t1) };
                store.MergeAndSaveBars(null, new List<BaseInterval> { first, second }, id, fetched, fetched);

                // an existing file is opened as it is
                store.CreateDatabase(path);
                Assert.True(store.IsReady);

                List<BaseInterval> bars = store.LoadBars(null, id, fetched, description, 10, HistoryRequest.RequestMode.Asc);
                Assert.Equal(2, bars.Count);
                Assert.Equal(t0, bars[0].LeftTicks);
                Assert.Equal(new[] { 1.10, 1.12, 1.13, 1.09 }, bars[0].Values);
                Assert.Equal(500, bars[0].Volume);
                Assert.Equal(7, bars[0].TickCount);
                Assert.Equal(new[] { 1.12, 1.11, 1.125, 1.105 }, bars[1].Values);

                TimeRange saved = Assert.Single(store.GetSavedIntervals(id));
                Assert.Equal(t0, saved.FromTicks);
                Assert.Equal(t1, saved.ToTicks);
            }
            finally
            {
                store.ClearAll();
                try { Directory.Delete(dir, true); } catch { }
            }
        }
    }
}
