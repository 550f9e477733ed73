/*
 * Mutable record of one session operations message. The constructor fixes Id. Update copies the
 * title, active state, operations and both id lists, and ignores a null message; it never changes
 * Id.
 */
using ap;
using com.TalnoNor.Trading.cache;
using hr;
using System.Collections.Generic;

namespace Trading.Orders
{
    public class SessionOperationsInfo
    {
        public long Id;
        public string Title;
        public List<int> PrimaryIds;
        public List<int> SecondaryIds;
        public SessionOpeartions Operations;
        public bool IsActive;

        public SessionOperationsInfo(SessionOperationsMessage msg)
        {
            Id = msg.Id;
            Update(msg);
        }

        public void Update(SessionOperationsMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            Title = msg.Title;
            IsActive = msg.IsActive;
            Operations = msg.Operations;
            PrimaryIds = msg.PrimaryIds;
            SecondaryIds = msg.SecondaryIds;
        }
    }
}
