namespace TalnoNor.Messages
{
    // message 9
    internal class BrokerAccountInfo : FieldModel.FieldSet
    {
        public BrokerAccountInfo() : base(9) { }
        public BrokerAccountInfo(App.Messaging.BinaryBuffer buffer) : base(9, buffer) { }
        /// <summary>
        /// Getters and setters share the BrokerId and AccountId fields, so a value set here reads
        /// back unchanged.
        /// </summary>
        public int GetBrokerId() { return GetInt(Schema.BrokerId); }
        public void SetBrokerId(int brokerId) { SetValue(Schema.BrokerId, brokerId); }
        public int GetAccountId() { return GetInt(Schema.AccountId); }
        public void SetAccountId(int accontId) { SetValue(Schema.AccountId, accontId); }
    }
}
