namespace __n779c7b43a41884833fa1d763
{
    /// <summary>
    /// A window that listens on a channel, as the channel registry lists it: its handle, the
    /// process it belongs to and the loopback port its endpoint receives on.
    /// </summary>
    public class ChannelRegistration
    {
        public readonly string Channel;

        public readonly int Handle;

        public readonly int ProcessId;

        public readonly int Port;

        public ChannelRegistration(string channel, int handle, int processId, int port)
        {
            this.Channel = channel;
            this.Handle = handle;
            this.ProcessId = processId;
            this.Port = port;
        }
    }
}
