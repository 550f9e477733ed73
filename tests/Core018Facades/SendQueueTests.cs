using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Events;
using Xunit;

namespace Tests.Core018Facades
{
    public class SendQueueTests
    {
        /// <summary>
        /// Messages queued on a connection's send channel (Events.SocketChannel over the program's
        /// EventQueue) reach the other end in the order they were queued.
        /// </summary>
        [Fact]
        public void QueuedMessagesArriveInOrder()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                using (Socket server = listener.AcceptSocket())
                using (SocketChannel channel = new SocketChannel(client, "send"))
                {
                    Assert.True(channel.TryEnqueue(Encoding.ASCII.GetBytes("one;")));
                    Assert.True(channel.TryEnqueue(Encoding.ASCII.GetBytes("two;")));
                    Assert.True(channel.TryEnqueue(Encoding.ASCII.GetBytes("three;")));

                    string received = "";
                    byte[] buffer = new byte[256];
                    server.ReceiveTimeout = 5000;
                    while (received.Length < "one;two;three;".Length)
                    {
                        int n = server.Receive(buffer);
                        Assert.True(n > 0);
                        received += Encoding.ASCII.GetString(buffer, 0, n);
                    }
                    Assert.Equal("one;two;three;", received);
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
