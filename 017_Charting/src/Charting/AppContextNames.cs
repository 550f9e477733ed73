using System.Collections.Generic;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// What the chart asks of the application context (Charting.AppContext) and of the data
    /// cache under names they do not have: the trading server's side of history dates, the
    /// history types a period can be charted in.
    /// </summary>
    public static class AppContextNames
    {
        extension(AppContext context)
        {
            public TradingServer GetTradingServer() { return new TradingServer(UserSession.Current?.DCache); }

        }

        extension(DataCache2 cache)
        {
            /// <summary>
            /// The history types a chart of the period can ask for: trades, bid and ask for ticks and
            /// for price ranges (period 2011, built from ticks); bid, ask, trades and the middle of
            /// bid and ask for bars.
            /// </summary>
            public int[] GetHistoryTypes(int periodMinutes)
            {
                return periodMinutes == 0 || periodMinutes == 2011
                    ? new[] { HistoryMapper.Trades, HistoryMapper.Bid, HistoryMapper.Ask }
                    : new[] { HistoryMapper.Bid, HistoryMapper.Ask, HistoryMapper.Trades, HistoryMapper.BidAskMiddle };
            }
        }
    }
}
