using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    /// <summary>
    /// A renderer docked to a side of its window: it says its size and side, and the layout gives
    /// it its rectangle.
    /// </summary>
    public interface IChartElement
    {
        Size Size { get; }
        DockStyle Docking { get; }
        Rectangle Rectangle { get; set; }
    }
}
