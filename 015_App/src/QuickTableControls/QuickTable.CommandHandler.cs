namespace QuickTableControls
{
    /// <summary>
    /// The panel that handles the table's commands (its settings screen, column manager and
    /// alerts): the parent panel the table reports to, also set by BindTable.
    /// </summary>
    public partial class QuickTable
    {
        public App.Panels.ApplicationPanelBase CommandHandler
        {
            get { return parentPanel; }
            set { parentPanel = value; }
        }
    }
}
