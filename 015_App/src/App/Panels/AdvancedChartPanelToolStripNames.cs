using System.Collections.ObjectModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using ButtonPanel = Positions.ButtonPanel;

namespace App.Panels
{
    /// <summary>
    /// The chart panel's tool strip is the panels' button strip (Positions.ButtonPanel) under the
    /// chart panel's names: its controls in a row, their spacing, and a control placed from the
    /// right edge.
    /// </summary>
    internal static class AdvancedChartPanelToolStripNames
    {
        extension(ButtonPanel panel)
        {
            public Collection<Control> TopToolbar => panel.Buttons;

            public int ItemSpacing
            {
                get { return panel.Spacing; }
                set { panel.Spacing = value; }
            }
        }

        extension(ButtonPanel)
        {
        }
    }
}
