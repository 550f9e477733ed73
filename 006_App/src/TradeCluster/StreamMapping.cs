using System.Collections.Generic;

namespace TradeCluster
{
    /// <summary>
    /// One stream of a cluster connection: the id of its node, its address, the quote routes it
    /// serves and whether its initial transfer has ended.
    /// </summary>
    internal class StreamMapping
    {
        internal readonly int m_nMapping;

        internal string m_strAddress;

        internal readonly List<int> m_afterFirstQuoteRouteIDs = new List<int>();

        internal bool m_bTransferFinished;

        internal StreamMapping(int nodeId)
        {
            this.m_nMapping = nodeId;
        }
    }
}
