using System;
using App.Messages;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using TalnoNor.Messages;
using OrderTracker = App.Messaging.MessageCaches;
using RequestWrapper = App.Messaging.OrderMatcher;

namespace App.Trading.Gateway
{
    /// <summary>
    /// Sends the terminal's order requests to the server and returns its first answer: the new
    /// order (73), the modification (47) and the cancel (46) of an order, the close of a position
    /// (an opposite market order bound to it) and its rollback (65). The terminal's order messages
    /// carry the order as its order executor fills them: the side in DisplayQuantity, the amount
    /// in Price, the order type in Priority, the price in StopPrice, the stop price in LimitPrice,
    /// the order or position id in Comment and the expiry in ValidFrom.
    /// </summary>
    internal class OrderManager
    {
        /// <summary>
        /// How long a request waits for the server's answer, in milliseconds.
        /// </summary>
        private const int AnswerTimeout = 10000;

        private const int BuySide = 10000;

        private const int SellSide = 10001;

        private const int MarketOrderType = 10031;

        private readonly ZaltalixGateway gateway;

        private readonly OrderTracker orderCache;

        public OrderManager(ZaltalixGateway gateway, OrderTracker orderCache)
        {
            this.gateway = gateway;
            this.orderCache = orderCache;
        }

        public OrderResult PlaceOrder(OrderRequestMessage message)
        {
            OnBehalfRequest request = new OnBehalfRequest();
            FillOrder(request, message);
            // A reverse (the executor's reverse request: the position's side and amount, the opposite side in
            // ReverseSide) is a market order of the opposite side for twice the amount: it closes the position
            // and opens its opposite.
            bool reverse = message.Side == global::Charting.ActiveTradeManager.OrderRequestKind.Reverse;
            request.SetSide(reverse ? message.ReverseSide.GetValueOrDefault() : message.DisplayQuantity.GetValueOrDefault());
            request.SetOrderType(message.Priority.GetValueOrDefault());
            request.SetAmount(message.Price.GetValueOrDefault() * (reverse ? 2 : 1));
            request.SetPrice(message.StopPrice.GetValueOrDefault());
            request.SetStopPrice(message.LimitPrice.GetValueOrDefault());
            request.SetValidity(message.TimeInForce.GetValueOrDefault());
            if (message.ValidFrom.HasValue)
            {
                request.SetExpireTime(message.ValidFrom.Value);
            }
            if (!string.IsNullOrEmpty(message.ExchangeOrderId))
            {
                request.SetComment(message.ExchangeOrderId);
            }
            // An order is bound to the order it closes (Notes); a reverse to the position it turns over (Category).
            string boundId = reverse ? message.Category : message.Notes;
            long boundTo;
            if (!string.IsNullOrEmpty(boundId) && long.TryParse(boundId, out boundTo) && boundTo > 0)
            {
                request.SetBoundToOrderId(boundTo);
            }
            request.SetByStrategy(message.IsConfirmed.GetValueOrDefault());
            SetProtection(request, message.ExecutionStyle);
            return Send(request, message, message.ClientOrderId);
        }

        /// <summary>
        /// The stop loss (with its limit) and take profit an order carries (ExecutionStyle: StopPrice,
        /// LimitPrice, TrailingPrice), with their kinds.
        /// </summary>
        private static void SetProtection(TradeMessageBase request, HistoryRequests2.OrderTriggerState slTp)
        {
            FieldModel.ProtocolFields fields = FieldModel.ProtocolFields.Instance;
            if (slTp != null && !slTp.IsStopPriceUnset)
            {
                request.SetField(fields.SlPrice, slTp.StopPrice);
                request.SetField(fields.SlPriceType, (byte)slTp.StopTriggerType);
                if (!slTp.IsLimitPriceUnset)
                    request.SetField(fields.SlLimitPrice, slTp.LimitPrice);
            }
            if (slTp != null && !slTp.IsTrailingPriceUnset)
            {
                request.SetField(fields.TpPrice, slTp.TrailingPrice);
                request.SetField(fields.TpPriceType, (byte)slTp.LimitTriggerType);
            }
        }

        public OrderResult ReplaceOrder(ModifyOrderMessage message)
        {
            OrderRequest2 request = new OrderRequest2();
            long orderId;
            if (!long.TryParse(message.Comment, out orderId))
            {
                return new OrderResult("Order " + message.Comment + " is not known", message, false);
            }
            request.SetOrderId(orderId);
            request.SetAccountId(AccountId(message.Account));
            request.SetSide(message.DisplayQuantity.GetValueOrDefault());
            request.SetOrderType(message.Priority.GetValueOrDefault());
            request.SetAmount(message.Price.GetValueOrDefault());
            request.SetLimitPrice(message.StopPrice.GetValueOrDefault());
            request.SetStopPrice(message.LimitPrice.GetValueOrDefault());
            request.SetValidity(message.TimeInForce.GetValueOrDefault());
            if (message.ValidFrom.HasValue && message.ValidFrom.Value != DateTime.MinValue)
            {
                request.SetExpireTime(message.ValidFrom.Value);
            }
            SetProtection(request, message.ExecutionStyle);
            // The order it is bound to (an OCO link; -1 none), which the executor hands on with each modification.
            long boundTo;
            if (long.TryParse(message.Notes, out boundTo))
            {
                request.SetField(FieldModel.ProtocolFields.Instance.BoundToOrderId, boundTo);
            }
            return Send(request, message, null);
        }

