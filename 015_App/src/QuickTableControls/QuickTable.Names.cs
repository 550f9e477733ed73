using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>
    /// The table's settings, rows and events under the names the panels, screens and controls use
    /// (several files name one setting differently: AllowColumnResize, AllowUserToResizeColumns and
    /// IsColumnResizable are the one column-resize switch). Each reads and writes the table's own
    /// state (the fields the constructor sets up).
    /// </summary>
    public partial class QuickTable
    {
        #region Switches

        /// <summary>A right click on the rows opens the table's context menu.</summary>
        public bool ShowContextMenu
        {
            get { return allowContextMenu; }
            set { allowContextMenu = value; }
        }

        /// <summary>A right click on the header opens the column menu (columns manager, hiding ...).</summary>
        public bool ShowColumnMenu
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        /// <summary>
        /// Makes the given row the hovered one (the table draws hover where the mouse location falls), or no row
        /// when null - the consensus panel clears it after it has rebuilt its rows.
        /// </summary>
        public void SetHoveredRow(TableRow row)
        {
            mouseLocation = row != null
                ? new System.Drawing.Point(row.Bounds.X + row.Bounds.Width / 2, row.Bounds.Y + row.Bounds.Height / 2)
                : new System.Drawing.Point(-1, -1);
            RequestRepaint();
        }

        /// <summary>The columns can be resized by dragging their header borders.</summary>
        public bool AllowColumnResize
        {
            get { return allowColumnResize; }
            set { allowColumnResize = value; }
        }

        public bool AllowColumnReorder
        {
            get { return allowColumnMove; }
            set { allowColumnMove = value; }
        }

        public bool ShowFilterRow
        {
            get { return allowFilter; }
            set { allowFilter = value; }
        }

        /// <summary>The rows can be exported (the panel menu offers it).</summary>
        public bool AllowExport
        {
            get { return allowExport; }
            set { allowExport = value; }
        }

        /// <summary>The rows can be printed (the panel menu offers it).</summary>
        public bool showPrintButton
        {
            get { return allowPrint; }
            set { allowPrint = value; }
        }

        public bool AllowGrouping
        {
            get { return groupingEnabled; }
            set { groupingEnabled = value; }
        }

        public bool AllowRowDrag
        {
            get { return rowDragEnabled; }
            set { rowDragEnabled = value; }
        }

        /// <summary>The new rows go to the top of the table (else the bottom).</summary>
        public bool AddRowsOnTop
        {
            get { return !addToBottom; }
            set { addToBottom = !value; }
        }

        public bool AutoSizeColumns
        {
            get { return autoSizeColumns; }
            set { autoSizeColumns = value; }
        }

        /// <summary>The table draws no border round itself.</summary>
        public bool NoBorder
        {
            get { return !drawBorder; }
            set { drawBorder = !value; }
        }

        public CellBorderStyle2 CellBorder
        {
            get { return borderStyle; }
            set { borderStyle = value; }
        }

        /// <summary>The scroll bars the table shows.</summary>
        public TableScrollMode ScrollMode
        {
            get
            {
                if (showVerticalScroll)
                {
                    return showHorizontalScroll ? TableScrollMode.Both : TableScrollMode.Vertical;
                }
                return showHorizontalScroll ? TableScrollMode.Horizontal : TableScrollMode.None;
            }
            set
            {
                showVerticalScroll = value == TableScrollMode.Both || value == TableScrollMode.Vertical;
                showHorizontalScroll = value == TableScrollMode.Both || value == TableScrollMode.Horizontal;
            }
        }

        public bool HorizontalScrollBar
        {
            get { return showHorizontalScroll; }
            set { showHorizontalScroll = value; }
        }

        public bool VerticalScrollBar
        {
            get { return showVerticalScroll; }
            set { showVerticalScroll = value; }
        }

        public bool ShowScrollBar
        {
            get { return !hideScrollBars; }
            set { hideScrollBars = !value; }
        }

        /// <summary>A click selects the whole row.</summary>
        public bool FullRowSelect
        {
            get { return selectionMode.HasFlag(TableSelectionMode.FullRowSelect); }
            set { selectionMode = value ? selectionMode | TableSelectionMode.FullRowSelect : selectionMode & ~TableSelectionMode.FullRowSelect; }
        }

        /// <summary>Several rows can be selected (Ctrl/Shift clicks).</summary>
        public bool AllowMultiSelect
        {
            get { return selectionMode.HasFlag(TableSelectionMode.MultiRow); }
            set { selectionMode = value ? selectionMode & ~TableSelectionMode.SingleSelect | TableSelectionMode.MultiRow : selectionMode & ~TableSelectionMode.MultiRow | TableSelectionMode.SingleSelect; }
        }

        /// <summary>The text shown in an empty table (e.g. "Loading...", "No data").</summary>
        public string EmptyText
        {
            get { return emptyText; }
            set { emptyText = value; RequestRepaint(); }
        }

        /// <summary>The text of the table's search/filter box.</summary>
        public string FilterText
        {
            get { return filterText; }
            set { filterText = value; }
        }

        /// <summary>How the table limits its rows (QuickTableMode.Limited: at most MaxRowCount).</summary>
        public QuickTableMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }
