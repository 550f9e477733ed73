using Charting3;
using com.TalnoNor.Trading.message;

namespace Parties
{
    /// <summary>
    /// One trade print of an instrument's trade history (a tick of the history the time and sales and
    /// aggressor balance panels load): the history's bar of one trade under the names those panels read -
    /// its time (ticks), price values, size, aggressor side and buyer / seller broker ids.
    /// </summary>
    public class __na8d1d99ed35773c2630e31ed : BaseInterval
    {
        public __na8d1d99ed35773c2630e31ed(BaseInterval trade) : base(trade)
        {
        }

        /// <summary>The trade's time in ticks.</summary>
        public long __n84c7c2cddb5073fd3b82c64d => LeftTicks;

        /// <summary>The trade's size.</summary>
        public double __n16f3f9e40e06fbc7392d3278 => Volume;

        /// <summary>The side that took the trade.</summary>
        public Quote3Message.AgressorFlagType __n3c6011017c5155a3b425d6c4 => AgressorFlag;

        /// <summary>The buyer (High16) and seller (Low16) broker ids, when the trade carries them.</summary>
        public PackedFieldId? __n25f64746292d4084b78479de => Brokers;

        /// <summary>The trade's price value of that index (0 = the print's price, 1 = the last price of a summed print).</summary>
        public double GetData(int index) => Values != null && index >= 0 && index < Values.Length ? Values[index] : double.NaN;
    }
}
