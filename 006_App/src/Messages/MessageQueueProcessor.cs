/*
 * Decodes raw frames pushed by the connection into messages and keeps them in a first-in,
 * first-out list that consumers drain with DequeueMessage. Each decoded message raises
 * MessageReceived with the connection. Every add and removal locks the list, so Push and
 * DequeueMessage can run on different threads.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Protocol.GARRIVIK.Start.ServerData;
using com.TalnoNor.Trading.message;
using App.Trading.Gateway;
using TradingGateway;

namespace Messages
{
    internal class MessageQueueProcessor
        : IProcessor<byte[]>
        , IDisposable
    {
        private readonly List<Message> messages;
        private readonly IConnection m_socket;
        private readonly MessageDecoder m_msgDecoder;

        /// <summary>
        /// Returns the oldest queued message, or null when the list is empty.
        /// </summary>
        public Message DequeueMessage()
        {
            Message msg = null;
            lock(messages)
            {
                if(messages.Count > 0)
                {
                    msg = messages[0];
                    messages.RemoveAt(0);
                    return msg;
                }
            }

            return msg;
        }

        public MessageQueueProcessor(IConnection socket, MessageDecoder msgDecoder)
        {
            messages = new List<Message>();
            m_socket = socket;
            m_msgDecoder = msgDecoder;
        }

        public bool Enabled
        {
            get { return true; }
            set { }
        }

        public void ClearBuffer()
        {
        }

        public int Push(byte[] what)
        {
            byte[] data = what;
            var decodedMsgs = m_msgDecoder.Decode(data);
            // A null decode result queues nothing. The event is raised outside the lock after each
            // add, so a handler can call DequeueMessage, and Push returns 1 whatever was decoded.
            if (decodedMsgs != null)
            {
                for (int i = 0; i < decodedMsgs.Length; i++)
                {
                    lock(messages)
                    {
                        messages.Add(decodedMsgs[i]);
                    }
                    MessageReceived?.Invoke(m_socket);
                }
            }
            return 1;
        }

        public event ProcessHandler<byte[]> Process;

        public void Dispose()
        {
        }

        public event MessageReceivedHandler MessageReceived;
    }
}
