using System.Collections.Generic;

namespace __n779c7b43a41884833fa1d763
{
    /// <summary>
    /// The channels an endpoint listens on. Registering a channel puts the endpoint's window into
    /// the channel registry, so that what is sent on the channel from any process reaches it.
    /// </summary>
    public class ChannelList
    {
        private readonly __n2b325e8fd1654521c2b81cd1 owner;

        private readonly List<string> names = new List<string>();

        internal ChannelList(__n2b325e8fd1654521c2b81cd1 owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Registers the channel for the endpoint's window; the window must have been assigned.
        /// </summary>
        public void __n5b0f3d8766d6940a30b9d250(string channel)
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
