/*
 * Gathers the completable messages that carry this matcher's reference id and ends the wait on the
 * first one, or, when WaitForCompletion is set, on the one flagged complete. A BusinessReject with
 * the same id ends the wait at once and becomes ResultMessage, while other message types with that
 * id are ignored.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;
    using Messages2;
    using System.Collections.Generic;
    using TalnoNor.Messages;

    internal partial class EntryCollector : OrderMatcher
    {
        private bool waitForCompletion;

        internal EntryCollector()
        {
            this.entries = new List<CompletableMessage>();
        }

        public override bool Matches(Message message, out string comment)
        {
            comment = null;
            if (message == null)
            {
                return false;
            }
            if (this.ReferenceId != message.ReqerenceId)
            {
                return false;
            }
            CompletableMessage item = message as CompletableMessage;
            if (item == null)
            {
                BusinessReject reject = message as BusinessReject;
                if (reject != null)
                {
                    this.ResultMessage = reject;
                    return true;
                }
                return false;
            }
            // Every entry is kept, including the complete one, so Entries holds the whole answer
            // in arrival order.
            this.Entries.Add(item);
            if (!this.WaitForCompletion)
            {
                return true;
            }
            return item.IsComplete;
        }

        internal bool WaitForCompletion
        {
            get
            {
                return this.waitForCompletion;
            }
            set
            {
                this.waitForCompletion = value;
            }
        }

        internal List<CompletableMessage> Entries
        {
            get
            {
                return this.entries;
            }
            private set
            {
                this.entries = value;
            }
        }
    }
}
