using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TradePanel = App.Panels.ApplicationPanelBase;
using WorkspaceForm = RssManagement.WorkspaceForm;

namespace TalnoNor.Workspaces
{
    /// <summary>
    /// A workspace's host form (the form whose dock panel holds its docked panels) and the panels it
    /// remembers, and the workspace under the names the main window uses for its members.
    /// </summary>
    public partial class Workspace
    {
        private WorkspaceForm lkc;
        private TradePanel lko;
        private TradePanel lkp;
        private bool isLoading;

        public WorkspaceForm HostForm
        {
            get { return lkc; }
            set { lkc = value; }
        }

        public List<TradePanel> Panels
        {
            get { return panels.Cast<TradePanel>().ToList(); }
        }

        /// <summary>
        /// The panel that takes the keys when no panel of the workspace is active.
        /// </summary>
        public TradePanel DefaultPanel
        {
            get { return lkp ?? (panels.Count > 0 ? (TradePanel)panels[0] : null); }
        }

        /// <summary>
        /// Set while ApplyXmlSettings rebuilds the panels and the dock layout from the file.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
        }


        /// <summary>
        /// A panel whose dock state changed (e.g. it went into auto-hide) is laid out again in the
        /// workspace's dock panel.
        /// </summary>
        public void Redock(TradePanel panel)
        {
            panel.DockPanel?.PerformLayout();
        }

        /// <summary>
        /// A detached panel goes back into the workspace's dock panel.
        /// </summary>
        public void AttachPanel(TradePanel panel, bool show, bool activate)
        {
            AddPanel(panel, show);
            if (activate)
            {
                ActivePanel = panel;
                panel.Activate();
            }
        }



        /// <summary>
        /// A panel of the workspace shows a trade grid.
        /// </summary>
        public bool ContainsTradeGrid()
        {
            return panels.OfType<App.Panels.GridPanel>().Any();
        }

        /// <summary>The workspace is the active one of the manager.</summary>
        public bool IsActive
        {
            get { return WorkspaceManager.Instance.ActiveWorkspace == this; }
        }

        public void ActivateWindow()
        {
            WorkspaceManager.Instance.ActiveWorkspace = this;
        }

        public void RestoreLayout()
        {
            if (IsVisible)
            {
                ForceShow();
            }
        }

        /// <summary>
        /// The action button of a workspace's tab (it shows the lock state) locks or unlocks it.
        /// </summary>
        public static void ActionWorkspace(Workspace workspace)
        {
            if (workspace != null)
            {
                workspace.IsLocked = !workspace.IsLocked;
            }
        }
        /// <summary>
        /// How the script IDE's panels dock (by type id): the code editors fill the document
        /// area; the explorer, the function lookup and the watch dock at the sides; the optimizer
        /// is a document only; the back tester, strategy results and performance are documents
        /// that may dock anywhere; output, find, log, profiler and the simulated trading lists are
        /// tool panels at the bottom. None: not an IDE panel.
        /// </summary>
        internal enum BuilderPanelKind
        {
            None,
            Editor,
            LeftRight,
            DocumentOnly,
            DocumentAnywhere,
            Tool,
        }

        internal static BuilderPanelKind GetBuilderPanelKind(string typeId)
        {
            switch (typeId)
            {
                case "BUILDEREDITORSPANEL":
                    return BuilderPanelKind.Editor;
                case "BUILDEREXPLORERPANEL":
                case "BUILDERFUNCTIONLOOKUPPANEL":
                case "BUILDERFUNCTIONLOOKUPNEWPANEL":
                case "BUILDERWATCHPANEL":
                    return BuilderPanelKind.LeftRight;
                case "BUILDEROPTIMIZERPANEL":
                    return BuilderPanelKind.DocumentOnly;
                case "BUILDERBACKTESTERPANEL":
                case "BUILDERSTRATEGYRESULTSPANEL":
                case "BUILDERALCOTESTERPANEL":
                case "BUILDERPERFORMANCEPANEL":
                    return BuilderPanelKind.DocumentAnywhere;
                case "BUILDEROUTPUTPANEL":
                case "BUILDERFINDPANEL":
                case "BUILDERFINDRESULTSPANEL":
                case "BUILDERLOGPANEL":
                case "BUILDERPROFILERPANEL":
                case "BUILDERTRADESPANEL":
                case "BUILDERORDERBOOKPANEL":
                case "BUILDERPOSITIONHISTORYPANEL":
                case "BUILDERPOSITIONPANEL":
                case "BUILDERORDERSPANEL":
                    return BuilderPanelKind.Tool;
                default:
                    return BuilderPanelKind.None;
            }
        }
    }
}
