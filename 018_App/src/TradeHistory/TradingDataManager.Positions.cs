using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace TradeHistory
{
    /// <summary>
    /// The positions and orders of every connection under the names the option paper book reads them
    /// by, over the manager's joined order book. The connections' order caches raise one event for a
    /// position however it arrives (opened, loaded, filled into, restored), one when it is closed or
    /// removed, and one when an order leaves the book; the names the book subscribes to for each of
    /// those ways are the same event here.
    /// </summary>
    public partial class TradingDataManager
    {
        public event OrderUpdateHandler PositionAdded
        {
            add { this.orderBook.PositionOpened += value; }
            remove { this.orderBook.PositionOpened -= value; }
        }

        public event OrderUpdateHandler PositionLoaded
        {
            add { this.orderBook.PositionOpened += value; }
            remove { this.orderBook.PositionOpened -= value; }
        }

        public event OrderUpdateHandler PositionFilled
        {
            add { this.orderBook.PositionOpened += value; }
            remove { this.orderBook.PositionOpened -= value; }
        }

        public event OrderUpdateHandler PositionRestored
        {
            add { this.orderBook.PositionOpened += value; }
            remove { this.orderBook.PositionOpened -= value; }
        }

        public event OrderUpdateHandler PositionOpened
        {
            add { this.orderBook.PositionOpened += value; }
            remove { this.orderBook.PositionOpened -= value; }
        }

        public event OrderUpdateHandler PositionRemoved
        {
            add { this.orderBook.PositionClosed += value; }
            remove { this.orderBook.PositionClosed -= value; }
        }

        public event OrderUpdateHandler PositionDeleted
        {
            add { this.orderBook.PositionClosed += value; }
            remove { this.orderBook.PositionClosed -= value; }
        }

        public event OrderUpdateHandler PositionClosed
        {
            add { this.orderBook.PositionClosed += value; }
            remove { this.orderBook.PositionClosed -= value; }
        }

        /// <summary>A position's stop loss was placed, changed or removed.</summary>
        public event System.Action<DataCache2, Position2> StopLossChanged
        {
            add { this.orderBook.PositionStopChanged += value; }
            remove { this.orderBook.PositionStopChanged -= value; }
        }

        /// <summary>A position's take profit was placed, changed or removed.</summary>
        public event System.Action<DataCache2, Position2> TakeProfitChanged
        {
            add { this.orderBook.PositionLimitChanged += value; }
            remove { this.orderBook.PositionLimitChanged -= value; }
        }

        public event System.Action<DataCache2, ProtectiveOrder> OrderPlaced
        {
            add { this.orderBook.OrderOpened += value; }
            remove { this.orderBook.OrderOpened -= value; }
        }

        public event OrderEventHandler OrderCancelled
        {
            add { this.orderBook.OrderRemoved += value; }
            remove { this.orderBook.OrderRemoved -= value; }
        }

        /// <summary>
        /// The working orders of the account on the instrument: with PositionSearchMode.ByTradableId
        /// of that contract only, with ByAccount of every contract of the instrument (its expiries).
        /// </summary>
        public List<ProtectiveOrder> GetOrders(IInstrument instrument, Account account, int? buySell, bool addSLTP, PositionSearchMode searchBy)
        {
            return this.orderBook.GetOrdersFor(instrument, account, buySell, addSLTP, searchBy);
        }

        public List<Position2> GetOpenPositions(IInstrument instrument, Account account)
        {
            return this.orderBook.GetPositions(instrument, account);
        }

        public List<Position2> GetPendingPositions(IInstrument instrument, Account account)
        {
            return this.orderBook.GetPendingPositions(instrument, account);
        }
    }
}
