/*
 * Plain data for one subscription: its name, whether it is required, and a limit that may be
 * absent (null).
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using com.TalnoNor.Trading.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.message.controller;
using LorbeVik.Connection;

namespace ClusterConnection
{
    internal class SubscriptionInfo
    {
        public string Name;

        public bool IsRequired;

        public int? Limit;
    }
}
