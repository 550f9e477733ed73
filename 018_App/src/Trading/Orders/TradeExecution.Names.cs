using System;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
    /// <summary>
    /// The names the trades table reads a fill by.
    /// </summary>
    public partial class TradeExecution
    {
    }
}
