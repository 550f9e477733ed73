using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace App.Trading.Gateway
{
    /// <summary>
    /// A transport that writes whole frames: QueueSend hands a frame to a writer thread of its own,
    /// which writes the frames in the order queued, so a caller never waits on the network. A
    /// write that fails drops the frames still queued; the reader then sees the connection go.
    /// </summary>
    public abstract class ConnectionBase : IDisposable
    {
        private readonly Queue<byte[]> outgoing = new Queue<byte[]>();

        private readonly string name;

        private Stream stream;

        private Thread writer;

        private bool disposed;

        protected ConnectionBase(Stream stream, string name)
        {
            this.stream = stream;
            this.name = name;
        }

        public abstract bool Connected { get; set; }

        protected void QueueSend(byte[] bytes)
        {
            lock (this.outgoing)
            {
                if (this.disposed)
                {
                    return;
                }
                this.outgoing.Enqueue(bytes);
                if (this.writer == null)
                {
                    this.writer = new Thread(this.WriteLoop) { IsBackground = true, Name = this.name };
                    this.writer.Start();
                }
                Monitor.Pulse(this.outgoing);
            }
        }

        /// <summary>
        /// Writes one frame to the stream.
        /// </summary>
        protected virtual void SendBytes(byte[] bytes)
        {
            this.stream.Write(bytes, 0, bytes.Length);
            this.stream.Flush();
        }

        private void WriteLoop()
        {
            while (true)
            {
                byte[] bytes;
                lock (this.outgoing)
                {
                    while (this.outgoing.Count == 0 && !this.disposed)
                    {
                        Monitor.Wait(this.outgoing);
                    }
                    if (this.disposed)
                    {
                        return;
                    }
                    bytes = this.outgoing.Dequeue();
                }
                try
                {
                    this.SendBytes(bytes);
                }
                catch (Exception)
                {
                    lock (this.outgoing)
                    {
                        this.outgoing.Clear();
                    }
                }
            }
        }

        public virtual void Dispose()
        {
            lock (this.outgoing)
            {
                this.disposed = true;
                this.outgoing.Clear();
                Monitor.PulseAll(this.outgoing);
            }
        }
    }
}
