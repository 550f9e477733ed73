namespace Optimization
{
    /// <summary>
    /// Where a back test stopped in the debugger: the script file, its line and the project module.
    /// </summary>
    internal class DebugStartArgs : System.EventArgs
    {
        internal DebugStartArgs(string fileName, int line, App.Scripting.ProjectModule module)
        {
            FileName = fileName;
            Line = line;
            Module = module;
        }

        internal string FileName { get; }

        internal int Line { get; }

        internal App.Scripting.ProjectModule Module { get; }
    }
}
