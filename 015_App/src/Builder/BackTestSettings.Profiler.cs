namespace Builder
{
    public partial class BackTestSettings
    {
        /// <summary>
        /// The script process these settings' run hands its inputs to (the profiler panel reads the statement timings of
        /// its script): the builder runner's current module while the runner runs these settings, else none.
        /// </summary>
        internal ProjectModel.ErrorReporter ParamsReceiver
        {
            get
            {
                Optimization.ScriptRunner runner = BuilderManager.Instance != null ? BuilderManager.Instance.Runner : null;
                return runner != null && runner.Settings == this ? runner.CurrentModule : null;
            }
        }
    }
}
