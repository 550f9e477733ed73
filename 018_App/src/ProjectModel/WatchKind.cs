namespace ProjectModel
{
    /// <summary>
    /// How a script runs. ErrorReporter starts a script in Normal and sets Stopped when it halts;
    /// ScriptHost treats 0 as the plain run, 1 as the debugged run whose calls are reported, and
    /// 2 as a stopped run that invokes nothing more.
    /// </summary>
    public enum WatchKind
    {
        Normal = 0,
        Debug = 1,
        Stopped = 2,
        /// <summary>
        /// Running on live quotes (a chart, a trading strategy).
        /// </summary>
        RealTime = 3,
        /// <summary>
        /// Running in the strategy tester.
        /// </summary>
        Testing = 4,
        Optimization = 5,
        /// <summary>
        /// Evaluating script code outside a project run.
        /// </summary>
        Script = 6,
        NormalRunning = 7,
        sip = 8,
        Abort = Stopped,
        Live = RealTime,
        Tester = Testing,
        Backtest = Testing,
        /// <summary>
        /// Running on a chart's live quotes.
        /// </summary>
        e4Chart = RealTime,
        /// <summary>
        /// Switched off: runs nothing more, as a stopped run.
        /// </summary>
        Disabled = Stopped
    }
}
