using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>Takes a mouse click on a cell of its column before the table does; true when it handled it.</summary>
    public abstract class ColumnHandler
    {
        public abstract bool ProcessMouseDown(TableRow row, MouseEventArgs e);
    }
}
