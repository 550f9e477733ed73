using TalnoNor.Workspaces;
using WeifenLuo.WinFormsUI.Docking;

namespace Docking2
{
    /// <summary>
    /// The dock manager of a workspace form: a DockPanelSuite dock panel (DockPanelHost) under the
    /// name and with the settings the form's designer gives it. The colour scheme (Theme) is kept for
    /// the form to read and change; DockPanelSuite paints the tabs and captions with its own theme.
    /// </summary>
    public class ChartEventSource : DockPanelHost
    {
        private DockMode documentMode;
        private DockStyleMode styleMode;

        public ChartEventSource()
        {
            Theme = new DockTheme();
        }

        /// <summary>How documents are placed; the documents fill the container as docked windows.</summary>
        public DockMode DocumentMode
        {
            get { return documentMode; }
            set
            {
                documentMode = value;
                DocumentStyle = DocumentStyle.DockingWindow;
            }
        }

        public DockStyleMode StyleMode
        {
            get { return styleMode; }
            set { styleMode = value; }
        }

        /// <summary>The colour scheme of the groups, tabs and captions.</summary>
        public new DockTheme Theme { get; set; }
    }
}
