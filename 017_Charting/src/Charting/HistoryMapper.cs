using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The chart's history mode (which prices its bars are built from) and the server's history
    /// type of a request, as the bars are built from them (Charting3.BaseInterval.ApplyMessage):
    /// 1 bid, 1000 ask, 4 trades, 1001 the middle of bid and ask; the default and automatic modes
    /// take the instrument's default.
    /// </summary>
    public static class HistoryMapper
    {
        public const int Bid = 1;
        public const int Ask = 1000;
        public const int Trades = 4;
        public const int BidAskMiddle = 1001;

        public static int GetHistoryType(ChartSeriesKind mode, IInstrument instrument)
        {
            switch (mode)
            {
                case ChartSeriesKind.Trades:
                case ChartSeriesKind.Tick:
                    return Trades;
                case ChartSeriesKind.Cash:
                case ChartSeriesKind.Close:
                    return Bid;
                case ChartSeriesKind.BEST_ASK_OR_BID_LINE:
                case ChartSeriesKind.Quotes:
                    return BidAskMiddle;
                default:
                    return instrument != null ? instrument.DefaultChartHistoryType : Bid;
            }
        }

        /// <summary>
        /// The history mode of a history type; other types keep the given mode.
        /// </summary>
        public static ChartSeriesKind FromInt(ChartSeriesKind fallback, int historyType)
        {
            switch (historyType)
            {
                case Trades: return ChartSeriesKind.Trades;
                case Bid: return ChartSeriesKind.Cash;
                case BidAskMiddle: return ChartSeriesKind.Quotes;
                default: return fallback;
            }
        }
    }
}
