using System;

namespace App.Tables
{
    /// <summary>Two neighbouring columns of the depth grid were resized by dragging the border between them (ColumnSizeChanged).</summary>
    public class TableColumnEventArgs : EventArgs
    {
        public TableColumnEventArgs(LevelItemColumn firstColumn, int firstWidth, LevelItemColumn secondColumn, int secondWidth)
        {
            FirstColumn = firstColumn;
            FirstWidth = firstWidth;
            SecondColumn = secondColumn;
            SecondWidth = secondWidth;
        }

        public LevelItemColumn FirstColumn { get; }
        public int FirstWidth { get; }
        public LevelItemColumn SecondColumn { get; }
        public int SecondWidth { get; }
    }
}
