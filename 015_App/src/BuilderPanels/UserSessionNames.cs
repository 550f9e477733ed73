using Runtime.Shared;

namespace BuilderPanels
{
    /// <summary>
    /// The back tester finds a chart's script module through the session: by name and project type (the session's
    /// trading data manager's module store, as its one-argument GetIndicatorModule does by name), and loads one the
    /// store has not loaded yet through the store itself (the module loader: LoadModule = LoadByName).
    /// </summary>
    internal static class UserSessionNames
    {
        extension(Charting.UserSession session)
        {
            public ProjectModel.ErrorReporter GetIndicatorModule(string name, ProjectType projectType)
            {
                return session.Manager?.GetIndicatorModule(name, projectType);
            }

            public TradeHistory.IndicatorManager GetModuleLoader()
            {
                return session.Manager?.ModuleStore;
            }
        }
    }
}
