namespace TalnoNor.Workspaces
{
    using TradePanel = App.Panels.ApplicationPanelBase;
    using WorkspaceForm = RssManagement.WorkspaceForm;

    public partial class Workspace
    {
        /// <summary>AddPanel under the hashed name the instrument details pop-up calls it by.</summary>
        public void mmb(TradePanel panel, bool show, bool blotterPartPanel)
        {
            AddPanel(panel, show, blotterPartPanel);
        }
    }
}
