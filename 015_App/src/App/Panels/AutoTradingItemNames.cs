namespace App.Panels
{
    /// <summary>
    /// Names the trading system list's rows (AutoTradingItem) read: the session's script projects (its script
    /// manager), a strategy's project (its script file's name), the strategies' project kind, and a project that
    /// cannot be edited (one of the program's own, built in).
    /// </summary>
    internal static class AutoTradingItemNames
    {
        extension(global::Charting.UserSession session)
        {
            public ScriptManager GetProjects() => session.GetScriptManager();
        }

        extension(Performance.IAccountPerformItems strategy)
        {
            public string GetProjectId() => System.IO.Path.GetFileName(strategy.GetScriptPath() ?? string.Empty);
        }

        extension(global::Runtime.Shared.ProjectType)
        {
        }

        extension(ProjectModel.ProjectEntry project)
        {
            public bool IsLocked => project.IsBuiltIn;
        }
    }
}
