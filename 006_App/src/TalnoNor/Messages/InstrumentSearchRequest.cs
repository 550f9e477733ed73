/*
 * Builds code-418 instrument searches, or code-429 ones through the derived class, from an
 * InstrumentSearchMessage. Each optional criterion is added only when the caller supplied it: name
 * filter, exchanges, instrument types, delivery and asset name. Exchanges, types and delivery go
 * in as repeated field groups. The request is sent with a request id, an OrderMatcher keyed by
 * that id is awaited, and the result is stored on the message. Exceptions are logged.
 */
using System;
using System.Collections.Generic;
using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;
using ReferenceModels;
using Messages3;
using AdditionalProperties;
using LorbeVik.Cache.Instruments;

namespace TalnoNor.Messages
{
	// Request message for getting instruments by name and market
	// message id = 418
	internal class InstrumentSearchRequest : TradeMessageBase
	{
		public InstrumentSearchRequest(int serverMaxFieldNumber)
		{
			Code = 418;

			// Code was just set to 418, so that part of the test always holds, even for
			// ExtendedInstrumentSearchRequest, whose code changes only after this body runs. The
			// flag is added when the server maximum is not int.MaxValue and is at least the
			// ExtendedInfo field id.
			if(Code == 418 && serverMaxFieldNumber!= int.MaxValue && serverMaxFieldNumber >= fieldIds.ExtendedInfo)
				SetField(fieldIds.ExtendedInfo, TrueFalse.GetTrue());
		}

		public void SetFilterName(string filterName)
		{
			SetField(fieldIds.InstrumentName, filterName);
		}

		public void AddExchanges(List<string> exchanges)
		{
			if (exchanges != null)
			{
				// Each exchange becomes its own group: an empty list adds none, and a duplicate is
				// added twice.
				foreach (string exchange in exchanges)
				{
					var tempset = new FieldSet(46);
					tempset.SetString(fieldIds.Exchange, exchange);

					Fields.AddGroup(tempset);
				}
			}
		}

		public void SetDelivery(byte delivery)
		{
			// Each call adds one more group rather than replacing an earlier one.
			var tempset = new FieldSet(52);
			tempset.SetByte(fieldIds.Delivery, delivery);

			Fields.AddGroup(tempset);
		}

		public void AddInstrumentTypes(List<InstrumentTypeEnum> instrumentTypes)
		{
			if (instrumentTypes != null)
			{
				foreach (InstrumentTypeEnum instrumentType in instrumentTypes)
				{
					var tempSet = new FieldSet(47);
					tempSet.SetByte(fieldIds.Type, (byte)instrumentType);

					Fields.AddGroup(tempSet);
				}
			}
		}

		internal void SetRequestId(int p)
		{
			SetField(fieldIds.RequestId, p);
		}

		internal void SetAssetName(string assetName)
		{
			SetField(fieldIds.AssetName, assetName);
		}

		public static void ProcessInstrumentSearch(MessageProcessor2 processor, InstrumentSearchMessage message)
		{
			try
			{
				// The extended request is chosen only when GetUseExtendedSearch is non-null and
				// true.
				var reqmsg = message.GetUseExtendedSearch() != null && message.GetUseExtendedSearch().Value ? new ExtendedInstrumentSearchRequest(processor.ServerMaxFieldNumber) : new InstrumentSearchRequest(processor.ServerMaxFieldNumber);
				if (!string.IsNullOrEmpty(message.GetFilterName()))
					reqmsg.SetFilterName(message.GetFilterName());

				if (message.GetExchanges() != null)
					reqmsg.AddExchanges(message.GetExchanges());

				if (message.GetInstrumentTypes() != null)
					reqmsg.AddInstrumentTypes(message.GetInstrumentTypes());

				if (message.GetDelivery() != null)
					reqmsg.SetDelivery(message.GetDelivery().Value);

				if (!string.IsNullOrEmpty(message.GetAssetName()))
					reqmsg.SetAssetName(message.GetAssetName());

				var reqId = reqmsg.ReadRequestId();
				reqmsg.SetRequestId((int)reqId);
				processor.SendRequest(reqmsg);

				var mess = new OrderMatcher();
				mess.ReferenceId = reqId;
				processor.OrderCache.WaitForResponse(mess, 10000, 25);

				// The as-cast gives SetResult null when no result arrived or when it is of another
				// type.
				message.SetResult(mess.ResultMessage as ReferenceModels.InstrumentsResult);
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
	}

	/// <summary>
	/// Same fields and processing as the base class; only the code differs, 429 instead of 418.
	/// </summary>
	internal class ExtendedInstrumentSearchRequest : InstrumentSearchRequest
	{
		public ExtendedInstrumentSearchRequest(int serverMaxFieldNumber) : base(serverMaxFieldNumber) { Code = 429; }
	}
}
