namespace App.Panels
{
    /// <summary>
    /// The workspace's period as the chart panel reads it (Application2.CurrentPeriod, handed to the chart's data
    /// reset): the period charts of one workspace would share. This terminal does not tie its charts' periods
    /// together (Utils.SyncCharts is off), so there is none and each chart keeps its own selection.
    /// </summary>
    internal static class WorkspacePeriodNames
    {
        extension(TalnoNor.Workspaces.WorkspaceManager)
        {
            public static Charting3.TimeFrameInfo CurrentPeriod => null;
        }
    }

    /// <summary>
    /// The workspace manager under the name the chart panel shows its order ticket with: the panel goes to the
    /// current workspace (shown, as a floating window when it may not dock), as the workspace's ShowPanel adds it.
    /// </summary>
    internal static class WorkspaceFormNames
    {
        public static void ShowForm(this TalnoNor.Workspaces.WorkspaceManager manager, ApplicationPanelBase panel, bool show, bool blotterPartPanel)
        {
            manager.ActiveWorkspace?.AddPanel(panel, show, blotterPartPanel);
        }
    }
}
