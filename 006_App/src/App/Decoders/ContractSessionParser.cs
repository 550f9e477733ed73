/*
 * Maps a session status field set to one ASWMessage carrying the instrument id as a string, the
 * contract id as TradableId, the session status and the optional session name.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using App.Messages2;

namespace App.Decoders
{
	class ContractSessionParser : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			ASWMessage data = new ASWMessage();
			ProtocolFields fids = ProtocolFields.Instance;
			data.InstrumentId = fieldSet.GetInt(fids.InstrumentId) + "";
			data.TradableId = fieldSet.GetLong(fids.ContractId);
			data.MarketState = fieldSet.GetInt(fids.TradeSessionStatusId);
			data.Descr = fieldSet.GetStringOrNull(fids.ExchangeSessionName);

			return new Message[] { data };
		}
	}
}
