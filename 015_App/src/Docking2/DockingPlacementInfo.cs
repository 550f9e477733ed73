using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Docking2
{
    /// <summary>
    /// Where a window dragged over a workspace was dropped, for the panel that opens in its place
    /// (Workspace.AddPanel reads it as FloatingPlacement): the side it docked to (Fill: a tab of an
    /// existing pane), the bounds when it stayed floating, the pane it joined, and the share of the
    /// side it took.
    /// </summary>
    public class DockingPlacementInfo
    {
        public DockStyle dis = DockStyle.None;

        public Rectangle div = Rectangle.Empty;

        public DockPane dit;

        public double diw;
    }
}
