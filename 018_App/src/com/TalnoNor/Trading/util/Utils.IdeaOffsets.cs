using System.Collections;
using com.TalnoNor.Trading.cache;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The idea card's names of the SL/TP conversions between an offset and a price.
    /// </summary>
    public partial class Utils
    {
        /// <summary>The offset in ticks shown for a real offset (= GetRealOffset; isSl null counts as a stop loss).</summary>
        public static decimal CalculateOffset(IInstrument instrument, Account account, int orderType, int side, decimal price, decimal stopPrice, decimal value, bool? isSl, bool returnWholeTicksForForex)
        {
            return GetRealOffset(isSl ?? true, value, instrument, account, orderType, side, (double)price, (double)stopPrice, returnWholeTicksForForex);
        }


    }
}
