using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>
    /// A column's own cell renderer: it draws the column's cells (CellStyle.DrawCell: the table
    /// calls it for a column whose CellRenderer it is) and takes a mouse click on a cell of its
    /// column before the table does (true when it handled it).
    /// </summary>
    public abstract class ColumnHandler : CellStyle
    {
        public abstract bool ProcessMouseDown(TableRow row, MouseEventArgs e);
    }
}
