using System.Windows.Forms;
using TalnoNor.Workspaces;
using TradePanel = App.Panels.ApplicationPanelBase;
using BrowserPanel = App.Panels.BrowserPanel;

namespace AccountPerformance
{
    /// <summary>
    /// The factory's calls under the names the panels use: a drag entering a panel, a new empty browser panel,
    /// and a panel of which one is enough (the open one of that name, else a new one).
    /// </summary>
    partial class PanelManager
    {

        /// <summary>
        /// Items dropped on a chart (the chart's drop screen hands them over): the chart takes their symbol or
        /// account, as any panel does with a drop (HandleDroppedItems).
        /// </summary>
        public void OpenPanels(TradePanel sender, object[] droppedItems)
        {
            if (droppedItems != null)
            {
                HandleDroppedItems(sender, droppedItems);
            }
        }

        /// <summary>
        /// The open panel of that name (its ToString, the name it is saved under) in any workspace; when there
        /// is none, a new one (CreatePanel, with the panel count check when asked).
        /// </summary>
        public TradePanel GetSingleInstancePanel(string name, bool populate, bool show, bool needRecountOfPanels)
        {
            WorkspaceManager manager = WorkspaceManager.Instance;
            if (manager != null)
            {
                foreach (Workspace workspace in manager.Workspaces)
                {
                    foreach (TradePanel panel in workspace.Panels)
                    {
                        if (panel != null && !panel.IsDisposed && panel.ToString() == name)
                        {
                            return panel;
                        }
                    }
                }
            }
            return CreatePanel(name, populate, show, needRecountOfPanels);
        }
    }
}
