using System.Text.RegularExpressions;
using com.TalnoNor.Trading.util;

namespace Connections
{
    public static class WebSocketUrl
    {
        public const string WsPrefix = "ws://";
        public const string WssPrefix = "wss://";
        public const string WebSocketPath = "/websocket";

        /// <summary>
        /// Replaces the resolver for every later ParseAddress call in the process; with a null
        /// resolver, parsing any non-IP host throws.
        /// </summary>
        public static void SetDnsResolver(IDnsResolver dns)
        {
            dnsResolver = dns;
        }

        public static (string Addr, int? Port, string Name) ParseAddress(string address, bool? secure = null)
        {
            var port = 80;
            var name = address;
            var cleanAddress = address.Trim(' ');
            if (cleanAddress.StartsWith("http://"))
                cleanAddress = cleanAddress.Remove(0, 7);
            else if (IsWebSocketUrl(cleanAddress)) return (address, null, name);

            if (secure != null && (bool) secure)
            {
                if (cleanAddress.StartsWith("https://")) cleanAddress = cleanAddress.Remove(0, 8);
                port = 443;
            }
            else if (secure == null)
            {
                if (cleanAddress.StartsWith("https://"))
                {
                    cleanAddress = cleanAddress.Remove(0, 8);
                    port = 443;
                }
            }

            if (cleanAddress.StartsWith("www.")) cleanAddress = cleanAddress.Remove(0, 4);

            var n = cleanAddress.IndexOf('/');
            if (n > 0) cleanAddress = cleanAddress.Remove(n);

            var parts = cleanAddress.Split(':');
            var addr = parts[0];
            name = addr;
            var iport = port;

            // A port part that does not parse as an integer is ignored and the default port is
            // kept.
            if (parts.Length > 1)
                if (int.TryParse(parts[1], out var pp))
                    iport = pp;

            var r = new Regex(@"^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$");
            if (!r.Match(addr).Success) addr = dnsResolver.ResolveHost(addr);

            return (addr, iport, name);
        }

        public static string FormatAddress(string address, bool? secure = null)
        {
            var r = ParseAddress(address, secure);
            var addr = r.Addr;
            var port = r.Port;
            return $"{addr}:{port}";
        }

        private static bool IsWsUrl(string hostName)
        {
            return hostName.StartsWith(WsPrefix);
        }

        public static bool IsWssUrl(string hostName)
        {
            return hostName.StartsWith(WssPrefix);
        }

        public static bool IsWebSocketUrl(string hostName)
        {
            return IsWsUrl(hostName) || IsWssUrl(hostName);
        }

        public static string ExtractHost(string host)
        {
            var result = host;
            if (host.StartsWith(WsPrefix))
                result = host.Remove(0, 5);
            if (host.StartsWith(WssPrefix))
                result = host.Remove(0, 6);
            var i = result.IndexOf(WebSocketPath);
            if (i > 0) result = result.Remove(i);
            return result;
        }

        public static string BuildUrl(string address, bool useSsl)
        {
            if (!useSsl)
                return $"{WsPrefix}{address}{WebSocketPath}";
            return $"{WssPrefix}{address}{WebSocketPath}";
        }

        private static IDnsResolver dnsResolver = new DnsResolver();
    }
}
