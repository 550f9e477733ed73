namespace ProjectWizard
{
    /// <summary>
    /// The built project of a strategy's script (the assembly the console version copies and loads instead of the
    /// script file itself).
    /// </summary>
    internal class BacktestingProject
    {
        private readonly string projectPath;

        internal BacktestingProject(string projectPath)
        {
            this.projectPath = projectPath;
        }

        internal string GetProjectPath()
        {
            return projectPath;
        }
    }
}
