using Runtime.Shared;

namespace BuilderPanels
{
    /// <summary>
    /// The folder a trading tool's (robot's) project is kept in, which the editor copies a module of the program's own
    /// strategies into before it is edited: the user's project folder of the kind (a new robot is a strategy project).
    /// </summary>
    internal static class ProjectPathsNames
    {
        extension(Resources.ProjectPaths)
        {
            public static string GetTradingToolDir(ProjectType projectType)
            {
                return Charting.AppConfig.GetProjectFolder(projectType == ProjectType.NewRobot ? ProjectType.Strategy : projectType);
            }
        }
    }
}
