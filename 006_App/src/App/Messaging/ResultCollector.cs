/*
 * Accumulates the report group responses that carry this matcher's reference id and ends the wait
 * at the first one flagged complete, which is stored too. A BusinessReject with the same id ends
 * the wait at once as ResultMessage, and any other message with that id is ignored.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;
    using Messages2;
    using System.Collections.Generic;
    using TalnoNor.Messages;

    internal partial class ResultCollector : OrderMatcher
    {
        internal ResultCollector()
        {
            this.results = new List<App.Alerts.ReportGroupResponseMessage>();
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
            App.Alerts.ReportGroupResponseMessage item = message as App.Alerts.ReportGroupResponseMessage;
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
            this.Results.Add(item);
            // Completion depends only on the newest item's IsComplete, not on how many items have
            // arrived.
            return item.IsComplete;
        }

        internal List<App.Alerts.ReportGroupResponseMessage> Results
        {
            get
            {
                return this.results;
            }
            private set
            {
                this.results = value;
            }
        }
    }
}
