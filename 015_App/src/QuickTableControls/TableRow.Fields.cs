using System.Collections.Generic;
using System.Drawing;
using Accounts;

namespace QuickTableControls
{
    /// <summary>
    /// The state of a table row as the table's pieces and the panels reach it (its Item and its Cells).
    /// </summary>
    public partial class TableRow
    {
        internal QuickTable _table;
        internal ITableItem _item;
        internal CellCollection _cells;
        internal List<TableRow> _children;
        internal TableRow _parent;
        internal string _parentId;
        internal bool _isVisible;
        private string _guid;
        private Color _backColor;
        private Color _foreColor;
        private SolidBrush _backBrush;
        private SolidBrush _foreBrush;
        private bool _filterState;
        private bool _filterFlag;
        private bool _hasRowColour;
        private bool _isActive;
        private bool _isDirty;
        private bool _isExpanded;
        private bool _isSelectable;
        private bool _isShown;
        private bool _needsRefresh;
        private bool _valuesChanged;
        private bool _isMatch = true;

        /// <summary>The item the row shows; null for a group row.</summary>
        public ITableItem Item
        {
            get { return _item; }
        }

        public TableItemBase rowBase
        {
            get { return _item as TableItemBase; }
        }

        public bool HasData
        {
            get { return _item != null; }
        }

        /// <summary>The row's cells, one per column of the table.</summary>
        public CellCollection Cells
        {
            get { return _cells; }
        }

        public QuickTable Table
        {
            get { return _table; }
        }

        /// <summary>The row of a tree the row hangs under (null at the top).</summary>
        public TableRow ParentRow
        {
            get { return _parent; }
        }

        public List<TableRow> ChildRows
        {
            get { return _children; }
        }

        /// <summary>The rows and the groups above this one are expanded, so the row can be shown.</summary>
        public bool ParentExpanded
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        public bool Visible
        {
            get { return _filterState; }
            set { _filterState = value; }
        }

        /// <summary>The row matches the table's filters and the current search (rows that don't are not drawn).</summary>
        public bool MatchesFilter
        {
            get { return _filterFlag && _isMatch; }
            set { _filterFlag = value; }
        }

        /// <summary>The row matches the current search (true while there is none).</summary>
        public bool IsMatch
        {
            get { return _isMatch; }
            set { _isMatch = value; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>The values changed since the alerts were last checked.</summary>
        public bool NeedsAlertCheck
        {
            get { return _valuesChanged; }
            set { _valuesChanged = value; }
        }

        /// <summary>Some child of this (group) row has an alert.</summary>
        public bool HasAlert { get; set; }

        /// <summary>The row is shown without a group header above it.</summary>
        public bool existHeaderRow { get; set; }

        public bool IsSummary
        {
            get { return false; }
        }

        /// <summary>The row shows no values yet (a placeholder line of a depth table).</summary>
        public bool IsBlank { get; set; }

        /// <summary>Where the row was drawn last.</summary>
        public Rectangle Bounds;

        public bool Selectable
        {
            get { return _isSelectable; }
            set { _isSelectable = value; }
        }

        /// <summary>The row may be removed to keep the table within its row limit (item rows are).</summary>
        public bool IsModifiable
        {
            get { return _item != null; }
        }

        public bool PassesFilter
        {
            get { return _filterFlag; }
        }

        public SolidBrush BackBrush
        {
            get { return _backBrush; }
        }

        public SolidBrush ForeBrush
        {
            get { return _foreBrush; }
        }
    }
}
