namespace Positions
{
    /// <summary>The positions view the user has open: the first positions panel of the workspaces, null while none is open.</summary>
    public static class PositionsView
    {
        public static PositionsPanel GetCurrent()
        {
            TalnoNor.Workspaces.WorkspaceManager manager = TalnoNor.Workspaces.WorkspaceManager.Instance;
            if (manager == null)
            {
                return null;
            }
            foreach (PositionsPanel panel in manager.GetPanels<PositionsPanel>())
            {
                return panel;
            }
            return null;
        }
    }
}
