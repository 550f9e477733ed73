namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        /// <summary>
        /// The same hold seen the other way round, under the trading ideas card's name: false while a card
        /// changes its layout (collapse/expand), so the background refresh does not reach it half done.
        /// </summary>
        public static bool AllowRedraw
        {
            get { return Instance == null || !Instance.IsLayoutSuspended; }
            set
            {
                if (Instance != null)
                {
                    Instance.IsLayoutSuspended = !value;
                }
            }
        }
    }
}
