namespace com.TalnoNor.Trading.util
{
    using System;

    /// <summary>
    /// A count of a statistic report (trades, wins, a run) for all trades, the buys and the sells.
    /// </summary>
    [Serializable]
    public class StatisticCount
    {
        public int Total;
        public int Buy;
        public int Sell;

        public int this[StatisticRowType row]
        {
            get
            {
                switch (row)
                {
                    case StatisticRowType.Buy: return Buy;
                    case StatisticRowType.Sell: return Sell;
                    default: return Total;
                }
            }
            set
            {
                switch (row)
                {
                    case StatisticRowType.Buy: Buy = value; break;
                    case StatisticRowType.Sell: Sell = value; break;
                    default: Total = value; break;
                }
            }
        }

        /// <summary>
        /// Counts one more in the total and in the side (10000 buy, anything else sell).
        /// </summary>
        public void Increment(int side)
        {
            Total++;
            if (side == 10000)
                Buy++;
            else
                Sell++;
        }
    }
}
