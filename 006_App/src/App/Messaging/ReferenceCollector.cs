/*
 * Collects the NewsListResponse pages that carry this matcher's reference id, and reports
 * completion at the first page with no groups under field 10, which is not stored. A
 * BusinessReject with the same id ends the wait at once as ResultMessage, and messages of other
 * types are ignored.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;
    using System.Collections.Generic;
    using TalnoNor.Messages;

    internal class ReferenceCollector : OrderMatcher
    {
        private List<NewsListResponse> collected;

        internal ReferenceCollector()
        {
            this.collected = new List<NewsListResponse>();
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
            BusinessReject reject = message as BusinessReject;
            if (reject != null)
            {
                this.ResultMessage = reject;
                return true;
            }
            NewsListResponse item = message as NewsListResponse;
            if (item == null)
            {
                return false;
            }
            if (item.Fields.GetGroups(10).Count == 0)
            {
                return true;
            }
            // Pages with groups are kept in arrival order and return false, so the wait continues.
            this.collected.Add(item);
            return false;
        }

        internal List<NewsListResponse> Collected
        {
            get
            {
                return this.collected;
            }
        }
    }
}
