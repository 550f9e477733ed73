using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;
using Messages2;
using TalnoNor.Messages;

namespace App.Decoders
{
	/// <summary>
	/// Converts a group of quote snapshots into one option chain. Each depth level is copied onto
	/// its own entry.
	/// </summary>
	class OptionChainParser : IMessageConverter
    {
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			// No snapshots still produce an empty chain message.
			List<MarketDataSnapshot> snapshots = fieldSet.GetGroups<MarketDataSnapshot>(97);

			OptionChainMessage chain = new OptionChainMessage();
			foreach (MarketDataSnapshot snapshot in snapshots)
			{
				OptionChainMessage.Entry entry = new OptionChainMessage.Entry();
				entry.SetCode(snapshot.Code);
				entry.SetDescription(snapshot.Description);
				entry.SetTradableId(snapshot.TradableId);
				entry.SetExchange(snapshot.Exchange);
				entry.SetBidPrice(snapshot.BidPrice);
				entry.SetAskPrice(snapshot.AskPrice);
				entry.SetSource(snapshot.Source);
				entry.SetTime(snapshot.Time);
				foreach (PriceLevel level in snapshot.Levels)
				{
					List<OptionChainMessage.Level> levels = entry.GetLevels();
					OptionChainMessage.Level depth = new OptionChainMessage.Level();
					depth.SetBidSize(level.BidSize);
					depth.SetLevel(level.Level);
					depth.SetAskSize(level.AskSize);
					depth.SetBidDepth(level.BidDepth);
					depth.SetAskDepth(level.AskDepth);
					levels.Add(depth);
				}

				chain.GetEntries().Add(entry);
			}

			return new Message[] { chain };
		}
	}
}
