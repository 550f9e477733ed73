using System.Collections.Generic;

namespace Accounts
{
    /// <summary>
    /// The basket panel's orders (BasketOrder2) as the session's saved basket lists keep them
    /// (TradingDataManager.GetBasket / SetBasket hold OrderTypes.BasketOrder) and as the saved-order
    /// controller edits and places them: the fields both carry - instrument, account, active, side,
    /// type, quantity, prices, time in force and expiry, disclosed quantity, link, offset, trailing
    /// switch and product type - are copied each way; the placing tag goes out as the order's comment.
    /// </summary>
    public static class BasketOrderStore
    {
        /// <summary>A panel order as a saved basket list entry.</summary>
        public static OrderTypes.BasketOrder ToStored(BasketOrder2 order)
        {
            if (order == null)
                return null;
            var stored = new OrderTypes.BasketOrder(order.GetInstrument(), TradeHistory.TradeApplication.Instance);
            stored.Account = order.GetAccountName();
            stored.Active = order.IsSelected();
            stored.Operation = order.GetSide();
            // The time in force goes first: setting the type builds a 10076 order's second leg from it.
            stored.TimeInForce = order.GetTif();
            stored.OrderType = order.GetOrderType();
            stored.Quantity = order.GetQuantity();
            stored.Price = order.GetPrice();
            stored.StopPrice = order.GetStopPrice();
            stored.DisclosedQty = order.GetDisclosedQuantity();
            stored.LinkType = order.GetLink();
            stored.Offset = order.GetOffset();
            stored.IsTrailingStop = order.IsTrailingStop();
            stored.ExpiryDate = order.GetExpireTime();
            stored.productType = order.ProductType;
            stored.Message = order.RequestTag;
            return stored;
        }

        /// <summary>A saved basket list entry as a panel order of the given session (into the given order, else a new one).</summary>
        public static BasketOrder2 FromStored(OrderTypes.BasketOrder stored, Charting.AppContext context, BasketOrder2 order = null)
        {
            if (stored == null)
                return order;
            if (order == null)
                order = new BasketOrder2(stored.Instrument, context);
            else
                order.SetInstrument(stored.Instrument);
            if (stored.Description != null)
                order.SetInstrumentDescription(stored.Description);
            order.SetAccountName(stored.Account);
            order.SetSelected(stored.Active);
            order.SetSide(stored.Operation);
            order.SetOrderType(stored.OrderType);
            order.SetQuantity(stored.Quantity);
            order.SetPrice(stored.Price);
            order.SetStopPrice(stored.StopPrice);
            order.SetTif(stored.TimeInForce);
            order.SetDisplaySize((int)stored.DisclosedQty);
            order.SetPriceOffset(stored.Offset);
            order.SetTrailingStop(stored.IsTrailingStop);
            order.SetExpireTime(stored.ExpiryDate);
            order.ProductType = stored.ProductType;
            return order;
        }

        /// <summary>The saved list of that name as panel orders; null when the session keeps no such list.</summary>
        public static List<BasketOrder2> GetList(Charting.UserSession session, string listName)
        {
            List<OrderTypes.BasketOrder> stored = session?.Manager?.GetBasket(listName);
            if (stored == null)
                return null;
            var orders = new List<BasketOrder2>(stored.Count);
            foreach (OrderTypes.BasketOrder entry in stored)
                orders.Add(FromStored(entry, Charting.AppContext.Instance));
            return orders;
        }
    }
}