#endregion
#region Menus and callbacks

        /// <summary>The groups can be collapsed and expanded (= their plus/minus expander shown).</summary>
        public bool CollapsibleGroups
        {
            get { return showGroupExpanders; }
            set { showGroupExpanders = value; }
        }

        /// <summary>Lines are drawn between the rows: the horizontal part of the drawn grid style (GridShow).</summary>
        public bool ShowRowBorders
        {
            get { return borderStyle == CellBorderStyle2.HGrid || borderStyle == CellBorderStyle2.Both; }
            set
            {
                bool vertical = borderStyle == CellBorderStyle2.VGrid || borderStyle == CellBorderStyle2.Both;
                borderStyle = value ? (vertical ? CellBorderStyle2.Both : CellBorderStyle2.HGrid) : (vertical ? CellBorderStyle2.VGrid : CellBorderStyle2.None);
            }
        }

        /// <summary>The first column (the check-box column of the check lists) shows a check box in its header.</summary>
        public bool ShowCheckBoxInHeader
        {
            get { return columns.Count > 0 && columns[0].HasHeaderCheckBox; }
            set
            {
                if (columns.Count > 0)
                    columns[0].HasHeaderCheckBox = value;
            }
        }

        /// <summary>The table draws no row-header column: it reads false, and the callers only ever turn it off.</summary>
        public bool ShowRowHeaders
        {
            get { return false; }
            set { }
        }

        /// <summary>The matches of the search text are marked in the cells (the default; false: they are not).</summary>
        public bool HighlightSearchMatches { get; set; } = true;

        /// <summary>The brush a search match's text is drawn with over its highlight.</summary>
        public System.Drawing.Brush SearchMatchForeColor
        {
            get { return highlightTextBrush; }
            set { highlightTextBrush = value; }
        }

        /// <summary>The table's autoScroll flag under the name the log-like tables set.</summary>
        public bool AutoScrollToLast
        {
            get { return autoScroll; }
            set { autoScroll = value; }
        }

        private System.ComponentModel.CancelEventHandler rowMenuOpening;

        /// <summary>Runs when the rows' menu (PopupMenu) is about to open (it may cancel or adjust it).</summary>
        public System.ComponentModel.CancelEventHandler ContextMenuOpening
        {
            get { return rowMenuOpening; }
            set
            {
                if (PopupMenu != null && rowMenuOpening != null)
                    PopupMenu.Opening -= rowMenuOpening;
                rowMenuOpening = value;
                if (PopupMenu != null && value != null)
                    PopupMenu.Opening += value;
            }
        }

        /// <summary>Gives a column's total text (the provider the total row asks; null: the table's own sum).</summary>
        public ColumnTotalHandler TotalFormatter
        {
            get { return columnTotalProvider; }
            set { columnTotalProvider = value; }
        }

        /// <summary>Raised when a row is double clicked.</summary>
        public event GridRowEventHandler RowDoubleClicked;

        /// <summary>Raised with the double-clicked row's item and the clicked column (-1: none).</summary>
        public event AfterButtonHandler ItemDoubleClick;

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            HitTestInfo2 hit = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && hit != null && hit.Area == HitArea.Body && hit.RowIndex >= 0 && hit.RowIndex < rows.Count)
            {
                RowDoubleClicked?.Invoke(this, rows[hit.RowIndex]);
                ItemDoubleClick?.Invoke(rows[hit.RowIndex].Item, hit.ColumnIndex);
                TableDoubleClick?.Invoke(this, EventArgs.Empty);
            }
        }
#endregion
#region Rows

        /// <summary>The item of the first selected row, or null.</summary>
        public ITableItem CurrentItem
        {
            get
            {
                ArrayList selected = SelectedRows;
                return selected.Count > 0 ? selected[0] as ITableItem : null;
            }
        }

        /// <summary>The rows in the order they were added (by item id), as a list taken when read (the positions
        /// panel counts and indexes it).</summary>
        public List<TableRow> UnorderedRows
        {
            get { return new List<TableRow>(rowsByItemId.Values); }
        }

        /// <summary>The rows of the table's items (not the group rows).</summary>
        public IEnumerable<TableRow> ChildRows
        {
            get { return Rows.Where(row => !(row is GroupRow)); }
        }

        /// <summary>
        /// Scrolls so that the row at that index (among the table's rows) is the first one shown: the
        /// offset GetBorderWidth gives back, which the list panels save before a rebuild and restore after it.
        /// </summary>
        public void ScrollToPosition(int position)
        {
            scrollOffset = Math.Max(0, Math.Min(position, Math.Max(0, rows.Count - 1)));
            RequestRepaint();
        }

        /// <summary>Rows are being added in a batch: the table sorts and repaints once at the end.</summary>
        public bool IsUpdating
        {
            get { return isBatchUpdating; }
            set { isBatchUpdating = value; }
        }

        public void BeginUpdate()
        {
            isBatchUpdating = true;
        }

        /// <summary>
        /// Ends a batch of row changes: the rows are sorted, the groups the batch made take their saved expansion
        /// again (RestoreGroupExpansion, as after RebuildGroups) and the table is repainted.
        /// </summary>
        public void EndUpdate(object state)
        {
            isBatchUpdating = false;
            SortRows();
            RestoreGroupExpansion();
            RequestRepaint();
        }
#endregion
    }
}
