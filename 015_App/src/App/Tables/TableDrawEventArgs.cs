using System;
using System.Drawing;

namespace App.Tables
{
    /// <summary>
    /// A cell of the depth grid about to be painted (its CellPainting event): the row's item, the column,
    /// the cell's and its text's bounds, the graphics, the text and its format. A handler that paints the
    /// cell itself sets Handled, and the grid then draws nothing over it.
    /// </summary>
    public class TableDrawEventArgs : EventArgs
    {
        public TableDrawEventArgs(BaseLevelItem item, LevelItemColumn column, Rectangle rowBounds, Rectangle textBounds, Graphics graphics, string text, StringFormat alignment)
        {
            Item = item;
            Column = column;
            RowBounds = rowBounds;
            TextBounds = textBounds;
            Graphics = graphics;
            Text = text;
            Alignment = alignment;
        }

        public BaseLevelItem Item { get; }
        public LevelItemColumn Column { get; }
        public Rectangle RowBounds { get; }
        public Rectangle TextBounds { get; }
        public Graphics Graphics { get; }
        public string Text { get; }
        public StringFormat Alignment { get; }
        public bool Handled { get; set; }
    }
}
