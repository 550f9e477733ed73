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
        public SessionOpeartions Operations;
        public bool IsConfirmed;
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
