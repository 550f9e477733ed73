/*
 * Wraps the script's open-orders cache for script code and turns the cache's change notifications
 * into order events. The constructor hooks the script cache's Updated event, and Subscribe
 * attaches the add and remove handlers once a data cache exists; Dispose detaches them again.
 * GetOrders wraps each raw cache order in a new Order bound to the script, and the quantity totals
 * and SL/TP count are built from that list. An added order with type NEW raises OnPlace and one
 * with type REPLACED raises OnUpdate, while a removed order raises OnFill or OnCancel. Each event
 * is invoked directly or passed to the script depending on SingleThreadEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Orders;
using TradeApi.Trading;
using TradeApi.Instruments;
using Runtime.Script;
using OrderSide = TradeApi.Trading.OrderSide;
using IField = Indicators.IStringMatcher;
using OrdersCollection = TradeHistory.DataCache2;

namespace TradeApi.Trading
{
    /// <summary>
    /// Used for accessing currently active orders.
    /// </summary>
    public sealed partial class OrdersViewer : IField
    {
        /// <summary>
        /// Gets count of active orders.
        /// </summary>
        public int Count
        {
            get
            {
                // With no script the count is 0 instead of a null dereference.
                if (_script == null) return 0;
                return _script.ScriptCache.DataCache.OpenOrdersCache.OrderCount;
            }
        }

        /// <summary>
        /// Gets total sell quantity of active orders.
        /// </summary>
        public double TotalSellQuantity => GetOrders(false, null).Where(x => x.Side == OrderSide.Sell).Select(y => y.Quantity).Sum();

        /// <summary>
        /// Gets total buy quantity of active orders.
        /// </summary>
        public double TotalBuyQuantity => GetOrders(false, null).Where(x => x.Side == OrderSide.Buy).Select(y => y.Quantity).Sum();

        /// <summary>
        /// Gets count of active orders of type stop loss or take profit.
        /// </summary>
        public double SLTPCount => _script != null ? GetOrders(true, o => o.IsStopLossOrder || o.IsTakeProfitOrder).Count : 0;

        /// <summary>
        /// Gets list of active orders.
        /// </summary>
        /// <args name="SLTPinclude">Ignore orders of type SL/TP</args>
        public List<Order> GetOrders(bool SLTPinclude = true)
        {
            // A null predicate keeps every order the cache returns for the given flag.
            return GetOrders(SLTPinclude, null);
        }

        /// <inheritdoc cref="GetOrders(bool)"/>
        /// <param name="predicate">Filter function. Return true from function to add order</param>
        public List<Order> GetOrders(bool SLTPinclude = true, Predicate<Order> predicate = null)
        {
            // Requires a script whose data cache is loaded, and every property built on this
            // method inherits that requirement.
            var rawCache = _script.ScriptCache.DataCache.OpenOrdersCache;
            // The flag goes to the cache unchanged, and the cache decides which protective orders
            // it keeps.
            var orders = rawCache.GetOrders(SLTPinclude);
            var result = new List<Order>();
            for (int ii = 0; ii < orders.Count; ii++)
            {
                // o is used only to test the predicate, and the list receives a separate Order
                // over the same raw order. For example, with o => o.IsStopLossOrder and three raw
                // orders of which one is a stop loss, the result has one element.
                var o = new Order(orders[ii], _script);
                if (predicate == null)
                {
                    result.Add(new Order(orders[ii], _script));
                }
                else if (predicate(o))
                {
                    result.Add(new Order(orders[ii], _script));
                }
            }
            // A new list is built on each call and is empty when the cache holds no orders.
            return result;
        }

        /// <summary>
        /// Called when order placed.
        /// </summary>
        public event Action<Order> OnPlace;

        /// <summary>
        /// Called when order filled.
        /// </summary>
        public event Action<Order> OnFill;

        /// <summary>
        /// Called when order canceled.
        /// </summary>
        public event Action<Order> OnCancel;

        /// <summary>
        /// Called when order updated.
        /// </summary>
        public event Action<Order> OnUpdate;


        internal OrdersViewer(CSharpScript script)
        {

            _script = script;
            // The data cache may not exist yet, so attaching the handlers waits for the cache's
            // Updated notification.
            _script.ScriptCache.Updated += Subscribe;
        }

        internal void Dispose()
        {
            UnSubscribe();
        }
        bool IField.Contains(string obj) => true;

        void Subscribe()
        {
            // The flag stops repeated Updated notifications from attaching the same handlers
            // twice.
            if (_script?.ScriptCache?.DataCache != null && !_suscribed)
            {
                _script.ScriptCache.DataCache.OpenOrdersCache.AddOrderUpdatedHandler(OnAddOrder);
                _script.ScriptCache.DataCache.OpenOrdersCache.AddOrderRemovedHandler(OnRemoveOrder);
                _suscribed = true;
            }
        }

        void UnSubscribe()
        {
            // The null-conditional calls let Dispose run even when a data cache was never created.
            if (_script?.ScriptCache != null)
            {
                _script.ScriptCache.Updated -= Subscribe;
                _script.ScriptCache.DataCache?.OpenOrdersCache.RemoveOrderUpdatedHandler(OnAddOrder);
                _script.ScriptCache.DataCache?.OpenOrdersCache.RemoveOrderRemovedHandler(OnRemoveOrder);
            }
        }

        void OnAddOrder(OrdersCollection sender, OrderTypes.ProtectiveOrder order)
        {
            // Notifications are dropped while the script disallows event handling.
            if (_script == null || !_script.AllowEventsHandling) return;

            var res = new Order(order, _script);

            Action<Order> action;

            try
            {
                // Updates without an execution type are ignored, and any type other than NEW or
                // REPLACED returns without raising an event.
                if (order.ExecutionType == null) return;
                switch (order.ExecutionType.Value)
                {
                    case OrderExecutionType.NEW:
                        action = OnPlace;
                        break;
                    case OrderExecutionType.REPLACED:
                        action = OnUpdate;
                        break;
                    default:
                        return;
                }
                // The handler is copied into a local first, so the null check and the call use the
                // same delegate.
                if (action == null) return;
                // When true, the handler runs on the thread that raised the cache notification;
                // otherwise it is handed to the script through PushEvent.
                if (_script.SingleThreadEvents)
                {
                    action(res);
                }
                else
                {
                    _script.PushEvent(action, res);
                }
            }
            catch (Exception ex)
            {
                if (_script?.ScriptCache?.Indicator != null)
                {
                    // Exceptions are reported through the indicator and are not rethrown to the
                    // cache that raised the notification.
                    _script.ScriptCache.Indicator.ReportMessage(ex, false);
                }
            }
        }

        void OnRemoveOrder(OrdersCollection sender, OrderTypes.ProtectiveOrder order)
        {
            // A removed order with status Filled or PartiallyFilled maps to OnFill and every other
            // status to OnCancel.
            Action<Order> action = order.GetStatus() == OrderStatus.STATUS_FILLED || order.GetStatus() == OrderStatus.STATUS_PARTIALLY_FILLED ? OnFill : OnCancel;
            try
            {
                // The Order wrapper is only built when a handler exists and the script accepts
                // events.
                if (action != null && _script != null && _script.AllowEventsHandling)
                {
                    var res = new Order(order, _script);

                    if (_script.SingleThreadEvents)
                    {
                        action(res);
                    }
                    else
                    {
                        _script.PushEvent(action, res);
                    }
                }
            }
            catch (Exception ex)
            {
                if (_script?.ScriptCache?.Indicator != null) _script.ScriptCache.Indicator.ReportMessage(ex, false);
            }

        }

    }
}
