namespace ProjectModel
{
    /// <summary>
    /// A script reached a breakpoint (ErrorReporter.BreakPointRaised): snapshot gives the
    /// variables visible there; result says whether the script goes on.
    /// </summary>
    public delegate void BreakpointHitHandler(ErrorReporter sender, CodeLocation breakPoint, MethodLookupHandler snapshot, out RetryPolicy result);
}
