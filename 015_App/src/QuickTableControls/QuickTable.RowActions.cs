using System.Collections.Generic;
using System.Drawing;

namespace QuickTableControls
{
    public partial class QuickTable
    {
        /// <summary>The cell each row's cell button was last drawn in (its click is tested against it).</summary>
        private readonly Dictionary<TableRow, Rectangle> actionCellBounds = new Dictionary<TableRow, Rectangle>();

        /// <summary>Draws a column's cell button in the row's cell: shown on the hovered row (or always), lit while the mouse is on it.</summary>
        private void PaintAdditionalAction(Graphics gr, RowActionButton action, TableRow row, Rectangle cellBounds)
        {
            actionCellBounds[row] = cellBounds;
            action.Paint(gr, cellBounds, row.Bounds.Contains(mouseLocation), action.GetBounds(cellBounds).Contains(mouseLocation));
        }

        /// <summary>A mouse-down on the column's cell button of that row raises the button's Clicked; true when it did.</summary>
        private bool HandleAdditionalAction(int columnIndex, TableRow row, Point location)
        {
            RowActionButton action = columnIndex >= 0 && columnIndex < tableColumns.Count ? tableColumns[columnIndex].AdditionalAction : null;
            Rectangle bounds;
            return action != null && row != null && actionCellBounds.TryGetValue(row, out bounds) && action.HandleClick(row, bounds, location);
        }
    }
}
