using System;

namespace App.Tables
{
    /// <summary>A column of the depth grid was dragged to another place (ColumnDisplayIndexChanged).</summary>
    public class TableSelectionEventArgs : EventArgs
    {
        public TableSelectionEventArgs(LevelItemColumn column, int displayIndex)
        {
            Column = column;
            DisplayIndex = displayIndex;
        }

        public LevelItemColumn Column { get; }
        public int DisplayIndex { get; }
    }
}
