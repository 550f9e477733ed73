using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace Accounts
{
    /// <summary>
    /// Places the orders of the basket panel: each active order of a submission goes out through an
    /// order builder of the session (its confirmation, checks and sending), and the service reports
    /// the builder's busy state, its status texts and the orders it touched back to the panel.
    /// The panel adds new orders as rows (OrderCreated) and refreshes a row on OrderUpdated.
    /// </summary>
    public class BasketOrderService : IDisposable
    {
        private readonly Core2.AppContext _app;
        private readonly List<BasketOrder2> _placedOrders = new List<BasketOrder2>();

        /// <summary>True while an order is being confirmed and sent, false when that is over.</summary>
        public event Action<bool> PlacingStateChanged;

        /// <summary>A status text of the order being placed (confirmation, refusal, result).</summary>
        public event Action<string> StatusMessage;

        /// <summary>An order's parameters are being built, before it is sent.</summary>
        public event Action PreparingParameters;

        public event Action<BasketOrder2> OrderUpdated;

        public event Action<BasketOrder2> OrderCreated;

        public BasketOrderService(Core2.AppContext app)
        {
            _app = app;
        }

        /// <summary>
        /// Sends each active order of the list (in lots, with its SL/TP, marked as coming from
        /// placedFrom). isAsyncSubmit: send without waiting for each answer (null: yes, the
        /// builder's default). True when every order went out.
        /// </summary>
        public bool SubmitOrders(List<BasketOrder2> orders, bool? isAsyncSubmit, PlacedFrom placedFrom)
        {
            if (orders == null || orders.Count == 0)
                return false;
            bool submitted = true;
            foreach (var order in orders)
            {
                if (order == null || !order.GetIsActive())
                    continue;
                PreparingParameters?.Invoke();
                var builder = new OrderBuilder((_app ?? Core2.AppContext.AppSession()).AccountData);
                builder.SetAccountLogin(order.GetAccountName());
                builder.SetInstrument(order.GetInstrument());
                builder.SetSide(order.GetSide());
                builder.SetOrderType(order.GetOrderType());
                builder.SetTif(order.GetTif());
                builder.SetExpireTime(order.GetExpireTime());
                builder.SetPrice(order.GetPrice());
                builder.SetStopPrice(order.GetStopPrice());
                builder.SetQuantity(order.GetQuantity());
                builder.SetDisclosedQuantity(order.GetDisclosedQuantity());
                builder.SetProductType(order.ProductType);
                builder.SetComment(order.RequestTag ?? order.GetComment());
                builder.SetSlTp(order.StopsSettings);
                builder.SetPlacedFrom(placedFrom);
                builder.BusyChanged += OnBusyChanged;
                builder.StatusChanged += OnStatusChanged;
                try
                {
                    submitted &= builder.Send(null, isAsyncSubmit ?? true, null);
                }
                finally
                {
                    builder.BusyChanged -= OnBusyChanged;
                    builder.StatusChanged -= OnStatusChanged;
                }
                if (!_placedOrders.Contains(order))
                    _placedOrders.Add(order);
                OrderUpdated?.Invoke(order);
            }
            return submitted;
        }

        /// <summary>
        /// Adds an order to the basket: a copy of the given one, else a new order on no instrument
        /// for the user to fill in the table; it comes back to the panel through OrderCreated.
        /// </summary>
        public void ShowOrderDialog(BasketOrder2 order, bool isModify, object owner)
        {
            var created = new BasketOrder2(order?.GetInstrument(), _app ?? Core2.AppContext.AppSession());
            if (order != null)
                order.CopyTo(created);
            OrderCreated?.Invoke(created);
        }

        /// <summary>The order is edited in its row; the row is told to show it anew.</summary>
        public void EditOrder(BasketOrder2 order, object parameters, bool isModify, object owner)
        {
            if (order != null)
                OrderUpdated?.Invoke(order);
        }

        /// <summary>The panel reloaded its rows: the orders placed before are no longer tracked.</summary>
        public void Populate()
        {
            _placedOrders.Clear();
        }

        public void ReInitialize()
        {
            _placedOrders.Clear();
        }

        // The panel's totals or look changed: the rows of the orders placed from it are shown anew.
        public void UpdateTotal() => RefreshPlacedOrders();
        public void RecalculateTotal() => RefreshPlacedOrders();
        public void UpdateGraphics() => RefreshPlacedOrders();

        private void RefreshPlacedOrders()
        {
            foreach (var order in _placedOrders.ToArray())
                OrderUpdated?.Invoke(order);
        }

        private void OnBusyChanged(bool busy)
        {
            PlacingStateChanged?.Invoke(busy);
        }

        private void OnStatusChanged(string status)
        {
            StatusMessage?.Invoke(status);
        }

        public void Dispose()
        {
            _placedOrders.Clear();
            PlacingStateChanged = null;
            StatusMessage = null;
            PreparingParameters = null;
            OrderUpdated = null;
            OrderCreated = null;
        }
    }
}
