/*
 * Applies the same length-prefixed framing as SocketConnection over a WebSocket channel. The
 * static Connect parses an absolute URI, installs a certificate callback, connects synchronously
 * and wraps the channel. The private constructor then starts a background task that receives whole
 * WebSocket messages into a buffer, cuts out complete frames and pushes their payloads to Proc
 * until the channel leaves the Open state. Outgoing data goes out as binary messages split into
 * parts of at most 65535 bytes. ConnectionLost is raised when the loop finds the channel closed or
 * when a send is tried while it is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.util;
using __n112e61be51151b9c10de1d92;
using __n7bf037f541fe38d83aaa340c;
using __n2959dba4728dcb5ede474769;
using __n0d83db6a3c145660abe44715;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Messaging2
{
    using ByteBuffer = Events.ByteBuffer;
    using IWebSocket = Connections.IWebSocketChannel;
    internal class WebSocketConnection : StreamConnectionBase, IConnection, IDisposable
    {
        private const int HEADER_SIZE = 4;
        private const int WEB_SOCKET_CHUNK_SIZE = 65535;

        private ConnectionLostHandler connectionLost;
        private IMessageSink<byte[]> processor;
        private bool disposed;
        /// <summary>
        /// Only the receive task touches this buffer, apart from Dispose resetting it, so unlike in
        /// SocketConnection it is not locked.
        /// </summary>
        private ByteBuffer receivedData;
        private IWebSocket webSocket;

        public event ConnectionLostHandler ConnectionLost
        {
            add
            {
                ConnectionLostHandler a, b;
                do
                {
                    a = connectionLost;
                    b = (ConnectionLostHandler)Delegate.Combine(a, value);
                }
                while (a != Interlocked.CompareExchange(ref connectionLost, b, a));
            }
            remove
            {
                ConnectionLostHandler a, b;
                do
                {
                    a = connectionLost;
                    b = (ConnectionLostHandler)Delegate.Remove(a, value);
                }
                while (a != Interlocked.CompareExchange(ref connectionLost, b, a));
            }
        }

        public IMessageSink<byte[]> Proc
        {
            get { return processor; }
            set { processor = value; }
        }

        private WebSocketConnection(IWebSocket webSocketConnection) : base((Socket)null, "WebSocketStream")
        {
            receivedData = new ByteBuffer(16384);
            webSocket = webSocketConnection;
            // The task is not kept, so nothing waits for it or observes its exceptions.
            Task.Run(RunReceiveLoop);

        }

        protected override void SendBytes(byte[] bytes)
        {
            int offset = 0;
            while (offset < bytes.Length)
            {
                // count is the end index of the part, not its length. Example: 150000 bytes go out
                // as 0–65535, 65535–131070 and 131070–150000, and only the last part is flagged as
                // end of message.
                int count = ((offset + WEB_SOCKET_CHUNK_SIZE) < bytes.Length) ?
                            offset + WEB_SOCKET_CHUNK_SIZE
                            : bytes.Length;
                bool lastPart = count == bytes.Length;
                // Each part is waited for before the next is sent, so parts go out in order on the
                // calling thread; an empty array sends nothing.
                webSocket.SendAsync(
                    new ArraySegment<byte>(bytes, offset, count - offset),
                    WebSocketMessageType.Binary,
                    lastPart,
                 CancellationToken.None).Wait();
                offset = count;
            }
        }

        /// <summary>
        /// A second call returns at once. The buffer is reset but stays non-null for the receive
        /// task.
        /// </summary>
        public override void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            base.Dispose();

            this.Proc = null;
            this.Disconnect();

            this.receivedData?.Reset();
        }

        public override bool Connected
        {
            get { return webSocket.State == WebSocketState.Open; }
        }


        public static bool IsValidUri(ConnectionParameters connectionsParameters)
        {
            // Returns true exactly when the validator accepts the URI string from the parameters.
            if (UriValidator.__n2d2952c5a411fc2bd6fb65c9(connectionsParameters.__n16af8618470c6ab710daf4f6()))
                return true;

            return false;
        }

        public void Disconnect()
        {
            // The close is started but not waited for, so the channel may still be Open when this
            // returns.
            webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }

        public bool SendData(byte[] message)
        {
            if (Connected)
            {
                base.__nbd16524245f7731e9a4fccd5(message);
                return true;
            }
            else
            {
                RaiseConnectionLost();
                return false;
            }
        }

        public static ConnectResult Connect(ConnectionParameters connectionsParameters, out ConnectionStream streamParam, IWebSocket webSocketConnection)
        {
            streamParam = null;

            // A relative or unparseable URI fails here, before any callback is installed or any
            // connection is attempted.
            string uriStr = connectionsParameters.__n16af8618470c6ab710daf4f6();
            Uri url;

            if (!Uri.TryCreate(uriStr, UriKind.Absolute, out url))
            {
                return new ConnectResult() { xy = "Invalid uri" };
            }

            try
            {
                // Replaces the process-wide certificate callback; requests to other hosts keep the
                // platform's own check.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    (sender, cert, chain, policyErrors) =>
                    {
                        // The callback captures this url, so each call to Connect replaces the
                        // host it checks.
                        if (sender is System.Net.HttpWebRequest request && request.RequestUri.Host != url.Host)
                        {
                            return policyErrors == System.Net.Security.SslPolicyErrors.None;
                        }

                        // For any sender that is not a request to another host, only the checker's
                        // verdict on the full URI string decides, whatever policyErrors holds.
                        if (!CertificateChecker.__nd2f80404093cf645db8eeaf6(uriStr, cert, chain))
                        {
                            return false;
                        }

                        return true;
                    };

                // Blocks until the handshake ends. Wait wraps a failure in an AggregateException,
                // so the message returned below is that wrapper's message.
                webSocketConnection.ConnectAsync(url, CancellationToken.None).Wait();

                streamParam = new ConnectionStream(uriStr, null);
                return new ConnectResult() { xx = new WebSocketConnection(webSocketConnection) };
            }
            catch (Exception ex)
            {
                Utils.LogDebug(ex);
                return new ConnectResult()
                {
                    xz = ConnectionErrorCode.ERR_CANT_CONNECT,
                    xy = ex.Message
                };
            }
        }

        protected void RaiseConnectionLost()
        {
            if (!this.disposed && this.connectionLost != null)
            {
                connectionLost(this);
            }
        }

        private void ReceiveMessages()
        {
            while (webSocket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult bytesresult = null;
                do
                {
                    // Each read gets a new 32 KB array. All parts of one WebSocket message are
                    // appended before framing, and a frame split across messages waits in the
                    // buffer.
                    var bytes = new byte[32768];
                    bytesresult = webSocket.ReceiveAsync(new ArraySegment<byte>(bytes), CancellationToken.None).Result;

                    receivedData.Append(bytes, bytesresult.Count);
                } while (!bytesresult.EndOfMessage);

                // An empty message leads to a 10 ms pause instead of framing.
                if (receivedData.Count > 0)
                {
                    OnAppendData();
                }
                else
                {
                    Thread.Sleep(10);
                }

                // Checked after each message, and the loop ends once loss has been reported.
                if (!Connected)
                {
                    RaiseConnectionLost();
                    return;
                }
            }
        }

        protected virtual void OnAppendData()
        {
            byte[] bytes = receivedData.Slice();
            if (bytes == null)
            {
                return;
            }

            int pointer = 0;
            while (pointer < bytes.Length)
            {
                if (bytes.Length - pointer < HEADER_SIZE)
                {
                    break;
                }

                int length = bytes[pointer + 3] | bytes[pointer + 2] << 8 | bytes[pointer + 1] << 16 | bytes[pointer] << 24;

                pointer += HEADER_SIZE;

                if (length > 10000 && Utils.__nb73e5ba02c13473a929aafec)
                {
                    SocketConnection.LogMessageDump(bytes, length);
                }

                byte[] data = CopyData(bytes, ref pointer, length);

                if (data != null)
                {
                    // An exception from Push is not caught here; it ends the receive loop and its
                    // task.
                    Proc?.Push(data);
                }
                else
                {
                    pointer = pointer - HEADER_SIZE;
                    break;
                }
            }
            // Drops only whole frames, so a partial one stays for the next message.
            receivedData.Remove(0, pointer);
        }

        /// <summary>
        /// Same bounds rule as SocketConnection.CopyData, except that an exception yields an empty
        /// array instead of null.
        /// </summary>
        byte[] CopyData(byte[] data, ref int curIndex, int count)
        {
            try
            {
                if (count < 0 || curIndex < 0 || curIndex > data.Length || count > data.Length - curIndex)
                {
                    return null;
                }
                byte[] res = new byte[count];
                for (int i = 0; i < count; ++i)
                {
                    res[i] = data[curIndex++];
                }
                return res;
            }
            catch
            {
                return new byte[0];
            }
        }

        void RunReceiveLoop()
        {
            ReceiveMessages();
        }
    }
}
