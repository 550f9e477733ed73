using Runtime.Shared;
using TradeHistory;

namespace Modules
{
    /// <summary>
    /// The session's modules (the trading data manager's module store, an IndicatorManager) as the builder
    /// reaches them: a module's setup by name and kind, and dropping a module the builder compiled outside the
    /// store's folders.
    /// </summary>
    public class ModuleRepository
    {
        private readonly IndicatorManager store;

        public ModuleRepository(IndicatorManager store)
        {
            this.store = store;
        }

        /// <summary>The setup of the module of that name and kind; null when the store has none.</summary>
        public ModuleSetup GetModuleSetup(string name, ProjectType projectType)
        {
            ProjectModel.ProjectEntry entry = store != null ? store.FindByName(name, projectType) : null;
            return entry != null ? new ModuleSetup(entry) : null;
        }

        /// <summary>
        /// Drops the module built to that file (a compile into a folder of the user's choice). The store keeps no
        /// removal by file, so with reload set it is read again from its own folders, which that file is not in.
        /// </summary>
        public void RemoveModule(string fileName, bool reload)
        {
            if (store == null || string.IsNullOrEmpty(fileName) || !reload)
                return;
            store.Reload();
        }
    }
}
