using System;

using com.TalnoNor.Trading.message;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{
    /// <summary>
    /// Converts each group 80 element into an entry in one GroupsReply; with no groups, the reply
    /// is empty.
    /// </summary>
    internal class TriggerListDecoder: IMessageConverter
    {
        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			Messages2.GroupsReply groupsReply = new Messages2.GroupsReply();
			foreach (OrderDetails2 current in fieldSet.GetGroups<OrderDetails2>(80))
			{
				Messages2.GroupEntryData entry = new Messages2.GroupEntryData();
				entry.SetAccountId(current.AccountId.ToString());
				entry.SetTradableId(current.TradableId);
				entry.SetAmount(current.Amount);
				// The order type is the side value cast to TriggerKind, and the price is taken
				// from PointSize.
				entry.SetOrderType((InstrumentModels.TriggerKind)current.Side);
				entry.SetDirection(current.Direction);
				entry.SetPrice(current.PointSize);
				entry.SetValidity(current.TimeInForce);
				entry.SetQuoteRouteId(current.QuoteRouteId);
				entry.SetDate(current.Date);
				entry.SetProductType(current.ProductType);
				entry.SetEnabled(current.IsEnabled);
				groupsReply.GetEntries().Add(entry);
			}
			return new Message[]
			{
				groupsReply
			};
		}
	
    }
}
