namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// Process-wide switches of the connection code.
    /// </summary>
    internal static class __nf96e6d6f01ec2e087cbf7201
    {
        /// <summary>
        /// Whether the heartbeat of every stream pings the server, also of streams that only
        /// answer pings; nothing in the terminal turns it on.
        /// </summary>
        internal static bool PingAllStreams;

        internal static bool __ncc2a6f5884f3462be31536c3()
        {
            return PingAllStreams;
        }
    }
}
