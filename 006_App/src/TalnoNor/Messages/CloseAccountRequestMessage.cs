using App.Decoders;
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
    /// <summary>
    /// The request about the closing of the user's account (CloseAccountMessage): the status the user asks for in
    /// FieldStatus (the request created, or cancelled), none to ask only for the request's status. The server
    /// answers with the same message holding the request's status, or rejects it (49).
    /// </summary>
    internal class CloseAccountRequestMessage : TradeMessageBase
    {
        public CloseAccountRequestMessage() : this(new FieldSet())
        {
        }

        public CloseAccountRequestMessage(FieldSet fieldSet) : base(fieldSet)
        {
            Code = CloseAccountMessage;
        }

        public int? Status
        {
            get { return fields.HasField(fieldIds.FieldStatus) ? (int?)fields.GetInt(fieldIds.FieldStatus) : null; }
            set { if (value.HasValue) SetField(fieldIds.FieldStatus, value.Value); }
        }

        /// <summary>
        /// Sends the request and waits for the server's answer: the request's status, or the reject's text.
        /// </summary>
        internal static void Process(App.Trading.Gateway.ZaltalixGateway processor, global::Connections.AccountStateRequest message)
        {
            CloseAccountRequestMessage request = new CloseAccountRequestMessage { Status = message.RequestedStatus };
            processor.OrderCache.SendAndGetSingle<CloseAccountRequestMessage>(request, message);
            CloseAccountRequestMessage answer = message.SourceMessage as CloseAccountRequestMessage;
            if (answer != null)
            {
                message.Status = answer.Status;
            }
        }
    }

    internal class CloseAccountDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            return new com.TalnoNor.Trading.message.Message[] { new CloseAccountRequestMessage(fieldSet) };
        }
    }
}
