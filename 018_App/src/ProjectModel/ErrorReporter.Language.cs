namespace ProjectModel
{
    public partial class ErrorReporter
    {
        /// <summary>
        /// The way the module runs (= RuntimeMode), as the optimizer asks it: a module evaluated as script code
        /// (WatchKind.Script) keeps no results.
        /// </summary>
        public WatchKind Language => RuntimeMode;
    }
}
