/*
 * Turns a ContractLookupMessage into a code-420 request holding the contract id and a request id,
 * and sends it. It then waits in OrderCache.WaitForResponse on an OrderMatcher keyed by the same
 * id. Only an InstrumentLifecycleResult is written back; any other result, or none, writes
 * nothing.
 */
using System;
using App.Messaging;
using com.TalnoNor.Trading.util;
using ReferenceModels;
using Messages3;

namespace TalnoNor.Messages
{
	// Request message for getting the instrument lifecycle by ContractId
	// message id = 420
	internal class ContractLookupRequest : TradeMessageBase
	{
		public ContractLookupRequest()
		{
			Code = 420;
		}

		public void SetContractId(long contractID)
		{
			SetField(fieldIds.ContractId, contractID);
		}

		internal void SetRequestId(int p)
		{
			SetField(fieldIds.RequestId, p);
		}

		public static void ProcessContractLookup(MessageProcessor2 processor, ContractLookupMessage message)
		{
			try
			{
				var processMessage = new ContractLookupRequest();
				processMessage.SetContractId(message.GetContractId());

				var reqId = processMessage.ReadRequestId();

				processMessage.SetRequestId((int)reqId);
				processor.SendRequest(processMessage);

				var mess = new OrderMatcher();
				mess.ReferenceId = reqId;
				processor.OrderCache.WaitForResponse(mess, 10000, 25);

				var lifecycleForInstrumentResult = mess.ResultMessage as InstrumentLifecycleResult;

				if (lifecycleForInstrumentResult != null)
					((BrokerResponseWriter)message).WriteResponse(lifecycleForInstrumentResult);
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
	}
}
