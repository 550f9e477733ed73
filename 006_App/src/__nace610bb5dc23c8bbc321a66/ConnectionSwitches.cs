namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// Process-wide switches of the connection code.
    /// </summary>
    internal static class ConnectionSwitches
    {
        /// <summary>
        /// Whether the heartbeat of every stream pings the server, also of streams that only
        /// answer pings; nothing in the terminal turns it on.
        /// </summary>
        internal static bool PingAllStreams;

        internal static bool ShouldPingAllStreams()
        {
            return PingAllStreams;
        }
    }
}
