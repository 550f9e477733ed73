/*
 * Keeps one shared instance for each message type T and converts T values to Message.
 */
using Messages2;
using com.TalnoNor.Trading.message;
using System;

namespace App.Messaging
{
    internal partial class MessageCaches
    {
        [Serializable]
        private sealed partial class MessageSingleton<T> where T : Message, IMessageContract
        {
            /// <summary>
            /// Runs once for each closed type T before first use, so esj is assigned a single
            /// instance.
            /// </summary>
            static MessageSingleton()
            {
                esj = new MessageSingleton<T>();
            }

            internal Message ToMessage(T x) => x;
        }
    }
}
