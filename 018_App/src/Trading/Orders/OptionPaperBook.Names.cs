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

        public void AddPaperAddedHandler(PaperHandler handler) { PaperAdded += handler; }
        public void RemovePaperAddedHandler(PaperHandler handler) { PaperAdded -= handler; }

        public void AddPaperRemovedHandler(PaperHandler handler) { PaperRemoved += handler; }
        public void RemovePaperRemovedHandler(PaperHandler handler) { PaperRemoved -= handler; }

        public void AddPaperChangedHandler(PaperQuoteHandler handler) { PaperUpdated += handler; }
        public void RemovePaperChangedHandler(PaperQuoteHandler handler) { PaperUpdated -= handler; }

        public void AddRepopulateHandler(ChangeHandler handler) { Refreshed += handler; }
        public void RemoveRepopulateHandler(ChangeHandler handler) { Refreshed -= handler; }

        public void addExternalUpdateEventHandler(ChangeHandler handler) { OrdersReloaded += handler; }
        public void removeExternalUpdateEventHandler(ChangeHandler handler) { OrdersReloaded -= handler; }

        public void AddOrderChangedHandler(Action<DataCache2, ProtectiveOrder> handler) { OrderTracked += handler; }
        public void RemoveOrderChangedHandler(Action<DataCache2, ProtectiveOrder> handler) { OrderTracked -= handler; }

        public void AddDataChangedHandler(OrderEventHandler handler) { OrderCancelled += handler; }
        public void RemoveDataChangedHandler(OrderEventHandler handler) { OrderCancelled -= handler; }

        public void AddPositionAddedHandler(Action<DataCache2, OpenPosition> handler) { PositionOpened += handler; }
        public void RemovePositionAddedHandler(Action<DataCache2, OpenPosition> handler) { PositionOpened -= handler; }

        // A closed position leaves the book: the closing and the removal are one event here.
        public void AddPositionClosedHandler(Action<DataCache2, OpenPosition> handler) { PositionClosed += handler; }
        public void RemovePositionClosedHandler(Action<DataCache2, OpenPosition> handler) { PositionClosed -= handler; }

        // A position changes in the book when its stop loss or take profit is set.
        public void AddPositionChangedHandler(Action<DataCache2, OpenPosition> handler) { StopLossSet += handler; TakeProfitSet += handler; }
        public void RemovePositionChangedHandler(Action<DataCache2, OpenPosition> handler) { StopLossSet -= handler; TakeProfitSet -= handler; }

        public void addStopOrderAddedEventHandler(Action<DataCache2, OpenPosition> handler) { StopLossSet += handler; }
        public void removeStopOrderAddedEventHandler(Action<DataCache2, OpenPosition> handler) { StopLossSet -= handler; }
        public void addTakeOrderAddedEventHandler(Action<DataCache2, OpenPosition> handler) { TakeProfitSet += handler; }
        public void removeTakeOrderAddedEventHandler(Action<DataCache2, OpenPosition> handler) { TakeProfitSet -= handler; }
    }
}
