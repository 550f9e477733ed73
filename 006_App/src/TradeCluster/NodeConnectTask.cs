using System.Threading;
using App.Trading.Gateway;
using SubscriptionEntry = TalnoNor.Messages.ClusterNodeGroup;

namespace TradeCluster
{
    /// <summary>
    /// The connect of one cluster node, run on a thread of its own: the node, its address and the
    /// token it logs on with, and what the logon gave.
    /// </summary>
    internal class NodeConnectTask
    {
        public readonly string Address;

        public readonly string Token;

        public readonly SubscriptionEntry Node;

        public Thread WorkerThread;

        public LoginResponse Result;

        public string Error;

        public NodeConnectTask(string address, string token, SubscriptionEntry node)
        {
            this.Address = address;
            this.Token = token;
            this.Node = node;
        }
    }
}
