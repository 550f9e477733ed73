/*
 * Code-98 message carrying a strategy id and a status byte. SendOrderStatusUpdate copies both from
 * an incoming message, stamps a request id and dispatches the request.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class OrderStatusUpdate : TradeMessageBase {
        public OrderStatusUpdate() : this(new FieldSet()) {
        }

        public OrderStatusUpdate(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 98;
        }

        public void SetStrategyId(long strategyId) {
            this.SetField((fieldIds.TradingSystemId), strategyId);
        }

        public void SetStatus(byte status) {
            this.SetField((fieldIds.TradingStrategySubscriptionStatus), status);
        }

        public static void SendOrderStatusUpdate(MessageProcessor2 processor, Messages3.__n2b80039d860645feeab87b07 message) {
            var req = new OrderStatusUpdate();
            req.SetStatus((byte)message.__nd7bbfe5211fb6fea3aac194d());
            req.SetStrategyId(message.__n719a50eb4c241c362b54429a());

            // The id from ReadRequestId is cast to int for the session's RequestId field.
            var seq = req.ReadRequestId();
            req.SetField(processor.Session.FieldIds.RequestId, (int)seq);

            var attr = new OrderMatcher();
            attr.ReferenceId = seq;

            // The request goes first to SendRequest and then to the order cache's
            // SendAndGetSingle, together with the source message. The expected reply type is given
            // as the generic argument.
            processor.SendRequest(req);
            processor.OrderCache.SendAndGetSingle<Messages2.__n9726bca449b9abfd5e19ba0e>(req, message);
        }
    }
}
