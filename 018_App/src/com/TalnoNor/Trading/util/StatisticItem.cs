namespace com.TalnoNor.Trading.util
{
    using System;

    /// <summary>
    /// One row of a strategy's or an account's statistics: a trade's result (a closing row), a fee
    /// (an opening row) or a balance operation, with the balance after it.
    /// </summary>
    [Serializable]
    public class StatisticItem
    {
        /// <summary>10000 buy, 10001 sell, 0 none.</summary>
        public int side;
        public double profit;
        public double commission;
        public double balance;
        public bool isClosed;
        public double value;
        public DateTime createdTime;
        public AccountPerformanceRowsType type;
        public double volume;
        public string operationType;
        public string tradableId;
        public int routeId;

        public StatisticItem()
        {
        }

        public StatisticItem(int side, double profit, double commission, double balance, bool isClosed, double value, DateTime createdTime, AccountPerformanceRowsType type, double volume, string operationType, string tradableId = "", int routeId = -1)
        {
            this.side = side;
            this.profit = profit;
            this.commission = commission;
            this.balance = balance;
            this.isClosed = isClosed;
            this.value = value;
            this.createdTime = createdTime;
            this.type = type;
            this.volume = volume;
            this.operationType = operationType;
            this.tradableId = tradableId;
            this.routeId = routeId;
        }

        /// <summary>The result with the commission.</summary>
        public double NetProfit
        {
            get { return profit + commission; }
        }

        public string Key
        {
            get { return string.Format("{0}:{1}:{2}", tradableId, routeId, createdTime.Ticks); }
        }
    }
}
