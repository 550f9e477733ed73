using System;
using System.Collections.Generic;
using System.Linq;
using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;

namespace TalnoNor.Messages
{
    internal partial class MarginRequest
    {
		/// <summary>
		/// Builds one code 410 request holding an order group per entry that is analysed or has a
		/// position. The first entry's account is used for every group.
		/// </summary>
		internal static void ProcessMarginOneForAll(MessageProcessor2 processor, Messages3.MarginOneForAllMessage message)
		{
			InstrumentModels.InstrumentOrder[] instruOrder = message.GetInstrumentOrders();
			if (instruOrder == null)
				return;

			var account = instruOrder[0].Account;
			var instrument = instruOrder[0].RealInstrument;
			byte operationMode = message.GetOperationMode();

			if (account == null || instrument == null)
				return;

			try
			{
				var sendMessage = new MarginRequest();
				long reqId = sendMessage.ReadRequestId();
				sendMessage.SetRequestId((int)reqId);
				sendMessage.SetRequestType(operationMode);

				bool isToSendMargin = false;
				for (int i = 0; i < instruOrder.Length; i++)
				{
					// Entries that are neither analysed nor tied to a position are left out.
					if (instruOrder[i].Analyze || instruOrder[i].Position != null)
					{
						instrument = instruOrder[i].RealInstrument;
						double amount = instruOrder[i].Amount;

						int orderType = instruOrder[i].OrderType;
						int buySell = instruOrder[i].BuySell;

						// In mode 1, a position that is not under analysis is sent with its side
						// flipped and order type 10031.
						if (operationMode == 1 && !instruOrder[i].Analyze && instruOrder[i].Position != null)
						{
							buySell = buySell == 10000 ? 10001 : 10000;
							orderType = 10031;
						}

						else if (instruOrder[i].Analyze && instruOrder[i].Position != null)
						{
							// A position under analysis is sent with zero amount.
							amount = 0;
						}

						int accId = int.Parse(account.AccountId);

						// A tradable id of "-1" abandons the whole request, so nothing is sent.
						if (instrument.TradableId == "-1")
						{
							Utils.Log($"SelviFenMsgProcessor::GetMarginOneForAll::Can't get tradableId for {instrument.DisplayName}");
							return;
						}

						// The loop index becomes the order id. Side 10000 maps to operation side 1
						// and any other value to 2. The execution mode is always 3.
						var order = CreateOrder(
						  id: i,
						  accId: accId,
						  tradableId: instrument.TradableId,
						  routeId: instrument.RouteId,
						  amount: amount,
						  price: instruOrder[i].Price,
						  stopPrice: instruOrder[i].StopPrice,
						  orderType: orderType,
						  operationSide: (byte)(buySell == 10000 ? 1 : 2),
						  operationMode: 3);
						order.SetProductType(instruOrder[i].ProductType);

						sendMessage.Fields.AddGroup(order);
						isToSendMargin = true;
					}
				}

				// Nothing is sent when no entry qualified.
				if (!isToSendMargin)
					return;

				processor.SendRequest(sendMessage);

				var messageResult = new OrderMatcher();
				messageResult.ReferenceId = reqId;
				// This path waits only 1 second for the reply.
				processor.OrderCache.WaitForResponse(messageResult, 1000, 25);
				var response = messageResult.ResultMessage as MarginRequest;
				if (response == null)
					return;

				var parsedOrders = response.Fields.GetGroups<OrderRequest>(29);
				if (parsedOrders.Count == 0)
					return;

				var respMargin = new TradingModels.MarginResult();
				// The summary values come from the first returned group only.
				var parsedOrder = parsedOrders[0];
				respMargin.SetInitialMargin(new TradingModels.MarginValues(parsedOrder.GetDouble(processor.FieldIds.InitialMargin), parsedOrder.GetDouble(processor.FieldIds.InitialMarginStep), parsedOrder.GetDouble(processor.FieldIds.InitialMarginLimit), parsedOrder.GetDouble(processor.FieldIds.InitialMarginExtra)));
				respMargin.SetMaintenanceMargin(new TradingModels.MarginValues(parsedOrder.GetDouble(processor.FieldIds.MaintenanceMargin), parsedOrder.GetDouble(processor.FieldIds.MaintenanceMarginStep), parsedOrder.GetDouble(processor.FieldIds.MaintenanceMarginLimit), parsedOrder.GetDouble(processor.FieldIds.MaintenanceMarginExtra)));
				respMargin.SetCommission(parsedOrder.GetDouble(processor.FieldIds.Commission));
				// Total adds value after minus value before to the existing total, e.g. 0 + 1500 -
				// 1200 = 300.
				respMargin.SetTotal(respMargin.GetTotal() + parsedOrder.GetDouble(processor.FieldIds.ValueAfter) - parsedOrder.GetDouble(processor.FieldIds.ValueBefore));
				respMargin.SetMultiplier(parsedOrder.GetMultiplier());

				// Mode 2 also collects per-leg values from every group. The limits come from the
				// non-leg fields, and the extra values are 0.
				if (operationMode == 2)
				{
					var initMargin = new List<TradingModels.MarginValues>();
					var maintMargin = new List<TradingModels.MarginValues>();
					for (int i = 0; i < parsedOrders.Count; i++)
					{
						OrderRequest order = parsedOrders[i];
						var init = new TradingModels.MarginValues(order.GetDouble(processor.FieldIds.LegInitialMargin), order.GetDouble(processor.FieldIds.LegInitialMarginStep), order.GetDouble(processor.FieldIds.InitialMarginLimit), 0);
						var maint = new TradingModels.MarginValues(order.GetDouble(processor.FieldIds.LegMaintenanceMargin), order.GetDouble(processor.FieldIds.LegMaintenanceMarginStep), order.GetDouble(processor.FieldIds.MaintenanceMarginLimit), 0);
						initMargin.Add(init);
						maintMargin.Add(maint);
					}
					respMargin.SetInitialMargins(initMargin);
					respMargin.SetMaintenanceMargins(maintMargin);
				}

				message.SetMarginResult(respMargin);
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
		/// <summary>
		/// Sends the same order twice: id 1 with side 1 for initial margin, and id -1 with side 2
		/// for maintenance margin.
		/// </summary>
		internal static void ProcessMarginRequest(MessageProcessor2 processor, MarginMessages.MarginRequestMessage marginReqMessage)
		{
			// So, let's convert common message into ISNT RequestMarginMessage
			try
			{
				var sendMessage = new MarginRequest();
				long reqId = sendMessage.ReadRequestId();
				sendMessage.SetRequestId((int)reqId);

				var receiverMessage = marginReqMessage;
				// The caller's result object must already exist, because the values are written
				// into it.
				if (receiverMessage.GetResult() == null)
					return;

				int accId = int.Parse(receiverMessage.GetAccount().AccountId);
				// The absolute value of the tradable id is sent. Without an instrument, -1 is
				// sent.
				string tradableId = receiverMessage.GetInstrument() != null
				  ? Math.Abs(Convert.ToInt64(receiverMessage.GetInstrument().TradableId)).ToString()
				  : "-1";
				// Initial margin
				var order = CreateOrder(
				  id: 1,
				  accId: accId,
				  tradableId: tradableId,
				  routeId: receiverMessage.GetInstrument()?.RouteId,
				  amount: receiverMessage.GetAmount(),
				  price: receiverMessage.GetPrice(),
				  stopPrice: receiverMessage.GetStopPrice(),
				  orderType: receiverMessage.GetOrderType(),
				  operationSide: 1,
				  operationMode: (byte)receiverMessage.GetMarginMode());

				// Maintenance margin
				var order2 = CreateOrder(
				  id: -1,
				  accId: accId,
				  tradableId: tradableId,
				  routeId: receiverMessage.GetInstrument()?.RouteId,
				  amount: receiverMessage.GetAmount(),
				  price: receiverMessage.GetPrice(),
				  stopPrice: receiverMessage.GetStopPrice(),
				  orderType: receiverMessage.GetOrderType(),
				  operationSide: 2,
				  operationMode: (byte)receiverMessage.GetMarginMode());

				order.SetProductType(receiverMessage.GetProductType());
				order2.SetProductType(receiverMessage.GetProductType());

				sendMessage.Fields.AddGroup(order);
				sendMessage.Fields.AddGroup(order2);

				processor.SendRequest(sendMessage);

				var messageResult = new OrderMatcher();
				messageResult.ReferenceId = reqId;

				processor.OrderCache.WaitForResponse(messageResult, 5000, 25);
				var response = messageResult.ResultMessage as MarginRequest;
				if (response == null)
					return;

				var parsedOrders = response.Fields.GetGroups<OrderRequest>(29);

				for (int i = 0; i < parsedOrders.Count; i++)
				{
					OrderRequest parsedOrder = parsedOrders[i];
					// A group without an OrderId falls back to its index, so an unnumbered first
					// group (index 0) is treated as maintenance.
					int end = parsedOrder.HasField(processor.FieldIds.OrderId) ? (int)parsedOrder.GetOrderId() : i;
					var result = marginReqMessage.GetResult();
					// A positive order id fills the initial side. Zero or a negative id fills the
					// maintenance side.
					if (end > 0)
					{
						// Leg costs are negated when copied into the result.
						result.SetInitialLegs(parsedOrder.GetLegs().Select(p => new TradingModels.MarginLeg(p.StatusByte, p.FlagByte, -p.Cost, p.ResolveSourceName(processor))).ToList());
						result.SetInitialMargin(new TradingModels.MarginValues(parsedOrder.GetMinPrice(), parsedOrder.GetStep(), parsedOrder.GetHighLimit(), 0));
						result.SetCommission(parsedOrder.GetDouble(processor.FieldIds.Commission));
						result.SetInitialValue(parsedOrder.GetDouble(processor.FieldIds.InitialValue));
					}
					else
					{
						result.SetMaintenanceLegs(parsedOrder.GetLegs().Select(p => new TradingModels.MarginLeg(p.StatusByte, p.FlagByte, -p.Cost, p.ResolveSourceName(processor))).ToList());
						result.SetMaintenanceMargin(new TradingModels.MarginValues(parsedOrder.GetMaxPrice(), parsedOrder.GetTickSize(), parsedOrder.GetLowLimit(), 0));
						result.SetMaintenanceCommission(parsedOrder.GetDouble(processor.FieldIds.Commission));
						result.SetMaintenanceValue(parsedOrder.GetDouble(processor.FieldIds.MaintenanceValue));
					}
				}
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
		private static OrderRequest CreateOrder(int id,
		  int accId, string tradableId, int? routeId, double amount, double price,
		  double? stopPrice, int orderType, byte operationSide, byte operationMode)
		{
			var order = new OrderRequest();
			order.SetOrderId(id);
			order.SetAccountId(accId);
			// Non-numeric tradable id text throws here.
			order.SetTradableId(Convert.ToInt64(tradableId));
			// -1 is sent when there is no route.
			order.SetLevelId(routeId ?? -1);
			order.SetAmount(amount);
			// Order type -1 sends no price, stop price or order type, only amount, side and mode.
			if (orderType != -1)
			{
				order.SetPrice(price);
				if (stopPrice.HasValue)
					order.SetStopPrice(stopPrice.Value);
				order.SetOrderType(OrderEntryMessage.ToOrderTypeByte(orderType));
			}

			order.SetMode(operationSide);
			order.SetExecutionMode(operationMode);
			return order;
		}
    }
}
