using System.Collections.Generic;
using App.Messaging;
using SubscriptionEntry = TalnoNor.Messages.ClusterNodeGroup;

namespace TradeCluster
{
    /// <summary>
    /// What the first login to a cluster gave: its tokens and servers, and the address, SSL
    /// choice and address list it was made with.
    /// </summary>
    internal class ClusterAuthData
    {
        internal AccessTokens m_authAndAddresses;

        internal List<SubscriptionEntry> m_list;

        internal string m_address;

        internal bool m_useSsl;

        internal List<string> m_connectAddressList;

        /// <summary>
        /// The login address is a URL (scheme and host), so the node addresses are built as URLs
        /// too.
        /// </summary>
        internal bool m_isRoutedAddress;
    }
}
