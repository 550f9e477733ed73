using System.Collections.Generic;

namespace __n779c7b43a41884833fa1d763
{
    /// <summary>
    /// The channels an endpoint listens on. Registering a channel puts the endpoint's window into
    /// the channel registry, so that what is sent on the channel from any process reaches it.
    /// </summary>
    public class ChannelList
    {
        private readonly ChannelEndpoint owner;

        private readonly List<string> names = new List<string>();

        internal ChannelList(ChannelEndpoint owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Registers the channel for the endpoint's window; the window must have been assigned.
        /// </summary>
        public void Register(string channel)
        {
            int port = this.owner.StartReceiving();
            ChannelRegistry.Add(channel, (int)this.owner.Handle, port);
            lock (this.names)
            {
                if (!this.names.Contains(channel))
                {
                    this.names.Add(channel);
                }
            }
        }

        /// <summary>
        /// Takes the window off all its channels.
        /// </summary>
        internal void Clear(int handle)
        {
            lock (this.names)
            {
                if (this.names.Count == 0)
                {
                    return;
                }
                this.names.Clear();
            }
            ChannelRegistry.Remove(handle);
        }
    }
}
