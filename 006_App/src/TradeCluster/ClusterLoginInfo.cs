namespace TradeCluster
{
    /// <summary>
    /// Where the first login of a cluster connection went and the id it got, for the requests
    /// that go to the login server again (the password change).
    /// </summary>
    internal class ClusterLoginInfo
    {
        public string Address;

        public bool UseSsl;

        public int? SessionId;
    }
}
