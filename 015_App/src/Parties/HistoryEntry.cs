using Charting3;
using com.TalnoNor.Trading.message;

namespace Parties
{
    /// <summary>
    /// One trade print of an instrument's trade history (a tick of the history the time and sales and
    /// aggressor balance panels load): the history's bar of one trade under the names those panels read -
    /// its time (ticks), price values, size, aggressor side and buyer / seller broker ids.
    /// </summary>
    public class HistoryEntry : BaseInterval
    {
        public HistoryEntry(BaseInterval trade) : base(trade)
        {
            Values = trade.Values;
            Volume = trade.Volume;
            AgressorFlag = trade.AgressorFlag;
            Brokers = trade.Brokers;
        }

        /// <summary>The trade's price value of that index (0 = the print's price, 1 = the last price of a summed print).</summary>
        public double GetData(int index) => Values != null && index >= 0 && index < Values.Length ? Values[index] : double.NaN;
    }
}
