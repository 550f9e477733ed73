using System.Drawing;

namespace App.Tables
{
    /// <summary>
    /// A column header being dragged in the depth grid: the display index of the column under the pointer
    /// and the dragged header's rectangle. None = no drag.
    /// </summary>
    public class ColumnDragState
    {
        public static readonly ColumnDragState None = new ColumnDragState(-1, Rectangle.Empty);

        public ColumnDragState(int hoveredColumnDisplayIndex, Rectangle draggableColumnRectangle)
        {
            HoveredColumnDisplayIndex = hoveredColumnDisplayIndex;
            DraggableColumnRectangle = draggableColumnRectangle;
        }

        public int HoveredColumnDisplayIndex { get; set; }

        public Rectangle DraggableColumnRectangle { get; set; }

        /// <summary>The two states differ (another column, another rectangle, or one of them is None).</summary>
        public static bool NotEqual(ColumnDragState a, ColumnDragState b)
        {
            if (ReferenceEquals(a, b))
                return false;
            if (a == null || b == null)
                return true;
            return a.HoveredColumnDisplayIndex != b.HoveredColumnDisplayIndex || a.DraggableColumnRectangle != b.DraggableColumnRectangle;
        }
    }
}
