/*
 * An EventQueue of byte arrays that writes messages to a socket, or to whatever an override of
 * SendBytes targets. OnProcess, which SendNow also calls directly, joins the message with the
 * arrays returned by udr(4999) when base.udh is non-empty and sends them in one write. Arrays
 * longer than three bytes are added to MessagesSent. Any exception while sending sets Connected to
 * false, after which OnProcess drops messages and TryEnqueue refuses them.
 */
using Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Events
{
    public class SocketChannel : EventQueue<byte[]>
    {
        protected Socket Connection;

        private bool connected;
        private int messagesSent;
        private object connectedLock = new object();
        private int queueLimit = 1000000;
        private object sendLock = new object();

        /// <summary>
        /// A null socket leaves Connection null and Connected false. Otherwise the socket is made
        /// blocking, Nagle batching is turned off through NoDelay, and the connected state is
        /// copied.
        /// </summary>
        public SocketChannel(Socket socket, string name) : base(name, true)
        {
            if (socket != null)
            {
                Connection = socket;
                socket.Blocking = true;
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
                socket.NoDelay = true;
                Connected = socket.Connected;
            }
        }

        protected override void OnProcess(byte[] message)
        {
            try
            {
                if (!Connected)
                {
                    return;
                }
                // Only parts longer than 3 bytes are counted. Example: a 10-byte message plus udr
                // arrays of 2 and 5 bytes becomes one 17-byte send and adds 2 to MessagesSent.
                List<byte> list = new List<byte>(message);
                int num = 0;
                if (list.Count > 3)
                {
                    num++;
                }
                if (base.udh.Count > 0)
                {
                    List<byte[]> list2 = udr(4999);
                    for (int i = 0; i < list2.Count; i++)
                    {
                        byte[] array = list2[i];
                        list.AddRange(array);
                        if (array.Length > 3)
                        {
                            num++;
                        }
                    }
                }
                SendBytes(list.ToArray());
                // The counter is added only after the send returns without throwing.
                messagesSent += num;
            }
            catch (Exception)
            {
                Connected = false;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can write to another target while keeping the batching and
        /// counting.
        /// </summary>
        protected virtual void SendBytes(byte[] bytes)
        {
            Connection.Send(bytes);
        }

        public virtual bool Connected
        {
            get
            {
                lock (connectedLock)
                {
                    return connected;
                }
            }
            set
            {
                lock (connectedLock)
                {
                    connected = value;
                }
            }
        }

        public int MessagesSent
        {
            get
            {
                return messagesSent;
            }
        }

        public int QueueLimit
        {
            get
            {
                return queueLimit;
            }
        }

        /// <summary>
        /// The &amp;&amp; stops Push from running when disconnected. Otherwise the result is true
        /// when Push's returned value is below queueLimit (1,000,000).
        /// </summary>
        public bool TryEnqueue(byte[] message)
        {
            return Connected && Push(message) < queueLimit;
        }

        /// <summary>
        /// sendLock serializes SendNow callers. The returned value tells whether the send left the
        /// channel connected.
        /// </summary>
        public bool SendNow(byte[] message)
        {
            lock (sendLock)
            {
                OnProcess(message);
            }
            return Connected;
        }

        public override void Dispose()
        {
            // The base queue is disposed first, then the socket is shut down and closed, with
            // errors from either step ignored.
            base.Dispose();
            try
            {
                Connection?.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }

            try
            {
                Connection?.Close();
            }
            catch (Exception) { }
            connected = false;
        }
    }
}
