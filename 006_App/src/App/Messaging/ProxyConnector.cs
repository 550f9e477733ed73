using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using com.TalnoNor.Trading.util;
using DataStream = App.Trading.Gateway.SocketConnection;
using EndpointInfo = Connections.HostEndpoint;

namespace App.Messaging
{
    /// <summary>
    /// Opens a stream connection through the HTTP proxy of the terminal's proxy settings (Utils:
    /// UseProxy, ProxyAddress, ProxyPort, proxyUsername, proxyPassword): a CONNECT tunnel to the
    /// server's address, over which the frames then go as over a direct socket.
    /// </summary>
    internal static class ProxyConnector
    {
        public static bool IsProxyRequired(App.Trading.Gateway.ConnectionSettings connectionsParameters)
        {
            return Utils.UseProxy && !string.IsNullOrEmpty(Utils.ProxyAddress);
        }

        public static LinkedItem Connect(App.Trading.Gateway.ConnectionSettings connectionsParameters, out EndpointInfo streamParam, ProxyOptions options)
        {
            LinkedItem result = new LinkedItem();
            streamParam = null;
            (string targetAddress, int? port, string targetAddressDefaultPort) = SocketConnector.ParseEndpoint(connectionsParameters);
            EndpointInfo endpoint = new EndpointInfo(targetAddress, port);
            TcpClient client = null;
            try
            {
                client = new TcpClient(Utils.ProxyAddress, Utils.ProxyPort);
                client.ReceiveTimeout = options.Timeout;
                NetworkStream stream = client.GetStream();
                StringBuilder request = new StringBuilder();
                request.AppendFormat("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n", endpoint.Host, endpoint.Port);
                if (!string.IsNullOrEmpty(Utils.proxyUsername))
                {
                    string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(Utils.proxyUsername + ":" + Utils.proxyPassword));
                    request.AppendFormat("Proxy-Authorization: Basic {0}\r\n", credentials);
                }
                request.Append("\r\n");
                byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
                stream.Write(bytes, 0, bytes.Length);
                string status = ReadLine(stream);
                // "HTTP/1.1 200 Connection established": the tunnel is open once the headers end.
                string[] parts = status.Split(' ');
                if (parts.Length < 2 || parts[1] != "200")
                {
                    result.Label = status;
                    client.Close();
                    return result;
                }
                while (ReadLine(stream).Length > 0)
                {
                }
                client.ReceiveTimeout = 0;
                streamParam = endpoint;
                result.Target = new DataStream(client.Client, stream, "ProxyDataStream");
                return result;
            }
            catch (Exception ex)
            {
                Utils.DebugPrint(ex);
                result.Label = ex.Message;
                if (client != null)
                {
                    client.Close();
                }
                return result;
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return line.ToString();
        }
    }
}
