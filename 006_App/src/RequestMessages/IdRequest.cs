/*
 * Builds a request of code 0x65 that carries an id in the TradingSignalId field. DispatchById
 * copies the id from a ReferenceMessage into a new request and sends it through the processor.
 */
namespace RequestMessages
{
    using App.Messaging;
    using FieldModel;
    using Messages3;
    using TalnoNor.Messages;

    internal class IdRequest : TradeMessageBase
    {
        public IdRequest() : this(new FieldSet())
        {
        }

        public IdRequest(FieldSet fieldSet) : base(fieldSet)
        {
            this.Code = 0x65;
        }

        public void SetId(long id)
        {
            this.SetField(this.fieldIds.TradingSignalId, id);
        }

        public static void DispatchById(MessageProcessor2 processor, ReferenceMessage message)
        {
            long num = message.GetId();
            IdRequest request = new IdRequest();
            request.SetId(num);
            processor.SendRequest(request);
        }
    }
}
