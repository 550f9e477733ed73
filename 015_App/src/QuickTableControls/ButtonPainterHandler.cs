using System.Drawing;
using System.Windows.Forms;
using GridCellEditors;

namespace QuickTableControls
{
    /// <summary>
    /// A column's cell button (GridCellEditors.ButtonPainter) as the table's column handler: the cells are
    /// drawn by the painter and a mouse-down on a cell goes to it first (its button raises AdditionClicked).
    /// </summary>
    public class ButtonPainterHandler : ColumnHandler
    {
        public ButtonPainterHandler(ButtonPainter painter)
        {
            Painter2 = painter;
        }

        public ButtonPainter Painter2 { get; private set; }

        public override void DrawCell(Graphics gr, CellPaintEventArgs e)
        {
            Painter2.DrawCell(gr, e);
        }

        public override bool ProcessMouseDown(TableRow row, MouseEventArgs e)
        {
            return Painter2.ProcessMouseDown(row, e);
        }
    }
}
