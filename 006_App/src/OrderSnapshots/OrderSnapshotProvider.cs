namespace OrderSnapshots
{
    using App.Decoders;
    using FieldModel;

    internal class OrderSnapshotProvider : IMessageConverter
    {
        /// <summary>
        /// Always yields exactly one message, carrying only the id of the signal seen, read from
        /// the TradingSignalId field.
        /// </summary>
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            global::Messages.SubscriptionMessage message = new global::Messages.SubscriptionMessage();
            message.StrategyId = fieldSet.GetLong(fields.TradingSignalId);
            return new com.TalnoNor.Trading.message.Message[] { message };
        }
    }
}
