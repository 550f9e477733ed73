using System;
using System.Net;
using System.Net.WebSockets;
using System.Threading;

namespace App.Trading.Gateway
{
    using System.Threading.Tasks;

    /// <summary>
    /// A TCP-based websockets connection
    /// 
    /// </summary>
    internal class WebSocketConnection
        : ConnectionBase
        , IConnection
        , IDisposable
    {
        private bool bDisposed;
        private ByteBuffer readBuffer;
        private ClientWebSocket webSocket;
        private IProcessor<byte[]> readData;

        public IProcessor<byte[]> Proc
        {
            get { return readData; }
            set { readData = value; }
        }

        public bool SendData(byte[] message)
        {
            if (Connected)
            {
                QueueSend(message);
                return true;
            }
            else
            {
                RaiseConnectionLost();
                return false;
            }
        }

        protected override void SendBytes(byte[] bytes)
        {
            webSocket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
        }

        public event ConnectionLostHandler ConnectionLost;
        public void Disconnect()
        {
            // Close is not awaited, so Dispose returns before the close handshake finishes.
            webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }

        public override void Dispose()
        {
            if (bDisposed)
                return;

            bDisposed = true;
            base.Dispose();

            Proc = null;
            Disconnect();
       
            if (readBuffer != null)
            {
                readBuffer.Dispose();
            }
        }

        protected void RaiseConnectionLost()
        {
            if (!bDisposed)
            {
                if (ConnectionLost != null)
                {
                    ConnectionLost.Invoke(this);
                }
            }
        }

        public override bool Connected => webSocket.State == WebSocketState.Open;

        private WebSocketConnection(ClientWebSocket clientWebSocket)
            :base(null, "WebSocketStream")
        {
            readBuffer = new ByteBuffer(16384);
            webSocket = clientWebSocket;
            Task.Run(new Action(Listen)); // commence listening incoming message
        }

        /// <summary>
        /// Collects frames until EndOfMessage before splitting, so one websocket message may hold
        /// several length-prefixed messages or part of one.
        /// </summary>
        private void ReceiveLoop()
        {
            while (webSocket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = null;
                do
                {
                    byte[] buffer = new byte[32768];
                    // Blocks the pool thread until data arrives; a failed receive ends the task
                    // with an exception.
                    result = webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    readBuffer.Write(buffer, result.Count);
                } while (!result.EndOfMessage);

                if (readBuffer.Count() > 0)
                {
                    OnAppendData();
                }
                else
                {
                    System.Threading.Thread.Sleep(10);
                }

                if (!Connected)
                {
                    RaiseConnectionLost();
                    break;
                }
            }

        }

        protected virtual void OnAppendData()
        {
            byte[] cachedData = readBuffer.ToArray();
            if (cachedData == null) return;

            int i = 0;
            while (i < cachedData.Length)
            {
                if (cachedData.Length - i < 4) break;

                // if we got here, we have at least 4 bytes of data in buffer.
                int messageLength = cachedData[i + 3] | cachedData[i + 2] << 8 | cachedData[i + 1] << 16 | cachedData[i] << 24;
                i += 4;

                if (messageLength > 10000 && com.TalnoNor.Trading.util.Utils.logDecoded)
                {
                    SocketConnection.LogIncomingMessage(cachedData, messageLength);
                }
                byte[] messageData = CopyData(cachedData, ref i, messageLength);
                if (messageData != null)
                {
                    readData?.Push(messageData);
                }
                else
                {
                    i -= 4;
                    break;
                }
            }

            // Incomplete trailing data stays buffered and is joined with the next websocket
            // message.
            readBuffer.Remove(0, i);
        }

        private byte[] CopyData(byte[] data, ref int curIndex, int count)
        {
            try
            {
                if (count >= 0 && curIndex >= 0 && count <= data.Length - curIndex)
                {
                    byte[] res = new byte[count];

                    for (int i = 0; i < count; i++)
                    {
                        res[i] = data[curIndex++];
                    }

                    return res;
                }

                return null;
            }
            catch (Exception)
            {
                // Unlike SocketConnection, an exception here yields an empty message rather than
                // null, so parsing continues past it.
                return new byte[0];
            }
        }

        public static bool CanConnect(ConnectionSettings connectionsParameters)
        {
            return WebSocketUrlHelper.IsWebSocketUrl(connectionsParameters.GetWebSocketUrl());
        }

        public static ConnectResult OpenWebSocket(ConnectionSettings connectionsParameters,
                out ConnectionStream streamParam)
        {
            streamParam = null;
            string wsUrl = connectionsParameters.GetWebSocketUrl();
            Uri uri;
            if(!Uri.TryCreate(wsUrl, UriKind.Absolute, out uri))
            {
                return new ConnectResult() { Reason = "Invalid uri" };
            }

            try
            {
                var clientWebSocket = new ClientWebSocket();
                // This sets a process-wide callback; HttpWebRequest-style TLS checks of other
                // hosts keep the platform's own result.
                ServicePointManager.ServerCertificateValidationCallback = (object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors) =>
                {
                    if (sender is HttpWebRequest request && request.RequestUri.Host != uri.Host)
                    {
                        return policyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                    if (!CertificateVerificationHelper.Verify(wsUrl, cert, chain))
                    {
                        return false;
                    }
                    return true;
                };

                // Blocks until the handshake completes; failures surface as exceptions caught
                // below.
                clientWebSocket.ConnectAsync(uri, CancellationToken.None).Wait();

                streamParam = new ConnectionStream(wsUrl, null);

                return new ConnectResult() { Websocket = new WebSocketConnection(clientWebSocket) };
            }
            catch (Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogDebug(ex);
                return new ConnectResult() { Reason = ex.Message };
            }
        }

        private void Listen()
        {
            ReceiveLoop();
        }
    }
}
