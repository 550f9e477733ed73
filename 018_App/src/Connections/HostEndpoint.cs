/*
 * Immutable pair of a host and an optional port. It is rendered as host:port, or as the host alone
 * when no port was given.
 */
using System;

namespace Connections
{
    public class HostEndpoint
    {
        /// <summary>
        /// Полный адрес со строкой порта
        /// </summary>
        public string Endpoint
        {
            // For example, host "a" with port 5 gives "a:5", and host "a" with a null port gives
            // "a".
            get { return host + (port.HasValue ? string.Format(":{0}", port) : string.Empty); }
        }

        private readonly string host;
        /// <summary>
        /// Адресная часть
        /// </summary>
        public string Host
        {
            get { return host; }
        }

        private readonly Nullable<int> port;
        /// <summary>
        /// Порт
        /// </summary>
        public int Port
        {
            // Read this only when a port was supplied: taking Value of an empty Nullable throws
            // InvalidOperationException.
            get { return port.Value; }
        }

        public HostEndpoint(string address, Nullable<int> port)
        {
            host = address;
            this.port = port;
        }

        public override string ToString() { return Endpoint; }
    }
}
