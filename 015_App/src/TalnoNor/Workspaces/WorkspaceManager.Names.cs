namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        /// <summary>
        /// The current workspace under the hashed name the instrument details pop-up adds its panel to
        /// (Workspace.mmb) and takes its owner window from (Workspace.mkr).
        /// </summary>
        public Workspace avjq
        {
            get { return CurrentWorkspace; }
        }
    }
}
