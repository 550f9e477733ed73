namespace Optimization
{
    /// <summary>A line of a script was reported by the script runner (marked in the editor with its message).</summary>
    internal delegate void LineEventHandler(ScriptRunner sender, LineEventArgs e);
}
