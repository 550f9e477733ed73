namespace TalnoNor.Workspaces
{
    using TradePanel = App.Panels.ApplicationPanelBase;
    using WorkspaceForm = RssManagement.WorkspaceForm;

    public partial class Workspace
    {
    }
}
