namespace ControlLayout
{
    /// <summary>
    /// The workspace's program modes the layout code asks about. Speed-trader mode (a workspace that
    /// stays signed in when idle) is off unless something switches it on.
    /// </summary>
    internal static class WorkspaceSettings
    {
        public static bool IsSpeedTraderMode { get; set; }
    }
}
