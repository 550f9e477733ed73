using ProjectModel;

namespace Modules
{
    /// <summary>
    /// A module of the session's module store as a strategy is set up from it: the file its type is built from
    /// and the settings document it is made with (the store's entry: FileName and Document, what the data
    /// manager loads a strategy from).
    /// </summary>
    public class ModuleSetup
    {
        private readonly ProjectEntry entry;

        public ModuleSetup(ProjectEntry entry)
        {
            this.entry = entry;
        }

        public string GetTypeName()
        {
            return entry.FileName;
        }

        public object GetModuleParams()
        {
            return entry.Document;
        }
    }
}
