/*
 * Builds order, cancel, modify, close, reverse and rollback request messages from positions and
 * orders, sends them through the vendor trade session held by the data cache, and writes a
 * readable report of most requests to the trading log before sending. Each send method takes the
 * current session and checks that it is connected. Most of them also report the request, send it,
 * and invoke the message's Venue delegate with the result before returning, so callbacks run
 * synchronously inside the call. Strategy-facing methods validate input and record errors on the
 * strategy. They use small context objects whose handler methods become the Venue callback and
 * later register ids, poll the open-orders cache and log. Server replies are plain text, which
 * ExtractOrderId and ParseError search for ids and error codes.
 */
using System;
using System.Collections.Generic;
using App.Alerts;
using App.Messages;
using App.Messages2;
using Charting;
using Charting3;
using Connections;
using Core.Enums;
using HistoryRequests2;
using OrderTypes;
using ProjectModel;
using TradeHistory;
using Runtime.Script;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderDetailsMessage = App.Messages.OrderDetailsMessage;
using OrderRequestMessage = App.Messages.OrderRequestMessage;
using QuoteField = Trading.Orders.QuoteField;
using TradingStrategy = Indicators.CustomColumnFactory;
namespace Indicators
{
	public partial class OrderExecutor
	{
		private const string NotConnectedText = "Not connected";
		private const string ProductTypeInitialKey = "productTypeInitial";
		private const string ProductTypeTargetKey = "productTypeTarget";
		/// <summary>
		/// Source of the vendor session used by Connection, of the open-orders, account, route and
		/// instrument caches, and of the direct SendToVendor channel used by ModifyPosition and
		/// TransferFunds.
		/// </summary>
		private readonly DataCache2 dataCache;
		/// <summary>
		/// Supplies the VendorName that tags every SendReport call, and the last quote and trade
		/// that PlaceStrategyOrder prices market orders from.
		/// </summary>
		private readonly QuoteController quoteController;
		/// <summary>
		/// Read anew from dataCache.VendorStream on each access; most send methods copy it into a
		/// local once, so the Connected check and the send use the same session object.
		/// </summary>
		public TradeSession Connection
		{
			get
			{
				return dataCache.VendorStream;
			}
		}
		public OrderExecutor (DataCache2 dataCache, QuoteController quoteController)
		{
			this.dataCache = dataCache;
			this.quoteController = quoteController;
		}
		/// <summary>
		/// Builds a close request for one position in the field layout that BuildReportText reads
		/// back: the position amount goes into Price, its side code into DisplayQuantity, its id
		/// into Comment and the current quote price into StopPrice. Any exception is logged and the
		/// message is returned as filled up to that point, so callers get a partial message rather
		/// than an exception.
		/// </summary>
		public static OrderDetailsMessage CreateClosePositionMessage (Position2 pos, ActiveTradeManager.PlacedFrom placedfrom)
		{
			OrderDetailsMessage message = new OrderDetailsMessage();
			try
			{
				message.Contract = pos.InstrumentInfo;
				message.Instrument = pos.InstrumentInfo.InstrumentDescription;
				message.Price = new double?(pos.Amount);
				message.BatchId = new long? (0L);
				message.Comment = pos.PositionId;
				message.Account = pos.Account;
				message.DisplayQuantity = new int?(pos.Operation);
				// Quantity holds a fixed value here; it is the same field that other builders in
				// this file set to 1000000 for locked or flagged requests.
				message.Quantity = new int?(50000);
				// StopPrice stays 0 when the instrument has no last quote, because the quote block
				// below is then skipped.
				message.StopPrice = new double?(0d);
				message.IsNetting = new bool? (false);
				message.Origin = new ActiveTradeManager.PlacedFrom? (placedfrom);
				message.ProductType = new ProductType?(pos.ProductCategory);
				// The time in force is the first of four codes that the route allows for order
				// type 10031, tried in a fixed preference order. If the route is unknown or allows
				// none of them, TimeInForce is left unset.
				Route route = pos.Cache.RouteCache.FindRouteByName(pos.RouteName);
				if (route != null)
				{
					if (route.IsAllowableTif(10011, 10031))
					{
						message.TimeInForce = 10011;
					}
					else if (route.IsAllowableTif(10010, 10031))
					{
						message.TimeInForce = 10010;
					}
					else if (route.IsAllowableTif(10008, 10031))
					{
						message.TimeInForce = 10008;
					}
					else if (route.IsAllowableTif(11003, 10031))
					{
						message.TimeInForce = 11003;
						// Only this last fallback needs an expiry, which is set one year past the
						// current server time.
						message.ValidFrom = new System.DateTime? (Utils.ServerTime.AddYears(1));
					}
				}
				IInstrument instrument = pos.InstrumentInfo;
				if (instrument != null && instrument.LastQuote != null)
				{
					// The quote side depends on the position side: side code 10000 reads the ask
					// with the account's spread applied, and any other side reads the bid. Either
					// value passes through Utils.ValueOrDefault with 0 as the fallback.
					if (pos.Operation == 10000)
					{
						message.StopPrice = new double? (Utils.ValueOrDefault(instrument.LastQuote.AskSpread(pos.Account, instrument), 0d));
					}
					else
					{
						message.StopPrice = new double? (Utils.ValueOrDefault(instrument.LastQuote.BidSpread(pos.Account, instrument), 0d));
					}
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
			return message;
		}
		/// <summary>
		/// Builds a rollback request in the same layout as the close message: amount in Price, side
		/// code in DisplayQuantity, position id in Comment and the position price in StopPrice.
		/// TimeInForce is filled from PositionExtensions.GetBaseSize(position), and the instrument
		/// description comes from position.Instrument while Contract comes from InstrumentInfo.
		/// </summary>
		public static DefaultSideOrderMessage CreateRollbackPositionMessage (Position2 position, ActiveTradeManager.PlacedFrom placedFrom)
		{
			return new DefaultSideOrderMessage
			{
				Account = position.Account,
				Contract = position.InstrumentInfo,
				Instrument = position.Instrument.InstrumentDescription,
				Price = new double?(position.Amount),
				Comment = position.PositionId,
				DisplayQuantity = new int?(position.Operation),
				StopPrice = new double?(Utils.ValueOrDefault(position.Price, 0d)),
				TimeInForce = new int?(PositionExtensions.GetBaseSize(position)),
				Origin = new ActiveTradeManager.PlacedFrom?(placedFrom)
			};
		}
		/// <summary>
		/// Builds a cancel request for a protective order. order may be null, in which case only
		/// Side, Origin and the optional flag fields are set. callBack is stored in Venue, so
		/// CancelOrder invokes it with the result.
		/// </summary>
		public static GroupedOrderMessage CreateCancelOrderMessage (ProtectiveOrder order, ResultCallback callBack, NotifyingFlag cancelRequestObject, ActiveTradeManager.PlacedFrom placedFrom)
		{
			GroupedOrderMessage message = new GroupedOrderMessage();
			if (order != null)
			{
				message.Instrument = order.Instrument.InstrumentDescription;
				message.Contract = order.Instrument;
				message.Comment = order.PositionId;
				message.Price = new double?((double)order.Amount);
				message.Account = order.Account;
				message.StopPrice = new double?(Utils.ValueOrDefault(order.Price, 0d));
				message.DisplayQuantity = new int?(order.Operation);
				message.Priority = new int?(order.OrderType);
				message.TimeInForce = new int?(order.TimeInForce);
				message.Origin = new ActiveTradeManager.PlacedFrom?(placedFrom);
				message.LimitPrice = new double?(Utils.ValueOrDefault(order.StopLimit, 0d));
				message.Notes = order.BoundOrderId;
				message.IsClosing = new bool? (order.IsProtective);
				message.Venue = callBack;
				// Utils.StartupTime serves as the no-expiry value: ValidFrom is copied only when
				// the order's expire time differs from it.
				if (order.ExpireTime != Utils.StartupTime)
				{
					message.ValidFrom = new System.DateTime? (order.ExpireTime);
				}
			}
			// A supplied cancel flag travels in Route, and Quantity gets the same 1000000 value
			// that CreateOrderMessage uses for locked accounts or instruments.
			if (cancelRequestObject != null)
			{
				message.Route = cancelRequestObject;
				message.Quantity = new int?(1000000);
			}
			message.Side = new ActiveTradeManager.OrderRequestKind?(ActiveTradeManager.OrderRequestKind.Cancel);
			message.Origin = new ActiveTradeManager.PlacedFrom?(placedFrom);
			return message;
		}
		/// <summary>
		/// Builds a reverse request as an ordinary order message through CreateOrderMessage, then
		/// marks it with the Reverse kind and attaches the flipped side code and the opposite quote
		/// price. The position's own side code is passed as the order side, and the flipped code
		/// goes into ReverseSide.
		/// </summary>
		public static OrderRequestMessage CreateReverseOrderMessage (Position2 position, ActiveTradeManager.PlacedFrom placedFrom)
		{
			// Swaps the two side codes: 10001 gives 10000, and any other value, 10000 included,
			// gives 10001.
			int reverseSide = (position.Operation == 10001) ? 10000 : 10001;
			System.DateTime expireDate = System.DateTime.MinValue;
			int tif = 0;
			Route route = position.DataCache.RouteCache.FindRouteByName(position.RouteName);
			// Uses the same time-in-force preference order as CreateClosePositionMessage, but
			// stores the result in locals. With no route or no allowed code, tif stays 0 and
			// expireDate stays DateTime.MinValue, which CreateOrderMessage treats as no expiry.
			if (route != null)
			{
				if (route.IsAllowableTif(10011, 10031))
				{
					tif = 10011;
				}
				else if (route.IsAllowableTif(10010, 10031))
				{
					tif = 10010;
				}
				else if (route.IsAllowableTif(10008, 10031))
				{
					tif = 10008;
				}
				else if (route.IsAllowableTif(11003, 10031))
				{
					tif = 11003;
					expireDate = Utils.ServerTime.AddYears(1);
				}
			}
			// Without a last quote, the order price falls back to the position's average price and
			// the opposite price to its Price field.
			double price = position.AveragePrice;
			double oppositePrice = position.Price;
			IInstrument instrumentInfo = position.InstrumentInfo;
			Quote1Message lastQuote = instrumentInfo.LastQuote;
			if (lastQuote != null)
			{
				// For side code 10000 the order is priced at the bid and the opposite price at the
				// ask; for any other side it is the other way round.
				if (position.Operation == 10000)
				{
					price = lastQuote.BidSpread(position.Account, instrumentInfo);
					oppositePrice = lastQuote.AskSpread(position.Account, instrumentInfo);
				}
				else
				{
					price = lastQuote.AskSpread(position.Account, instrumentInfo);
					oppositePrice = lastQuote.BidSpread(position.Account, instrumentInfo);
				}
			}
			// ConnectionManager is an OrderExecutor on the position's own data cache, so
			// CreateOrderMessage runs against that executor's cache for the expiry time
			// conversion.
			OrderExecutor executor = position.DataCache.ConnectionManager;
			IInstrument instrument = position.Instrument;
			int m_lBuySell = position.Operation;
			double m_lQty = position.Amount;
			double orderPrice = price;
			double stopPrice = 0d;
			int orderTif = tif;
			int orderType = 10031;
			Account account = position.Account;
			int routeId = position.RouteId;
			long timeActivate = 0L;
			string comment = position.Comment;
			string fromName = "";
			int orderGroupId = -1;
			System.DateTime expireTime = expireDate;
			bool isByStrategy = false;
			bool skipAnswer = false;
			ActiveTradeManager.PlacedFrom placedFrom2 = placedFrom;
			// -1 is the no-disclosed-quantity value that CreateOrderMessage checks before it sets
			// Commission.
			double m_disClosedQty = -1d;
			ResultCallback callBack;
			// The ShowErrorResponse delegate is created on first use and kept in CallbackCache, so
			// later reverse messages reuse that instance.
			if ((callBack = OrderExecutor.CallbackCache.ErrorCallback) == null)
			{
				callBack = (OrderExecutor.CallbackCache.ErrorCallback = new ResultCallback(OrderExecutor.ShowErrorResponse));
			}
			// The positional arguments follow CreateOrderMessage's parameter order. Order type
			// 10031 and the chosen tif feed Priority and TimeInForce, and boundTo and the cancel
			// flag are null. fromName is the empty string, so CreateOrderMessage replaces it with
			// the account id when the account has a user.
			OrderRequestMessage requestMessage = executor.CreateOrderMessage(instrument, m_lBuySell, m_lQty, orderPrice, stopPrice, orderTif, orderType, account, routeId, timeActivate, comment, fromName, null, orderGroupId, null, expireTime, isByStrategy, skipAnswer, placedFrom2, null, m_disClosedQty, callBack, null, null, null, position.ProductCategory, "-1", null, null, null, null, null, null);
			// Footnote and Category both carry the position id, and MinQuantity carries the
			// opposite-side price computed above.
			requestMessage.Footnote = position.PositionId;
			requestMessage.ReverseSide = new int?(reverseSide);
			requestMessage.MinQuantity = new double?(oppositePrice);
			requestMessage.Category = position.PositionId;
			requestMessage.Side = new ActiveTradeManager.OrderRequestKind?(ActiveTradeManager.OrderRequestKind.Reverse);
			return requestMessage;
		}
		/// <summary>
		/// Builds a replace request in the shared field layout: order id in Comment, quantity in
		/// Price, order type in Priority, price in StopPrice, stop-limit price in LimitPrice, bound
		/// order id in Notes, side code in DisplayQuantity and expiry in ValidFrom. An optional
		/// ModifyOrderData adds execution style, product type and trigger.
		/// </summary>
		public static ModifyOrderMessage CreateModifyOrderMessage (string orderId, IInstrument instrument, double quantity, int lOrdType, int lTif, double dPrice, double dStopLimit, string bstrBoundTo, Account account, int lBuySell, ResultCallback callBack, System.DateTime expireTime, bool IsSLOrTPOrder, ActiveTradeManager.PlacedFrom placed_From, double disClosedQty = -1d, ModifyOrderData modifyOrderData = null, double? realPriceForSlTrailingStop = null, string warnings = null)
		{
			ModifyOrderMessage message = new ModifyOrderMessage();
			message.Comment = orderId;
			message.Instrument = ((instrument != null) ? instrument.InstrumentDescription : null);
			message.Price = new double?(quantity);
			message.Priority = new int?(lOrdType);
			message.TimeInForce = new int?(lTif);
			message.StopPrice = new double?(dPrice);
			message.LimitPrice = new double?(dStopLimit);
			message.Notes = bstrBoundTo;
			message.Account = account;
			message.DisplayQuantity = new int?(lBuySell);
			message.Contract = instrument;
			// A locked account, or an instrument whose locked text is nonempty, sets Quantity to
			// 1000000, the same value that CreateOrderMessage sets in that case.
			if ((account != null && account.LockedBySomebody) || (instrument != null && !string.IsNullOrEmpty(instrument.locked)))
			{
				message.Quantity = new int?(1000000);
			}
			message.Venue = callBack;
			message.ValidFrom = new System.DateTime? (expireTime);
			message.Origin = new ActiveTradeManager.PlacedFrom? (placed_From);
			message.IsClosing = new bool? (IsSLOrTPOrder);
			// -1 means no disclosed quantity, and the full quantity is used instead. For example,
			// disClosedQty -1 with quantity 5 gives 5, while disClosedQty 2 gives 2.
			message.DisclosedQuantity = new double?((disClosedQty != -1d) ? disClosedQty : quantity);
			if (modifyOrderData != null)
			{
				message.ModifyData = modifyOrderData;
				message.ExecutionStyle = modifyOrderData.ExecutionStyle;
				message.ProductType = new ProductType?(modifyOrderData.ProductType);
				message.Trigger = modifyOrderData.Trigger;
			}
			message.TrailingStop = realPriceForSlTrailingStop;
			message.Side = new ActiveTradeManager.OrderRequestKind? (ActiveTradeManager.OrderRequestKind.Modify);
			message.Tag = warnings;
			return message;
		}
		/// <summary>
		/// Default result callback for reverse messages. It shows the server text to the user only
		/// for failed results that carry a message, and any exception from the display is logged
		/// and swallowed rather than passed back to the sender.
		/// </summary>
		private static void ShowErrorResponse (OrderResult parameter)
		{
			try
			{
				// A reply that succeeded carries the order's id, no error.
				if (parameter != null && !parameter.Success && !string.IsNullOrEmpty(parameter.Message))
				{
					Utils.ShowError(parameter.Message);
				}
			}
			catch (System.Exception exception)
			{
				Utils.LogException(exception);
			}
		}
		/// <summary>
		/// Logs the close request, sends it through the session, then passes the result to the
		/// message's Venue callback and returns it. When disconnected, the result is a failure
		/// carrying "Not connected", and the same callback still runs.
		/// </summary>
		public OrderResult ClosePositionOnVendor (OrderDetailsMessage closePositionMessage)
		{
			OrderResult result;
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				// A non-null Errors list marks a mutual close, and BuildReportText prints its
				// entries as the position ids. A message with SubOrders gets one report line per
				// sub-order, but the whole message still goes out in the single ClosePosition call
				// below.
				if (closePositionMessage.Errors != null)
				{
					SendReport(quoteController.VendorName, ProtocolCode.MutualCloseRequest, new string[]
					{
						BuildReportText(closePositionMessage)
					});
				}
				else if (closePositionMessage.SubOrders != null)
				{
					foreach (OrderDetailsMessage current in closePositionMessage.SubOrders)
					{
						SendReport(quoteController.VendorName, ProtocolCode.PositionCloseRequest, new string[]
						{
							BuildReportText(current)
						});
					}
				}
				else
				{
					SendReport(quoteController.VendorName, ProtocolCode.PositionCloseRequest, new string[]
					{
						BuildReportText(closePositionMessage)
					});
				}
				result = session.ClosePosition(closePositionMessage);
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result = new OrderResult("Not connected", closePositionMessage, false);
			}
			closePositionMessage.Venue?.Invoke(result);
			return result;
		}
		/// <summary>
		/// Resolves the ids to close messages through the position cache and closes each one
		/// through ClosePositionOnVendor. That method's Venue call hands every single result to
		/// callBack; the results are not collected here.
		/// </summary>
		public void CancelOrdersForStrategy (List<string> id, ResultCallback callBack, List<NotifyingFlag> cancelObjects, ActiveTradeManager.PlacedFrom MessageFrom, string powerOfAttorney, int? receivedBy)
		{
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				List<OrderDetailsMessage> list = ((PositionOrderCache)dataCache.OpenOrdersCache).GetPositionInfoList(id);
				int index = 0;
				foreach (OrderDetailsMessage current in list)
				{
					// Flags pair with messages by list position. A shorter or null flag list, or a
					// null entry, leaves that message's Route as the cache built it.
					if (cancelObjects != null && cancelObjects.Count > index && cancelObjects[index] != null)
					{
						current.Route = cancelObjects[index];
					}
					current.Origin = new ActiveTradeManager.PlacedFrom?(MessageFrom);
					current.Venue = callBack;
					current.Side = new ActiveTradeManager.OrderRequestKind?(ActiveTradeManager.OrderRequestKind.Close);
					// Power of attorney and receiver are copied only when given, so an empty
					// string or null leaves Remarks and Sequence as the cache set them.
					if (!string.IsNullOrEmpty(powerOfAttorney))
					{
						current.Remarks = powerOfAttorney;
					}
					if (receivedBy.HasValue)
					{
						current.Sequence = receivedBy;
					}
					ClosePositionOnVendor(current);
					index++;
				}
				return;
			}
			// When disconnected, callBack receives one failure result whose message object is
			// null.
			SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
			if (callBack != null)
			{
				callBack(new OrderResult("Not connected", null, false));
			}
		}
		/// <summary>
		/// Reports a product-type change for the position found by modifyPositionMessage.Symbol,
		/// then sends the request directly through dataCache.SendToVendor. Nothing is returned and
		/// no callback runs.
		/// </summary>
		public void ModifyPosition (ProductOrder modifyPositionMessage)
		{
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				// A position must exist for Symbol: each report piece looks it up again and reads
				// its members directly.
				string userText = FormatUser(dataCache.OpenOrdersCache.FindPosition(modifyPositionMessage.Symbol).Account);
				string accountText = FormatAccount(dataCache.OpenOrdersCache.FindPosition(modifyPositionMessage.Symbol).Account);
				string positionIdText = FormatPositionId(dataCache.OpenOrdersCache.FindPosition(modifyPositionMessage.Symbol).PositionId);
				string instrumentText = FormatInstrument(dataCache.OpenOrdersCache.FindPosition(modifyPositionMessage.Symbol).InstrumentInfo);
				string amountText = FormatAmount(modifyPositionMessage.Price);
				// The two product-type parts use distinct keys, so the log shows both the initial
				// and the target type. FormatProductType drops a part whose type value is 0.
				string initialTypeText = FormatProductType("productTypeInitial", dataCache.OpenOrdersCache.FindPosition(modifyPositionMessage.Symbol).ProductCategory);
				string targetTypeText = FormatProductType("productTypeTarget", modifyPositionMessage.ProductKind);
				string dateTimeText = FormatDateTime();
				string reportText = userText + accountText + positionIdText + instrumentText + amountText + initialTypeText + targetTypeText + dateTimeText;
				SendReport(quoteController.VendorName, ProtocolCode.ModifyProductTypeRequest, new string[]
				{
					reportText
				});
				dataCache.SendToVendor(modifyPositionMessage);
				return;
			}
			SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
		}
		/// <summary>
		/// Sends an exercise or exercise-cancel status for the position whose id is in Comment,
		/// then hands the status message's Details to the Venue callback. Status 0 selects the
		/// exercise report, and any other value selects the cancel report.
		/// </summary>
		public void SendPositionExercise (OrderDetailsMessage closePositionVendorMessage, ExerciseStatus status)
		{
			OrderResult result;
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				ProtocolCode reportType = (status == 0) ? ProtocolCode.PositionExerciseRequest : ProtocolCode.PositionExerciseCancelRequest;
				SendReport(quoteController.VendorName, reportType, new string[]
				{
					BuildReportText(closePositionVendorMessage)
				});
				// Comment must parse as a long. Otherwise long.Parse throws, and the exception
				// leaves this method before the callback runs. The result is read from
				// statusMessage.Details after the send.
				PositionStatusMessage statusMessage = new PositionStatusMessage(long.Parse(closePositionVendorMessage.Comment), status, closePositionVendorMessage.Account, closePositionVendorMessage.Instrument);
				session.SendMessageToVendor(statusMessage);
				result = statusMessage.Details;
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result = new OrderResult("Not connected", closePositionVendorMessage, false);
			}
			closePositionVendorMessage.Venue?.Invoke(result);
		}
		/// <summary>
		/// Unlike most senders here, this returns a bool from TryProcessResponse on the reply text
		/// and invokes no callback. Because no strategy is passed, parsed error codes are not
		/// stored anywhere.
		/// </summary>
		public bool RollbackPosition (DefaultSideOrderMessage rollbackPositionVendorMessage)
		{
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				SendReport(quoteController.VendorName, ProtocolCode.RollbackPositionRequest, new string[]
				{
					BuildReportText(rollbackPositionVendorMessage)
				});
				return TryProcessResponse(session.RollbackPosition(rollbackPositionVendorMessage).Message, null);
			}
			SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
			return TryProcessResponse("Not connected", null);
		}
		/// <summary>
		/// Sends the reverse request as a placement through session.PlaceOrder. The starting
		/// OrderResult wraps the message so that the disconnected path can mark it failed with
		/// SetFailure.
		/// </summary>
		public OrderResult ReversePosition (OrderRequestMessage placeOrderVendorMessage)
		{
			OrderResult result = new OrderResult(placeOrderVendorMessage);
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				SendReport(quoteController.VendorName, ProtocolCode.ReversePositionRequest, new string[]
				{
					BuildReportText(placeOrderVendorMessage)
				});
				result = session.PlaceOrder(placeOrderVendorMessage);
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result.SetFailure("Not connected");
			}
			placeOrderVendorMessage.Venue?.Invoke(result);
			return result;
		}
		/// <summary>
		/// Closes all or part of a position for a strategy and returns a status string. It returns
		/// null without a strategy and "-1" without a connection. An unknown id or a bad amount
		/// gives an empty string, and a declined confirmation gives a fixed token text. Otherwise
		/// it returns "ok" or an empty string when a caller callback is given, or the server reply
		/// when none is given.
		/// </summary>
		public string ClosePositionForStrategy (TradingStrategy strat, string orderId, double lots, ResultCallback callback, ActiveTradeManager.PlacedFrom placedfrom)
		{
			OrderExecutor.CloseOrderContext context = new OrderExecutor.CloseOrderContext();
			context.Strategy = strat;
			context.Executor = this;
			context.Callback = callback;
			if (context.Strategy == null)
			{
				return null;
			}
			TradeSession session = Connection;
			if (session == null || !session.Connected)
			{
				context.Strategy.SetLastError(ErrorCodes.COMMON_ERROR_NO_CONNECTION);
				return "-1";
			}
			OrderDetailsMessage message = new OrderDetailsMessage();
			// The id is tried first as a position id and then as a cache key.
			context.Position = dataCache.OpenOrdersCache.FindPosition(orderId);
			if (context.Position == null)
			{
				context.Position = dataCache.OpenOrdersCache.FindPositionByKey(orderId);
			}
			if (context.Position == null)
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_ORDER_ID);
				return string.Empty;
			}
			// lots of 0 or below means close the whole position and skips validation. A positive
			// value is checked and rounded in place by ValidateLotAmount.
			if (lots > 0d && !ValidateLotAmount(context.Position.InstrumentInfo, context.Position.Account, ref lots, context.Position.ProductCategory))
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_AMOUNT);
				return string.Empty;
			}
			// The confirmer sees lots before it is replaced by the full amount below, so a full
			// close is confirmed with a lots value of 0 or less.
			if (!TradeActionConfirmer.Instance.ConfirmCancelPosition(context.Position, lots, ActiveTradeManager.PlacedFrom.OTHER))
			{
				return "< position - closed token = \"\" />";
			}
			message.Account = context.Position.Account;
			message.BatchId = new long?(0L);
			message.IsNetting = new bool?(false);
			message.Contract = context.Position.Instrument;
			message.Instrument = context.Position.Instrument.InstrumentDescription;
			message.DisplayQuantity = new int?(context.Position.Operation);
			message.StopPrice = new double?(context.Position.AveragePrice);
			// The close is sent with the fixed time-in-force code 10011 and acknowledged set, in
			// the close-message layout: amount in Price, side code in DisplayQuantity and average
			// price in StopPrice.
			message.TimeInForce = new int?(10011);
			message.Comment = context.Position.PositionId;
			message.IsAcknowledged = new bool?(true);
			message.Origin = new ActiveTradeManager.PlacedFrom?(placedfrom);
			message.Side = new ActiveTradeManager.OrderRequestKind?(ActiveTradeManager.OrderRequestKind.Close);
			message.ProductType = new ProductType?(context.Position.ProductCategory);
			// The existing stop-loss price goes into AveragePrice and the take-profit price into
			// FilledQuantity, where BuildReportText prints them as SL and TP. A stop loss of type
			// 10075 also sets IsRejected, which the report shows as a trailing stop loss.
			if (context.Position.StopLossOrder != null)
			{
				message.AveragePrice = new double?(context.Position.StopLossOrder.Price);
				if (context.Position.StopLossOrder.OrderType == 10075)
				{
					message.IsRejected = new bool? (true);
				}
			}
			if (context.Position.TakeProfitOrder != null)
			{
				message.FilledQuantity = new double?(context.Position.TakeProfitOrder.Price);
			}
			// Amount may be signed, so its absolute value is the full size.
			double positionAmount = System.Math.Abs(context.Position.Amount);
			if (lots <= 0d)
			{
				lots = positionAmount;
			}
			// Subtracting in decimal keeps binary rounding out of the remainder. Closing 0.9 of
			// 1.0 gives exactly 0.1 here, whereas double subtraction gives 0.09999999999999998. A
			// remainder of 0 makes the close handler wait for the position to disappear instead of
			// shrink.
			context.RemainingQuantity = (double)((decimal)positionAmount - (decimal)lots);
			message.Price = new double?(lots);
			message.ExecutedQuantity = new double?(context.RemainingQuantity);
			// Registers the position id with the strategy before sending; HandleCloseResult also
			// registers the id parsed from the reply.
			context.Strategy.RegisterOrder(context.Position.PositionId);
			ResultCallback callBack = new ResultCallback(context.HandleCloseResult);
			// With a caller callback, HandleCloseResult becomes the Venue, runs inside
			// ClosePositionOnVendor before that method returns, and forwards to the caller.
			// Without one, Venue stays unset and the handler is called afterwards with the reply
			// text and Success forced to true.
			if (context.Callback != null)
			{
				message.Venue = callBack;
				if (!ClosePositionOnVendor(message).Success)
				{
					return string.Empty;
				}
				return "ok";
			}
			else
			{
				string response = ClosePositionOnVendor(message).Message;
				callBack(new OrderResult(response, message, true));
				return response;
			}
		}
		/// <summary>
		/// Closes every position the cache lists for the named account and registers each closed id
		/// with the strategy. It returns the reply of the last close, or an empty string when the
		/// account is unknown. With no positions it returns the fixed token text or an empty
		/// string, and it returns "-1" or null when there is no connection or no strategy.
		/// </summary>
		public string CloseAccountPositions (TradingStrategy strat, string account, ActiveTradeManager.PlacedFrom placedfrom)
		{
			if (strat == null)
			{
				return null;
			}
			TradeSession session = Connection;
			if (session == null || !session.Connected)
			{
				strat.SetLastError(ErrorCodes.COMMON_ERROR_NO_CONNECTION);
				return "-1";
			}
			Account tradingAccount = null;
			if (!string.IsNullOrEmpty(account))
			{
				tradingAccount = dataCache.AccountCache.FindAccount(account);
			}
			if (tradingAccount == null)
			{
				return string.Empty;
			}
			List<OrderDetailsMessage> list = ((PositionOrderCache)dataCache.OpenOrdersCache).GetPositionInfosFor(tradingAccount, null, -1);
			if (!TradeActionConfirmer.Instance.ConfirmCancelOrders(list, dataCache) && list.Count == 0)
			{
				return "< position - closed token = \"\" />";
			}
			string response = string.Empty;
			if (list == null || list.Count == 0)
			{
				return response;
			}
			foreach (OrderDetailsMessage current in list)
			{
				// IsAcknowledged is set on each cache-built message before sending, as
				// ClosePositionForStrategy does for its own message.
				current.IsAcknowledged = new bool?(true);
				response = ClosePositionOnVendor(current).Message;
				// Ids of "" or "-1" from the reply are not registered.
				string closedId = ExtractOrderId(response);
				if (closedId != "" && closedId != "-1")
				{
					strat.RegisterOrder(closedId);
				}
			}
			return response;
		}
		/// <summary>
		/// Marks the request as a placement, logs it under a report code refined by order type,
		/// sends it, and logs any warnings carried in Tag. It invokes Venue with the result before
		/// returning, so the id that PlaceStrategyOrder's handler stores is already set when this
		/// returns.
		/// </summary>
		public OrderResult PlaceOrder (OrderRequestMessage pTable)
		{
			pTable.Side = new ActiveTradeManager.OrderRequestKind?(ActiveTradeManager.OrderRequestKind.Place);
			OrderResult result = new OrderResult(pTable);
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				SendReport(quoteController.VendorName, GetReportType(ProtocolCode.OrderPlacingRequest, pTable), new string[]
				{
					BuildReportText(pTable)
				});
				result = session.PlaceOrder(pTable);
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result.SetFailure("Not connected");
			}
			LogWarnings(pTable.Tag);
			pTable.Venue?.Invoke(result);
			return result;
		}
		/// <summary>
		/// Uses the same send path as PlaceOrder, but leaves Side untouched, writes no request
		/// report and logs no warnings; only the disconnected case is reported.
		/// </summary>
		public OrderResult SubmitOrder (OrderRequestMessage paramTable)
		{
			OrderResult result = new OrderResult(paramTable);
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				result = session.PlaceOrder(paramTable);
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result.SetFailure("Not connected");
			}
			paramTable.Venue?.Invoke(result);
			return result;
		}
		/// <summary>
		/// Logs the cancel under the report code chosen by GetReportType, sends it, and passes the
		/// result to Venue. The Venue set by CreateCancelOrderMessage therefore runs inside this
		/// call.
		/// </summary>
		public OrderResult CancelOrder (GroupedOrderMessage cancelOrderVendorMessage)
		{
			OrderResult result;
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				SendReport(quoteController.VendorName, GetReportType(ProtocolCode.OrderCancelRequest, cancelOrderVendorMessage), new string[]
				{
					BuildReportText(cancelOrderVendorMessage)
				});
				result = session.CancelOrder(cancelOrderVendorMessage);
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result = new OrderResult("Not connected", cancelOrderVendorMessage, false);
			}
			cancelOrderVendorMessage.Venue?.Invoke(result);
			return result;
		}
		/// <summary>
		/// Follows the same flow as CancelOrder for replace requests, and also logs any warnings
		/// carried in Tag.
		/// </summary>
		public OrderResult ReplaceOrder (ModifyOrderMessage paramsTable)
		{
			OrderResult result;
			if (Connection != null && Connection.Connected)
			{
				SendReport(quoteController.VendorName, GetReportType(ProtocolCode.OrderReplaceRequest, paramsTable), new string[]
				{
					BuildReportText(paramsTable)
				});
				result = Connection.ReplaceOrder(paramsTable);
			}
			else
			{
				SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
				result = new OrderResult("Not connected", paramsTable, false);
			}
			LogWarnings(paramsTable.Tag);
			paramsTable.Venue?.Invoke(result);
			return result;
		}
		/// <summary>
		/// Builds the one-line text that SendReport logs for a request, as a run of "key:value; "
		/// parts. It picks which parts to join, and in what order, from the numeric request kind in
		/// Side. It reads back the builders' field layout: amount in Price, side code in
		/// DisplayQuantity, id in Comment, price in StopPrice, stop-limit price in LimitPrice,
		/// order type in Priority, bound id in Notes and expiry in ValidFrom. Parts whose data is
		/// missing are empty strings, so they drop out of the join.
		/// </summary>
		private string BuildReportText (OrderMessageBase baseMessage)
		{
			string result = "";
			IInstrument instrument = baseMessage.Contract;
			Account account = baseMessage.Account;
			string accountText = FormatAccount(account);
			// When the message carries only a description, the instrument is looked up in the
			// instrument cache. If that lookup fails, the description's name with the route
			// removed is shown instead.
			if (instrument == null && dataCache != null && baseMessage.Instrument != null)
			{
				instrument = dataCache.Instruments.FindInstrument(baseMessage.Instrument);
			}
			string instrumentText = string.Empty;
			if (instrument != null)
			{
				instrumentText = FormatInstrument(instrument);
			}
			else if (baseMessage.Instrument != null)
			{
				instrumentText = FormatInstrument(baseMessage.Instrument);
			}
			string routeText = "";
			// The route name is shown only for instruments that are not in hide-route mode.
			if (instrument != null && !instrument.IsHideRouteMode)
			{
				routeText += string.Format("{0}:{1}; ", "AdditionalProperty.route", instrument.RouteName);
			}
			string tradableIdText = string.Empty;
			string routeIdText = string.Empty;
			if (baseMessage.Instrument != null)
			{
				tradableIdText = "TradableId:" + baseMessage.Instrument.TradableId + "; ";
				routeIdText = "RouteId:" + baseMessage.Instrument.RouteId.ToString() + "; ";
			}
			string amountText = (baseMessage.Price != null) ? FormatAmount(baseMessage.Price.Value) : string.Empty;
			string positionIdText = string.Empty;
			string orderIdText = string.Empty;
			// Comment is shown as an order id when the trade manager's layer store knows an order
			// with that id, and as a position id otherwise. The layouts below include one or the
			// other depending on request kind.
			if (!string.IsNullOrEmpty(baseMessage.Comment))
			{
				if (TradeApplication.Instance.TradeManager.LayerStore.FindOrder(baseMessage.Comment) != null)
				{
					orderIdText = FormatOrderId(baseMessage.Comment);
				}
				else
				{
					positionIdText = FormatPositionId(baseMessage.Comment);
				}
			}
			// requestKind is the numeric value of Side and stays 0 when Side is unset. An unset
			// kind therefore takes the same layout as the kind whose value is 0.
			int requestKind = 0;
			if (baseMessage.Side.HasValue)
			{
				requestKind = (int)baseMessage.Side.Value;
			}
			string boundTo = "";
			string boundToText = "";
			ProtectiveOrder boundOrder = null;
			if (!string.IsNullOrEmpty(baseMessage.Notes))
			{
				boundTo = baseMessage.Notes;
				boundOrder = TradeApplication.Instance.TradeManager.LayerStore.FindOrder(boundTo);
				// A bound id of "-1" or empty prints nothing, but boundOrder is still looked up
				// for the offset calculation below.
				if (boundTo != "-1" && boundTo != "")
				{
					boundToText = string.Format("{0}:{1}; ", "AdditionalProperty.Bound To", baseMessage.Notes);
				}
				else
				{
					boundToText = "";
				}
			}
			bool isClosing = false;
			if (baseMessage.IsClosing.HasValue)
			{
				isClosing = baseMessage.IsClosing.Value;
			}
			string orderTypeText = "";
			int orderType = 0;
			if (baseMessage.Priority.HasValue)
			{
				orderType = baseMessage.Priority.Value;
				string orderTypeName = OrderTypeMapper.GetOrderTypeName(orderType, null);
				// A closing order of type 10034 is labelled "Tr. Stop loss" instead of its mapped
				// name.
				if (isClosing && orderType == 10034)
				{
					orderTypeName = "Tr. Stop loss";
				}
				orderTypeText += string.Format("{0}:{1}; ", "AdditionalProperty.ordertype", orderTypeName);
			}
			// For request kind 4 on a closing order, types 10073 and 10030 get their English type
			// name with a Stop loss or Take profit suffix. This replaces the label built above.
			if (requestKind == 4 && (orderType == 10073 || orderType == 10030) && isClosing)
			{
				if (orderType == 10073)
				{
					orderTypeText = string.Format("{0}:{1}; ", "AdditionalProperty.ordertype", OrderTypeMapper.GetOrderTypeName(orderType, "en") + " (Stop loss)");
				}
				if (orderType == 10030)
				{
					orderTypeText = string.Format("{0}:{1}; ", "AdditionalProperty.ordertype", OrderTypeMapper.GetOrderTypeName(orderType, "en") + " (Take profit)");
				}
			}
			string operationText = "";
			int side = 0;
			// The mutual close and reverse kinds print a fixed operation label instead of the side
			// name. Only the plain branch records side for the offset and two-leg calculations, so
			// side stays 0 for those two kinds.
			if (baseMessage.Side.HasValue && baseMessage.Side.Value == ActiveTradeManager.OrderRequestKind.MutualClose)
			{
				if (baseMessage.DisplayQuantity.HasValue)
				{
					operationText += string.Format("{0}:{1}; ", "AdditionalProperty.operation", "Mutual close");
				}
			}
			else if (baseMessage.Side.HasValue && baseMessage.Side.Value == ActiveTradeManager.OrderRequestKind.Reverse)
			{
				if (baseMessage.DisplayQuantity.HasValue)
				{
					operationText += string.Format("{0}:{1}; ", "AdditionalProperty.operation", Localization2.TranslateIn("AdditionalProperty.Reverse", "en"));
				}
			}
			else if (baseMessage.DisplayQuantity.HasValue)
			{
				operationText += string.Format("{0}:{1}; ", "AdditionalProperty.operation", ActiveTradeManager.GetOrderSideName(baseMessage.DisplayQuantity.Value));
				side = baseMessage.DisplayQuantity.Value;
			}
			double price = -1d;
			if (baseMessage.StopPrice.HasValue)
			{
				price = baseMessage.StopPrice.Value;
			}
			OrderTypeBase orderTypeHandler = TradeApplication.Instance.TradeManager.sessionCalendar.FindOrderType(orderType);
			string priceText = string.Empty;
			// No price part is shown for type 10031 when requestKind is 0, or for kinds 6 and 1. A
			// registered order-type handler formats the price itself, and only unregistered types
			// use the generic code below.
			if ((orderType == 10031 && requestKind == 0) || requestKind == 6 || requestKind == 1)
			{
				priceText = string.Empty;
			}
			else if (orderTypeHandler != null)
			{
				priceText = orderTypeHandler.FormatAdditionalProperty(baseMessage);
			}
			else
			{
				// The key is stopprice for types that Utils.IsStopOrderStatusOpen accepts with new
				// status, and price otherwise. A negative or absent StopPrice leaves the key with
				// no value attached.
				priceText = (Utils.IsStopOrderStatusOpen(orderType, new OrderStatus? (OrderStatus.STATUS_NEW)) ? "AdditionalProperty.stopprice" : "AdditionalProperty.price");
				if (price >= 0d)
				{
					OrderDetailsMessage detailsOffsetMessage = baseMessage as OrderDetailsMessage;
					// Offset orders are type 10075, and type 10072 when the details message has
					// IsRejected set. Their StopPrice is shown as a distance rather than a plain
					// price.
					bool isOffsetOrder = orderType == 10075 || (orderType == 10072 && detailsOffsetMessage != null && detailsOffsetMessage.IsRejected.HasValue && detailsOffsetMessage.IsRejected.Value);
					if (!isOffsetOrder)
					{
						priceText += string.Format(":{0}; ", (instrument != null) ? instrument.formatPrice(price, true) : price.ToString());
					}
					else
					{
						decimal offset = default(decimal);
						bool isOffset = true;
						// For type 10072, Utils.TicksFromAbsoluteOffset turns the absolute
						// distance into ticks, using the side recorded above. Without an
						// instrument, the raw value is printed.
						if (orderType == 10072)
						{
							offset = ((instrument != null) ? Utils.TicksFromAbsoluteOffset(instrument, account, side, (decimal)price, false) : ((decimal)price));
						}
						else
						{
							ModifyOrderMessage modifyOffsetMessage = baseMessage as ModifyOrderMessage;
							OrderRequestMessage requestOffsetMessage = baseMessage as OrderRequestMessage;
							// A real trailing price, taken from ModifyData on a replace or from
							// TrailingStop on a new order, is shown as a price, so isOffset is
							// cleared.
							if (modifyOffsetMessage != null && modifyOffsetMessage.ModifyData != null && modifyOffsetMessage.ModifyData.RealTrailingPrice.HasValue)
							{
								offset = (decimal)modifyOffsetMessage.ModifyData.RealTrailingPrice.Value;
								isOffset = false;
							}
							else if (requestOffsetMessage != null && requestOffsetMessage.TrailingStop.HasValue)
							{
								offset = (decimal)requestOffsetMessage.TrailingStop.Value;
								isOffset = false;
							}
							else
							{
								// Otherwise ticks are counted from the bound order's base price:
								// its StopLimit when that order is type 10033, and its Price
								// otherwise. The distance is negated when the bound order's side
								// code is 10000. Without an instrument or a bound order, the raw
								// value is printed as the offset.
								decimal basePrice = (boundOrder != null) ? (decimal)((boundOrder.OrderType == 10033) ? boundOrder.StopLimit : boundOrder.Price) : 0m;
								offset = ((instrument != null && boundOrder != null) ? instrument.CaclulateTicks((double)basePrice, (decimal)price * ((boundOrder.Operation == 10000) ? -1m : 1m), false) : ((decimal)price));
							}
						}
						if (isOffset)
						{
							priceText += string.Format(":{0}; ", (instrument != null) ? instrument.formatOffset(offset, true, false) + " (offset)" : offset.ToString());
						}
						else
						{
							priceText += string.Format(":{0}; ", (instrument != null) ? instrument.formatPrice((double)offset, true) : offset.ToString());
						}
					}
				}
			}
			double stopPrice = 0d;
			string stopPriceText = "";
			if (baseMessage.LimitPrice.HasValue)
			{
				stopPrice = baseMessage.LimitPrice.Value;
			}
			// A registered order-type handler supplies the second price text. Without one, only
			// type 10060 with a nonzero LimitPrice and a known instrument gets a stop price part.
			if (orderTypeHandler != null)
			{
				stopPriceText = orderTypeHandler.GetOpenNotificationText(baseMessage);
			}
			else if (orderType == 10060 && stopPrice != 0d && instrument != null)
			{
				stopPriceText += string.Format("{0}:{1}; ", "AdditionalProperty.stopprice", (instrument == null) ? stopPrice.ToString() : instrument.formatPrice(stopPrice, true));
			}
			string tifText = "";
			int tif = -1;
			if (baseMessage.TimeInForce.HasValue)
			{
				tif = baseMessage.TimeInForce.Value;
			}
			// Time in force is shown for any positive code. Codes 11003 and 11005 also show the
			// expiry converted to local time: with hours and minutes when
			// FUNCTION_SHOW_TIME_FOR_GTD is allowed or the code is 11005, and as a short date
			// otherwise. A failed conversion drops only the expiry text.
			if (tif > 0)
			{
				string expireText = "";
				if ((tif == 11003 || tif == 11005) && baseMessage.ValidFrom.HasValue)
				{
					try
					{
						System.DateTime dateTime = TradeApplication.Instance.Session.ToLocalTime(baseMessage.ValidFrom.Value, TradeApplication.Instance.TradeManager.DCache);
						bool showTime = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD") || tif == 11005;
						expireText = " " + (showTime ? (" " + dateTime.ToString("dd.MM.yyyy HH:mm")) : dateTime.ToShortDateString());
					}
					catch
					{
					}
				}
				tifText += string.Format("{0}:{1}; ", "AdditionalProperty.tif", ActiveTradeManager.GetTifName(tif) + expireText);
			}
			string productTypeText = baseMessage.ProductType.HasValue ? FormatProductType("productType", baseMessage.ProductType.Value) : string.Empty;
			string firstOperationText = string.Empty;
			string secondOperationText = string.Empty;
			int firstSide = 0;
			int secondSide = 0;
			string firstTifText = string.Empty;
			string secondTifText = string.Empty;
			string firstLimitText = string.Empty;
			string secondLimitText = string.Empty;
			// Type 10076 is printed as two legs. The first leg reuses the side, operation and tif
			// above. The second comes from the order template in Conditions and falls back to the
			// first leg's values when a template index is -1 or there is no template.
			if (orderType == 10076)
			{
				firstSide = side;
				firstOperationText = operationText;
				firstTifText = tifText;
				OrderRequestMessage requestMessage = baseMessage as OrderRequestMessage;
				if (requestMessage != null && requestMessage.Conditions != null)
				{
					Trading.Orders.OrderTemplate conditions = requestMessage.Conditions;
					// When FourthIndex is 10033, the first leg shows its stop price and a limit
					// price computed by instrument.CalculatePrice. The shift passed to it is
					// Utils.SelectedIndex times +1 for side 10000 and times -1 otherwise.
					if (conditions.FourthIndex != -1 && conditions.FourthIndex == 10033)
					{
						priceText = "AdditionalProperty.stopprice:" + instrument.formatPrice(price, true) + "; ";
						int direction = (firstSide == 10000) ? 1 : -1;
						double limitPrice = (double)instrument.CalculatePrice(price, (decimal)Utils.SelectedIndex * direction, false);
						firstLimitText = "AdditionalProperty.Limit price:" + instrument.formatPrice(limitPrice, true) + "; ";
					}
					if (conditions.SecondIndex != -1)
					{
						secondSide = conditions.SecondIndex;
						secondOperationText = string.Format("{0}:{1}; ", "AdditionalProperty.operation", ActiveTradeManager.GetOrderSideName(secondSide));
					}
					else
					{
						secondSide = side;
						secondOperationText = operationText;
					}
					if (conditions.FirstIndex != -1)
					{
						secondTifText += string.Format("{0}:{1}; ", "AdditionalProperty.tif", ActiveTradeManager.GetTifName(conditions.FirstIndex));
					}
					// When ThirdIndex is 10033 and Tolerance is set, the second leg's limit price
					// is LimitPrice moved by Tolerance through CalculatePrice, with the sign taken
					// from the second side. Otherwise LimitPrice itself is shown as the limit and
					// the separate stop price part is cleared.
					if (conditions.ThirdIndex == 10033 && conditions.Tolerance != -1d)
					{
						int secondDirection = (secondSide == 10000) ? 1 : -1;
						double secondLimitPrice = (double)instrument.CalculatePrice(stopPrice, (decimal)conditions.Tolerance * secondDirection, false);
						secondLimitText = "AdditionalProperty.Limit price:" + instrument.formatPrice(secondLimitPrice, true) + "; ";
					}
					else
					{
						secondLimitText = "AdditionalProperty.Limit price:" + instrument.formatPrice(stopPrice, true) + "; ";
						stopPriceText = string.Empty;
					}
				}
				else
				{
					secondOperationText = operationText;
					secondSide = side;
					secondTifText = tifText;
				}
			}
			string positionIdsText = "";
			// For mutual close messages, Errors holds the position ids, printed with ToString and
			// joined by colons. For example, ids 11 and 12 give "posId:11:12;".
			OrderDetailsMessage mutualMessage = baseMessage as OrderDetailsMessage;
			if (mutualMessage != null && mutualMessage.Errors != null)
			{
				int count = 0;
				positionIdsText += "posId:";
				foreach (object current in mutualMessage.Errors)
				{
					if (count != 0)
					{
						positionIdsText += ":";
					}
					positionIdsText += current.ToString();
					count++;
				}
				positionIdsText += ";";
			}
			string stopLossText = "";
			string takeProfitText = "";
			double slPrice = 0.0;
			double tpPrice = 0.0;
			// ExecutionStyle carries the attached SL and TP settings: StopPrice and LimitPrice are
			// the SL and SL-limit values, and TrailingPrice is the TP value. Each trigger type
			// decides whether a value prints as a price or an offset, and NaN marks an unset
			// value. " points" is appended to offsets only in points offset mode with a known
			// instrument.
			OrderTriggerState triggerState = baseMessage.ExecutionStyle;
			if (triggerState != null)
			{
				bool showPoints = instrument != null && Utils.OffsetMode == OffsetModeView.Points;
				if (!double.IsNaN(triggerState.StopPrice))
				{
					if (triggerState.StopTriggerType == OffsetType.Price || triggerState.StopTriggerType == OffsetType.AbsolutePrice)
					{
						stopLossText += string.Format("{0}:{1}; ", "AdditionalProperty.SL price", (instrument == null) ? triggerState.StopPrice.ToString() : instrument.formatPrice(triggerState.StopPrice, true));
						if (!double.IsNaN(triggerState.LimitPrice))
						{
							stopLossText += string.Format("{0}:{1}; ", "AdditionalProperty.SL limit price", (instrument == null) ? triggerState.LimitPrice.ToString() : instrument.formatPrice(triggerState.LimitPrice, true));
						}
					}
					else if (triggerState.StopTriggerType == OffsetType.Offset)
					{
						stopLossText += string.Format("{0}:{1} {2}; ", "SL offset", (instrument == null) ? triggerState.StopPrice.ToString() : instrument.formatOffset(triggerState.StopPrice, false, false), (instrument != null && showPoints) ? " points" : "");
						if (!double.IsNaN(triggerState.LimitPrice))
						{
							stopLossText += string.Format("{0}:{1} {2}; ", "SL limit offset", (instrument == null) ? triggerState.LimitPrice.ToString() : instrument.formatOffset(triggerState.LimitPrice, false, false), (instrument != null && showPoints) ? " points" : "");
						}
					}
					else
					{
						// Any other stop trigger type prints as a trailing SL offset, without an
						// SL-limit part.
						stopLossText += string.Format("{0}:{1} {2}; ", "Tr. SL offset", (instrument == null) ? triggerState.StopPrice.ToString() : instrument.formatOffset(triggerState.StopPrice, false, false), (instrument != null && showPoints) ? " points" : "");
					}
					if (triggerState.StopTriggerPrice.HasValue)
					{
						stopLossText += string.Format("{0}:{1}; ", "panel.newOrderEntry.SLTrigger", Localization2.Translate(EnumDescriptionExtensions.GetDescription<TriggerPrice>(triggerState.StopTriggerPrice.Value)));
					}
				}
				if (!double.IsNaN(triggerState.TrailingPrice))
				{
					if (triggerState.LimitTriggerType == OffsetType.Price || triggerState.LimitTriggerType == OffsetType.AbsolutePrice)
					{
						takeProfitText += string.Format("{0}:{1}; ", "TP price", (instrument == null) ? triggerState.TrailingPrice.ToString() : instrument.formatPrice(triggerState.TrailingPrice, true));
					}
					else
					{
						takeProfitText += string.Format("{0}:{1} {2}; ", "TP offset", (instrument == null) ? triggerState.TrailingPrice.ToString() : instrument.formatOffset(triggerState.TrailingPrice, false, false), (instrument != null && showPoints) ? " points" : "");
					}
					if (triggerState.LimitTriggerPrice.HasValue)
					{
						takeProfitText += string.Format("{0}:{1}; ", "panel.newOrderEntry.TPTrigger", Localization2.Translate(EnumDescriptionExtensions.GetDescription<TriggerPrice>(triggerState.LimitTriggerPrice.Value)));
					}
				}
			}
			// Close messages from ClosePositionForStrategy carry the position's current SL price
			// in AveragePrice and its TP price in FilledQuantity. IsRejected on such a message
			// marks the SL as trailing.
			OrderDetailsMessage detailsMessage = baseMessage as OrderDetailsMessage;
			if (detailsMessage != null && detailsMessage.AveragePrice.HasValue)
			{
				slPrice = detailsMessage.AveragePrice.Value;
				string trailingSuffix = "";
				if (detailsMessage.IsRejected.HasValue && detailsMessage.IsRejected.Value)
				{
					trailingSuffix = " (Tr.stop loss)";
				}
				stopLossText += string.Format("{0}:{1}; ", "AdditionalProperty.SL", ((instrument != null) ? instrument.formatPrice(slPrice, true) : slPrice.ToString()) + trailingSuffix);
			}
			if (detailsMessage != null && detailsMessage.FilledQuantity.HasValue)
			{
				tpPrice = detailsMessage.FilledQuantity.Value;
				takeProfitText += string.Format("{0}:{1}; ", "AdditionalProperty.TP", (instrument == null) ? tpPrice.ToString() : instrument.formatPrice(tpPrice, true));
			}
			string dateTimeText = FormatDateTime();
			string commentsText = "";
			// Comments come from the order-type handler's description of the advanced parameters,
			// taken from Legs or, for a replace, from ModifyData.AdvancedParameters. They are
			// skipped when the comment column is hidden, and any exception leaves them empty.
			if (!Localization2.IsHiddenLocale("panel.orders.Comment"))
			{
				try
				{
					System.Collections.ArrayList legs = null;
					if (baseMessage.Legs != null)
					{
						legs = baseMessage.Legs;
					}
					else
					{
						ModifyOrderMessage modifyMessage = baseMessage as ModifyOrderMessage;
						if (modifyMessage != null && modifyMessage.ModifyData != null)
						{
							legs = modifyMessage.ModifyData.AdvancedParameters;
						}
					}
					if (legs != null)
					{
						if (orderType > 0 && instrument != null && account != null)
						{
							OrderTypeBase typeHandler = TradeApplication.Instance.TradeManager.sessionCalendar.FindOrderType(orderType);
							if (typeHandler != null)
							{
								commentsText = typeHandler.BuildDescription(new OrderDetails
								{
									Legs = legs,
									Request = instrument,
									TradingAccount = account
								}, "\n");
							}
						}
						if (!string.IsNullOrEmpty(commentsText))
						{
							commentsText = string.Format("{0}:{1}; ", "Comments", commentsText);
						}
					}
				}
				catch
				{
				}
			}
			string sentFromText = "";
			// The origin is printed as a localization key built from the PlacedFrom member name,
			// for example AdditionalProperty.OTHER.
			if (baseMessage.Origin.HasValue && !Localization2.IsHiddenLocale("AdditionalProperty.Send from"))
			{
				sentFromText += string.Format("{0}:{1}; ", "AdditionalProperty.Send from", "AdditionalProperty." + Enum.GetName(typeof(ActiveTradeManager.PlacedFrom), baseMessage.Origin.Value));
			}
			string venueText = string.Empty;
			if (!string.IsNullOrEmpty(baseMessage.Label))
			{
				venueText = "AdditionalProperty.ExecutionVenue:" + baseMessage.Label;
			}
			// Kinds 1, 2, 6 and 7 share one position layout. Kinds 0, 3, 4 and 8 use the order
			// layout, with a two-leg variant for type 10076, and kind 5 lists the position ids.
			// Every other kind uses a layout that includes both the position id and the order id.
			// result is never changed from its initial empty string.
			if (requestKind == 1 || requestKind == 7)
			{
				return result + accountText + instrumentText + routeText + amountText + positionIdText + operationText + productTypeText + priceText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
			}
			if (requestKind == 2)
			{
				return result + accountText + instrumentText + routeText + amountText + positionIdText + operationText + productTypeText + priceText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
			}
			if (requestKind == 6)
			{
				return result + accountText + instrumentText + routeText + amountText + positionIdText + operationText + productTypeText + priceText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
			}
			if (requestKind == 4 || requestKind == 8 || requestKind == 0 || requestKind == 3)
			{
				if (orderType == 10076)
				{
					return result + accountText + instrumentText + routeText + amountText + orderTypeText + firstOperationText + productTypeText + priceText + firstLimitText + firstTifText + secondOperationText + productTypeText + stopPriceText + secondLimitText + secondTifText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
				}
				return result + accountText + instrumentText + routeText + amountText + orderIdText + operationText + boundToText + orderTypeText + priceText + stopPriceText + firstOperationText + firstTifText + secondOperationText + secondTifText + tifText + productTypeText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
			}
			else
			{
				if (requestKind == 5)
				{
					return result + accountText + instrumentText + routeText + amountText + positionIdsText + operationText + productTypeText + priceText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
				}
				return result + accountText + instrumentText + routeText + amountText + positionIdText + orderIdText + operationText + boundToText + orderTypeText + priceText + tifText + productTypeText + stopLossText + takeProfitText + commentsText + dateTimeText + sentFromText + tradableIdText + routeIdText + venueText;
			}
		}
		/// <summary>
		/// Returns "AdditionalProperty.User:login; ", or an empty string when the account or its
		/// login is null.
		/// </summary>
		private string FormatUser (Account account)
		{
			string userLogin;
			if ((userLogin = account?.UserLogin) != null)
			{
				return string.Format("{0}:{1}; ", "AdditionalProperty.User", userLogin);
			}
			return string.Empty;
		}
		/// <summary>
		/// The value is the account's ToString text; a null account gives an empty part.
		/// </summary>
		private string FormatAccount (Account account)
		{
			if (account != null)
			{
				return string.Format("{0}:{1}; ", "AdditionalProperty.Account", account);
			}
			return string.Empty;
		}
		private string FormatPositionId (string positionId)
		{
			return string.Format("{0}:{1}; ", "AdditionalProperty.posId", positionId);
		}
		private string FormatOrderId (string orderId)
		{
			return string.Format("{0}:{1}; ", "AdditionalProperty.orderId", orderId);
		}
		/// <summary>
		/// Shows the instrument's DisplayName; instrument must be non-null.
		/// </summary>
		private string FormatInstrument (IInstrument instrument)
		{
			return string.Format("{0}:{1}; ", "AdditionalProperty.Instrument", instrument.DisplayName);
		}
		/// <summary>
		/// Used when only a description is known; CachedInstrument.RemoveRoute strips the route
		/// from its name.
		/// </summary>
		private string FormatInstrument (InstrumentDescription instrumentDescription)
		{
			return string.Format("{0}:{1}; ", "AdditionalProperty.Instrument", Trading.Orders.CachedInstrument.RemoveRoute(instrumentDescription.InstrumentName));
		}
		private string FormatAmount (double quantity)
		{
			return string.Format("{0}:{1}; ", "AdditionalProperty.Amount", quantity);
		}
		/// <summary>
		/// A product type of 0, the enum's default value, gives an empty string. Unlike the other
		/// parts, this one ends in ";" without a trailing space.
		/// </summary>
		private string FormatProductType (string orderParameterProductType, ProductType productType)
		{
			if (productType != 0)
			{
				return string.Format("{0}:{1};", orderParameterProductType, productType.ToString());
			}
			return string.Empty;
		}
		/// <summary>
		/// Stamps each report with server UTC time in the format dd.MM.yyyy hh:mm:ss.fff. hh is the
		/// 12-hour clock, so 14:05 prints as 02:05.
		/// </summary>
		private string FormatDateTime ()
		{
			return string.Format("{0}:{1}; ", "AdditionalProperty.DateTime", Utils.ServerUtcTime.ToString("dd.MM.yyyy hh:mm:ss.fff"));
		}
		/// <summary>
		/// Cancels the listed orders as one group. Each cache-built cancel message gets its flag by
		/// list position, the caller's callback, the origin, and a reference to the whole list in
		/// GroupedOrders; then the list goes to SendCancelOrders. Returns true whenever connected,
		/// even if the cache returned null, and false after a single failure callback when
		/// disconnected.
		/// </summary>
		public bool CancelOrderList (List<string> id, ResultCallback callBack, List<NotifyingFlag> cancelObjects, ActiveTradeManager.PlacedFrom MessageFrom)
		{
			// The cache lookup runs before the connection check, so it happens even when the
			// method then reports no connection.
			List<GroupedOrderMessage> list = ((PositionOrderCache)dataCache.OpenOrdersCache).GetOrderInfoList(id);
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				if (list != null)
				{
					int index = 0;
					foreach (GroupedOrderMessage current in list)
					{
						if (cancelObjects != null && cancelObjects.Count > index && cancelObjects[index] != null)
						{
							current.Route = cancelObjects[index];
						}
						if (callBack != null)
						{
							current.Venue = callBack;
						}
						current.GroupedOrders = list;
						current.Origin = new ActiveTradeManager.PlacedFrom?(MessageFrom);
						index++;
					}
					SendCancelOrders(list, callBack);
				}
				return true;
			}
			SendReport(quoteController.VendorName, ProtocolCode.NotConnected, new string[0]);
			if (callBack != null)
			{
				callBack(new OrderResult("Not connected", null, false));
			}
			return false;
		}
		/// <summary>
		/// Logs one report per message, then sends only the first message to session.CancelOrder;
		/// that message carries the whole list in GroupedOrders, as set by CancelOrderList. An
		/// empty list returns at once without calling callBack.
		/// </summary>
		private void SendCancelOrders (List<GroupedOrderMessage> allTables, ResultCallback callBack)
		{
			OrderResult result = null;
			TradeSession session = Connection;
			if (session != null && session.Connected)
			{
				if (allTables.Count == 0)
				{
					return;
				}
				foreach (GroupedOrderMessage current in allTables)
				{
					SendReport(quoteController.VendorName, GetReportType(ProtocolCode.OrderCancelRequest, current), new string[]
					{
						BuildReportText(current)
					});
				}
				// A send exception is logged and leaves result null, so callBack is not called for
				// it.
				try
				{
					GroupedOrderMessage firstMessage = allTables[0];
					if (callBack != null)
					{
						firstMessage.Venue = callBack;
					}
					result = session.CancelOrder(firstMessage);
				}
				catch (System.Exception exception)
				{
					Utils.Log("OrderExecutor", "CancelOrder", QuoteField2.Error);
					Utils.LogException(exception);
				}
			}
			else
			{
				SendReport(quoteController?.VendorName, ProtocolCode.NotConnected, new string[0]);
				result = new OrderResult("Not connected", null, false);
			}
			// callBack receives the session's result here directly.
			if (callBack != null && result != null)
			{
				callBack(result);
			}
		}
		/// <summary>
		/// Central builder for new-order requests. It maps the positional arguments into the shared
		/// field layout: side code in DisplayQuantity, quantity in Price, price in StopPrice, stop
		/// price in LimitPrice, type in Priority, bound id in Notes and comment in ExchangeOrderId.
		/// The optional extras are copied as given, a given expiry is converted to server time, and
		/// requests for locked accounts or instruments are marked.
		/// </summary>
		public OrderRequestMessage CreateOrderMessage (IInstrument instrument, int m_lBuySell, double m_lQty, double m_dPrice, double m_dStopPrice, int m_lTif, int m_lOrdType, Account m_sAccount, int m_sRoute, long m_timeActivate, string comment, string fromName, string boundTo, int orderGroupID, NotifyingFlag CancelRequestObject, System.DateTime ExpireTime, bool isByStrategy, bool skipAnswer, ActiveTradeManager.PlacedFrom Placed_from = ActiveTradeManager.PlacedFrom.OTHER, Trading.Orders.OrderTemplate OCO_additional_params = null, double m_disClosedQty = -1d, ResultCallback callBack = null, SpreadSettings spreadForManual = null, System.Collections.ArrayList advancedOrderTypesParameters = null, OrderTriggerState sltpHolder = null, ProductType productType = ProductType.General, string powerOfAttorney = "-1", int? receivedBy = null, string counterParty = null, double? realPriceForTrailingStop = null, long? tradingSignalId = null, string warnings = null, TriggerPrice? sltpTriggerPrice = null)
		{
			OrderRequestMessage message = new OrderRequestMessage();
			message.DisplayQuantity = new int?(m_lBuySell);
			message.Price = new double?(m_lQty);
			message.Instrument = ((instrument != null) ? instrument.InstrumentDescription : null);
			message.StopPrice = new double?(Utils.ValueOrDefault(m_dPrice, 0d));
			message.LimitPrice = new double?(Utils.ValueOrDefault(m_dStopPrice, 0d));
			message.TimeInForce = new int?(m_lTif);
			message.Priority = new int?(m_lOrdType);
			message.Account = m_sAccount;
			// The activation time is kept only for order type 10070.
			if (m_lOrdType == 10070)
			{
				message.UpdatedTicks = new long?(m_timeActivate);
			}
			message.Contract = instrument;
			message.Notes = boundTo;
			// A bound id other than empty or "-1" marks the order as closing, which GetReportType
			// and BuildReportText use to choose the SL, TP and trailing-stop labels.
			if (!string.IsNullOrEmpty(boundTo) && boundTo != "-1")
			{
				message.IsClosing = new bool?(true);
			}
			message.ExchangeOrderId = comment;
			message.IsStaged = skipAnswer;
			message.Conditions = OCO_additional_params;
			// fromName is replaced by the account id only when it is the empty string, not null,
			// and the account has a user; a null fromName stays null.
			if (string.IsNullOrEmpty(fromName) && m_sAccount != null && m_sAccount.User != null && fromName != null)
			{
				fromName = m_sAccount.AccountId;
			}
			message.ClientOrderId = fromName;
			// DateTime.MinValue, which is also new DateTime(0), means no expiry and leaves
			// ValidFrom and ValidUntil unset.
			if (ExpireTime != System.DateTime.MinValue)
			{
				System.DateTime serverExpireTime = TradeApplication.Instance.Session.ToUtcTime(ExpireTime, dataCache, false);
				message.ValidFrom = new System.DateTime?(serverExpireTime);
				// For code 11003 without FUNCTION_SHOW_TIME_FOR_GTD, ValidUntil shifts the server
				// expiry by the gap between the instrument's zone and the active zone at that
				// date. For example, instrument UTC+2 and active zone UTC+5 give a 3-hour gap with
				// direction +1, so ValidUntil is 3 hours after ValidFrom. A missing active zone
				// counts as offset 0, and a failure is logged and leaves ValidUntil unset.
				if (m_lTif == 11003 && instrument != null && !TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD", null))
				{
					try
					{
						long instrumentOffset = instrument.Session.TimeZoneInfo.GetUtcOffset(ExpireTime).Ticks;
						long localOffset = (TradeApplication.Instance.Session.ActiveTimeZone != null) ? TradeApplication.Instance.Session.ActiveTimeZone.GetUtcOffset(ExpireTime).Ticks : 0L;
						long difference = System.Math.Abs(instrumentOffset - localOffset);
						int direction = (localOffset > instrumentOffset) ? 1 : -1;
						message.ValidUntil = new System.DateTime?(serverExpireTime.AddTicks(difference * direction));
					}
					catch (System.Exception exception)
					{
						Utils.LogException(exception);
					}
				}
			}
			message.IsConfirmed = new bool?(isByStrategy);
			if (orderGroupID != -1)
			{
				message.Summary = orderGroupID.ToString();
			}
			message.Origin = new ActiveTradeManager.PlacedFrom?(Placed_from);
			// A disclosed quantity other than -1 goes into Commission.
			if (m_disClosedQty != -1d)
			{
				message.Commission = new double?(m_disClosedQty);
			}
			// For a locked account or instrument, a given cancel flag is deactivated and attached
			// in Route, and Quantity gets 1000000, matching CreateModifyOrderMessage.
			if ((m_sAccount != null && m_sAccount.LockedBySomebody) || (instrument != null && !string.IsNullOrEmpty(instrument.locked)))
			{
				if (CancelRequestObject != null)
				{
					CancelRequestObject.IsActive = false;
					message.Route = CancelRequestObject;
				}
				message.Quantity = new int?(1000000);
			}
			message.Specification = spreadForManual;
			message.Legs = advancedOrderTypesParameters;
			message.ExecutionStyle = sltpHolder;
			message.ProductType = new ProductType? (productType);
			message.Remarks = powerOfAttorney;
			message.Sequence = receivedBy;
			message.Label = counterParty;
			message.TrailingStop = realPriceForTrailingStop;
			message.ExpiresTicks = tradingSignalId;
			message.Venue = callBack;
			message.Tag = warnings;
			message.Trigger = sltpTriggerPrice;
			return message;
		}
		/// <summary>
		/// Writes the report text in args[0] to the trading log under a translated heading chosen
		/// by the protocol code. Nothing is logged when args is empty, when args[0] is null, or
		/// when the sender is the TESTER route name. Codes without a branch below, NotConnected
		/// among them, log nothing.
		/// </summary>
		public void SendReport (string sender, ProtocolCode reportMessageType, params string[] args)
		{
			if (args.Length == 0 || args[0] == null || sender == RouteNames.TESTER.ToString())
			{
				return;
			}
			// Each branch logs once and returns, so at most one heading is written per call.
			if (reportMessageType == ProtocolCode.OrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("General.OrderCancelRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.OrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("General.OrderReplaceRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.PositionCloseRequest)
			{
				Utils.Log(Localization2.Translate("General.PositionCloseRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.MutualCloseRequest)
			{
				Utils.Log(Localization2.Translate("General.MutualCloseRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.ReversePositionRequest)
			{
				Utils.Log(Localization2.Translate("General.ReversePositionRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.ModifyOrderRequest)
			{
				Utils.Log(Localization2.Translate("General.ModifyOrderRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.ModifyPositionRequest)
			{
				Utils.Log(Localization2.Translate("General.ModifyPositionRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.OrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.MarketOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Market order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.LimitOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Limit order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.StopOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Stop order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.StopLimitOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Stop limit order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.OcoOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.OCO order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TrailingStopOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Trailing stop order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.ManualOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Manual order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TpOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.TP order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.SlOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.SL order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TrStopLossOrderPlacingRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Tr stop loss order placing request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.MarketOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Market order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.LimitOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Limit order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.StopOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Stop order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.StopLimitOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Stop limit order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.OcoOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.OCO order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TrailingStopOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Trailing stop order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.ManualOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Manual order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TpOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.TP order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.SlOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.SL order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TrStopLossOrderCancelRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Tr stop loss order cancel request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.MarketOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Market order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.LimitOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Limit order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.StopOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Stop order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.StopLimitOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Stop limit order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.OcoOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.OCO order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TrailingStopOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Trailing stop order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.ManualOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Manual order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TpOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.TP order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.SlOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.SL order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.TrStopLossOrderReplaceRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Tr stop loss order replace request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.RollbackPositionRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Rollback position request"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.PositionExerciseRequest)
			{
				Utils.Log(Localization2.Translate("General.PositionExerciseOptionRequest"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			if (reportMessageType == ProtocolCode.PositionExerciseCancelRequest)
			{
				Utils.Log(Localization2.Translate("General.PositionExerciseOptionRequestCancel"), args[0], QuoteField2.Info, QuoteField.Trading, false);
				return;
			}
			// Product-type changes are logged under the Positions category, and every other code
			// under Trading.
			if (reportMessageType == ProtocolCode.ModifyProductTypeRequest)
			{
				Utils.Log(Localization2.Translate("AdditionalProperty.Modify product type request"), args[0], QuoteField2.Info, QuoteField.Positions, false);
			}
		}
		/// <summary>
		/// Refines a generic cancel, placing or replace code into a per-order-type code, using
		/// Priority (0 when unset) and IsClosing. Any other generic code, or an order type not
		/// listed, returns sendtype unchanged. For example, a cancel of type 10030 gives
		/// LimitOrderCancelRequest, or TpOrderCancelRequest when IsClosing is true; a placing of
		/// type 10030 gives LimitOrderPlacingRequest whatever IsClosing is.
		/// </summary>
		private ProtocolCode GetReportType (ProtocolCode sendtype, OrderMessageBase baseMessage)
		{
			bool isClosing = false;
			if (baseMessage.IsClosing.HasValue)
			{
				isClosing = baseMessage.IsClosing.Value;
			}
			int orderType = baseMessage.Priority.GetValueOrDefault();
			if (sendtype == ProtocolCode.OrderCancelRequest)
			{
				if (orderType == 10031)
				{
					return ProtocolCode.MarketOrderCancelRequest;
				}
				if (orderType == 10030)
				{
					if (!isClosing)
					{
						return ProtocolCode.LimitOrderCancelRequest;
					}
					return ProtocolCode.TpOrderCancelRequest;
				}
				else if (orderType == 10073)
				{
					if (!isClosing)
					{
						return ProtocolCode.StopOrderCancelRequest;
					}
					return ProtocolCode.SlOrderCancelRequest;
				}
				else
				{
					if (orderType == 10033)
					{
						return ProtocolCode.StopLimitOrderCancelRequest;
					}
					if (orderType == 10076)
					{
						return ProtocolCode.OcoOrderCancelRequest;
					}
					if (orderType == 10034 || orderType == 10075)
					{
						if (!isClosing)
						{
							return ProtocolCode.TrailingStopOrderCancelRequest;
						}
						return ProtocolCode.TrStopLossOrderCancelRequest;
					}
					else if (orderType == 10070)
					{
						return ProtocolCode.ManualOrderCancelRequest;
					}
					else if (orderType == 10071)
					{
						return ProtocolCode.TpOrderCancelRequest;
					}
					else if (orderType == 10072)
					{
						return ProtocolCode.SlOrderCancelRequest;
					}
				}
			}
			else if (sendtype == ProtocolCode.OrderPlacingRequest)
			{
				if (orderType == 10031)
				{
					return ProtocolCode.MarketOrderPlacingRequest;
				}
				if (orderType == 10030)
				{
					return ProtocolCode.LimitOrderPlacingRequest;
				}
				if (orderType == 10073)
				{
					return ProtocolCode.StopOrderPlacingRequest;
				}
				if (orderType == 10033)
				{
					return ProtocolCode.StopLimitOrderPlacingRequest;
				}
				if (orderType == 10076)
				{
					return ProtocolCode.OcoOrderPlacingRequest;
				}
				if (orderType == 10034 || orderType == 10075)
				{
					if (!isClosing)
					{
						return ProtocolCode.TrailingStopOrderPlacingRequest;
					}
					return ProtocolCode.TrStopLossOrderPlacingRequest;
				}
				else if (orderType == 10070)
				{
					return ProtocolCode.ManualOrderPlacingRequest;
				}
				else if (orderType == 10071)
				{
					return ProtocolCode.TpOrderPlacingRequest;
				}
				else if (orderType == 10072)
				{
					return ProtocolCode.SlOrderPlacingRequest;
				}
			}
			else if (sendtype == ProtocolCode.OrderReplaceRequest)
			{
				if (orderType == 10031)
				{
					return ProtocolCode.MarketOrderReplaceRequest;
				}
				if (orderType == 10030)
				{
					return ProtocolCode.LimitOrderReplaceRequest;
				}
				if (orderType == 10073)
				{
					return ProtocolCode.StopOrderReplaceRequest;
				}
				if (orderType == 10033)
				{
					return ProtocolCode.StopLimitOrderReplaceRequest;
				}
				if (orderType == 10076)
				{
					return ProtocolCode.OcoOrderReplaceRequest;
				}
				if (orderType == 10034 || orderType == 10075)
				{
					if (!isClosing)
					{
						return ProtocolCode.TrailingStopOrderReplaceRequest;
					}
					return ProtocolCode.TrStopLossOrderReplaceRequest;
				}
				else if (orderType == 10070)
				{
					return ProtocolCode.ManualOrderReplaceRequest;
				}
				else if (orderType == 10071)
				{
					return ProtocolCode.TpOrderReplaceRequest;
				}
				else if (orderType == 10072)
				{
					return ProtocolCode.SlOrderReplaceRequest;
				}
			}
			return sendtype;
		}
		/// <summary>
		/// Pulls an id from reply text by trying, in order, the order-id value, the token value,
		/// the token attribute of position-closed, and finally the whole reply when it parses as an
		/// int. Each step runs only while the result so far is the empty string. A null or empty
		/// reply gives "". When the lookups return empty strings, "12345" comes back unchanged, but
		/// "9999999999" does not, because it overflows int. Callers treat "" and "-1" as no id.
		/// </summary>
		public static string ExtractOrderId (string responce)
		{
			if (responce == null || responce == "")
			{
				return "";
			}
			string orderId = MessageParser.GetValue(responce, "order-id");
			if (orderId == "")
			{
				orderId = MessageParser.GetValue(responce, "token");
			}
			if (orderId == "")
			{
				orderId = MessageParser.GetAttribute(responce, "position-closed", "token");
			}
			int parsed;
			if (orderId == "" && int.TryParse(responce, out parsed))
			{
				orderId = responce;
			}
			return orderId;
		}
		/// <summary>
		/// Classifies reply text into an ErrorCodes value using the first phrase group that
		/// matches, tested in the order below, and returns the error text to show. When no phrase
		/// matches, it uses the numeric code attribute of the error element; if int.TryParse fails,
		/// code 0 is cast to ErrorCodes. Null or empty text gives COMMON_ERROR.
		/// </summary>
		private static string ParseError (string responce, out int errorCodeResult)
		{
			ErrorCodes errorCode = ErrorCodes.Empty;
			if (string.IsNullOrEmpty(responce))
			{
				errorCode = ErrorCodes.COMMON_ERROR;
			}
			else if (responce.Contains("instrument is not found") || responce.Contains("Instrument type not found") || responce.Contains("unknown Order Type") || responce.Contains("open order for position not found") || responce.Contains("Not tradeable order type") || responce.Contains("because order is closed") || responce.Contains("SL/TP orders is disable") || responce.Contains("OCO Orders not allowed") || responce.Contains("trailing stop orders is disable") || responce.Contains("TIF and Order Type combination is forbidden by route") || responce.Contains("of order is undefined in the request") || responce.Contains("Cant find position to close") || responce.Contains("No trading instrument for") || responce.Contains("NO_QUOTES") || responce.Contains("ORDER_DOES_NOT_EXISTS"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_INVALID_PARAMETERS;
			}
			else if (responce.Contains("amount is forbidden") || responce.Contains("Invalid amount") || responce.Contains("VOLUME_IS_NULL"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_INVALID_AMOUNT;
			}
			else if (responce.Contains("is in executing") || responce.Contains("is already closing") || responce.Contains("This dialog is already processed by another broker") || responce.Contains("open order for position not completely filled"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_ORDER_IS_LOCKED;
			}
			else if (responce.Contains("Instrument is forbidden") || responce.Contains("Account not found") || responce.Contains("Route is forbidden") || responce.Contains("Route doesn't exist") || responce.Contains("Cant found the user") || responce.Contains("Illegal account"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_INVALID_ACCOUNT;
			}
			else if (responce.Contains("route is not active") || responce.Contains("You can't trade for this account") || responce.Contains("such contract not tradeable"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_TRADING_IS_DISABLED;
			}
			else if (responce.Contains("too close to base order price") || responce.Contains("Wrong price for stoplimit order"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_INVALID_STOP_PRICE;
			}
			else if (responce.Contains("account is closed") || responce.Contains("account is suspended") || responce.Contains("account trading disabled by risk rules"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_ACCOUNT_DISABLED;
			}
			else if (responce.Contains("No price available") || responce.Contains("No cross price available") || responce.Contains("No cross price for account available") || responce.Contains("Quote is too old") || responce.Contains("Service unavailable") || responce.Contains("This dialog is already processed by another broker") || responce.Contains("Cant send the order request notification to the broker") || responce.Contains("Cant confirm order for execution"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_NO_PRICES;
			}
			else if (responce.Contains("Market is close"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_MARKET_CLOSED;
			}
			else if (responce.Contains("Not enoght margin") || responce.Contains("Not enough margin"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_NOT_ENOUGH_MONEY;
			}
			else if (responce.Contains("short positions are forbidden"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_ONLY_LONG_POSITIONS_ALLOWED;
			}
			else if (responce.Contains("Illegal price") || responce.Contains("Invalid price for order"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_INVALID_PRICE;
			}
			else if (responce.Contains("timeout") || responce.Contains("Time out"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_TIMEOUT;
			}
			else if (responce.Contains(" is out of range"))
			{
				errorCode = ErrorCodes.TRADE_ERROR_PRICE_OUT_OF_RANGE;
			}
			else
			{
				string codeText = MessageParser.GetAttribute(responce, "error", "code");
				if (!string.IsNullOrEmpty(codeText))
				{
					int code;
					int.TryParse(codeText, out code);
					errorCode = (ErrorCodes)code;
				}
				else
				{
					errorCode = ErrorCodes.Empty;
				}
			}
			// The error text is the error attribute, then the error element's value, then the
			// whole reply. Only when the attribute is found does an Empty code become
			// COMMON_ERROR; a reply with no known phrase, no code and no error attribute keeps
			// Empty.
			string errorText;
			if (string.IsNullOrEmpty(errorText = MessageParser.GetAttribute(responce, "", "error")))
			{
				if (string.IsNullOrEmpty(errorText = MessageParser.GetValue(responce, "error")))
				{
					errorText = responce;
				}
			}
			else if (errorCode == ErrorCodes.Empty)
			{
				errorCode = ErrorCodes.COMMON_ERROR;
			}
			errorCodeResult = (int)errorCode;
			return errorText;
		}
		/// <summary>
		/// Returns false for a null or empty reply, and for a reply that ParseError maps to a
		/// nonzero code; in that case the code and text are stored on the strategy when one is
		/// given. true means the reply parsed to code 0.
		/// </summary>
		internal static bool TryProcessResponse (string responce, TradingStrategy strat)
		{
			if (string.IsNullOrEmpty(responce))
			{
				return false;
			}
			int errorCode = 0;
			string errorText = OrderExecutor.ParseError(responce, out errorCode);
			if (errorCode != 0)
			{
				if (strat != null)
				{
					strat.SetLastError(errorCode, errorText);
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Writes one strategy log line: the time, strategy name, instrument short name, period
		/// description, the action label followed by the id, and then the confirmation text built
		/// from the order parameters with prices formatted in the UI culture. m_strat and
		/// instrument must be non-null.
		/// </summary>
		private static void LogStrategyOrder (int m_lOrdType, int lBuySell, double m_lQty, int tif, double price, double stopPrice, System.DateTime ordTime, IInstrument instrument, string ordId, string typemessage, TradingStrategy m_strat, ProductType productType)
		{
			string description = Utils.CreateConfirmation(m_lOrdType, lBuySell, m_lQty, tif, price.ToString(Utils.UiCulture), stopPrice.ToString(Utils.UiCulture), string.Empty, instrument, productType, null, false, null, false, null).GetConfirmationText();
			StrategyLogger.Log(m_strat.LogOwner, m_strat, string.Format("{0} ; {1} ; {2} ; {3} ; {4} {5} ; {6}", new object[]
			{
				ordTime,
				m_strat.Name,
				instrument.ShortName,
				PeriodHelper.GetTicDescription(m_strat.Period),
				typemessage,
				ordId,
				description
			}), m_strat);
		}
		/// <summary>
		/// Prints the text that ParseError extracts and logs it as a trade error. The parsed code
		/// is ignored here, and a null strategy or empty reply is skipped.
		/// </summary>
		private static void ReportStrategyError (TradingStrategy strat, string answer)
		{
			if (strat == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(answer))
			{
				return;
			}
			int errorCode;
			string errorText = OrderExecutor.ParseError(answer, out errorCode);
			if (!string.IsNullOrEmpty(errorText))
			{
				strat.PrintError(errorText, false);
				strat.LogEvent(ScriptPriority.TradeError, new string[]
				{
					errorText
				});
			}
		}
		/// <summary>
		/// Accepts a null instrument, and accepts any amount when a lot-limit lookup throws; in
		/// both cases amount is left unchanged. Otherwise it rejects an amount below both the
		/// minimum lot and the lot step, rejects one above a positive maximum, and rounds an
		/// accepted amount to the lot step in place. Example with minimum 1, step 0.1 and maximum
		/// 100: 0.05 is rejected, 0.5 passes because it is not below the step, and 150 is rejected.
		/// </summary>
		internal static bool ValidateLotAmount (IInstrument instrument, Account acc, ref double amount, ProductType productType)
		{
			if (instrument == null)
			{
				return true;
			}
			bool result;
			try
			{
				double requested = amount;
				double minLot = Trading.Orders.LotLimits.GetMinOrderLots(instrument, acc, productType);
				if (requested < minLot && requested < (double)instrument.LotStep)
				{
					result = false;
				}
				else
				{
					double maxLot = Trading.Orders.LotLimits.GetMaxOrderLots(instrument, acc, productType);
					if (maxLot > 0.0 && requested > maxLot)
					{
						result = false;
					}
					else
					{
						amount = (double)Utils.RoundToTick((decimal)requested, instrument.LotStep);
						result = true;
					}
				}
			}
			catch (System.Exception exception)
			{
				Utils.LogException(exception);
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Keeps tif when the route is unknown or allows it. Otherwise it returns the first allowed
		/// code among 10011, 10010, 11000 and 10008, and tif itself when none is allowed.
		/// </summary>
		private static int SelectAllowedTif (Route route, int tif, int orderType)
		{
			int result;
			if (route == null)
			{
				result = tif;
			}
			else if (route.IsAllowableTif(tif, orderType))
			{
				result = tif;
			}
			else if (route.IsAllowableTif(10011, orderType))
			{
				result = 10011;
			}
			else if (route.IsAllowableTif(10010, orderType))
			{
				result = 10010;
			}
			else if (route.IsAllowableTif(11000, orderType))
			{
				result = 11000;
			}
			else if (route.IsAllowableTif(10008, orderType))
			{
				result = 10008;
			}
			else
			{
				result = tif;
			}
			return result;
		}
		/// <summary>
		/// Validates a strategy's order request step by step, setting a strategy error and
		/// returning "-1" at the first failure. It then prices market orders from the last quote,
		/// replaces an unsupported GTD time in force, asks the confirmer, and places the order
		/// through PlaceOrder, where the PlaceOrderContext handler runs as Venue and stores the id.
		/// With a caller callback the return value is "-1" or an empty string; without one it is
		/// the stored id, which is "-1" for a failed reply.
		/// </summary>
		internal string PlaceStrategyOrder (TradingStrategy strat, IInstrument instrument, int buysell, double quoty, double price, double stopPrice, int tif, int orderType, string account, int route, long timeExpired, string comment, string boundTo, double slOffset, double sllOffset, double tpOffset, double trOffset, string magicNumber, ResultCallback callback, ActiveTradeManager.PlacedFrom Placed_from, ProductType productType, OffsetType slTpPriceType)
		{
			OrderExecutor.PlaceOrderContext context = new OrderExecutor.PlaceOrderContext();
			context.MagicNumber = magicNumber;
			context.Strategy = strat;
			context.Executor = this;
			context.OrderType = orderType;
			context.SlOffset = slOffset;
			context.TpOffset = tpOffset;
			context.Side = buysell;
			context.Quantity = quoty;
			context.Tif = tif;
			context.Price = price;
			context.StopPrice = stopPrice;
			context.Callback = callback;
			// A null account id or strategy returns "-1" without recording an error.
			if (account == null || context.Strategy == null)
			{
				return "-1";
			}
			if (comment == null)
			{
				comment = "";
			}
			// FindAccount may return null; the trade-allowance checks below receive that value
			// unless Utils.IsLocked skips them.
			Account tradingAccount = dataCache.AccountCache.FindAccount(account);
			if (instrument == null)
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_INSTRUMENT);
				return "-1";
			}
			if (!Utils.IsLocked && (!TradeAllowance.IsAccountTradingAllowed(tradingAccount) || !TradeAllowance.IsSelfTradingAllowed(tradingAccount)))
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_ACCOUNT_DISABLED);
				return "-1";
			}
			if (context.Quantity <= 0d)
			{
				context.Strategy.SetLastError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
				return "-1";
			}
			if (context.Price < 0d || context.StopPrice < 0d)
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_PRICE);
				return "-1";
			}
			// Passing through decimal keeps at most 15 significant digits, which turns
			// 0.30000000000000004 into 0.3 before validation.
			context.Quantity = (double)((decimal)context.Quantity);
			if (!OrderExecutor.ValidateLotAmount(instrument, tradingAccount, ref context.Quantity, productType))
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_AMOUNT);
				string errorText = string.Format("Amount '{0}' is invalid", context.Quantity);
				StrategyLogger.Log(context.Strategy.LogOwner, context.Strategy, errorText, context.Strategy);
				context.Strategy.LogEvent(ScriptPriority.TradeError, new string[]
				{
					errorText
				});
				if (context.Strategy.RuntimeMode == 0)
				{
					errorText = "<error code=\"-1\">" + errorText + "</error>";
					Utils.ShowError(errorText);
				}
				return "-1";
			}
			Quote1Message lastQuote = null;
			Quote3Message lastTrade = null;
			InstrumentDescription instrumentDescription = instrument.InstrumentDescription;
			// In tester mode the quote and trade are first read under the TESTER route, falling
			// back to the instrument's own route when nothing is found there.
			if (context.Strategy.RuntimeMode == WatchKind.Tester)
			{
				InstrumentDescription testerDescription = instrumentDescription.ChangeRouteToTESTER();
				lastQuote = this.quoteController.GetLastQuote(testerDescription);
				lastTrade = this.quoteController.GetLastTrade(testerDescription);
			}
			if (lastQuote == null)
			{
				lastQuote = this.quoteController.GetLastQuote(instrumentDescription);
			}
			if (lastTrade == null)
			{
				lastTrade = this.quoteController.GetLastTrade(instrumentDescription);
			}
			if (lastQuote != null)
			{
				SpreadItem spreadItem = null;
				if (context.Strategy.account != null && context.Strategy.account.SpreadPlan != null)
				{
					spreadItem = context.Strategy.account.SpreadPlan.GetItem(instrumentDescription);
				}
				// The strategy account's spread plan item, if any, adjusts the quote; side 10000
				// reads the ask and any other side the bid. Only market type 10031 takes this
				// price, and in tester mode a zero or NaN quote falls back to a positive last
				// trade price.
				double quotePrice = (context.Side == 10000) ? lastQuote.AskSpread(spreadItem) : lastQuote.BidSpread(spreadItem);
				if (context.OrderType == 10031)
				{
					context.Price = quotePrice;
					if (context.Price == 0.0 || double.IsNaN(context.Price))
					{
						if (lastTrade != null && context.Strategy.RuntimeMode == WatchKind.Tester && !double.IsNaN(lastTrade.Price) && lastTrade.Price > 0.0)
						{
							context.Price = lastTrade.Price;
						}
					}
				}
			}
			// Stop type 10073 needs a nonzero stop price, and every other type needs a nonzero
			// price. A market order with no quote keeps the caller's price, so passing 0 fails
			// here.
			if ((context.Price == 0.0 && context.OrderType != 10073) || (context.StopPrice == 0.0 && context.OrderType == 10073))
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_PARAMETERS);
				return "-1";
			}
			// An expiry at or below 621355968000000000 ticks is replaced by 1 January 3000, and a
			// larger one is converted by the strategy host's session. When a quote exists, an
			// expiry earlier than the current server UTC time is rejected below.
			if (timeExpired <= 621355968000000000L)
			{
				System.DateTime maxExpire = new System.DateTime(3000, 1, 1);
				timeExpired = maxExpire.Ticks;
			}
			else if (context.Strategy != null)
			{
				timeExpired = context.Strategy.Host.Session.ConvertTime(timeExpired);
			}
			if (lastQuote != null && timeExpired < Utils.ServerUtcTime.Ticks)
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_PARAMETERS);
				return "-1";
			}
			// When the route rejects code 11003, the time in force is chosen by distance to
			// expiry, measured from the quote time or else server time. A distance under 60 times
			// Utils.LastMessageId ticks gives 10010, under 24 times Utils.LastSequenceNumber gives
			// 10011, and anything longer gives 10008. If the route rejects that code too, the
			// request fails when the route allows 10008; otherwise SelectAllowedTif picks a code.
			if (context.Tif == 11003)
			{
				Route routeInfo = this.dataCache.RouteCache.FindRouteById(route);
				if (routeInfo != null && !routeInfo.IsAllowableTif(context.Tif, context.OrderType))
				{
					long referenceTicks = (lastQuote == null) ? Utils.ServerUtcTime.Ticks : lastQuote.cTime.Ticks;
					if (System.Math.Abs(referenceTicks - timeExpired) < 60L * Utils.LastMessageId)
					{
						context.Tif = 10010;
					}
					else if (System.Math.Abs(referenceTicks - timeExpired) < 24L * Utils.LastSequenceNumber)
					{
						context.Tif = 10011;
					}
					else
					{
						context.Tif = 10008;
					}
					if (!routeInfo.IsAllowableTif(context.Tif, context.OrderType))
					{
						if (routeInfo.IsAllowableTif(10008, context.OrderType))
						{
							context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_TIFF);
							return "-1";
						}
						context.Tif = OrderExecutor.SelectAllowedTif(routeInfo, context.Tif, context.OrderType);
					}
					StrategyLogger.Log(context.Strategy.LogOwner, context.Strategy, string.Format("Time-in-force 'GTD' isn't supported by the route and replaced with {0}", ActiveTradeManager.GetTifName(context.Tif)), context.Strategy);
					// A zero tick count equals DateTime.MinValue, so CreateOrderMessage sets no
					// expiry for the replaced time in force.
					timeExpired = 0L;
				}
			}
			Account strategyAccount = context.Strategy.account;
			// Attached SL or TP offsets need FUNCTION_SLTP when RuntimeMode is 0, and are refused
			// for multi-asset accounts in any other mode.
			if ((context.SlOffset != 0.0 || context.TpOffset != 0.0) && strategyAccount != null && ((context.Strategy.RuntimeMode == 0 && !strategyAccount.DataCache.Rules.IsAllowed("FUNCTION_SLTP", strategyAccount)) || (context.Strategy.RuntimeMode != 0 && strategyAccount.AccountType == AccountType.MultiAsset)))
			{
				context.Strategy.SetLastError(ErrorCodes.COMMON_ERROR_NOT_ENOUGH_RIGHTS);
				return "-1";
			}
			TradeSession session = Connection;
			if (session == null || !session.Connected)
			{
				context.Strategy.SetLastError(ErrorCodes.COMMON_ERROR_NO_CONNECTION);
				return "-1";
			}
			// An instrument that is not fully open is refused only when RuntimeMode is 0.
			if (instrument.TradingMode != TradingMode.FullyOpen && context.Strategy.RuntimeMode == 0)
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_TRADING_IS_DISABLED);
				return "-1";
			}
			// OrdersSent counts every attempt that reaches this point; the handler later adds to
			// either OrdersPlaced or OrdersFailed.
			context.Strategy.OrdersSent++;
			OrderExecutor.GetInstrumentCategory(instrument);
			context.OrderId = string.Empty;
			ResultCallback callBack = new ResultCallback(context.HandleOrderResponse);
			// SL and TP offsets travel in the trigger state that BuildReportText prints: TpOffset
			// as TrailingPrice, SlOffset as StopPrice, and sllOffset as the SL limit. A non-NaN
			// trOffset replaces the SL with a trailing offset, or with a price when slTpPriceType
			// is Price.
			OrderTriggerState triggerState = new OrderTriggerState
			{
				TrailingPrice = context.TpOffset,
				LimitTriggerType = slTpPriceType,
				StopPrice = context.SlOffset,
				StopTriggerType = slTpPriceType,
				LimitPrice = sllOffset
			};
			if (!double.IsNaN(trOffset))
			{
				triggerState.StopPrice = trOffset;
				triggerState.StopTriggerType = ((slTpPriceType != OffsetType.Price) ? OffsetType.TrailingOffset : OffsetType.Price);
			}
			TradeActionRequest request = new TradeActionRequest
			{
				Account = tradingAccount,
				Instrument = instrument,
				StopLoss = ((!double.IsNaN(context.SlOffset) && context.SlOffset > 0.0) ? new double?(context.SlOffset) : new double?(trOffset)),
				TakeProfit = new double?(sllOffset),
				TrailingStop = new double?(context.TpOffset),
				IsBuy = new bool?(!double.IsNaN(trOffset) && double.IsNaN(context.SlOffset)),
				OrderType = new int?(context.OrderType),
				Side = new int?(context.Side),
				Quantity = new double?(context.Quantity),
				InstrumentDescription = instrumentDescription,
				Index = route,
				ValidityType = new int?(context.Tif),
				Price = new double?(context.Price),
				StopPrice = new double?(context.StopPrice),
				ProductType = productType
			};
			if (!TradeActionConfirmer.Instance.ConfirmPlaceOrder(request))
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_ORDER_ID);
				return "-1";
			}
			double? realPriceForSlTrailingStop = null;
			// For type 10034 with boundTo "-1", the real trailing price is the order price shifted
			// by Utils.OffsetPriceByTicks for the order's side.
			if (context.OrderType == 10034 && boundTo == "-1")
			{
				realPriceForSlTrailingStop = new double?((double)Utils.OffsetPriceByTicks(instrument, strategyAccount, context.Side, (decimal)context.Price, true));
			}
			// The order is sent with isByStrategy true, no order group, no disclosed quantity and
			// no cancel flag; new DateTime(timeExpired) carries the expiry.
			OrderRequestMessage message = this.CreateOrderMessage(instrument, context.Side, context.Quantity, context.Price, context.StopPrice, context.Tif, context.OrderType, tradingAccount, route, 0L, comment, "", boundTo, -1, null, new System.DateTime(timeExpired), true, false, Placed_from, null, -1d, callBack, null, null, triggerState, productType, "-1", null, null, realPriceForSlTrailingStop, null, null, null);
			OrderResult result = this.PlaceOrder(message);
			if (context.Callback != null)
			{
				if (!result.Success)
				{
					return "-1";
				}
				return string.Empty;
			}
			else
			{
				string orderId = context.OrderId;
				return orderId;
			}
		}
		/// <summary>
		/// When RuntimeMode is 0, polls the cache through WaitForOrderSnapshot. Otherwise it does a
		/// single key lookup, and only when strategy logging is on; with logging off it returns
		/// null.
		/// </summary>
		private PositionBase FindPlacedOrder (TradingStrategy strat, int orderType, double slOffset, double tpOffset, string orderId)
		{
			PositionBase result = null;
			if (strat.RuntimeMode == 0)
			{
				result = this.WaitForOrderSnapshot(orderId, orderType, slOffset, tpOffset);
			}
			else if (TradingStrategy.IsLogEnabled)
			{
				result = dataCache.OpenOrdersCache.FindPositionByKey(orderId);
			}
			return result;
		}
		/// <summary>
		/// Returns 5 for futures, 4 for forwards and 0 for any other instrument type; instrument
		/// must be non-null.
		/// </summary>
		internal static int GetInstrumentCategory (IInstrument instrument)
		{
			int result = 0;
			if (instrument.InstrType == InstrumentTypeEnum.FUTURES)
			{
				result = 5;
			}
			else if (instrument.InstrType == InstrumentTypeEnum.FORWARD)
			{
				result = 4;
			}
			return result;
		}
		/// <summary>
		/// Treats values closer than 1e-7 as equal: 1.00000005 and 1.0 match, while 1.0000002 and
		/// 1.0 do not.
		/// </summary>
		private static bool AreEqual (double d1, double d2)
		{
			if (System.Math.Abs(d1 - d2) < 1E-07)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the decimal distance between price and a reference. The reference is the current
		/// quote for a position or a market-type order, and the order's own price for other orders.
		/// For side 10000 it is the reference minus price, using the bid; for other sides it is
		/// price minus the reference, using the ask. No quote gives 0. Example: for a side other
		/// than 10000, price 1.1000 with ask 1.0990 gives 0.0010.
		/// </summary>
		internal static decimal CalculateSpreadDifference (PositionBase main, double price)
		{
			IInstrument instrument = main.Instrument;
			ProtectiveOrder order = main as ProtectiveOrder;
			if (order == null || order.OrderType == 10031)
			{
				Quote1Message lastQuote = main.Instrument.LastQuote;
				if (lastQuote == null)
				{
					return decimal.Zero;
				}
				if (main.Operation != 10000)
				{
					return (decimal)price - (decimal)lastQuote.AskSpread(main.Account, instrument);
				}
				return (decimal)lastQuote.BidSpread(main.Account, instrument) - (decimal)price;
			}
			else
			{
				if (main.Operation != 10000)
				{
					return (decimal)price - (decimal)order.Price;
				}
				return (decimal)order.Price - (decimal)price;
			}
		}
		/// <summary>
		/// Sets, moves or removes the position's stop loss or take profit to match price. Price 0
		/// cancels an existing order, a positive price with no order places one, and a positive
		/// price that differs from the order's price, limit or type replaces it. Any other
		/// combination sends nothing and returns false. Without a callback it returns whether the
		/// reply text is nonempty; with one it returns Success.
		/// </summary>
		internal static bool ProcessStopCondition (TradingStrategy strat, WatchKind runtimeMode, double price, double? stopPrice, Position2 position, OrderExecutor.StopConditionKind stopCondition, ResultCallback callback = null, ActiveTradeManager.PlacedFrom placedfrom = ActiveTradeManager.PlacedFrom.OTHER)
		{
			OrderExecutor.StopOrderContext context = new OrderExecutor.StopOrderContext();
			context.RuntimeMode = runtimeMode;
			context.Strategy = strat;
			context.Position = position;
			context.Price = price;
			context.StopPrice = stopPrice;
			context.Callback = callback;
			context.DataCache = context.Position.DataCache;
			context.IsStopLoss = (stopCondition != OrderExecutor.StopConditionKind.TakeProfit);
			context.Order = (context.IsStopLoss ? context.Position.StopLossOrder : context.Position.TakeProfitOrder);
			double currentPrice = -1d;
			double currentLimitPrice = -1d;
			// For an order with a stop-loss limit, StopLimit is the trigger price compared with
			// price, and Price is the limit compared with stopPrice. Otherwise Price is compared
			// and the limit stays -1.
			if (context.Order != null)
			{
				if (context.Order.HasStopLossLimit)
				{
					currentPrice = context.Order.StopLimit;
					currentLimitPrice = context.Order.Price;
				}
				else
				{
					currentPrice = context.Order.Price;
				}
			}
			context.Phase = OrderExecutor.StopOrderPhase.None;
			context.LastUpdateTime = ((context.Order != null) ? context.Order.LastUpdateTime : System.DateTime.MinValue);
			// For a trailing stop, price becomes a tick count: the distance from
			// CalculateSpreadDifference divided by MinDelta, so 0.0010 / 0.0001 gives 10 ticks.
			// realPrice keeps the original price.
			double orderPrice = (stopCondition == OrderExecutor.StopConditionKind.TrailingStop) ? ((double)OrderExecutor.CalculateSpreadDifference(context.Position, context.Price) / context.Position.Instrument.MinDelta) : context.Price;
			// (int)stopCondition serves both as the order type code and as the kind for
			// GetDefaultTif, because the enum values are those codes.
			int tif = ModifyOrderData.GetDefaultTif(context.Position, (int)stopCondition);
			double? realPrice = null;
			if (stopCondition == OrderExecutor.StopConditionKind.TrailingStop)
			{
				realPrice = new double?(context.Price);
			}
			ResultCallback callBack = new ResultCallback(context.HandleStopResponse);
			OrderResult result;
			if (currentPrice > 0 && context.Order != null && context.Price == 0.0)
			{
				context.Phase = OrderExecutor.StopOrderPhase.Cancel;
				GroupedOrderMessage cancelOrderMessage = CreateCancelOrderMessage(context.Order, callBack, null, placedfrom);
				result = context.DataCache.ConnectionManager.CancelOrder(cancelOrderMessage);
			}
			else if (context.Order == null && context.Price > 0.0)
			{
				context.Phase = OrderExecutor.StopOrderPhase.Place;
				OrderRequestMessage placeMessage = context.DataCache.ConnectionManager.CreateOrderMessage(context.Position.Instrument, context.Position.Operation, context.Position.Amount, orderPrice, context.StopPrice.GetValueOrDefault(0.0), tif, (int)stopCondition, context.Position.Account, context.Position.RouteId, 0L, "", "", context.Position.PositionId, -1, null, System.DateTime.MinValue, true, false, placedfrom, null, 0d, callBack, null, null, null, context.Position.ProductCategory, "-1", null, null, realPrice, null, null, null);
				result = context.DataCache.ConnectionManager.PlaceOrder(placeMessage);
			}
			else if (context.Order != null && (!OrderExecutor.AreEqual(context.Price, currentPrice) || !OrderExecutor.AreEqual(context.StopPrice.GetValueOrDefault(-1.0), currentLimitPrice) || context.Order.OrderType != (int)stopCondition) && context.Price > 0.0)
			{
				// The modify test uses the AreEqual tolerance. An unset stopPrice compares as -1,
				// which matches the -1 kept for an order without a limit.
				context.Phase = OrderExecutor.StopOrderPhase.Modify;
				result = context.DataCache.ConnectionManager.ReplaceOrder(OrderExecutor.CreateModifyOrderMessage(context.Order.PositionId, context.Order.Instrument, context.Order.Amount, (int)stopCondition, context.Order.TimeInForce, orderPrice, context.StopPrice.GetValueOrDefault(0.0), context.Order.BoundOrderId, context.Order.Account, context.Order.Operation, callBack, context.Order.ExpireTime, context.Order.IsProtective, placedfrom, -1d, null, realPrice, null));
			}
			else
			{
				result = null;
			}
			if (result == null)
			{
				return false;
			}
			if (context.Callback == null)
			{
				return !string.IsNullOrEmpty(result.Message);
			}
			return result.Success;
		}
		/// <summary>
		/// Cancels one protective order for a strategy after confirmation. A null strategy, a lost
		/// connection, a null order or a declined confirmation returns false, and every case but
		/// the first records an error on the strategy.
		/// </summary>
		internal bool CancelStrategyOrder (TradingStrategy strat, ProtectiveOrder order, ResultCallback callback = null, ActiveTradeManager.PlacedFrom PlacedFrom = ActiveTradeManager.PlacedFrom.OTHER)
		{
			OrderExecutor.CancelOrderContext context = new OrderExecutor.CancelOrderContext();
			context.Strategy = strat;
			context.Executor = this;
			context.Order = order;
			context.Callback = callback;
			if (context.Strategy == null)
			{
				return false;
			}
			TradeSession session = Connection;
			if (session == null || !session.Connected)
			{
				context.Strategy.SetLastError(ErrorCodes.COMMON_ERROR_NO_CONNECTION);
				return false;
			}
			if (context.Order == null)
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_ORDER_ID);
				return false;
			}
			ResultCallback callBack = new ResultCallback(context.HandleCancelResponse);
			if (!TradeActionConfirmer.Instance.ConfirmCancelOrder(context.Order, PlacedFrom))
			{
				context.Strategy.SetLastError(ErrorCodes.TRADE_ERROR_INVALID_PARAMETERS);
				return false;
			}
			GroupedOrderMessage cancelOrderVendorMessage = CreateCancelOrderMessage(context.Order, callBack, null, PlacedFrom);
			// With a caller callback, HandleCancelResponse runs as Venue inside CancelOrder and
			// forwards to the caller, and the result's Success is returned. Without one, the reply
			// text is parsed and its error code decides the return value.
			if (context.Callback != null)
			{
				return CancelOrder(cancelOrderVendorMessage).Success;
			}
			string response = CancelOrder(cancelOrderVendorMessage).Message;
			callBack(new OrderResult(response, null, true));
			return OrderExecutor.TryProcessResponse(response, context.Strategy);
		}
		/// <summary>
		/// Polls the open-orders cache up to 200 times with 5 ms sleeps, at least one second in
		/// all, and returns whatever the last lookup found, possibly null. For type 10031 it waits
		/// for the position by key, with SL and TP present wherever the matching offset is not NaN.
		/// For other types it stops early only when both offsets are NaN and the order's status is
		/// no longer pending new.
		/// </summary>
		internal PositionBase WaitForOrderSnapshot (string orderId, int orderType, double slOffset, double tpOffset)
		{
			int maxAttempts = 200;
			int attempt = 0;
			PositionBase result;
			if (orderType == 10031)
			{
				Position2 position = null;
				while (dataCache != null && attempt++ < maxAttempts)
				{
					position = dataCache.OpenOrdersCache.FindPositionByKey(orderId);
					if (position != null && (double.IsNaN(slOffset) || position.HasSL) && (double.IsNaN(tpOffset) || position.HasTP))
					{
						break;
					}
					System.Threading.Thread.Sleep(5);
				}
				result = position;
			}
			else
			{
				ProtectiveOrder order = null;
				while (dataCache != null && attempt++ < maxAttempts)
				{
					order = dataCache.OpenOrdersCache.FindOrder(orderId);
					if (order != null && double.IsNaN(slOffset) && double.IsNaN(tpOffset) && order.Status != OrderStatus.STATUS_PENDING_NEW)
					{
						break;
					}
					System.Threading.Thread.Sleep(5);
				}
				result = order;
			}
			return result;
		}
		/// <summary>
		/// Blocks the calling thread for up to 200 polls of 5 ms. For a partial close it waits
		/// until the position's amount drops to remainQuantity or below; for a full close, until
		/// the key no longer finds a position.
		/// </summary>
		internal void WaitForPositionUpdate (string orderId, Position2 pos, double remainQuantity)
		{
			int maxAttempts = 200;
			int attempt = 0;
			if (remainQuantity > 0.0)
			{
				while (dataCache != null && pos.Amount > remainQuantity)
				{
					if (attempt++ >= maxAttempts)
					{
						return;
					}
					System.Threading.Thread.Sleep(5);
				}
				return;
			}
			while (dataCache != null && dataCache.OpenOrdersCache.FindPositionByKey(orderId) != null && attempt++ < maxAttempts)
			{
				System.Threading.Thread.Sleep(5);
			}
		}
		/// <summary>
		/// Polls up to 200 times, 5 ms apart, until the cache no longer finds the order id, and
		/// returns without signalling anything after the last attempt.
		/// </summary>
		internal void WaitUntilOrderRemoved (string orderId)
		{
			int maxAttempts = 200;
			int attempt = 0;
			while (dataCache != null && dataCache.OpenOrdersCache.FindOrder(orderId) != null && attempt++ < maxAttempts)
			{
				System.Threading.Thread.Sleep(5);
			}
		}
		/// <summary>
		/// Sends a funds transfer between two accounts as an OrderAmendRequest through
		/// dataCache.SendToVendor. It returns request.Note when that is nonempty after the send,
		/// and an empty string otherwise; with no connection it returns the empty string without
		/// sending. The asset id is included only when either account is multi-asset, and the
		/// description is built from English translations with the absolute amount.
		/// </summary>
		public string TransferFunds (Account account1, Account account2, double amount, Asset asset)
		{
			string note = "";
			TradeSession session = Connection;
			if (session == null || !session.Connected)
			{
				return note;
			}
			OrderAmendRequest request = new OrderAmendRequest();
			request.Quantity = 17;
			request.AccountId = account1.AccountId;
			if (account1.AccountType == AccountType.MultiAsset || account2.AccountType == AccountType.MultiAsset)
			{
				request.ExpireSeconds = new int?(asset.Id);
			}
			request.ExchangeOrderId = account2.AccountId;
			request.LimitPrice = (decimal)amount;
			request.ClientOrderId = Localization2.TranslateIn("screen.transfer.exchange", "en") + " " + asset.formatTruncatePrice(System.Math.Abs(amount)) + " " + Localization2.TranslateIn("screen.transfer.from", "en") + " " + account1.ToString() + " " + Localization2.TranslateIn("screen.transfer.to", "en") + " " + account2.ToString();
			dataCache.SendToVendor(request);
			if (!string.IsNullOrEmpty(request.Note))
			{
				note = request.Note;
			}
			return note;
		}
		/// <summary>
		/// Writes the warnings text carried in a request's Tag to the general log; null or empty
		/// text writes nothing.
		/// </summary>
		public static void LogWarnings (string warning)
		{
			if (!string.IsNullOrEmpty(warning))
			{
				Utils.Log("Order was sent with warning(s):" + warning, new object[0]);
			}
		}
		/// <summary>
		/// State captured by ClosePositionForStrategy for its close handler: the strategy to
		/// register with, the executor used for waiting, the position, the quantity expected to
		/// remain, and the caller's callback.
		/// </summary>
		private sealed class CloseOrderContext
		{
			public TradingStrategy Strategy;
			public OrderExecutor Executor;
			public Position2 Position;
			public double RemainingQuantity;
			public ResultCallback Callback;
			public CloseOrderContext ()
			{
			}
			/// <summary>
			/// Registers the closed id parsed from the reply, waits for the position to update when
			/// RuntimeMode is 0, and logs the close when logging is on. A reply without a usable id
			/// goes to ReportStrategyError instead. In both cases the result is then forwarded to
			/// the caller's callback when one exists.
			/// </summary>
			internal void HandleCloseResult (OrderResult parameter)
			{
				string closedId = OrderExecutor.ExtractOrderId(parameter.Message);
				if (closedId != "" && closedId != "-1")
				{
					Strategy.RegisterOrder(closedId);
					if (Strategy.RuntimeMode == 0)
					{
						// Position.OpenOrderId is the key that WaitForPositionUpdate polls on a
						// full close.
						Executor.WaitForPositionUpdate(Position.OpenOrderId, Position, RemainingQuantity);
					}
					if (TradingStrategy.IsLogEnabled && Position != null)
					{
						OrderExecutor.LogStrategyOrder(10031, Position.Operation, Position.Amount, 10011, Position.AveragePrice, 0d, Position.UpdatedAt.ToLocalTime(), Position.InstrumentInfo, parameter.Message, Localization2.Translate("builder.Logs.Close PositionID"), Strategy, Position.ProductCategory);
					}
				}
				else
				{
					OrderExecutor.ReportStrategyError(Strategy, parameter.Message);
				}
				if (Callback != null)
				{
					Callback(parameter);
				}
			}
		}
		/// <summary>
		/// Holds the strategy order's parameters for logging, and the id that the handler stores;
		/// PlaceStrategyOrder returns that id when no caller callback was given.
		/// </summary>
		private sealed class PlaceOrderContext
		{
			public string OrderId;
			public string MagicNumber;
			public TradingStrategy Strategy;
			public OrderExecutor Executor;
			public int OrderType;
			public double SlOffset;
			public double TpOffset;
			public int Side;
			public double Quantity;
			public int Tif;
			public double Price;
			public double StopPrice;
			public ResultCallback Callback;
			public PlaceOrderContext ()
			{
			}
			/// <summary>
			/// A reply with a usable id registers it, with the magic number when one was given,
			/// counts it as placed, logs it when logging is on, and passes the id to the callback
			/// as a success. Any other reply counts as failed: the parsed error is recorded and
			/// printed, and the raw reply is shown when RuntimeMode is 0. "-1" is then stored as
			/// the id, and a failure goes to the callback.
			/// </summary>
			internal void HandleOrderResponse (OrderResult parameter)
			{
				if (parameter != null && !string.IsNullOrEmpty(parameter.Message))
				{
					this.OrderId = OrderExecutor.ExtractOrderId(parameter.Message);
					if (this.OrderId != "" && this.OrderId != "-1")
					{
						if (!string.IsNullOrEmpty(this.MagicNumber))
						{
							this.Strategy.RegisterOrder(this.OrderId, this.MagicNumber);
						}
						else
						{
							this.Strategy.RegisterOrder(this.OrderId);
						}
						this.Strategy.OrdersPlaced++;
						PositionBase placedOrder = null;
						if (TradingStrategy.IsLogEnabled)
						{
							// When RuntimeMode is 0, this polls the cache and can block for about
							// a second before logging.
							placedOrder = this.Executor.FindPlacedOrder(this.Strategy, this.OrderType, this.SlOffset, this.TpOffset, this.OrderId);
						}
						if (TradingStrategy.IsLogEnabled && placedOrder != null)
						{
							OrderExecutor.LogStrategyOrder(this.OrderType, this.Side, this.Quantity, this.Tif, this.Price, this.StopPrice, placedOrder.UpdatedAt.ToLocalTime(), placedOrder.InstrumentInfo, this.OrderId, Localization2.Translate("builder.Logs.Submit OrderID"), this.Strategy, placedOrder.ProductCategory);
						}
						if (this.Callback != null)
						{
							this.Callback(new OrderResult(this.OrderId, null, true));
							return;
						}
						return;
					}
				}
				this.Strategy.OrdersFailed++;
				// Without a reply message, the error code stays -1 and the text stays "Cannot
				// place an order".
				int errorCode = -1;
				string errorText = "Cannot place an order";
				if (parameter != null && parameter.Message != null)
				{
					errorText = OrderExecutor.ParseError(parameter.Message, out errorCode);
				}
				this.Strategy.SetLastError(errorCode, errorText);
				this.Strategy.PrintError(errorText, false);
				this.Strategy.LogEvent(ScriptPriority.TradeError, new string[]
				{
					errorText
				});
				if (this.Strategy.RuntimeMode == 0 && parameter != null && parameter.Message != null)
				{
					Utils.ShowError(parameter.Message);
				}
				this.OrderId = "-1";
				if (this.Callback != null)
				{
					this.Callback(new OrderResult(this.OrderId, null, false));
				}
			}
		}
		/// <summary>
		/// State for ProcessStopCondition's handler: which request was sent (Phase), the order's
		/// update time before sending, whether the stop loss is targeted, and the caller's
		/// callback.
		/// </summary>
		private sealed class StopOrderContext
		{
			public WatchKind RuntimeMode;
			public OrderExecutor.StopOrderPhase Phase;
			public TradingStrategy Strategy;
			public ProtectiveOrder Order;
			public DataCache2 DataCache;
			public System.DateTime LastUpdateTime;
			public bool IsStopLoss;
			public Position2 Position;
			public double Price;
			public double? StopPrice;
			public ResultCallback Callback;
			public StopOrderContext ()
			{
			}
			/// <summary>
			/// When RuntimeMode is 0, waits for the cache to reflect the request before logging. A
			/// placed order is awaited until it is found and out of pending new, a modified order
			/// until its LastUpdateTime differs from the value captured before sending, and a
			/// cancelled one until the position's SL or TP is gone. Each wait is capped at 200
			/// polls of 5 ms.
			/// </summary>
			internal void HandleStopResponse (OrderResult parameter)
			{
				if (this.RuntimeMode == 0)
				{
					int maxAttempts = 200;
					int attempt = 0;
					if (this.Phase == OrderExecutor.StopOrderPhase.Place)
					{
						string orderId = OrderExecutor.ExtractOrderId(parameter.Message);
						if (orderId != "" && orderId != "-1")
						{
							if (this.Strategy != null)
							{
								this.Strategy.RegisterOrder(orderId);
							}
							while (this.DataCache != null && attempt++ < maxAttempts)
							{
								this.Order = this.DataCache.OpenOrdersCache.FindOrder(orderId);
								if (this.Order != null && this.Order.Status != OrderStatus.STATUS_PENDING_NEW)
								{
									break;
								}
								System.Threading.Thread.Sleep(5);
							}
						}
						else
						{
							OrderExecutor.ReportStrategyError(this.Strategy, parameter.Message);
						}
					}
					else if (this.Phase == OrderExecutor.StopOrderPhase.Modify)
					{
						// A null result or message counts as success here and goes straight to
						// waiting.
						if (parameter == null || parameter.Message == null || OrderExecutor.TryProcessResponse(parameter.Message, this.Strategy))
						{
							while (this.Order.LastUpdateTime == this.LastUpdateTime && attempt++ < maxAttempts)
							{
								System.Threading.Thread.Sleep(5);
							}
						}
						else
						{
							OrderExecutor.ReportStrategyError(this.Strategy, parameter.Message);
						}
					}
					else if (this.Phase == OrderExecutor.StopOrderPhase.Cancel)
					{
						if (this.IsStopLoss)
						{
							while (this.Position?.StopLossOrder != null && attempt++ < maxAttempts)
							{
								System.Threading.Thread.Sleep(5);
							}
						}
						else
						{
							while (this.Position?.TakeProfitOrder != null && attempt++ < maxAttempts)
							{
								System.Threading.Thread.Sleep(5);
							}
						}
					}
				}
				// After a place, Order is only the cache entry found while waiting; when
				// RuntimeMode is not 0 or nothing was found, it is null and the log is skipped.
				if (TradingStrategy.IsLogEnabled && this.Order != null)
				{
					OrderExecutor.LogStrategyOrder(this.Order.OrderType, this.Order.Operation, this.Order.Amount, this.Order.TimeInForce, this.Price, this.StopPrice.GetValueOrDefault(this.Order.Price), this.Order.UpdatedAt.ToLocalTime(), this.Order.InstrumentInfo, this.Order.PositionId, this.IsStopLoss ? Localization2.Translate("builder.Logs.Set SL_ID") : Localization2.Translate("builder.Logs.Set TP_ID"), this.Strategy, this.Order.ProductCategory);
				}
				if (this.Callback != null)
				{
					this.Callback(parameter);
				}
			}
		}
		/// <summary>
		/// State for CancelStrategyOrder's handler: the strategy, the executor used for waiting,
		/// the order and the caller's callback.
		/// </summary>
		private sealed class CancelOrderContext
		{
			public TradingStrategy Strategy;
			public OrderExecutor Executor;
			public ProtectiveOrder Order;
			public ResultCallback Callback;
			public CancelOrderContext ()
			{
			}
			/// <summary>
			/// An error reply is reported. Anything else, including a null result or message, waits
			/// until the order leaves the cache and then logs the cancel. The caller's callback
			/// runs last in both cases.
			/// </summary>
			internal void HandleCancelResponse (OrderResult parameter)
			{
				if (parameter != null && parameter.Message != null && !OrderExecutor.TryProcessResponse(parameter.Message, this.Strategy))
				{
					OrderExecutor.ReportStrategyError(this.Strategy, parameter.Message);
				}
				else
				{
					this.Executor.WaitUntilOrderRemoved(this.Order.PositionId);
					if (TradingStrategy.IsLogEnabled)
					{
						OrderExecutor.LogStrategyOrder(this.Order.OrderType, this.Order.Operation, this.Order.Amount, this.Order.TimeInForce, this.Order.Price, this.Order.StopLimit, this.Order.UpdatedAt.ToLocalTime(), this.Order.InstrumentInfo, (parameter == null) ? null : parameter.Message, Localization2.Translate("builder.Logs.Cancel OrderID"), this.Strategy, this.Order.ProductCategory);
					}
				}
				if (this.Callback != null)
				{
					this.Callback(parameter);
				}
			}
		}
		/// <summary>
		/// Records which request ProcessStopCondition sent, so that HandleStopResponse knows what
		/// to wait for; None means nothing was sent.
		/// </summary>
		internal enum StopOrderPhase
		{
			None,
			Place,
			Modify,
			Cancel
		}
		/// <summary>
		/// The values are the order type codes sent for each condition; ProcessStopCondition casts
		/// them to int for the message and for the default time in force.
		/// </summary>
		internal enum StopConditionKind
		{
			StopLoss = 10072,
			TakeProfit = 10071,
			TrailingStop = 10075
		}
		/// <summary>
		/// Holds the ShowErrorResponse delegate that CreateReverseOrderMessage creates on first use
		/// and then reuses.
		/// </summary>
		private static class CallbackCache
		{
			public static ResultCallback ErrorCallback;
		}
	}
}
