/*
 * Resolves a host name to the first address DNS returns, as text. When the lookup finds no address
 * or throws, the input comes back unchanged; socket errors are logged with the host name and other
 * exceptions are logged as well, so the caller always gets a string.
 */
using System;
using System.Net.Sockets;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System.Net;

namespace Connections
{
    /// <summary>
    /// Default backup service
    /// </summary>
    public class DnsResolver : IDnsResolver
    {
        public string ResolveHost(string hostName)
        {
            try
            {
#pragma warning disable 618
                // Dns.Resolve is marked obsolete, hence the suppressed warning 618; only the first
                // entry of AddressList is used.
                var hostEntry = Dns.Resolve(hostName);
#pragma warning restore 618
                if (hostEntry.AddressList.Length != 0) hostName = hostEntry.AddressList[0].ToString();
            }
            catch (SocketException)
            {
                Utils.Log($"Cannot resolve hostName: {hostName}");
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            return hostName;
        }
    }
}
