namespace OrderSnapshots
{
    using App.Decoders;
    using FieldModel;

    internal class OrderSnapshotProvider : IMessageConverter
    {
        /// <summary>
        /// Always yields exactly one message, carrying only the order number read from the
        /// TradingSignalId field.
        /// </summary>
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            FXPSE.Commands.OrderSummaryDetailsMessage message = new FXPSE.Commands.OrderSummaryDetailsMessage();
            message.orderNumber = fieldSet.GetLong(fields.TradingSignalId);
            return new com.TalnoNor.Trading.message.Message[] { message };
        }
    }
}
