namespace Core2
{
    /// <summary>A script file the charts use was reloaded: its kind, file and module name (the chart panel reloads the charts that run it).</summary>
    public delegate void ChartFileHandler(Resources.ScriptLookupMode mode, string fileName, string moduleName);
}
