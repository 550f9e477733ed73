using System.Collections.Generic;
using LorbeVik.Cache.Orders;

namespace Screens
{
    /// <summary>
    /// The confirmation of a change to an order or position as the modify screens and the cancel dialog show it: the
    /// rows of the order confirmation (OrderTypes.OrderConfirmation.CollectParameters: side, type, time in force,
    /// product, amount, instrument, account, the prices and the stop loss / take profit), the rows the caller adds,
    /// and the order or position the change starts from.
    /// </summary>
    public class ModifyActionData
    {
        private readonly OrderTypes.OrderConfirmation confirmation;
        private readonly SortedDictionary<OrderConfirmationParameter, string> addedRows = new SortedDictionary<OrderConfirmationParameter, string>();

        public ModifyActionData(OrderTypes.OrderConfirmation confirmation)
        {
            this.confirmation = confirmation;
        }

        /// <summary>A row of its own (it replaces the confirmation's row of that parameter).</summary>
        public void AddConfirmationParameter(OrderConfirmationParameter parameter, string value)
        {
            addedRows[parameter] = value;
        }

        /// <summary>The order or position the change starts from (the confirmation states the removal of its SL/TP).</summary>
        public void SetChangeInitiatorPosition(OrderTypes.PositionBase position)
        {
            if (confirmation != null)
            {
                confirmation.Order = position;
            }
        }

        public OrderEntry2.ConfirmationParams<OrderConfirmationParameter> GetConfirmationParameters()
        {
            SortedDictionary<OrderConfirmationParameter, string> rows = confirmation != null
                ? confirmation.CollectParameters()
                : new SortedDictionary<OrderConfirmationParameter, string>();
            foreach (KeyValuePair<OrderConfirmationParameter, string> row in addedRows)
            {
                rows[row.Key] = row.Value;
            }
            OrderEntry2.ConfirmationParams<OrderConfirmationParameter> result = new OrderEntry2.ConfirmationParams<OrderConfirmationParameter>();
            result.SetDictParameterText(rows);
            return result;
        }
    }
}
