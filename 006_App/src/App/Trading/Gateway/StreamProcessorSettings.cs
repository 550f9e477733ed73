/*
 * Splits a byte stream read from a socket into length-prefixed messages and hands each one on.
 * SocketConnection posts asynchronous reads of up to 32768 bytes and appends each chunk to a
 * shared byte buffer under syncRoot. OnAppendData then cuts whole frames, each a 4-byte big-endian
 * length followed by its payload, and pushes every payload to the Proc stream; any incomplete tail
 * is kept for the next read. A zero-byte read or a failed read closes the socket and raises
 * ConnectionLost, and Disconnect and Dispose close the socket at most once. ParentPushAdapter
 * sends pushed frames straight to a gateway's DecodeBinary, and StreamProcessorSettings puts risk
 * lot limits back to fixed defaults when its state is reset.
 */
using System;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using App.Messaging;
using Utilities;
using ByteBuffer = Events.ByteBuffer;
using IConnection = App.Messaging.ISocketConnection;
using ThreadPoolHelper = System.Threading.ThreadPool;

namespace App.Trading.Gateway
{
    using System.Text;
    using System.Threading.Tasks;
    using System.Net.Sockets;
    using System.IO;
    using System.Collections.Generic;

    internal class StreamProcessorSettings
        : StreamProcessorBase
    {
        public StreamProcessorSettings(global::Connections.ConnectionEndpoint stream)
            :base(stream)
        {
            
        }

        protected override void ResetState()
        {
            base.ResetState();
            // Every risk setting held in loginStateInfo gets the same defaults after the base
            // reset: lots from 1 to 50 in steps of 1.
            foreach(RiskSetting item in loginStateInfo.Values)
            {
                item.SetMinLot(decimal.One);
                item.SetMaxLot(new decimal(50.00));
                item.SetLotStep(decimal.One);
            }
        }
    }

    internal class ParentPushAdapter
    : EventQueue<byte[]>
    {
        ZaltalixGateway gateway;

        public ParentPushAdapter(ZaltalixGateway parent) : base("FakeBufferedProcessor", false)
        {
            gateway = parent;
        }

        /// <summary>
        /// Pushed data is passed straight to the gateway's DecodeBinary on the caller's thread, and
        /// its return value is returned.
        /// </summary>
        public override int Push(byte[] what)
        {
            return gateway.DecodeBinary(what);
        }
    }


    /// <summary>
    /// SocketConnection represents Socket based on message protocol
    /// 
    /// Диагностика: можно подключить любой поток через конструктор
    /// </summary>
    public class SocketConnection
        : SocketConnectionBase
        , IConnection
        , IDisposable
    {
        public override bool Connected
        {
            get
            {
                // The setter discards its value, so Connected always reflects whether a client
                // socket is held and reports itself connected.
                return client != null && client.Connected;
            }
            set { }
        }

        public int ReadBufferSize
        {
            get => readBufferSize;
            set => readBufferSize = value;
        }

        private int readBufferSize;

        private byte[] buffer;
        /// <summary>
        /// Non-null from construction until the first CloseClient, so it works as a one-shot flag
        /// for closing the socket.
        /// </summary>
        private object closeHandle;
        /// <summary>
        /// Holds received bytes that are not yet framed; the read callback, ConsumeBytes and
        /// TakeBufferedBytes all touch it, hence the syncRoot lock.
        /// </summary>
        private ByteBuffer readBuffer;
        private ConnectionState state;
        private IMessageStream<byte[]> readData;
        private Stream readStream;
        private bool disposed;

        internal virtual void StartReading()
        {
            try
            {
                // The same array is reused by every later read: OnReadCompleted copies it into
                // readBuffer before posting the next read, so only one read is outstanding at a
                // time.
                buffer = new byte[32768];
                readStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(OnReadCompleted), null);
            }
            catch (Exception)
            {
                CloseClient();
                RaiseConnectionLost();
            }
        }

        private object syncRoot;

        private void CloseClient()
        {
            // Only runs while closeHandle is set; it is cleared first, so a second call does nothing.
            if (closeHandle != null)
            {
                closeHandle = null;
                if (client != null)
                {
                    // The socket is shut down and closed on a thread-pool thread, while client is
                    // cleared at once so Connected reads false straight away.
                    ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(CloseSocket), client);
                    client = null;
                }
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void OnReadCompleted(IAsyncResult ar)
        {
            if (!disposed)
            {
                try
                {
                    int num = readStream.EndRead(ar);
                    if (num > 0)
                    {
                        lock (syncRoot)
                        {
                            readBuffer.Append(buffer, num);
                        }
                        // Called outside the lock; it takes the lock again through
                        // TakeBufferedBytes and ConsumeBytes.
                        OnAppendData();
                    }
                    else
                    {
                        // A zero-byte read is the end of the stream: the connection is closed,
                        // its loss is reported and no further read is posted.
                        Disconnect();
                        RaiseConnectionLost();
                        return;
                    }
                }
                catch
                {
                    //read stream closed
                }
                try
                {
                    if (!disposed)
                    {
                        readStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(OnReadCompleted), null);
                    }
                }
                catch
                {
                    //error occured
                }
            }
            // Also reached after disposal, but RaiseConnectionLost raises nothing once disposed is
            // set.
            if (!Connected)
            {
                RaiseConnectionLost();
            }
        }

