namespace DebugMarkers
{
    /// <summary>A breakpoint stops the debugger when enabled; a disabled one stays in place without stopping.</summary>
    public enum BreakPointState
    {
        ENABLED,
        DISABLED
    }
}
