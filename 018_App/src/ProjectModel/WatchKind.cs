namespace ProjectModel
{
    /// <summary>
    /// How a script runs. ScriptHost treats 0 as the plain run, 1 as the watched (debugged) run in
    /// which calls are reported to the watcher, and 2 as an aborted run that invokes nothing more.
    /// </summary>
    public enum WatchKind
    {
        Live = 0,
        Debug = 1,
        Abort = 2,
        Backtest = 3
    }
}
