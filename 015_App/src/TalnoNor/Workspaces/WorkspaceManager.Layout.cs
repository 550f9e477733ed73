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

        /// <summary>The same hold under the trading ideas panel's name.</summary>
        public bool DoNotUpdateDataNodes
        {
            get { return IsLayoutSuspended; }
            set { IsLayoutSuspended = value; }
        }

        /// <summary>The same hold under the live streams panel's name.</summary>
        public bool LockUi
        {
            get { return IsLayoutSuspended; }
            set { IsLayoutSuspended = value; }
        }

        /// <summary>The same hold under the events toolbar's name (held while it makes its pop-up outside the workspaces).</summary>
        public bool isInternalEvent
        {
            get { return IsLayoutSuspended; }
            set { IsLayoutSuspended = value; }
        }

        /// <summary>The same hold under the grid panel's name (held while it builds its child panels).</summary>
        public bool IsCreatingPanels
        {
            get { return IsLayoutSuspended; }
            set { IsLayoutSuspended = value; }
        }

        /// <summary>The same hold under the option trader's name (held while it embeds its child panels).</summary>
        public bool ForceSingleSkinLoad
        {
            get { return IsLayoutSuspended; }
            set { IsLayoutSuspended = value; }
        }

        /// <summary>The same hold under the instrument details pop-up's name (held while it makes the panel).</summary>
        public bool avjt
        {
            get { return IsLayoutSuspended; }
            set { IsLayoutSuspended = value; }
        }
    }
}
