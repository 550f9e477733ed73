using System.Drawing;

namespace QuickTableControls
{
    /// <summary>A cell about to be drawn, for a renderer or a DrawCell handler; Handled skips the default text.</summary>
    public class CellPaintEventArgs
    {
        public CellPaintEventArgs(QuickTable table, ITableItem item, int columnIndex, QuickTableCell cell, Font font,
            StringFormat format, SolidBrush brush, Rectangle bounds)
        {
            Table = table;
            Item = item;
            ColumnIndex = columnIndex;
            Cell = cell;
            Font = font;
            Format = format;
            Brush = brush;
            Bounds = bounds;
            RowIndex = -1;
        }

        public QuickTable Table { get; private set; }

        public ITableItem Item { get; private set; }

        public int ColumnIndex { get; private set; }

        public int RowIndex { get; set; }

        public QuickTableCell Cell { get; private set; }

        public Font Font { get; private set; }

        public StringFormat Format { get; private set; }

        public SolidBrush Brush { get; private set; }

        public Rectangle Bounds { get; set; }

        /// <summary>The handler drew the cell; the table draws no text.</summary>
        public bool Handled { get; set; }

        public object Value
        {
            get { return Cell == null ? null : Cell.Value; }
        }

        public string Text
        {
            get { return Cell == null ? null : Cell.Text; }
        }
    }
}