        /// <summary>
        /// The cancel of an order, or of each order of the list the message is sent for (GroupedOrders, which
        /// the order executor hands over in its first message): the result is the first failure, else the
        /// last answer.
        /// </summary>
        public OrderResult CancelOrder(GroupedOrderMessage message)
        {
            if (message.GroupedOrders == null || message.GroupedOrders.Count < 2)
                return CancelOne(message);
            OrderResult result = null;
            foreach (GroupedOrderMessage order in message.GroupedOrders)
            {
                OrderResult answer = CancelOne(order);
                if (result == null || result.Success)
                    result = answer;
            }
            return result;
        }

        private OrderResult CancelOne(GroupedOrderMessage message)
        {
            OrderReference request = new OrderReference();
            long orderId;
            if (!long.TryParse(message.Comment, out orderId))
            {
                return new OrderResult("Order " + message.Comment + " is not known", message, false);
            }
            request.SetOrderId(orderId);
            request.SetAccountId(AccountId(message.Account));
            return Send(request, message, null);
        }

        /// <summary>
        /// A market order of the opposite side for the position's amount, bound to the position.
        /// </summary>
        public OrderResult ClosePosition(OrderDetailsMessage message)
        {
            OnBehalfRequest request = new OnBehalfRequest();
            FillOrder(request, message);
            request.SetSide(message.DisplayQuantity.GetValueOrDefault() == BuySide ? SellSide : BuySide);
            request.SetOrderType(MarketOrderType);
            request.SetAmount(message.Price.GetValueOrDefault());
            request.SetPrice(message.StopPrice.GetValueOrDefault());
            request.SetValidity(message.TimeInForce.GetValueOrDefault());
            long positionId;
            if (long.TryParse(message.Comment, out positionId))
            {
                request.SetBoundToOrderId(positionId);
            }
            return Send(request, message, null);
        }

        /// <summary>
        /// The exercise of an option position, or the cancel of its exercise (478): the position, its account and
        /// the request's status.
        /// </summary>
        public OrderResult ExercisePosition(global::Connections.PositionStatusMessage message)
        {
            PositionExerciseRequest request = new PositionExerciseRequest();
            request.SetAccountId(AccountId(message.Account));
            request.SetPositionId(message.PositionId);
            request.SetExerciseStatus((byte)message.Status);
            return Send(request, null, null);
        }

        /// <summary>
        /// The rollback of a position (65): the position, its account and its instrument.
        /// </summary>
        public OrderResult RollbackPosition(DefaultSideOrderMessage message)
        {
            UserInfoRequest request = new UserInfoRequest();
            int positionId;
            if (!int.TryParse(message.Comment, out positionId))
            {
                return new OrderResult("Position " + message.Comment + " is not known", message, false);
            }
            request.SetUserId(positionId);
            request.SetId(AccountId(message.Account));
            int instrumentId;
            if (message.Instrument != null && int.TryParse(message.Instrument.InstrumentId, out instrumentId))
            {
                request.SetInstrumentId(instrumentId);
            }
            return Send(request, message, null);
        }

        /// <summary>
        /// The account and the instrument of a new order: its client order id, account, tradable
        /// instrument, route and product type.
        /// </summary>
        private static void FillOrder(OnBehalfRequest request, OrderMessageBase message)
        {
            if (!string.IsNullOrEmpty(message.ClientOrderId))
            {
                request.SetClientOrderId(message.ClientOrderId);
            }
            request.SetAccountId(AccountId(message.Account));
            if (message.Instrument != null)
            {
                request.SetTradableId(message.Instrument.TradableId);
                request.SetRouteId(message.Instrument.RouteId);
                int instrumentId;
                if (int.TryParse(message.Instrument.InstrumentId, out instrumentId))
                {
                    request.SetInstrumentId(instrumentId);
                }
            }
            if (message.ProductType.HasValue)
            {
                request.SetProductType((byte)message.ProductType.Value);
            }
        }

        private static int AccountId(Account account)
        {
            int id;
            return account != null && int.TryParse(account.AccountId, out id) ? id : 0;
        }

        /// <summary>
        /// Sends the request and waits for the first answer to it (the server echoes the request's
        /// sequence id): an order report is a success, with the order's number; a reject, an order
        /// the server refused, or no answer in time is a failure with the server's text.
        /// </summary>
        private OrderResult Send(TradeMessageBase request, OrderMessageBase message, string clientOrderId)
        {
            OrderResult result = new OrderResult(message);
            if (!this.gateway.Connected)
            {
                result.SetFailure("Not connected");
                return result;
            }

            RequestWrapper wrapper = new RequestWrapper();
            wrapper.ReferenceId = request.ReadRequestId();
            // The wrapper matches by the sequence id alone: a client order id (the account's id, for the executor's
            // orders) is shared by other orders, whose reports would answer this request with their numbers.
            if (!string.IsNullOrEmpty(clientOrderId))
            {
                result.SetClientOrderId(clientOrderId);
            }
            // Registered before the send, so an answer that comes at once still finds it.
            this.orderCache.Register(wrapper);
            this.gateway.HandlePendingResponse(request, wrapper);
            this.orderCache.WaitForResponse(wrapper, AnswerTimeout);

            Message answer = wrapper.ResultMessage;
            BusinessReject reject = answer as BusinessReject;
            OpenOrderMessage order = answer as OpenOrderMessage;
            if (reject != null)
            {
                result.SetFailure(reject.GetComment());
            }
            else if (order != null && order.OrderStatus == LorbeVik.Cache.Orders.OrderStatus.STATUS_REFUSED)
            {
                result.SetFailure(string.IsNullOrEmpty(wrapper.ResultText) ? "Order refused" : wrapper.ResultText);
            }
            else if (order != null)
            {
                result.SetSuccess(order.OrderNumber);
            }
            else if (answer != null)
            {
                result.SetSuccess(string.Empty);
            }
            else
            {
                result.SetFailure("Timeout");
            }
            return result;
        }
    }
}
