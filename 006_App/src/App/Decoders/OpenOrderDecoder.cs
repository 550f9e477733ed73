/*
 * Decodes one order update field set into an OpenOrderMessage. Depending on order status and
 * execution type, it also adds a cancel dialog message, an OrderDetailsMessage2 order state and
 * the report messages that Utils.BuildOrderReportMessages derives from the open order.
 * ConvertFields fills the open order first, because one CreateOrderState overload and the report
 * builder read it; the other overload reads the field set directly for cancels. The constructor
 * stores the parent as a ClientContext, which each decode asks for the Roundtrip value, and the
 * private constants pick the branch.
 */
using System.Collections.Generic;

using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

using FieldModel;

using TalnoNor.Messages;

using LorbeVik.Cache.Orders;

namespace App.Decoders
{

    internal class OpenOrderDecoder: IMessageConverter
    {

        /// <summary>
        /// Order status values compared against the decoded status: Cancelled and Rejected take the
        /// cancel branch, and Filled and PartiallyFilled change how the order state's price and
        /// quantity are chosen.
        /// </summary>
        private const LorbeVik.Cache.Orders.OrderStatus StatusNew = (LorbeVik.Cache.Orders.OrderStatus)10;
        private const LorbeVik.Cache.Orders.OrderStatus StatusReplaced = (LorbeVik.Cache.Orders.OrderStatus)11;
        private const LorbeVik.Cache.Orders.OrderStatus StatusPartiallyFilled = (LorbeVik.Cache.Orders.OrderStatus)30;
        private const LorbeVik.Cache.Orders.OrderStatus StatusFilled = (LorbeVik.Cache.Orders.OrderStatus)31;
        private const LorbeVik.Cache.Orders.OrderStatus StatusCancelled = (LorbeVik.Cache.Orders.OrderStatus)40;
        private const LorbeVik.Cache.Orders.OrderStatus StatusRejected = (LorbeVik.Cache.Orders.OrderStatus)41;
        private const LorbeVik.Cache.Orders.OrderStatus StatusActivated = (LorbeVik.Cache.Orders.OrderStatus)50;
        private const LorbeVik.Cache.Orders.OrderStatus StatusPendingCancel = (LorbeVik.Cache.Orders.OrderStatus)60;
        private const LorbeVik.Cache.Orders.OrderStatus StatusPendingReplace = (LorbeVik.Cache.Orders.OrderStatus)70;

        /// <summary>
        /// Execution types that, when present, suppress the order state; CancelRemainder is not
        /// among them and instead triggers the executed-amount check in CreateOrderState.
        /// </summary>
        private const LorbeVik.Cache.Orders.OrderExecutionType ExecutionNew = (LorbeVik.Cache.Orders.OrderExecutionType)1;
        private const LorbeVik.Cache.Orders.OrderExecutionType ExecutionReplace = (LorbeVik.Cache.Orders.OrderExecutionType)2;
        private const LorbeVik.Cache.Orders.OrderExecutionType ExecutionCancel = (LorbeVik.Cache.Orders.OrderExecutionType)3;
        private const LorbeVik.Cache.Orders.OrderExecutionType ExecutionReject = (LorbeVik.Cache.Orders.OrderExecutionType)4;
        private const LorbeVik.Cache.Orders.OrderExecutionType ExecutionCancelRemainder = (LorbeVik.Cache.Orders.OrderExecutionType)40;
        private const LorbeVik.Cache.Orders.OrderExecutionType ExecutionRestated = (LorbeVik.Cache.Orders.OrderExecutionType)80;

        /// <summary>
        /// A trigger-price byte equal to this leaves the matching trigger property unassigned, the
        /// same as an absent field.
        /// </summary>
        private const byte TriggerPriceUndefined = 255;

        /// <summary>
        /// Set only by the constructor and read in ConvertFields for the Roundtrip value.
        /// </summary>
        private ClientContext clientContext;

