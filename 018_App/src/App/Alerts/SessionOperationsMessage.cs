using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;

namespace App.Alerts
{
    public class SessionOperationsMessage : Message
    {
        public long RequestId;
        public string SessionName;
        public List<int> SessionIds;
        /// <summary>
        /// The times in force the session allows (SessionIds are its order types).
        /// </summary>
        public List<int> SecondaryIds = new List<int>();
        public SessionOpeartions Operations;
        public bool IsConfirmed;

        // The names the session infos read: the id of the operations entry and whether fees are
        // charged on buys only.

        public SessionOperationsMessage()
        {
            SessionIds = new List<int>();
        }
        /// <summary>
        /// Code is fixed at 119 by override instead of being set in the constructor.
        /// </summary>
        public override int Code
        {
            get { return 119; }
        }
    }
}
