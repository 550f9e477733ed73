namespace BuilderPanels
{
    /// <summary>
    /// The back tester hooks the copies of a module it draws to the runner's debugger by these names: the breakpoint
    /// handler is the module's BreakPointRaised, the message handler its OnError (the messages and errors it reports).
    /// </summary>
    internal static class ScriptIndicatorHandlers
    {
        internal static void AddMessageHandler(this Indicators.ScriptIndicator module, Indicators.ScriptErrorHandler handler)
        {
            module.OnError += handler;
        }

        internal static void RemoveMessageHandler(this Indicators.ScriptIndicator module, Indicators.ScriptErrorHandler handler)
        {
            module.OnError -= handler;
        }
    }
}
