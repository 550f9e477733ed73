namespace Optimization
{
    /// <summary>
    /// How the script debugger goes on from a breakpoint (RuntimeValueEvaluator.DebuggingStep / PendingStep, the back
    /// tester's run): not stepping, running on to the next breakpoint, stopped, stepping over or out of the current
    /// call, at the start of a run, or running free of the debugger.
    /// </summary>
    internal enum StepMode
    {
        None,
        Run,
        Stop,
        StepOver,
        StepOut,
        Begin,
        Free
    }
}
