/*
 * Converts a price field set into one InstrumentPricesMessage, copying auction, initiator, open
 * interest, traded value and off-exchange figures. Most reads are nullable, so fields the server
 * omits stay null. The tradable id is stored as a string and the quote date is read directly. Only
 * the last traded time and the remaining quantity side are reshaped.
 */
using System;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;
using Gateway;

namespace App.Decoders
{
	class InstrumentPricesParser : IMessageConverter
	{
		private IRouteDirectory parentDecoder;
		public InstrumentPricesParser(IRouteDirectory parentDecoder)
		{
			this.parentDecoder = parentDecoder;
		}
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			InstrumentPricesMessage msg = new InstrumentPricesMessage();
			ProtocolFields fids = ProtocolFields.Instance;

			msg.TradableId = fieldSet.GetLong(fids.TradableInstrumentId) + "";
			msg.QuoteRouteId = fieldSet.GetInt(fids.RouteId);
			msg.IndicativeAuctionPrice = fieldSet.GetNullableDouble(fids.IndicativeAuctionPrice);
			msg.IndicativeAuctionVolume = fieldSet.GetNullableDouble(fids.IndicativeAuctionVolume);
			msg.cTime = fieldSet.GetDateTime(fids.Date);
			if (fieldSet.HasField(fids.LastTradedTime))
				msg.LastTradedTime = new DateTime(Utils.tomilliseconds(fieldSet.GetLong(fids.LastTradedTime)), DateTimeKind.Utc);
			msg.AvgTradedPrice = fieldSet.GetNullableDouble(fids.AvgTradedPrice);
			msg.TotalBuyQuantity = fieldSet.GetNullableDouble(fids.TotalBuyQty);
			msg.TotalSellQuantity = fieldSet.GetNullableDouble(fids.TotalSellQty);

			msg.AuctionNumber = fieldSet.GetNullableShort(fids.AuctionNumber);
			msg.AuctionStatus = fieldSet.GetNullableShort(fids.AuctionStatus);
			msg.InitiatorType = fieldSet.GetNullableShort(fids.InitiatorType);
			msg.InitiatorPrice = fieldSet.GetNullableDouble(fids.InitiatorPrice);
			msg.InitiatorQuantity = fieldSet.GetNullableLong(fids.InitiatorQty);
			msg.HighOpenInterest = fieldSet.GetNullableLong(fids.HiOpenInterest);
			msg.LowOpenInterest = fieldSet.GetNullableLong(fids.LowOpenInterest);
			msg.TradedValue = fieldSet.GetNullableDouble(fids.TradedValue);
			msg.OffExchangeVolume = fieldSet.GetNullableDouble(fids.OffExchangeVolume);
			msg.OffExchangeValue = fieldSet.GetNullableDouble(fids.OffExchangeValue);
			msg.AuctionEndTime = fieldSet.GetStringOrNull(fids.AuctionEndTime);

			msg.RemainingQuantity = fieldSet.GetNullableDouble(fids.FieldRemainingQty);
			int? remainingQtySide = fieldSet.GetNullableInt(fids.FieldRemainingQtySide);
			if (remainingQtySide != null)
			{
				// Side 0 becomes 10000 and side 1 becomes 10001; any other value, such as 2, is
				// stored unchanged, and a missing side leaves RemainingQuantitySide untouched.
				switch (remainingQtySide.Value)
				{
					case 0:
						msg.RemainingQuantitySide = 10000;
						break;
					case 1:
						msg.RemainingQuantitySide = 10001;
						break;
					default:
						msg.RemainingQuantitySide = (int)remainingQtySide;
						break;
				}
			}

			return new Message[] { msg };
		}
	}
}
