/*
 * Matches only messages that carry its reference id. A BusinessReject, or a ServerStatusAck whose
 * field 14 holds the int 0, becomes ResultMessage and ends the wait. Any InstrumentMessage with
 * that id also ends it, without setting ResultMessage. An ack with another value in field 14, or
 * with that field missing or not an int, does not match.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;
    using TalnoNor.Messages;

    internal class ReferenceMatcher : OrderMatcher
    {
        internal ReferenceMatcher()
        {
        }

        internal ReferenceMatcher(long reqerenceId) : this()
        {
            this.ReferenceId = reqerenceId;
        }

        public override bool Matches(Message message, out string comment)
        {
            comment = null;
            if (this.ReferenceId != message.ReqerenceId)
            {
                return false;
            }
            BusinessReject reject = message as BusinessReject;
            if (reject != null)
            {
                this.ResultMessage = reject;
                return true;
            }
            ServerStatusAck ack = message as ServerStatusAck;
            if (ack != null)
            {
                object value = ack.GetField(14);
                if (((value != null) && (value is int)) && (((int) value) == 0))
                {
                    this.ResultMessage = ack;
                    return true;
                }
            }
            if (message is InstrumentMessage)
            {
                return true;
            }
            return false;
        }
    }
}
