using System.Collections;
using TradeHistory;

namespace App.Caching
{
    /// <summary>
    /// The order history (closed orders and positions) of one connection or of all of them: the
    /// entries and the events that announce a new entry and a removed order.
    /// </summary>
    public abstract class CacheHandlerBase
    {
        public abstract ArrayList OrderHistories { get; }

        public abstract event OrderHistoryEventHandler OnUpdateOrderHistory;

        public abstract event OrderNumberEventHandler OnHistoryRemoved;
    }
}
