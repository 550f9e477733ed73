using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Panels
{
    /// <summary>
    /// The matrix panel's designer parts, written from their use: the matrix (the scalper ladder with its entry
    /// pane), the pane, the top strip the order entry toggle goes on (made with the panel on first use), and the
    /// scalper rendering's toolbar items the panel hides (not shown anywhere in this build).
    /// </summary>
    partial class MatrixPanel
    {
        private MatrixControl matrixPanelControl;
        private Positions.ButtonPanel topPanelStrip;

        private MatrixControl matrixPanel => matrixPanelControl ?? (matrixPanelControl = new MatrixControl(this));

        private Control matrixEntryPanel;

        private AdvancedButton orderEntryButton;

        /// <summary>The panel's top strip of buttons, docked at the top when first used.</summary>
        private Positions.ButtonPanel topPanel
        {
            get
            {
                if (topPanelStrip == null)
                {
                    topPanelStrip = new Positions.ButtonPanel { Dock = DockStyle.Top, Height = 27 };
                    Controls.Add(topPanelStrip);
                }
                return topPanelStrip;
            }
        }

        private readonly AdvancedButton exposureButton1 = new AdvancedButton();
        private readonly AdvancedButton settingsButton = new AdvancedButton();
        private readonly ToolStripMenuItem toolbarMenu = new ToolStripMenuItem();
        private readonly ToolStripMenuItem btnConfigTick = new ToolStripMenuItem();
        private readonly ToolStripMenuItem btnConfigStrike = new ToolStripMenuItem();
        private readonly ToolStripSeparator toolStripSeparator14 = new ToolStripSeparator();
        private readonly ToolStripMenuItem btnConfigPrice = new ToolStripMenuItem();
        private readonly ToolStripMenuItem btnConfigVolume = new ToolStripMenuItem();

        /// <summary>The matrix's own hotkey actions (none in this build).</summary>
        private readonly List<AccountSelection.ActionInfo> matrixActions = new List<AccountSelection.ActionInfo>();
    }
}
