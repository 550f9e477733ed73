using System.Drawing;

namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>The column can be sorted on (= AllowSorting), under the name the check-box list uses.</summary>
        public bool AllowSort
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The same flag under the event log's name (= AllowSorting).</summary>
        public bool Sortable
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The column's cells are buttons (= IsButtonColumn).</summary>
        public bool HasButton
        {
            get { return IsButtonColumn; }
            set { IsButtonColumn = value; }
        }

        /// <summary>The column's own renderer (CellRenderer) under the IPO calendar's name.</summary>
        public CellStyle CustomPainter
        {
            get { return CellRenderer; }
            set { CellRenderer = value; }
        }

        public bool IsButton
        {
            get { return IsButtonColumn; }
            set { IsButtonColumn = value; }
        }

        /// <summary>The column is hidden (= Hidden).</summary>
        public bool IsHidden
        {
            get { return Hidden; }
            set { Hidden = value; }
        }

        /// <summary>The column's text colour under its hashed name (= ForeColor).</summary>
        public Color avxu
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }
    }
}
