using System;

namespace App.Tables
{
    /// <summary>A column of the depth grid was shown or hidden (ColumnVisibilityChanged).</summary>
    public class TableRowEventArgs : EventArgs
    {
        public TableRowEventArgs(LevelItemColumn column, bool visible)
        {
            Column = column;
            Visible = visible;
        }

        public LevelItemColumn Column { get; }
        public bool Visible { get; }
    }
}
