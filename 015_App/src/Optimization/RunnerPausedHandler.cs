namespace Optimization
{
    /// <summary>The script runner paused at the location (a breakpoint or a finished step).</summary>
    internal delegate void RunnerPausedHandler(ScriptRunner sender, ModuleLocation location);
}
