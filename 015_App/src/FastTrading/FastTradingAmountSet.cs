using System.Collections.Generic;

namespace FastTrading
{
    /// <summary>The fast-trading amounts set up for one group of instruments, in the order they were set up.</summary>
    public class FastTradingAmountSet
    {
        private readonly List<FastTradingAmount> amounts = new List<FastTradingAmount>();

        public IEnumerable<FastTradingAmount> GetAmounts()
        {
            return amounts;
        }

        public void Add(FastTradingAmount amount)
        {
            amounts.Add(amount);
        }
    }
}
