namespace TalnoNor.Messages
{
    // message 51
    internal class HeartbeatMessage : FieldModel.FieldSet
    {
        /// <summary>
        /// Carries no fields; only the message id 51 matters.
        /// </summary>
        public HeartbeatMessage() : base(51) { }
        public HeartbeatMessage(App.Messaging.BinaryBuffer buffer) : base(51, buffer) { }
    }
}
