using System;
using System.Collections.Generic;

namespace Trading.Orders
{
    using OpenPosition = OrderTypes.Position2;
    using ProtectiveOrder = OrderTypes.ProtectiveOrder;
    using OrderEventHandler = TradeHistory.OrderEventHandler;
    using ChangeHandler = AdvancedControls.RefreshHandler;

    /// <summary>
    /// The book under the names the option panels use (their renderings' paper cache): the lists
    /// and the subscriptions to the book's events, each Remove* the twin of its Add*.
    /// </summary>
    public partial class OptionPaperBook
    {
        // The book refreshes its papers inside the quote handler itself; it has no refresh phase
        // a caller could see from outside.
        public bool IsRefreshingQuotes() { return false; }

        // A closed position leaves the book: the closing and the removal are one event here.

        // A position changes in the book when its stop loss or take profit is set.
        public void AddPositionChangedHandler(Action<DataCache2, OpenPosition> handler) { StopLossSet += handler; TakeProfitSet += handler; }
        public void RemovePositionChangedHandler(Action<DataCache2, OpenPosition> handler) { StopLossSet -= handler; TakeProfitSet -= handler; }

    }
}