        /// <summary>
        /// The explicit cast throws InvalidCastException when the given route directory is not a
        /// ClientContext, so construction fails before any decode.
        /// </summary>
        internal OpenOrderDecoder(Gateway.IRouteDirectory parentDecoder)
        {
            clientContext = (ClientContext)parentDecoder;
        }

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			// Builds the open order first, then picks the output. Cancelled or Rejected status
			// returns a cancel dialog, an optional order state and reports, without the open order
			// itself. Otherwise the open order comes first, followed by an order state when the
			// execution type or status calls for one, and by reports unless the status is missing
			// and no order state was made.
			ProtocolFields fieldName = ProtocolFields.Instance;
			OpenOrderMessage openOrderMessage = new OpenOrderMessage();
			// OrderStatus stays null without this field, which leads to the single-message return
			// when no order state is produced.
			if (fieldSet.HasField(fieldName.OrderStatus))
			{
				openOrderMessage.OrderStatus = (LorbeVik.Cache.Orders.OrderStatus)fieldSet.GetInt(fieldName.OrderStatus);
			}
			LorbeVik.Cache.Orders.OrderStatus? status = openOrderMessage.OrderStatus;
			// The order type byte is kept because the cancel dialog converts it again.
			byte value = fieldSet.GetByte(fieldName.OrderType);
			openOrderMessage.OrderWasManual = fieldSet.GetNullableBool(fieldName.OrderIsWasManual);
			openOrderMessage.OrderNumber = fieldSet.GetLong(fieldName.OrderId).ToString();
			openOrderMessage.ClientOrderId = fieldSet.GetStringOrNull(fieldName.ClientOrderId);
			openOrderMessage.OrderType = OrderEntryMessage.ToOrderTypeCode(value);
			openOrderMessage.BuySell = OrderEntryMessage.ToSideCode(fieldSet.GetByte(fieldName.OperationType));
			openOrderMessage.Quantity = fieldSet.GetDouble(fieldName.Amount);
			openOrderMessage.DisClosedQuantity = fieldSet.GetDouble(fieldName.DisclosedQuantity);
			openOrderMessage.SharesFilled = fieldSet.GetDouble(fieldName.FilledAmount);
			openOrderMessage.LastAmount = fieldSet.GetNullableDouble(fieldName.LastAmount);
			// PositionId is never null: a missing field gives "-1", otherwise the long as text,
			// for example 5021 gives "5021".
			string positionId;
			if (!fieldSet.HasField(fieldName.PositionId))
			{
				positionId = "-1";
			}
			else
			{
				positionId = fieldSet.GetLong(fieldName.PositionId).ToString();
			}
			openOrderMessage.PositionId = positionId;
			if (fieldSet.HasField(fieldName.ExecutionType))
			{
				openOrderMessage.ExecutionType = (LorbeVik.Cache.Orders.OrderExecutionType)fieldSet.GetByte(fieldName.ExecutionType);
			}
			// BoundToOrderId follows the same rule: no value gives "-1", and a value such as 77
			// gives "77"; the cancel dialog copies this string.
			long? value9 = fieldSet.GetNullableLong(fieldName.BoundToOrderId);
			string text;
			if (!((value9).HasValue))
			{
				text = null;
			}
			else
			{
				text = (value9 ?? 0).ToString();
			}
			if (text == null)
			{
				text = "-1";
			}
			openOrderMessage.BoundToOrderId = text;
			openOrderMessage.Account = fieldSet.GetInt(fieldName.AccountId).ToString();
			openOrderMessage.EverageFilledPrice = fieldSet.GetDouble(fieldName.AverageFilledPrice);
			openOrderMessage.RouteID = fieldSet.GetInt(fieldName.RouteId);
			// Active is settled in three steps whose order matters: ActiveFlag equal to 1, else
			// FieldIsActive when present, and finally forced false when IsOpen is present and
			// false. For example, ActiveFlag 0, FieldIsActive true and IsOpen false give Active
			// false, while RealActive mirrors only ActiveFlag.
			openOrderMessage.Active = (fieldSet.GetByte(fieldName.ActiveFlag) == 1);
			if (!openOrderMessage.Active && fieldSet.HasField(fieldName.FieldIsActive))
			{
				openOrderMessage.Active = fieldSet.GetBool(fieldName.FieldIsActive);
			}
			openOrderMessage.RealActive = (fieldSet.GetByte(fieldName.ActiveFlag) == 1);
			openOrderMessage.IsOpen = fieldSet.GetBool(fieldName.IsOpen);
			if (fieldSet.HasField(fieldName.IsOpen) && !fieldSet.GetBool(fieldName.IsOpen))
			{
				openOrderMessage.Active = false;
			}
			openOrderMessage.IsActivated = fieldSet.GetNullableBool(fieldName.FieldIsActivated);
			openOrderMessage.Comment = fieldSet.GetString(fieldName.Comment);
			openOrderMessage.ClientPanelId = (global::Charting.ActiveTradeManager.PlacedFrom)fieldSet.GetByte(fieldName.ClientPanelId);
			openOrderMessage.TrStopOffset = fieldSet.GetDouble(fieldName.TrOffset);
			openOrderMessage.Price = fieldSet.GetDouble(fieldName.Price);
			openOrderMessage.LastPrice = fieldSet.GetNullableDouble(fieldName.LastPrice);
			openOrderMessage.AverageFilledPrice = fieldSet.GetDouble(fieldName.AverageFilledPrice);
			openOrderMessage.OrderGroupId = fieldSet.GetLong(fieldName.OrderGroupId);
			openOrderMessage.MasterID = fieldSet.GetLong(fieldName.MasterId).ToString();
			openOrderMessage.StopLimit = fieldSet.GetDouble(fieldName.StopPrice);
			openOrderMessage.OrderCreatedByUser = fieldSet.GetString(fieldName.Login);
			openOrderMessage.UTCDateTime = fieldSet.GetDateTime(fieldName.CreatedAt);
			openOrderMessage.RemoteID = fieldSet.GetString(fieldName.OrderRefId);
			openOrderMessage.TimeInForce = OrderEntryMessage.ToValidityCode(fieldSet.GetByte(fieldName.Validity));
			openOrderMessage.ExpireTime = fieldSet.GetDateTime(fieldName.ExpireAt);
			openOrderMessage.LastUpdateTime = fieldSet.GetDateTime(fieldName.Timestamp);
			openOrderMessage.InitMargin = fieldSet.GetDouble(fieldName.InitMarginSize);
			openOrderMessage.TradableId = fieldSet.GetLong(fieldName.TradableInstrumentId).ToString();
			openOrderMessage.Replaceable = true;
			openOrderMessage.AutoTradeOrder = fieldSet.GetBool(fieldName.IsAutotradeOrder);
			// Fields assigned after this call are not yet set when the client context computes
			// Roundtrip from this message.
			openOrderMessage.Roundtrip = clientContext.GetOrderNumber(openOrderMessage);
			openOrderMessage.ExternalId = fieldSet.GetString(fieldName.ExternalOrderId);
			openOrderMessage.ExternalStatus = fieldSet.GetNullableInt(fieldName.ExternalOrderStatus);
			// Missing take-profit and stop-loss prices become NaN rather than 0, so a zero price
			// stays distinct from no price; test with double.IsNaN, since NaN never equals itself.
			openOrderMessage.TakeProfitPriceValue = (fieldSet.HasField(fieldName.TpPrice) ? fieldSet.GetDouble(fieldName.TpPrice) : double.NaN);
			openOrderMessage.StopLossPriceValue = (fieldSet.HasField(fieldName.SlPrice) ? fieldSet.GetDouble(fieldName.SlPrice) : double.NaN);
			openOrderMessage.StopLossLimitPriceValue = (fieldSet.HasField(fieldName.SlLimitPrice) ? fieldSet.GetDouble(fieldName.SlLimitPrice) : double.NaN);
			openOrderMessage.TakeProfitPriceType = (App.Alerts.OffsetType)fieldSet.GetByte(fieldName.TpPriceType);
			openOrderMessage.StopLossPriceType = (App.Alerts.OffsetType)fieldSet.GetByte(fieldName.SlPriceType);
			// Each trigger byte is read as nullable; when it is absent or equals
			// TriggerPriceUndefined, the matching property is not assigned.
			byte? value14 = fieldSet.GetValueAs<byte?>(fieldName.FieldSlTpTriggerPrice);
			if (value14.HasValue && value14.Value != TriggerPriceUndefined)
			{
				openOrderMessage.SLTPTriggerPrice = (com.TalnoNor.Trading.commons.TriggerPrice)value14.Value;
			}
			byte? value15 = fieldSet.GetValueAs<byte?>(fieldName.FieldTpTriggerPrice);
			if (value15.HasValue && value15.Value != TriggerPriceUndefined)
			{
				openOrderMessage.TPTriggerPrice = (com.TalnoNor.Trading.commons.TriggerPrice)value15.Value;
			}
			byte? value16 = fieldSet.GetValueAs<byte?>(fieldName.FieldSlTriggerPrice);
			if (value16.HasValue && value16.Value != TriggerPriceUndefined)
			{
				openOrderMessage.SLTriggerPrice = (com.TalnoNor.Trading.commons.TriggerPrice)value16.Value;
			}
			openOrderMessage.ProductType = (com.TalnoNor.Trading.cache.ProductType)fieldSet.GetByte(fieldName.ProductType);
			openOrderMessage.TradingSignalId = fieldSet.GetLong(fieldName.TradingSignalId);
			openOrderMessage.ExecutionVenue = fieldSet.GetStringOrNull(fieldName.FieldExecutionVenue);
			// Holds the optional order state; it stays null unless a branch below creates one.
			App.Alerts.OrderDetailsMessage2 orderStateMessage = null;
			// Cancelled and Rejected orders leave through this branch and never reach the
			// execution-type checks; the dialog uses CODE_CANCEL_ORDER, sets Price and DialogId to
			// -1 and takes the Timestamp field as cancel time.
			if (status == StatusCancelled || status == StatusRejected)
			{
				OrderDialogMessage orderDialogMessage4 = new OrderDialogMessage();
				orderDialogMessage4.Code = Message.CODE_CANCEL_ORDER;
				orderDialogMessage4.OrderId = fieldSet.GetLong(fieldName.OrderId).ToString();
				orderDialogMessage4.CancelTime = fieldSet.GetDateTime(fieldName.Timestamp);
				orderDialogMessage4.BoundToOrderId = openOrderMessage.BoundToOrderId;
				orderDialogMessage4.Comment = fieldSet.GetString(fieldName.Comment);
				orderDialogMessage4.OrderType = OrderEntryMessage.ToOrderTypeCode(value);
				orderDialogMessage4.Account = fieldSet.GetInt(fieldName.AccountId).ToString();
				orderDialogMessage4.Price = (-1.0);
				orderDialogMessage4.DialogId = -1;
				orderDialogMessage4.ProductType = (com.TalnoNor.Trading.cache.ProductType)fieldSet.GetByte(fieldName.ProductType);
				// A cancelled order's state is built from the raw field set before the IsOpen
				// test, so it is emitted either way; a rejected order gets a state only when
				// IsOpen is absent or true.
				if (status == StatusCancelled)
				{
					orderStateMessage = CreateOrderState(orderDialogMessage4, fieldSet);
				}
				List<Message> list = new List<Message>();
				// With IsOpen present and false, the list is the dialog, then the cancelled state
				// if any, then reports; a rejected, closed order therefore yields only the dialog
				// and reports.
				if (fieldSet.HasField(fieldName.IsOpen) && !fieldSet.GetBool(fieldName.IsOpen))
				{
					list.Add(orderDialogMessage4);
					if (orderStateMessage != null)
					{
						list.Add(orderStateMessage);
					}
					list.AddRange(Utils.BuildOrderReportMessages(openOrderMessage));
					return list.ToArray();
				}
				list.Add(orderDialogMessage4);
				// Built from the decoded open order, not from the field set as in the cancelled
				// case.
				if (status == StatusRejected)
				{
					orderStateMessage = CreateOrderState(openOrderMessage);
				}
				if (orderStateMessage != null)
				{
					list.Add(orderStateMessage);
				}
				list.AddRange(Utils.BuildOrderReportMessages(openOrderMessage));
				return list.ToArray();
			}
			// When an execution type is present, it alone decides: only types outside New,
			// Replace, Cancel, Reject and Restated, such as CancelRemainder, produce an order
			// state, whatever the status. The status list applies only without an execution type.
			if (openOrderMessage.ExecutionType.HasValue)
			{
				LorbeVik.Cache.Orders.OrderExecutionType executionType = openOrderMessage.ExecutionType.Value;
				if (executionType != ExecutionNew && executionType != ExecutionReplace && executionType != ExecutionCancel && executionType != ExecutionReject && executionType != ExecutionRestated)
				{
					orderStateMessage = CreateOrderState(openOrderMessage);
				}
			}
			else if (status == StatusNew || status == StatusPartiallyFilled || status == StatusFilled || status == StatusReplaced || status == StatusActivated || status == StatusPendingCancel || status == StatusPendingReplace)
			{
				orderStateMessage = CreateOrderState(openOrderMessage);
			}
			// Output order is open order, order state, then reports.
			if (orderStateMessage != null)
			{
				List<Message> messages = new List<Message>
				{
					openOrderMessage,
					orderStateMessage
				};
				messages.AddRange(Utils.BuildOrderReportMessages(openOrderMessage));
				return messages.ToArray();
			}
			// With no status and no order state, only the open order is returned, without reports.
			if (!status.HasValue)
			{
				return new Message[]
				{
					openOrderMessage
				};
			}
			// Reached with a status but no order state: the open order followed by reports.
			List<Message> result = new List<Message>
			{
				openOrderMessage
			};
			result.AddRange(Utils.BuildOrderReportMessages(openOrderMessage));
			return result.ToArray();
		}

