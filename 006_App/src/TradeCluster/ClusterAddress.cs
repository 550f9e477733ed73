using System;

namespace TradeCluster
{
    /// <summary>
    /// Server addresses of a cluster given as URLs ("https://host:port"): such an address is
    /// routed, and the node addresses the cluster names are built in the same form, with the
    /// scheme the SSL choice asks for.
    /// </summary>
    internal static class ClusterAddress
    {
        private const string SecureScheme = "https://";

        private const string PlainScheme = "http://";

        public static bool HasRoute(string address)
        {
            return !string.IsNullOrEmpty(address)
                && (address.StartsWith(SecureScheme, StringComparison.OrdinalIgnoreCase)
                    || address.StartsWith(PlainScheme, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// The host and port of a routed address; any other address as it is.
        /// </summary>
        public static string SingleAddress(string address)
        {
            if (!HasRoute(address))
            {
                return address;
            }
            string rest = address.Substring(address.IndexOf("://", StringComparison.Ordinal) + 3);
            int slash = rest.IndexOf('/');
            return slash < 0 ? rest : rest.Substring(0, slash);
        }

        public static string BuildAddress(string address, bool useSsl)
        {
            return (useSsl ? SecureScheme : PlainScheme) + SingleAddress(address);
        }
    }
}
