using System.Windows.Forms;
using TradePanel = App.Panels.ApplicationPanelBase;

namespace TalnoNor.Workspaces
{
    public partial class WorkspaceManager
    {
        /// <summary>
        /// Places a panel in the active workspace unless that workspace holds it already (as the panel access opens
        /// its panels): shown when activate is set. The third flag (a floating placement) is taken and not read: the
        /// workspace docks its panels.
        /// </summary>
        public void LoadPanelIfNotExists(TradePanel panel, bool activate, bool floating)
        {
            Workspace workspace = ActiveWorkspace;
            if (panel == null || workspace == null || workspace.Panels.Contains(panel))
            {
                return;
            }
            workspace.AddPanel(panel, activate);
        }

        /// <summary>
        /// Whether a panel takes the symbols dropped on it: when it stands in the active workspace (its table's
        /// chain of parents holds a panel of that workspace, or the workspace holds a panel of that name); with no
        /// active workspace every panel does.
        /// </summary>
        public static bool IsSyncViewOrCurrentApp(string panelName, Control table)
        {
            Workspace workspace = Instance?.ActiveWorkspace;
            if (workspace == null)
            {
                return true;
            }
            for (Control control = table; control != null; control = control.Parent)
            {
                TradePanel panel = control as TradePanel;
                if (panel != null && workspace.Panels.Contains(panel))
                {
                    return true;
                }
            }
            return !string.IsNullOrEmpty(panelName) && workspace.Panels.Exists(p => p != null && p.ToString() == panelName);
        }
    }
}
