namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        private volatile bool layoutSuspended;

        /// <summary>
        /// Held while a panel is being made, sized and placed outside the workspaces (the
        /// notifications, live streams and trading ideas side panels): the background pass that
        /// refreshes the panels' items (UpdateItems) waits until it is released, so it never
        /// reaches a panel whose setup is half done.
        /// </summary>
        public bool IsLayoutSuspended
        {
            get { return layoutSuspended; }
            set { layoutSuspended = value; }
        }
    }
}