		/// <summary>
		/// Copies the decoded open order into an order state, adjusting status, price and quantity
		/// for fills.
		/// </summary>
		private App.Alerts.OrderDetailsMessage2 CreateOrderState(OpenOrderMessage message)
		{
			App.Alerts.OrderDetailsMessage2 orderState = new App.Alerts.OrderDetailsMessage2();
			orderState.Account = message.Account;
			orderState.Symbol = message.TradableId;
			orderState.RouteId = message.RouteID;
			orderState.ExpireTime = message.ExpireTime;
			bool isExecuted = false;
			double lastExecAmount = 0.0;
			if (message.OrderStatus.HasValue)
			{
				LorbeVik.Cache.Orders.OrderStatus? status = message.OrderStatus;
				// A Filled or PartiallyFilled update with execution type CancelRemainder is
				// checked against the cached order: the remaining amount is LastAmount, or
				// Quantity without it, and the executed part is the cached amount minus that
				// remainder. For example, a cached amount of 100 and LastAmount 40 give 60, so the
				// state becomes Cancelled with Quantity 60; no cached order or a zero difference
				// keeps the received status.
				if ((status == StatusFilled || status == StatusPartiallyFilled) && message.ExecutionType == ExecutionCancelRemainder)
				{
					double remainingAmount = message.LastAmount.HasValue ? message.LastAmount.Value : message.Quantity;
					OrderTypes.ProtectiveOrder order = global::Charting.UserSession.Current.DCache.OpenOrdersCache.FindOrder(message.OrderNumber.ToString());
					if (order != null)
					{
						lastExecAmount = order.Amount - remainingAmount;
					}
					if (lastExecAmount != 0.0)
					{
						isExecuted = true;
					}
				}
				if (isExecuted)
				{
					orderState.Status = StatusCancelled;
				}
				else
				{
					orderState.Status = message.OrderStatus.Value;
				}
			}
			orderState.CreatedTime = message.UTCDateTime;
			orderState.BuySell = message.BuySell;
			orderState.OrderNumber = message.OrderNumber;
			orderState.OrderType = message.OrderType;
			orderState.IsActive = message.Active;
			orderState.OcoGroupId = message.BoundToOrderId;
			// These checks read the possibly overridden orderState.Status, so a state turned into
			// Cancelled uses Price rather than LastPrice.
			if ((orderState.Status == StatusFilled || orderState.Status == StatusPartiallyFilled) && message.LastPrice.HasValue)
			{
				orderState.Price = message.LastPrice.Value;
			}
			else
			{
				orderState.Price = message.Price;
			}
			if ((orderState.Status == StatusFilled || orderState.Status == StatusPartiallyFilled) && message.LastAmount.HasValue)
			{
				orderState.Quantity = message.LastAmount.Value;
			}
			else if (isExecuted)
			{
				orderState.Quantity = lastExecAmount;
			}
			else
			{
				orderState.Quantity = message.Quantity;
			}
			orderState.SharesFilled = message.DisClosedQuantity;
			orderState.RouteId = message.RouteID;
			orderState.RemoteId = message.RemoteID;
			orderState.StopLimit = message.StopLimit;
			orderState.TimeInForce = message.TimeInForce;
			orderState.Comment = message.OrderCreatedByUser;
			orderState.LastUpdateTime = message.LastUpdateTime;
			orderState.SharesFilled = message.DisClosedQuantity;
			orderState.ExecutionType = message.ExecutionType;
			orderState.Product = message.ProductType;
			orderState.Token = message.ExternalId;
			orderState.PositionId = message.PositionId;
			// Replaceable only when OrderGroupId exceeds 1: a value of 1 gives false, and 2 gives
			// true.
			orderState.Replaceable = message.OrderGroupId > 1L;
			orderState.Exchange = message.ExecutionVenue;
			return orderState;
		}

