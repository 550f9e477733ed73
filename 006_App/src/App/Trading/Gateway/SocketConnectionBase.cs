using System.IO;
using System.Net.Sockets;

namespace App.Trading.Gateway
{
    /// <summary>
    /// A frame transport over a socket: the socket it reads and the stream (plain or TLS) it
    /// writes through.
    /// </summary>
    public abstract class SocketConnectionBase : ConnectionBase
    {
        protected Socket client;

        protected SocketConnectionBase(Socket socket, Stream stream, string name)
            : base(stream, name)
        {
            this.client = socket;
        }
    }
}
