using TalnoNor.Workspaces;

namespace AccountPerformance
{
    /// <summary>
    /// Stand-in for the browser host's panel container (the terminal shown inside a web page; that host is not
    /// rebuilt here). This terminal runs as a desktop program, so there is no container (ContainerInst is null) and the
    /// factory puts its panels into the active workspace.
    /// </summary>
    internal class WebContainer
    {
        public static WebContainer ContainerInst
        {
            get { return null; }
        }

        /// <summary>The workspace the hosted panels would go into.</summary>
        public Workspace MainPanel
        {
            get { return null; }
        }
    }
}
