using App.Messaging;
using FieldModel;
using System;

namespace TalnoNor.Messages
{
    /// <summary>
    /// Message type 86; the buffer constructor reads the fields from received data.
    /// </summary>
    internal class TimestampedMessage : FieldSet
    {
        public double Amount
        {
            get { return GetDouble(Schema.Amount); }
            set { SetDouble(Schema.Amount, value); }
        }

        public DateTime EventTime
        {
            get { return GetDateTime(Schema.Date); }
            set { SetDateTime(Schema.Date, value); }
        }

        public TimestampedMessage()
            : base(86)
        { }

        public TimestampedMessage(BinaryBuffer buffer)
            : base(86, buffer)
        { }
    }
}
