using System.Collections.Generic;
using Charting3;
using HistoryLoading;
using TradeHistory;

namespace App.Panels
{
    /// <summary>
    /// What the local history store gives for one request, as the binary history viewer reads it: the stored
    /// intervals of the request's time frame as quote, trade or bar records.
    /// </summary>
    public class StoredHistoryAnswer
    {
        public StoredHistoryAnswer(HistoryLoadResult result, HistoryRequest request)
        {
            Result = result;
            TimeFrameInfo timeFrame = request?.Options;
            Records = FromIntervals(result?.Bars, timeFrame != null ? timeFrame.Period : 0, timeFrame != null ? timeFrame.HistoryType : 1);
        }

        /// <summary>
        /// The records of stored intervals of one time frame: quotes for tick history of bid/ask (period 0,
        /// history type 1), trades for tick history of trades (period 0, type 4), bars for every other time frame.
        /// </summary>
        public static List<Parties.HistoryEntry> FromIntervals(IEnumerable<BaseInterval> intervals, int period, int historyType)
        {
            List<Parties.HistoryEntry> result = new List<Parties.HistoryEntry>();
            if (intervals == null)
                return result;
            foreach (BaseInterval interval in intervals)
            {
                if (interval == null)
                    continue;
                if (period == 0 && historyType == 1)
                    result.Add(new Parties.QuoteHistoryEntry(interval));
                else if (period == 0 && historyType == 4)
                    result.Add(new Parties.TradeHistoryEntry(interval));
                else
                    result.Add(new Parties.BarHistoryEntry(interval));
            }
            return result;
        }

        public HistoryLoadResult Result { get; private set; }

        /// <summary>The records, in the store's order.</summary>
        public List<Parties.HistoryEntry> Records { get; private set; }
    }

    /// <summary>The binary history viewer's name for reading the local history store.</summary>
    public static class StoredHistoryNames
    {
        /// <summary>Reads what the store holds for the request (LoadHistoryResult); no store gives no records.</summary>
        public static StoredHistoryAnswer LoadHistory(this IHistoryLoader store, HistoryRequest request)
        {
            return new StoredHistoryAnswer(store?.LoadHistoryResult(request), request);
        }
    }
}
