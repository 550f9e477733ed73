namespace com.TalnoNor.Trading.util
{
    using System;

    /// <summary>
    /// One figure of a statistic report for all trades, the buys and the sells.
    /// </summary>
    [Serializable]
    public class StatisticValue
    {
        public double Total;
        public double Buy;
        public double Sell;

        public double this[StatisticRowType row]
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
        /// Adds the value to the total and to the side (10000 buy, anything else sell).
        /// </summary>
        public void Add(int side, double value)
        {
            Total += value;
            if (side == 10000)
                Buy += value;
            else
                Sell += value;
        }

        public StatisticValue Clone()
        {
            return (StatisticValue)MemberwiseClone();
        }
    }
}
