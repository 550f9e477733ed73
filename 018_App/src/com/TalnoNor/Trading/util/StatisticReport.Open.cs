namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The performance strip's open figures: the profit or loss of the items not closed yet (the open positions'
    /// floating result, with their commission), and the balance if they were closed now.
    /// </summary>
    public partial class StatisticReport
    {
        public StatisticValue OpenPnl
        {
            get
            {
                var result = new StatisticValue();
                lock (reportHistory)
                {
                    foreach (StatisticItem item in reportHistory)
                    {
                        if (item != null && !item.isClosed)
                            result.Add(item.side, item.profit + item.commission);
                    }
                }
                return result;
            }
        }

        /// <summary>The initial balance plus the net result of all items, open ones included (= FinalCapital per row).</summary>
        public StatisticValue ProjectedBalance
        {
            get
            {
                var net = NetProfit;
                return new StatisticValue
                {
                    Total = InitialBalance + net.Total,
                    Buy = InitialBalance + net.Buy,
                    Sell = InitialBalance + net.Sell
                };
            }
        }
    }
}
