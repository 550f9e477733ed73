using System.Collections.Generic;
using System.Drawing;

namespace App.Tables
{
    /// <summary>
    /// One row of the level-2 depth grid: the base of the quote level rows and the working-order rows
    /// the market depth panel builds for each side of the book (the grid takes them as one list).
    /// The panel colours a row (back and text brush) and may colour single columns over it (the size
    /// or source column matched by a colour condition); the grid paints a column with its own brush
    /// when it has one (null: the row's).
    /// </summary>
    public abstract class BaseLevelItem
    {
        private Brush backBrush;
        private Brush foreBrush;
        private readonly Dictionary<LevelItemColumn, Brush> columnBackBrushes = new Dictionary<LevelItemColumn, Brush>();
        private readonly Dictionary<LevelItemColumn, Brush> columnForeBrushes = new Dictionary<LevelItemColumn, Brush>();

        public Brush BackBrush => backBrush;

        public Brush ForeBrush => foreBrush;

        public void SetBackBrush(Brush brush)
        {
            backBrush = brush;
        }

        public void SetForeBrush(Brush brush)
        {
            foreBrush = brush;
        }

        public void SetColumnBackBrush(LevelItemColumn column, Brush brush)
        {
            columnBackBrushes[column] = brush;
        }

        public void SetColumnForeBrush(LevelItemColumn column, Brush brush)
        {
            columnForeBrushes[column] = brush;
        }

        public Brush GetColumnBackBrush(LevelItemColumn column)
        {
            return columnBackBrushes.TryGetValue(column, out var brush) ? brush : null;
        }

        public Brush GetColumnTextBrush(LevelItemColumn column)
        {
            return columnForeBrushes.TryGetValue(column, out var brush) ? brush : null;
        }
    }
}
