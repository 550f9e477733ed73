using System.Collections.Generic;
using __n779c7b43a41884833fa1d763;

namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// The channels of the script agent: the one every agent listens on, and who else listens
    /// on a channel.
    /// </summary>
    public static class AgentChannels
    {
        private const string AgentChannel = "EvoCodeScriptAgent";

        /// <summary>
        /// The channel every script agent listens on; a message for one agent carries that
        /// agent's window handle as its filter.
        /// </summary>
        public static string GetAgentChannel()
        {
            return AgentChannel;
        }

        /// <summary>
        /// The windows listening on the channel, the given one left out.
        /// </summary>
        public static List<ChannelRegistration> FindOtherListeners(int handle, string channel)
        {
            List<ChannelRegistration> windows = ChannelRegistry.Find(channel);
            windows.RemoveAll(w => w.Handle == handle);
            return windows;
        }
    }
}
