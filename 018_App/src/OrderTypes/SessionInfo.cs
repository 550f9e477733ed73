using System;
using System.Collections.Generic;
using App.Alerts;

namespace OrderTypes
{
    /// <summary>
    /// Session rules received from a SessionOperationsMessage.
    /// </summary>
    public class SessionInfo
    {
        public long Id;
        public String Notes;
        public List<int> SessionIds;
        /// <summary>
        /// Operations that can be performed on orders during this session
        /// </summary>
        public com.TalnoNor.Trading.cache.SessionOpeartions Operations;
        /// <summary>
        /// если true - то биржа взиамет УГР на позиции, удлавшиеся только по цене покупки, если false - то биржа взимает данный сбор на все позиции
        /// </summary>
        public bool FeeOnBuyOnly;
        public List<int> SecondaryIds = new List<int>();

        // The names the instrument reads: the allowed order types, and whether only positions
        // may be decreased.

        /// <summary>
        /// The Id is set only at construction. A null message would throw on msg.Id before
        /// UpdateFrom's null check is reached.
        /// </summary>
        public SessionInfo(SessionOperationsMessage msg)
        {
            this.Id = msg.RequestId;
            UpdateFrom(msg);
        }

        public void UpdateFrom(SessionOperationsMessage msg)
        {   
            if (msg == null)
                return;
            this.Notes = msg.SessionName;            
            this.FeeOnBuyOnly = msg.IsConfirmed;
            this.Operations = msg.Operations;
            // Holds the message's list itself; no copy is made here.
            this.SessionIds = msg.SessionIds;
            this.SecondaryIds = msg.SecondaryIds;
        }
    }
}