		/// <summary>
		/// Builds the cancelled order's state mostly from the raw field set. Account, order number,
		/// order type, OCO group, product and last update time come from the cancel dialog, whose
		/// cancel time is the Timestamp field.
		/// </summary>
		private App.Alerts.OrderDetailsMessage2 CreateOrderState(OrderDialogMessage cancelMessage, FieldSet fieldSet)
		{
			ProtocolFields fieldName = ProtocolFields.Instance;
			App.Alerts.OrderDetailsMessage2 orderState = new App.Alerts.OrderDetailsMessage2();
			orderState.Account = cancelMessage.Account;
			orderState.Symbol = fieldSet.GetLong(fieldName.TradableInstrumentId).ToString();
			orderState.Status = (LorbeVik.Cache.Orders.OrderStatus)fieldSet.GetInt(fieldName.OrderStatus);
			if (fieldSet.HasField(fieldName.ExecutionType))
			{
				orderState.ExecutionType = (LorbeVik.Cache.Orders.OrderExecutionType)fieldSet.GetByte(fieldName.ExecutionType);
			}
			orderState.CreatedTime = fieldSet.GetDateTime(fieldName.CreatedAt);
			orderState.BuySell = OrderEntryMessage.ToSideCode(fieldSet.GetByte(fieldName.OperationType));
			orderState.OrderNumber = cancelMessage.OrderId;
			orderState.OrderType = cancelMessage.OrderType;
			// Unlike the open order's Active, IsActive here uses IsOpen whenever it is present and
			// falls back to ActiveFlag equal to 1 only without it.
			if (fieldSet.HasField(fieldName.IsOpen))
			{
				orderState.IsActive = fieldSet.GetBool(fieldName.IsOpen);
			}
			else
			{
				orderState.IsActive = fieldSet.GetByte(fieldName.ActiveFlag) == 1;
			}
			orderState.OcoGroupId = cancelMessage.BoundToOrderId;
			orderState.Price = fieldSet.GetDouble(fieldName.Price);
			orderState.Quantity = fieldSet.GetDouble(fieldName.Amount);
			orderState.SharesFilled = fieldSet.GetDouble(fieldName.DisclosedQuantity);
			orderState.RouteId = fieldSet.GetInt(fieldName.RouteId);
			orderState.RemoteId = fieldSet.GetString(fieldName.OrderRefId);
			orderState.StopLimit = fieldSet.GetDouble(fieldName.StopPrice);
			orderState.TimeInForce = OrderEntryMessage.ToValidityCode(fieldSet.GetByte(fieldName.Validity));
			orderState.Comment = fieldSet.GetString(fieldName.Login);
			orderState.LastUpdateTime = cancelMessage.CancelTime;
			orderState.Product = cancelMessage.ProductType;
			return orderState;
		}
	
    }
}
