namespace AccountPerformance
{
    /// <summary>
    /// The factory makes the events panel (Positions.EventLogPanel, registered as "EventsPanel") only while it may be
    /// put into a workspace: not in the restricted mode, and not when the branding keeps the log out of workspaces
    /// (the panel's own IsWorkspaceRestricted).
    /// </summary>
    internal static class EventsPanelNames
    {
        extension(Positions.EventLogPanel)
        {
            public static bool IsRegistered => !Positions.EventLogPanel.IsWorkspaceRestricted;
        }
    }
}
