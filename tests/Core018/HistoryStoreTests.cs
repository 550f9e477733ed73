using System;
using System.Collections.Generic;
using System.IO;
using App.MarketHistory;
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

        /// <summary>
        /// A daily chunk file of the first bar layout (format 112) with several trade bars is read
        /// back bar by bar, each with its own prices, counts, volumes and open interest.
        /// </summary>
        [Fact]
        public void DailyBarsOfTheFirstBarLayoutAreReadBackRecordByRecord()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core018-history-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                DateTime day = new DateTime(2026, 1, 5);
                HistorySeries series = new HistorySeries(4, 1440);
                series.Header = new HistoryCatalog(dir) { Depth = 112, Width = 1440, Version = 1, Offset = 2, LastWrite = day, FirstTime = day.AddDays(1) };
                for (int i = 0; i < 2; i++)
                {
                    OhlcRow row = new OhlcRow(10 + i, 12 + i, 9 + i, 11 + i);
                    series.Records.Add(new HistoryRecord(OhlcRow.Empty, OhlcRow.Empty, row, OhlcRow.Empty, OhlcRow.Empty, row,
                        day.AddDays(i), new double[] { 100 + i, 200 + i, 300 + i }, new long[] { 5 + i, 6 + i, 7 + i }, 40 + i));
                }
                string path = Path.Combine(dir, "daily.pfq");
                File.WriteAllBytes(path, series.Serialize());

                List<HistoryRecord> read = HistoryFiles.ReadBarsFromFile(path, "pfq", 1440);

                Assert.Equal(2, read.Count);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(day.AddDays(i), read[i].Time);
                    Assert.Equal(new double[] { 10 + i, 12 + i, 9 + i, 11 + i }, new[] { read[i].TradeRow.Open, read[i].TradeRow.High, read[i].TradeRow.Low, read[i].TradeRow.Close });
                    Assert.Equal(5 + i, read[i].Ticks);
                    Assert.Equal(300 + i, read[i].TradeVolume);
                    Assert.Equal(40 + i, read[i].OpenInterest);
                }
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch { }
            }
        }

        /// <summary>
        /// A chunk file of the current layout whose first bar carries a time before 1980 still
        /// gives the bars after it, whole and in order.
        /// </summary>
        [Fact]
        public void BarsAfterARecordWithAnOutOfRangeTimeAreReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core018-history-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                DateTime start = new DateTime(2026, 1, 5, 10, 0, 0);
                HistorySeries series = new HistorySeries(0, 1);
                series.Header = new HistoryCatalog(dir) { Depth = HistoryFormatFactory.LatestVersion, Width = 1, Version = 0, Offset = 2, LastWrite = start, FirstTime = start };
                DateTime[] times = { new DateTime(1975, 6, 2), start, start.AddMinutes(1) };
                for (int i = 0; i < times.Length; i++)
                {
                    series.Records.Add(new HistoryRecord(new OhlcRow(1 + i, 2 + i, 0.5 + i, 1.5 + i), new OhlcRow(1.25 + i, 2.25 + i, 0.75 + i, 1.75 + i), OhlcRow.Empty, times[i], 100 * (i + 1), 10 * (i + 1), i));
                }
                string path = Path.Combine(dir, "bars.pfq");
                File.WriteAllBytes(path, series.Serialize());

                List<HistoryRecord> read = HistoryFiles.ReadBarsFromFile(path, "pfq", 1);

                Assert.Equal(2, read.Count);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(times[i + 1], read[i].Time);
                    Assert.Equal(2 + i, read[i].BidRow.Open);
                    Assert.Equal(2.75 + i, read[i].AskRow.Close);
                    Assert.Equal(100 * (i + 2), read[i].Volume);
                    Assert.Equal(10 * (i + 2), read[i].Ticks);
                }
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch { }
            }
        }
    }
}
