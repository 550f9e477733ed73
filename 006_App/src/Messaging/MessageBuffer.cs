/*
 * Collects decoded messages from raw byte chunks and hands them out one at a time. Push runs each
 * chunk through the decoder, queues every message that comes back under a lock on the list, and
 * raises MessageReceived with the connection after each one. DequeueMessage takes messages from
 * the front in arrival order. Enabled always reads true and ignores writes, and ClearBuffer and
 * Dispose do nothing.
 */
using System.Collections.Generic;
using Utilities;
using com.TalnoNor.Trading.message;
using Connectivity;
using IConnection = App.Messaging.ISocketConnection;
using MessageDecoder = Gateway.IRouteDirectory;
using ReceivedHandler = App.Decoders.SocketCallback;

namespace Messaging
{
    internal class MessageBuffer : IMessageStream<byte[]>, System.IDisposable
    {
        private readonly IConnection connection;
        private readonly MessageDecoder decoder;
        /// <summary>
        /// Shared between Push and DequeueMessage, and every Add and Remove on it happens under a
        /// lock on the list itself.
        /// </summary>
        private readonly List<Message> messages;
        private StreamHandler<byte[]> process;
        private ReceivedHandler messageReceived;

        /// <summary>
        /// Returns null when the queue is empty. RemoveAt(0) shifts the remaining entries down, so
        /// each dequeue costs more as the queue grows.
        /// </summary>
        public Message DequeueMessage()
        {
            Message msg = null;
            lock (messages)
            {
                if (messages.Count > 0)
                {
                    msg = messages[0];
                    messages.RemoveAt(0);

                    return msg;
                }
            }
            return msg;
        }
        public MessageBuffer(IConnection socket, MessageDecoder msgDecoder)
        {
            messages = new List<Message>();
            connection = socket;
            decoder = msgDecoder;
        }

        public bool Enabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public void ClearBuffer()
        {
        }

        /// <summary>
        /// The whole chunk is decoded in one call, and a null result adds nothing and raises
        /// nothing. The handler fires after each message is added and outside the lock, so a
        /// handler that calls DequeueMessage finds that message already queued. The method returns
        /// 1 in every case.
        /// </summary>
        public int Push(byte[] what)
        {
            byte[] body = what;
            Message[] msgs = decoder.ParseMessages(body);
            if (msgs != null)
            {
                for (int i = 0; i < msgs.Length; i++)
                {
                    lock (messages)
                    {
                        messages.Add(msgs[i]);
                    }
                    if (messageReceived != null)
                    {
                        messageReceived(connection);
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Handlers are added and removed without a lock. The combined delegate is stored only if
        /// the field still holds the value that was read, and otherwise the loop retries with the
        /// newer value.
        /// </summary>
        public event StreamHandler<byte[]> Process
        {
            add
            {
                StreamHandler<byte[]> prev, next;
                do
                {
                    prev = process;
                    next = (StreamHandler<byte[]>)System.Delegate.Combine(prev, value);
                }
                while (prev != System.Threading.Interlocked.CompareExchange(ref process, next, prev));
            }
            remove
            {
                StreamHandler<byte[]> prev, next;
                do
                {
                    prev = process;
                    next = (StreamHandler<byte[]>)System.Delegate.Remove(prev, value);
                }
                while (prev != System.Threading.Interlocked.CompareExchange(ref process, next, prev));
            }
        }

        public void Dispose()
        {
        }

        public event ReceivedHandler MessageReceived
        {
            add
            {
                ReceivedHandler prev, next;
                do
                {
                    prev = messageReceived;
                    next = (ReceivedHandler)System.Delegate.Combine(prev, value);
                }
                while (prev != System.Threading.Interlocked.CompareExchange(ref messageReceived, next, prev));
            }
            remove
            {
                ReceivedHandler prev, next;
                do
                {
                    prev = messageReceived;
                    next = (ReceivedHandler)System.Delegate.Remove(prev, value);
                }
                while (prev != System.Threading.Interlocked.CompareExchange(ref messageReceived, next, prev));
            }
        }
    }
}
