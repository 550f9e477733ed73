using System;

namespace __n779c7b43a41884833fa1d763
{
    /// <summary>
    /// One message as an endpoint receives it: the channel it was sent on, the payload, and the
    /// handle of the window that sent it. It is what travels between the processes, serialized.
    /// </summary>
    [Serializable]
    public class __neb2a904fc9f35c2c79eb0124 : EventArgs
    {
        private readonly string channel;

        private readonly object data;

        private readonly int sender;

        public __neb2a904fc9f35c2c79eb0124(string channel, object data, int sender)
        {
            this.channel = channel;
            this.data = data;
            this.sender = sender;
        }

        /// <summary>
        /// The channel the message was sent on.
        /// </summary>
        public string GetChannel()
        {
            return this.channel;
        }

        /// <summary>
        /// The payload, as the sender handed it over.
        /// </summary>
        public object GetData()
        {
            return this.data;
        }

        /// <summary>
        /// The handle of the sender's window (0 when it sent without one).
        /// </summary>
        public int Sender
        {
            get { return this.sender; }
        }
    }
}
