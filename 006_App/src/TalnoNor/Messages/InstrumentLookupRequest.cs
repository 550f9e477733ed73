/*
 * Answers an InstrumentLookupMessage with a code-424 request holding the instrument id and a
 * request id. It sends the request, waits on an OrderMatcher keyed by that id, and writes back
 * whatever result it holds; exceptions are logged.
 */
using System;
using App.Messaging;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{
	// Request message for getting an instrument by InstrumentId
	// message id = 424
	internal class InstrumentLookupRequest : TradeMessageBase
	{
		public InstrumentLookupRequest()
		{
			Code = 424;
		}

		public void SetInstrumentId(int instrID)
		{
			SetField(fieldIds.InstrumentId, instrID);
		}

		internal void SetRequestId(int p)
		{
			SetField(fieldIds.RequestId, p);
		}

		public static void ProcessInstrumentLookup(MessageProcessor2 processor, Messages3.InstrumentLookupMessage message)
		{
			try
			{
				var lookupMessage = new InstrumentLookupRequest();
				// Without an instrument id the request still goes out, with no InstrumentId field
				// set.
				if (message.GetInstrumentId().HasValue)
					lookupMessage.SetInstrumentId(message.GetInstrumentId().Value);

				var reqId = lookupMessage.ReadRequestId();
				lookupMessage.SetRequestId((int)reqId);
				processor.SendRequest(lookupMessage);

				var mess = new OrderMatcher();
				mess.ReferenceId = reqId;
				processor.OrderCache.WaitForResponse(mess, 10000, 25);

				((Messages3.BrokerResponseWriter)message).WriteResponse(mess.ResultMessage);
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
	}
}
