/*
 * A SocketChannel whose SendBytes writes to the given Stream instead of calling Socket.Send, while
 * the socket still drives Dispose.
 */
using System.IO;
using System.Net.Sockets;

namespace Events
{
    public class StreamSocketChannel : SocketChannel
    {
        private Stream stream;

        public StreamSocketChannel(Socket socket, Stream stream, string name) : base(socket, name)
        {
            this.stream = stream;
        }

        protected override void SendBytes(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
