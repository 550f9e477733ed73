using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
    internal class BrokerAccountMessage : FieldSet
    {
        /// <summary>
        /// Message type 8; the buffer overload reads an incoming message.
        /// </summary>
        public BrokerAccountMessage() : base(8) { }
        public BrokerAccountMessage(BinaryBuffer buffer) : base(8, buffer) { }

        /// <summary>
        /// Gets broker identifier
        /// </summary>
        /// <returns>Broker identifier</returns>
        public int GetBrokerId()
        {
            return GetInt(Schema.BrokerId);
        }

        public void SetBrokerId(int brokerId)
        {
            SetValue(Schema.BrokerId, brokerId);
        }

        /// <summary>
        /// Gets account identifier
        /// </summary>
        /// <returns>Account identifier</returns>
        public int GetAccountId()
        {
            return GetInt(Schema.AccountId);
        }

        /// <summary>
        /// Account and broker ids are written through the generic setter and read back as int.
        /// </summary>
        public void SetAccountId(int accontId)
        {
            SetValue(Schema.AccountId, accontId);
        }
    }
}
