namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        /// <summary>
        /// The workspaces' settings are being loaded (the flag IsLayoutLoading reads): set while a panel outside
        /// the workspaces (the account widget's popup) is built and writes its defaults, so that nothing is taken
        /// for a layout change meanwhile.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoadingSettings; }
            set { isLoadingSettings = value; }
        }
    }
}
