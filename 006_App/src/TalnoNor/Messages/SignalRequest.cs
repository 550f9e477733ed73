/*
 * Code-95 message that carries one signal id. SendSignal copies that id from an incoming message,
 * stamps a request id and sends the request through the processor.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class SignalRequest : TradeMessageBase {
        public SignalRequest() : this(new FieldSet()) {
        }

        public SignalRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 95;
        }

        public void SetSignalId(long signalId) {
            this.SetField((fieldIds.TradingSignalId), signalId);
        }

        public static void SendSignal(MessageProcessor2 processor, Messages3.__n00ed9f9b3e08e736a40a8da9 message) {
            var req = new SignalRequest();
            req.SetSignalId(message.__n666a3cdc994ebe0c44ed3e77());

            // The id from ReadRequestId is cast to int for the session's RequestId field before
            // SendRequest is called.
            var seq = req.ReadRequestId();
            req.SetField(processor.Session.FieldIds.RequestId, (int)seq);
            processor.SendRequest(req);
        }
    }
}
