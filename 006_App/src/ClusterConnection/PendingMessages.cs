/*
 * Keeps a list of reference data messages that starts empty; the Entries setter lets callers
 * replace the whole list, including with null.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using ReferenceModels;

namespace ClusterConnection
{
    internal partial class PendingMessages
    {
        internal PendingMessages()
        {
            this.entries = new List<ReferenceDataMessage>();
        }

        public List<ReferenceDataMessage> Entries
        {
            get
            {
                return entries;
            }
            set
            {
                this.entries = value;
            }
        }
    }
}
