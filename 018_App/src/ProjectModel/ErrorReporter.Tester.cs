namespace ProjectModel
{
    public partial class ErrorReporter
    {
        /// <summary>
        /// Under the back-tester: positions and orders are repriced, and the replay is throttled to the chosen
        /// speed, on every quote (the tester's "update immediately" switch).
        /// </summary>
        public bool UpdateImmediately { get; set; }

        /// <summary>The tester's optimization speed mode (2: the replay is not throttled).</summary>
        public int OptimizationSpeed { get; set; }

        /// <summary>A break was asked for: the debugger stops at the next line it reaches, then clears it.</summary>
        public bool BreakRequested { get; set; }
    }
}
