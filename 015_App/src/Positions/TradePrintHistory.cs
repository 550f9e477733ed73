using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Charting3;
using TradeHistory;

namespace Positions
{
    /// <summary>
    /// The trade history of an instrument, loaded synchronously for the time and sales and aggressor balance
    /// panels: the request goes to the vendor connection of the instrument's data cache (the first
    /// connection when the cache names none) and its bars come back as trade prints.
    /// </summary>
    public class TradePrintHistory
    {
        /// <summary>The trade prints of the request; null when no connection can load history.</summary>
        public List<Parties.HistoryEntry> LoadHistory(HistoryRequest request)
        {
            List<BaseInterval> bars = Load(request);
            return bars == null ? null : ToTradePrints(bars);
        }

        /// <summary>The request's bars from the connection of its instrument; null when no connection can load history.</summary>
        public static List<BaseInterval> Load(HistoryRequest request)
        {
            if (request == null)
                return null;
            TradeApplication application = TradeApplication.Instance;
            if (application == null)
                return null;
            Connections.VendorConnection connection = null;
            var cache = (request.Instrument as global::Trading.Orders.CachedInstrument)?.DataCache;
            string vendor = cache?.ReturnQuoteCache()?.VendorName;
            if (!string.IsNullOrEmpty(vendor) && application.Connections != null)
                connection = application.Connections[vendor];
            if (connection == null)
                connection = application.FirstConnection;
            return connection?.GetHistory2(request);
        }

        public static List<Parties.HistoryEntry> ToTradePrints(List<BaseInterval> bars)
        {
            var trades = new List<Parties.HistoryEntry>(bars.Count);
            foreach (BaseInterval bar in bars)
            {
                if (bar != null)
                    trades.Add(bar as Parties.HistoryEntry ?? new Parties.HistoryEntry(bar));
            }
            return trades;
        }
    }

    /// <summary>
    /// A loaded trade history as a series: the bars as the history gave them (no chart type derives other bars
    /// from them, as the program's chart series do).
    /// </summary>
    public class TradePrintSeries : ChartHost
    {
        public TradePrintSeries(LorbeVik.Cache.Instruments.InstrumentDescription description, TimeFrameInfo timeFrame)
            : base(description, null, timeFrame, false, true)
        {
        }
    }

    /// <summary>The trade history names the time and sales and aggressor balance panels call on the session and on a loaded series.</summary>
    public static class TradePrintHistoryNames
    {
        private static readonly ConditionalWeakTable<ChartHost, List<Parties.HistoryEntry>> prints =
            new ConditionalWeakTable<ChartHost, List<Parties.HistoryEntry>>();

        extension(Charting.AppContext session)
        {
            /// <summary>The session's trade history loader.</summary>
            public TradePrintHistory GetTradePrintHistory() => new TradePrintHistory();
        }

        extension(Connections.ConnectionList connections)
        {
            /// <summary>
            /// The history requests still pending on the connections (a load bypasses the cache while others
            /// run). The connection list keeps no queue of them: none are pending.
            /// </summary>
            public List<HistoryRequest> PendingHistoryRequests => new List<HistoryRequest>();
        }

        extension(ChartHost)
        {
            /// <summary>
            /// The trade history of the request as a series of the instrument, loaded before it is handed out
            /// (Loading is false on return; an instrument without a connection gives an empty series).
            /// </summary>
            public static ChartHost LoadTradeHistory(LorbeVik.Cache.Instruments.InstrumentDescription description, HistoryRequest request,
                global::Charting.UserSession session, bool subscribe)
            {
                var series = new TradePrintSeries(description, request?.Options);
                List<BaseInterval> bars = TradePrintHistory.Load(request);
                series.Reload(bars ?? new List<BaseInterval>(), 0);
                return series;
            }
        }

        extension(ChartHost series)
        {
            /// <summary>The series' bars as trade prints (made once per series and kept while its bar count is unchanged).</summary>
            public List<Parties.HistoryEntry> GetTradePrints()
            {
                if (prints.TryGetValue(series, out var list) && list.Count == series.Count)
                    return list;
                list = TradePrintHistory.ToTradePrints(series.b ?? new List<BaseInterval>());
                prints.Remove(series);
                prints.Add(series, list);
                return list;
            }
        }
    }
}
