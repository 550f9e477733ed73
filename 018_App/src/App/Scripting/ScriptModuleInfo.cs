namespace App.Scripting
{
    /// <summary>
    /// A script module as the script manager lists it: its project entry in the session's module store, and the
    /// file the module was built from (a chart compares it with a file just rebuilt).
    /// </summary>
    public class ScriptModuleInfo
    {
        private readonly ProjectModel.ProjectEntry entry;

        public ScriptModuleInfo(ProjectModel.ProjectEntry entry)
        {
            this.entry = entry;
        }

        public string GetFileName()
        {
            return entry != null ? entry.FileName : null;
        }
    }
}
