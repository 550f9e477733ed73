using System.Collections.Generic;
using System.Drawing;

namespace App.Tables
{
    /// <summary>
    /// One row of the level-2 depth grid: the base of the quote level rows and the working-order rows
    /// the market depth panel builds for each side of the book (the grid takes them as one list).
    /// The panel colours a row (back and text brush) and may colour single columns over it (the size
    /// or source column matched by a colour condition); the grid paints a cell with the column's brush
    /// when it has one, else with the row's.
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
            return columnBackBrushes.TryGetValue(column, out var brush) ? brush : backBrush;
        }

        public Brush GetColumnTextBrush(LevelItemColumn column)
        {
            return columnForeBrushes.TryGetValue(column, out var brush) ? brush : foreBrush;
        }

        /// <summary>The row's text in a column (empty where the row has no such value).</summary>
        protected abstract string GetText(LevelItemColumn column);

        // The cell texts the grid paints and exports, by column: Qty = the size, Price, Mp = the market
        // participant, V = the cumulative volume down to the row, N = the number of orders, E = the quoting
        // source, U = the update time, Avg = the average price down to the row, BQty = the day's traded
        // volume, Delta = the level's number, AQty / PS / ExtraText: no value of a level reads as them.
        public string SizeStr => GetText(LevelItemColumn.Qty);
        public string Price => GetText(LevelItemColumn.Price);
        public string MMID => GetText(LevelItemColumn.Mp);
        public string Add => GetText(LevelItemColumn.V);
        public string Bid => GetText(LevelItemColumn.N);
        public string Update => GetText(LevelItemColumn.E);
        public string Upd => GetText(LevelItemColumn.U);
        public string Avg => GetText(LevelItemColumn.AVG);
        public string BQty => GetText(LevelItemColumn.B);
        public string AQty => GetText(LevelItemColumn.A);
        public string Delta => GetText(LevelItemColumn.D);
        public string PS => GetText(LevelItemColumn.P);
        public string ExtraText => GetText(LevelItemColumn.Extra);
    }
}
