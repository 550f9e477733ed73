using System.Collections.Generic;
using __n779c7b43a41884833fa1d763;

namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// The channels of the script agent: the one every agent listens on, and who else listens
    /// on a channel.
    /// </summary>
    public static class __n4e7538eb4514b00f1b4134b8
    {
        private const string AgentChannel = "EvoCodeScriptAgent";

        /// <summary>
        /// The channel every script agent listens on; a message for one agent carries that
        /// agent's window handle as its filter.
        /// </summary>
        public static string __nb136f2f43122a4631b7c1586()
        {
            return AgentChannel;
        }

        /// <summary>
        /// The windows listening on the channel, the given one left out.
        /// </summary>
        public static List<__n4968f5c456cc6a65c77f923b> __n7159e6af45bb3d6c01127c6a(int handle, string channel)
        {
            List<__n4968f5c456cc6a65c77f923b> windows = ChannelRegistry.Find(channel);
            windows.RemoveAll(w => w.Handle == handle);
            return windows;
        }
    }
}
