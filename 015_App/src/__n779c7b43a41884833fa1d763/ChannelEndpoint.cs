using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

namespace __n779c7b43a41884833fa1d763
{
    /// <summary>
    /// A message endpoint of the script agent and of its clients. It takes the handle of a window
    /// of its process (AssignHandle) as its address and listens on the channels registered on it.
    /// Window messages do not pass between processes here, so a message goes over a loopback TCP
    /// connection to every endpoint the channel registry lists for the channel, in the order it
    /// is sent; the subscribers get it on the endpoint's receiving thread.
    /// </summary>
    public class ChannelEndpoint : NativeWindow, IDisposable
    {
        private const int WM_DESTROY = 0x0002;

        private readonly ChannelList channels;

        private TcpListener listener;

        private int assignedHandle;

        private EventHandler<__neb2a904fc9f35c2c79eb0124> received;

        public ChannelEndpoint()
        {
            this.channels = new ChannelList(this);
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        private void OnProcessExit(object sender, EventArgs e)
        {
            try
            {
                this.Dispose();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The channels the endpoint listens on.
        /// </summary>
        public ChannelList GetChannels()
        {
            return this.channels;
        }

        /// <summary>
        /// Subscribes a handler to the messages that arrive on the endpoint's channels.
        /// </summary>
        public void AddReceivedHandler(EventHandler<__neb2a904fc9f35c2c79eb0124> handler)
        {
            this.received += handler;
        }

        /// <summary>
        /// Sends the message to every window listening on the channel, this process's included,
        /// in the name of the sender window. The message must be serializable. A listener whose
        /// port no longer answers is taken off the registry.
        /// </summary>
        public void Send(string channel, object message, Control sender)
        {
            int from = (sender != null) ? (int)sender.Handle : (int)this.Handle;
            byte[] packet;
            using (MemoryStream buffer = new MemoryStream())
            {
                new BinaryFormatter().Serialize(buffer, new __neb2a904fc9f35c2c79eb0124(channel, message, from));
                packet = buffer.ToArray();
            }
            foreach (ChannelRegistration window in ChannelRegistry.Find(channel))
            {
                if (!Deliver(window.Port, packet))
                {
                    ChannelRegistry.Remove(window.Handle, channel);
                }
            }
        }

        private static bool Deliver(int port, byte[] packet)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult connecting = client.BeginConnect(IPAddress.Loopback, port, null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(2000))
                    {
                        return false;
                    }
                    client.EndConnect(connecting);
                    NetworkStream stream = client.GetStream();
                    stream.Write(BitConverter.GetBytes(packet.Length), 0, 4);
                    stream.Write(packet, 0, packet.Length);
                    stream.Flush();
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the endpoint's loopback port (once) and starts the thread that receives on it.
        /// The connections are taken one after the other, so messages keep their order.
        /// </summary>
        internal int StartReceiving()
        {
            lock (this.channels)
            {
                if (this.listener == null)
                {
                    this.assignedHandle = (int)this.Handle;
                    this.listener = new TcpListener(IPAddress.Loopback, 0);
                    this.listener.Start();
                    Thread thread = new Thread(Receive) { IsBackground = true, Name = "ChannelReceiver" };
                    thread.Start(this.listener);
                }
                return ((IPEndPoint)this.listener.LocalEndpoint).Port;
            }
        }

        private void Receive(object state)
        {
            TcpListener socket = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = socket.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                __neb2a904fc9f35c2c79eb0124 message = null;
                try
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        int length = BitConverter.ToInt32(ReadExactly(stream, 4), 0);
                        message = (__neb2a904fc9f35c2c79eb0124)new BinaryFormatter().Deserialize(new MemoryStream(ReadExactly(stream, length)));
                    }
                }
                catch (Exception e)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(e, "channel message could not be read");
                    continue;
                }
                EventHandler<__neb2a904fc9f35c2c79eb0124> handler = this.received;
                if (handler == null)
                {
                    continue;
                }
                try
                {
                    handler(this, message);
                }
                catch (Exception e)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(e, "channel message handler failed");
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return bytes;
        }

        /// <summary>
        /// The window going away takes it off its channels.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DESTROY)
            {
                this.Dispose();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Takes the window off its channels and closes the port.
        /// </summary>
        public void Dispose()
        {
            this.channels.Clear(this.assignedHandle);
            lock (this.channels)
            {
                if (this.listener != null)
                {
                    this.listener.Stop();
                    this.listener = null;
                }
            }
        }
    }
}