        public void ConsumeBytes(int count)
        {
            lock (syncRoot)
            {
                // Dispose sets readBuffer to null, so a late call after disposal does nothing.
                if (readBuffer != null)
                {
                    readBuffer.Remove(0, count);
                }
            }
        }

        public byte[] TakeBufferedBytes()
        {
            lock (syncRoot)
            {
                return readBuffer.Slice();
            }
        }

        public event ConnectionLostHandler ConnectionLost;
        protected void RaiseConnectionLost()
        {
            if (!disposed)
            {
                if (ConnectionLost != null)
                {
                    ConnectionLost.Invoke(this);
                }
            }
        }

        protected virtual void SetState(ConnectionState state)
        {
            this.state = state;
        }

        private void CloseSocket(object obj)
        {
            try
            {
                // Runs on a thread-pool thread; errors from shutting down or closing an already
                // closed socket are swallowed.
                Socket socket = (Socket)obj;
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            }
            catch (Exception)
            {
            }
        }

        public virtual void Disconnect()
        {
            if (state != ConnectionState.Closed)
            {
                SetState(ConnectionState.Closing);
                CloseClient();
            }
        }

        public IMessageStream<byte[]> Proc
        {
            get { return readData; }
            set { readData = value; }
        }

        /// <summary>
        /// Copies count bytes starting at curIndex and advances curIndex past them. It returns
        /// null, with curIndex unchanged, when count is negative or more than the bytes left.
        /// Example: with 10 bytes and curIndex 4, a count of 6 copies bytes 4 to 9 and leaves
        /// curIndex at 10, while a count of 7 returns null.
        /// </summary>
        private byte[] CopyData
            (byte[] data, ref int curIndex, int count)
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
            catch (Exception ex)
            {
                Console.WriteLine("GARRIVIK Copy Data Error! {0} ", ex.Message);
                return null;

            }
        }

        internal static void LogIncomingMessage(byte[] data, int length)
        {
           com.TalnoNor.Trading.util.Utils.DebugPrint("reading message with length= " + length);
           StringBuilder sb = new StringBuilder();
           sb.Append("First data is: ");
           // Prints up to the first 100 bytes of the whole buffer, counted from index 0 rather
           // than from the frame, as decimal numbers.
           for (int i = 0; i < data.Length && i < 100; i++)
           {
               sb.Append(data[i]);
               sb.Append(' ');
           }

           com.TalnoNor.Trading.util.Utils.DebugPrint(sb.ToString());
        }

        protected virtual void OnAppendData()
        {
            byte[] cachedData = TakeBufferedBytes();
            if (cachedData == null) return;

            int i = 0;
            while (i < cachedData.Length)
            {
                if (cachedData.Length - i < 4) break;

                // if we got here, we have at least 4 bytes of data in buffer.
                int messageLength = cachedData[i+3] | cachedData[i+2] << 8 | cachedData[i+1] << 16 | cachedData[i] << 24;
                i += 4;

                if (messageLength > 10000 && com.TalnoNor.Trading.util.Utils.IsDebugLogging)
                {
                   LogIncomingMessage(cachedData, messageLength);
                }
                // On success i now points at the next frame's length prefix.
                byte[] messageData = CopyData(cachedData, ref i, messageLength);
                if (messageData != null)
                {
                    if (readData != null)
                    {
                        try
                        {
                            readData.Push(messageData);
                        }
                        catch (Exception ex)
                        {
                            // A consumer error is logged and swallowed so the remaining frames in
                            // the buffer are still delivered.
                            Console.WriteLine("Frame processing error! {0} ", ex.Message);
                        }
                    }
                }
                else
                {
                    // The payload has not fully arrived, so i steps back over the prefix and the
                    // header stays buffered to be parsed again after the next read.
                    i -= 4;
                    break;
                }
            }

            // Removes only the bytes of whole frames. Example: 10 buffered bytes holding a prefix
            // for 3 bytes, its 3 bytes and 3 more bytes leave i at 7, so 7 bytes are removed and 3
            // are kept.
            ConsumeBytes(i);
        }

        #region messaging
        public SocketConnection(Socket socket, Stream stream, string name)
            : base(socket, stream, name)
        {
            // syncRoot, readBuffer and readStream are set before StartReading because the read
            // callback may run at once and uses all three.
            syncRoot = new object();
            readBuffer = new ByteBuffer(16384);
            state = ConnectionState.Closed;
            readStream = stream;
            closeHandle = new object();
            if (socket != null && socket.Connected)
            {
                Connected = true;
            }
            StartReading();
            SetState(ConnectionState.Established);
        }
        #endregion


        public override void Dispose()
        {
            // disposed is set first so that pending read callbacks stop reposting and raise no
            // event. base.Dispose runs only once, but clearing Proc, disconnecting and dropping
            // the buffer happen on every call, and any exception is swallowed.
            try
            {
                if (!disposed)
                {
                    disposed = true;
                    base.Dispose();
                }

                Proc = null;
                Disconnect();
                if (readBuffer != null)
                {
                    readBuffer.Reset();
                }
                readBuffer = null;
            }
            catch
            {
            }
        }

        public virtual bool SendData(byte[] message)
        {
            // When not connected, nothing is queued: ConnectionLost is raised and false is
            // returned.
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

    }
}
