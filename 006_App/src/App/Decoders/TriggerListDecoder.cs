/*
 * Reads each element of group 80 as an OrderDetails2 and maps it, in group order, to a
 * GeneratedOrder appended to one PortfolioGeneratedOrdersResponse. Fields are copied under
 * different names; for example, the account id becomes Symbol as text and Amount becomes Price.
 * Without group elements, the response is returned with no entries added.
 */
using System;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{
    internal class TriggerListDecoder: IMessageConverter
    {
        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			App.Alerts.PortfolioGeneratedOrdersResponse groupsReply = new App.Alerts.PortfolioGeneratedOrdersResponse();
			foreach (OrderDetails2 current in fieldSet.GetGroups<OrderDetails2>(80))
			{
				App.Alerts.GeneratedOrder entry = new App.Alerts.GeneratedOrder();
				entry.Symbol = current.AccountId.ToString();
				entry.Ticket = current.TradableId;
				entry.Price = current.Amount;
				// Side is a direct numeric cast to MarketDataField, with no range check.
				entry.Side = (OrderTypes.MarketDataField)current.Side;
				entry.OrderKind = current.Direction;
				entry.StopPrice = current.PointSize;
				entry.Leverage = current.TimeInForce;
				entry.Multiplier = current.QuoteRouteId;
				entry.CreatedAt = current.Date;
				entry.Product = current.ProductType;
				entry.IsActive = current.IsEnabled;
				groupsReply.Orders.Add(entry);
			}
			return new Message[]
			{
				groupsReply
			};
		}
	
    }
}
