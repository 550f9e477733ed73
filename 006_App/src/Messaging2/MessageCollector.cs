/*
 * Collects messages of type T that carry the same reference id as this pending request, and
 * reports through the return value when a message flags the response end.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace Messaging2
{
    internal class MessageCollector<T> : PendingRequest where T : Message, __n7af3a0905d874f57980a2ecd.IMessageMarker
    {
        internal List<T> Messages { get; private set; }

        internal MessageCollector()
        {
            Messages = new List<T>();
        }

        /// <summary>
        /// Null messages, and messages whose ReqerenceId differs from tu, return false. A message
        /// that is not a T but is an Aggregation.fk is stored in fjh and returns true; any other
        /// type returns false. A T is marked IsMyMessage and added to Messages, and its ResponseEnd
        /// flag is returned. comment is always null.
        /// </summary>
        public override bool AcceptMessage(Message msg, out string comment)
        {
            comment = null;
            if (msg == null)
                return false;
            if (tu != msg.ReqerenceId)
                return false;

            T typed = msg as T;
            if (typed == null)
            {
                var failure = msg as Aggregation.fk;
                if (failure != null)
                {
                    fjh = failure;
                    return true;
                }
                return false;
            }

            ((__n7af3a0905d874f57980a2ecd.IMessageMarker)typed).IsMyMessage = true;
            Messages.Add(typed);
            return ((__n7af3a0905d874f57980a2ecd.IMessageMarker)typed).ResponseEnd;
        }
    }
}
