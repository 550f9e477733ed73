/*
 * Builds a code-94 message with no payload fields, stamps a request id on it and sends it through
 * the gateway passed in.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class CancelAllRequest : TradeMessageBase {
        public CancelAllRequest() : this(new FieldSet()) {
        }

        public CancelAllRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 94;
        }

        public static void SendCancelAll(App.Trading.Gateway.ZaltalixGateway processor) {
            var req = new CancelAllRequest();

            // The message's own request id is cast to int and written into the session's RequestId
            // field before the send.
            var seq = req.ReadRequestId();
            req.SetField(processor.Session.FieldIds.RequestId, (int)seq);

            processor.SendRequest(req);
        }
    }
}
