namespace App.Alerts
{
    /// <summary>
    /// What the alert form's order entry line shows of the order the alert places: its side, quantity, symbol and
    /// price, in the basket order's own summary form ("Buy 100 EURUSD at 1.2345"; UpdateSummary's " 100 at 1.2345").
    /// </summary>
    internal class OrderEntryDialogSettings
    {
        private readonly OrderTypes.BasketOrder order;

        private OrderEntryDialogSettings(OrderTypes.BasketOrder order)
        {
            this.order = order;
        }

        public static OrderEntryDialogSettings FromBasketOrder(OrderTypes.BasketOrder order)
        {
            return new OrderEntryDialogSettings(order);
        }

        public string GetDescription()
        {
            if (order == null)
                return string.Empty;
            // Operation 10000 is a buy, 10001 a sell (as the basket order prices its side).
            string text = (order.Operation == 10000 ? "Buy" : "Sell") + " " + order.Quantity.ToString();
            if (order.Instrument != null)
                text += " " + order.Instrument.InstrumentDescription?.InstrumentName + " at " + order.Instrument.formatPrice(order.Price, true);
            return text;
        }
    }
}
