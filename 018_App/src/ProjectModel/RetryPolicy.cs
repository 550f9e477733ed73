namespace ProjectModel
{
    /// <summary>
    /// What the debugger answers when a script stops at a breakpoint (BreakpointHitHandler): go
    /// on (None), stop the script (Abort); Failed when the handler itself threw.
    /// </summary>
    public enum RetryPolicy
    {
        None = 0,
        Abort = 1,
        Failed = 2
    }
}
