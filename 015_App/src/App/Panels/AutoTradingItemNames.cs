namespace App.Panels
{
    /// <summary>
    /// Names the trading system list's rows (AutoTradingItem) read: a strategy's project (its script file's name)
    /// and the strategies' project kind.
    /// </summary>
    internal static class AutoTradingItemNames
    {
        extension(Performance.IAccountPerformItems strategy)
        {
            public string GetProjectId() => System.IO.Path.GetFileName(strategy.GetScriptPath() ?? string.Empty);
        }

        extension(global::Runtime.Shared.ProjectType)
        {
        }
    }
}
