using ProjectModel;

namespace Optimization
{
    internal partial class BackTester
    {
        /// <summary>
        /// The script's breakpoint hook (ErrorReporter.BreakPointRaised) in the terms of HandleDebugStep: a
        /// stop chosen in the debugger aborts the script's run.
        /// </summary>
        private void OnBreakPointRaised(ErrorReporter sender, CodeLocation breakPoint, MethodLookupHandler snapshot, out RetryPolicy result)
        {
            StepMode step;
            HandleDebugStep(sender, breakPoint, snapshot, out step);
            result = step == StepMode.Stop ? RetryPolicy.Abort : RetryPolicy.None;
        }
    }
}
