/*
 * Builds a single IpoResponseMessage from the snapshots in group 97. Each snapshot becomes an
 * IpoOffer, and each of its price levels becomes an IpoOfferTier appended to that offer's Tiers.
 * Values are copied property by property as assigned below. With no snapshots, the result is one
 * message with no offers.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;
using App.Messages2;
using TalnoNor.Messages;

namespace App.Decoders
{
	class OptionChainParser : IMessageConverter
    {
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			List<MarketDataSnapshot> snapshots = fieldSet.GetGroups<MarketDataSnapshot>(97);

			App.Alerts.IpoResponseMessage chain = new App.Alerts.IpoResponseMessage();
			foreach (MarketDataSnapshot snapshot in snapshots)
			{
				App.Alerts.IpoResponseMessage.IpoOffer entry = new App.Alerts.IpoResponseMessage.IpoOffer();
				entry.Name = snapshot.Code;
				entry.Description = snapshot.Description;
				entry.Quantity = snapshot.TradableId;
				entry.Currency = snapshot.Exchange;
				entry.Price = snapshot.BidPrice;
				entry.Amount = snapshot.AskPrice;
				entry.Status = snapshot.Source;
				entry.Date = snapshot.Time;
				// Tiers are appended in the order the levels appear.
				foreach (PriceLevel level in snapshot.Levels)
				{
					List<App.Alerts.IpoResponseMessage.IpoOfferTier> levels = entry.Tiers;
					App.Alerts.IpoResponseMessage.IpoOfferTier depth = new App.Alerts.IpoResponseMessage.IpoOfferTier();
					depth.BidPrice = level.BidSize;
					depth.Level = level.Level;
					depth.AskPrice = level.AskSize;
					depth.BidSize = level.BidDepth;
					depth.AskSize = level.AskDepth;
					levels.Add(depth);
				}

				chain.IpoOffers.Add(entry);
			}

			return new Message[] { chain };
		}
	}
}
