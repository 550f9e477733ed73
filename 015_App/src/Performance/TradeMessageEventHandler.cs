using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Performance
{
    /// <summary>A trade message of a strategy run (an execution, an order change).</summary>
    public delegate void TradeMessageEventHandler(IPerformItems sender, Message msg);
}
