namespace Builder
{
    /// <summary>
    /// Opens a strategy a script started in the builder: its source file in the IDE's editor (the strategy
    /// keeps the path of its script file).
    /// </summary>
    internal static class StrategyLauncher
    {
        internal static void OpenStrategy(Indicators.ScriptIndicator strategy)
        {
            BuilderManager manager = BuilderManager.Instance;
            if (manager == null || strategy == null)
                return;
            string fileName = strategy.FilePath;
            if (!string.IsNullOrEmpty(fileName))
                manager.OpenSourceFile(fileName);
        }
    }
}
