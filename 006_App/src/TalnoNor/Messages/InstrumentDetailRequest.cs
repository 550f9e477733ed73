/*
 * Answers an InstrumentDetailMessage with a code-422 request built from one of three inputs: an
 * instrument id, an instrument name with outer brackets removed, or a tradable id. It optionally
 * adds the extended-info flag and always adds a request id. After sending, it waits on an
 * OrderMatcher whose ReferenceId is that request id, then hands the result to the message's
 * BrokerResponseWriter side. Failures are logged, not rethrown.
 */
using System;
using App.Messaging;
using com.TalnoNor.Trading.util;
using ReferenceModels;
using Messages3;
using AdditionalProperties;

namespace TalnoNor.Messages
{
	// Request message for getting instruments by TradableId or InstrumentId
	// message id = 422
	internal class InstrumentDetailRequest : TradeMessageBase
	{
		public InstrumentDetailRequest()
		{
			Code = 422;
		}

		public void SetInstrumentId(int instrID)
		{
			SetField(fieldIds.InstrumentId, instrID);
		}
		public void SetTradableId(long tradableID)
		{
			SetField(fieldIds.TradableInstrumentId, tradableID);
		}
		public void SetRouteId(int routeID)
		{
			SetField(fieldIds.LevelId, routeID);
		}
		public void SetInstrumentName(string instrName)
		{
			SetField(fieldIds.InstrumentName, instrName);
		}

		internal void SetRequestId(int p)
		{
			SetField(fieldIds.RequestId, p);
		}

		public static void ProcessInstrumentDetail(MessageProcessor2 processor, Messages3.InstrumentDetailMessage message)
		{
			// With the debug delay on, the calling thread sleeps 4000 ms before any request is
			// built.
			if (Utils.IsDebugDelay)
			{
				System.Threading.Thread.Sleep(4000);
			}
			try
			{
				TradeMessageBase getInstrumentsMessage = null;
				var processMessage = new OrderMatcher();

				// Inputs are tried in order: instrument id, then name, then tradable id. With none
				// set, the method returns without sending or answering. Example: id "7" and a name
				// both set give a request by id 7 only.
				if (!string.IsNullOrEmpty(message.GetInstrumentId()))
				{
					getInstrumentsMessage = CreateByInstrumentId(message);
				}
				else if (!string.IsNullOrEmpty(message.GetInstrumentName()))
				{
					getInstrumentsMessage = CreateByInstrumentName(message);
				}
				else if (message.GetTradableId() != null)
				{
					getInstrumentsMessage = new InstrumentDetailRequest();
					getInstrumentsMessage.SetField(processor.FieldIds.TradableInstrumentId, message.GetTradableId().Value);
				}
				else
				{
					return;
				}
				// The extended flag is added to whichever request was built above.
				if (message.IsExtended())
				{
					getInstrumentsMessage.SetField(processor.FieldIds.ExtendedInfo, TrueFalse.GetTrue());
				}

				var reqId = getInstrumentsMessage.ReadRequestId();
				getInstrumentsMessage.SetField(processor.FieldIds.RequestId, (int)reqId);
				processor.SendRequest(getInstrumentsMessage);

				processMessage.ReferenceId = reqId;
				// The ResultMessage is written back without a type check, so whatever the matcher
				// holds after the wait is passed on.
				processor.OrderCache.WaitForResponse(processMessage, 5000, 25);

				((BrokerResponseWriter)message).WriteResponse(processMessage.ResultMessage);
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}

		private static TradeMessageBase CreateByInstrumentId(Messages3.InstrumentDetailMessage message)
		{
			var getInstrumentsMessage = new InstrumentDetailRequest();
			// Convert.ToInt32 throws on a non-numeric id; the exception reaches the catch in
			// ProcessInstrumentDetail and is logged.
			getInstrumentsMessage.SetInstrumentId(System.Convert.ToInt32(message.GetInstrumentId()));

			return getInstrumentsMessage;
		}


		private static TradeMessageBase CreateByInstrumentName(Messages3.InstrumentDetailMessage message)
		{
			var getInstrumentsMessage = new InstrumentDetailRequest();
			string name = message.GetInstrumentName();
			name = StripBrackets(name);
			getInstrumentsMessage.SetInstrumentName(name);
			return getInstrumentsMessage;
		}

		private static string StripBrackets(string name)
		{
			string nameStripped = name;
			// Only a name that both starts with '[' and ends with ']' is changed, and then every
			// leading '[' and trailing ']' is removed. "[ABC]" and "[[ABC]]" both give "ABC", "[]"
			// gives "", and "[ABC" stays as it is.
			if (name.StartsWith("[") && name.EndsWith("]"))
			{
				nameStripped = name.TrimStart('[').TrimEnd(']');
			}

			return nameStripped;
		}
	}


}
