/*
 * Reads length-prefixed binary frames from a socket stream and pushes each payload to the attached
 * sink. The constructor posts an asynchronous read into a 32 KB buffer. Each completion appends
 * the bytes to a shared buffer under syncRoot, cuts out every complete frame in OnAppendData,
 * removes the consumed bytes and then posts the next read, so only one completion runs at a time.
 * A zero-byte read, a failed first read or a send while disconnected raises ConnectionLost, which
 * stays silent once the object is disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using __n2b8b3ae9539348712c3a0c33;
using System.Net.Sockets;
using System.Threading;
using com.TalnoNor.Trading.util;
using __n7bf037f541fe38d83aaa340c;
using __n112e61be51151b9c10de1d92;
using __n2959dba4728dcb5ede474769;

namespace Messaging2
{
    using ByteBuffer = Events.ByteBuffer;
    internal class SocketConnection : ExtendedStreamConnection, IConnection, IDisposable
    {
        /// <summary>
        /// Every frame starts with a 4-byte big-endian payload length, and that length does not
        /// count the header itself.
        /// </summary>
        private const int HEADER_SIZE = 4;

        private int bufferOffset;
        /// <summary>
        /// Used here only as a flag: non-null means the socket has not been released yet.
        /// ReleaseSocket clears it before doing the release, so later calls skip it.
        /// </summary>
        private Thread shutdownThread;
        private byte[] readBuffer;
        private object syncRoot;
        /// <summary>
        /// Holds bytes that have been received but not yet consumed as whole frames. Reads and
        /// trims happen under syncRoot, and Dispose resets it and sets it to null.
        /// </summary>
        private ByteBuffer receivedData;
        private ConnectionLostHandler connectionLost;
        private ConnectionState connectionState;
        private IMessageSink<byte[]> processor;
        private Stream dataStream;
        private bool disposed;

        public override bool Connected
        {
            get
            {
                return __n49bd5c2f5b0ec4801fd33e00 != null && __n49bd5c2f5b0ec4801fd33e00.Connected;                
            }
            set
            {
            }
        }

        public int BufferOffset
        {
            get { return bufferOffset; }
            set { bufferOffset = value; }
        }

        internal virtual void StartReading()
        {
            try
            {
                // This 32 KB array is reused for every later read. If posting the read throws, the
                // socket is released and loss is reported at once.
                readBuffer = new byte[0x8000];
                dataStream.BeginRead(readBuffer, 0, readBuffer.Length, OnReadCompleted, null);
            }
            catch (Exception)
            {
                ReleaseSocket();
                RaiseConnectionLost();
            }
        }

        void ReleaseSocket()
        {
            if (shutdownThread != null)
            {
                shutdownThread = null;

                if (this.__n49bd5c2f5b0ec4801fd33e00 != null)
                {
                    // The socket and ShutdownSocket are handed to a helper, and the field is
                    // cleared right after, so Connected reads false from then on.
                    __n1c994b34a57d649a8eb7fe98.__n4743aa14774120655797f80f(ShutdownSocket, __n49bd5c2f5b0ec4801fd33e00);
                    this.__n49bd5c2f5b0ec4801fd33e00 = null;
                }
            }
        }

        [DebuggerStepThrough]
        void OnReadCompleted(IAsyncResult ar)
        {
            if (!disposed)
            {
                try
                {
                    // A zero-byte read is treated as end of stream: the connection is closed,
                    // loss is reported and no further read is posted.
                    int bytesRead = dataStream.EndRead(ar);
                    if (bytesRead > 0)
                    {
                        lock (syncRoot)
                        {
                            receivedData.Append(readBuffer, bytesRead);
                        }
                        OnAppendData();
                    }
                    else
                    {
                        Disconnect();
                        RaiseConnectionLost();
                        return;
                    }
                }
                catch
                {
                }

                // Exceptions from EndRead or from frame handling are swallowed above, so the next
                // read is still posted unless the object was disposed in the meantime.
                try
                {
                    if (!disposed)
                    {
                        dataStream.BeginRead(readBuffer, 0, readBuffer.Length, OnReadCompleted, null);
                    }
                }
                catch
                {
                }
            }

            // Also reached after a swallowed failure or after disposal; RaiseConnectionLost does
            // nothing once disposed.
            if (!Connected)
            {
                RaiseConnectionLost();
            }
        }

        /// <summary>
        /// Removes count consumed bytes from the front. Bytes appended after TakeBufferedData stay
        /// behind them, because appends only ever add at the end. Does nothing once Dispose has set
        /// the buffer to null.
        /// </summary>
        public void CommitRead(int count)
        {
            lock (syncRoot)
            {
                receivedData?.Remove(0, count);
            }
        }

        public byte[] TakeBufferedData()
        {
            lock (syncRoot)
            {
                return receivedData.Slice();
            }
        }

        public event ConnectionLostHandler ConnectionLost
        {
            add
            {
                ConnectionLostHandler prev, next;
                do
                {
                    prev = connectionLost;
                    next = (ConnectionLostHandler)Delegate.Combine(prev, value);
                }
                while (prev != Interlocked.CompareExchange(ref connectionLost, next, prev));
            }
            remove
            {
                ConnectionLostHandler prev, next;
                do
                {
                    prev = connectionLost;
                    next = (ConnectionLostHandler)Delegate.Remove(prev, value);
                }
                while (prev != Interlocked.CompareExchange(ref connectionLost, next, prev));
            }
        }

        protected void RaiseConnectionLost()
        {
            if (!disposed && connectionLost != null)
            {
                connectionLost(this);
            }
        }

        protected virtual void SetState(ConnectionState state)
        {
            connectionState = state;
        }

        void ShutdownSocket(object obj)
        {
            try
            {
                // Shuts down both directions before closing, and ignores any exception, such as
                // one from an already closed socket.
                Socket shutdownThreadSock = (Socket)obj;
                shutdownThreadSock.Shutdown(SocketShutdown.Both);
                shutdownThreadSock.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// In any state but Closed, sets Closing and releases the socket. The state never becomes
        /// Closed here, so repeated calls pass the check, but ReleaseSocket does the work only
        /// once.
        /// </summary>
        public virtual void Disconnect()
        {
            if (connectionState != ConnectionState.Closed)
            {
                SetState(ConnectionState.Closing);
                ReleaseSocket();
            }
        }

        public IMessageSink<byte[]> Proc
        {
            get { return processor; }
            set { processor = value; }
        }

        /// <summary>
        /// Copies count bytes starting at curIndex and moves curIndex past them. When either value
        /// is negative or fewer than count bytes remain, it returns null without moving curIndex,
        /// which OnAppendData treats as an incomplete frame.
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
            catch (Exception ex)
            {
                Console.WriteLine("GARRIVIK Copy Data Error! {0} ", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Logs the frame length and the first 100 bytes of the whole buffer as decimal numbers;
        /// these are not the bytes of that frame.
        /// </summary>
        internal static void LogMessageDump(byte[] data, int length)
        {
            Utils.LogDebug($"reading message with length= {length}");
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("First data is: ");
            for (int i = 0; i < data.Length && i < 100; i++)
            {
                sb.Append(data[i]);
                sb.Append(' ');
            }
            Utils.LogDebug(sb.ToString());
        }

        protected virtual void OnAppendData()
        {
            byte[] bytes = TakeBufferedData();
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

                // Example: header bytes 00 00 01 2C give 0x12C, which is 300.
                int length = bytes[pointer + 3] | bytes[pointer + 2] << 8 | bytes[pointer + 1] << 16 | bytes[pointer] << 24;

                pointer += HEADER_SIZE;

                if (length > 10000 && Utils.__nb73e5ba02c13473a929aafec)
                {
                    LogMessageDump(bytes, length);
                }

                byte[] data = CopyData(bytes, ref pointer, length);

                if (data != null)
                {
                    if (processor != null)
                    {
                        try
                        {
                            // A throwing sink loses only this frame, and the loop goes on to the
                            // next one.
                            processor.Push(data);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Frame processing error! {0} ", ex.Message);
                        }
                    }
                } else
                {
                    // Example: 10 bytes are buffered and the header says 8, but only 6 follow. The
                    // pointer goes back from 4 to 0, so CommitRead(0) keeps the partial frame for
                    // the next read.
                    pointer = pointer - HEADER_SIZE;
                    break;
                }
            }

            // pointer marks the end of the last whole frame, so only delivered frames are removed.
            CommitRead(pointer);
        }

        public SocketConnection(Socket socket, Stream stream, string name) : base(socket, stream, name)
        {
            syncRoot = new object();
            receivedData = new ByteBuffer(16384);
            connectionState = ConnectionState.Closed;
            dataStream = stream;
            shutdownThread = new Thread(ShutdownSocket);
            if (socket != null && socket.Connected)
            {
                Connected = true;
            }
            // Reading starts before the state becomes Open, so a failed first read reports loss
            // while the state is still Closed.
            StartReading();
            SetState(ConnectionState.Open);
        }

        /// <summary>
        /// Base disposal runs only on the first call, but the remaining steps repeat on every call.
        /// Proc is cleared before Disconnect so frames handled afterwards are not pushed, and any
        /// exception is ignored.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (!disposed)
                {
                    disposed = true;
                    base.Dispose();
                }
                Proc = null;
                Disconnect();
                receivedData?.Reset();
                receivedData = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// When disconnected, raises ConnectionLost and returns false instead of sending.
        /// </summary>
        public virtual bool SendData(byte[] message)
        {
            if (Connected)
            {
                base.__nbd16524245f7731e9a4fccd5(message);
                return true;
            }
            RaiseConnectionLost();
            return false;
        }
    }
}
