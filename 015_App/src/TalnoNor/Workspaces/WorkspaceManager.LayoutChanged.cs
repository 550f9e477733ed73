namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        /// <summary>
        /// The active workspace's layout changed (a grid panel rebuilt its children): it is marked modified, so it is
        /// saved with its new layout.
        /// </summary>
        public bool LayoutChanged
        {
            get { return ActiveWorkspace != null && ActiveWorkspace.IsModified; }
            set
            {
                if (ActiveWorkspace != null)
                {
                    ActiveWorkspace.IsModified = value;
                }
            }
        }
    }
}
