namespace Optimization
{
    /// <summary>
    /// A line in a script module, by the module's name and the zero-based line; not valid without a
    /// name or with a negative line (a run that is not in any module's code).
    /// </summary>
    internal class SourceLocation
    {
        private readonly string moduleName;
        private readonly int line;

        internal SourceLocation(string moduleName, int line)
        {
            this.moduleName = moduleName;
            this.line = line;
        }

        internal string ModuleName
        {
            get { return moduleName; }
        }

        internal int Line
        {
            get { return line; }
        }

        internal bool IsValid
        {
            get { return !string.IsNullOrEmpty(moduleName) && line >= 0; }
        }
    }
}
