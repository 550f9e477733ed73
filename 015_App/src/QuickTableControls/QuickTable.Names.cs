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

        public bool AllowContextMenu
        {
            get { return allowContextMenu; }
            set { allowContextMenu = value; }
        }

        public bool showPopupMenu
        {
            get { return allowContextMenu; }
            set { allowContextMenu = value; }
        }

        public bool ShowPopupMenu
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

        /// <summary>Turns a group's key into its group row's text (= GroupTextProvider), under the hotkeys page's name.</summary>
        public System.Func<string, string> GroupCaptionFormatter
        {
            get { return groupKeyFormatter; }
            set { groupKeyFormatter = value; }
        }

        /// <summary>The groups can be collapsed and expanded (= CollapsibleGroups).</summary>
        public bool GroupsExpandable
        {
            get { return showGroupExpanders; }
            set { showGroupExpanders = value; }
        }

        /// <summary>The menu the table shows on a right click (= PopupMenu).</summary>
        public ContextMenuStrip ContextToolStrip
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        /// <summary>Lines between the rows (= ShowHorizontalGridLines).</summary>
        public bool ShowRowLines
        {
            get { return ShowHorizontalGridLines; }
            set { ShowHorizontalGridLines = value; }
        }

        public bool AllowColumnMenu
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        public bool AllowColumnsManager
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        public bool AllowColumnChooser
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        public bool columnMenuShow
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        public bool AllowColumnHiding
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        public bool AllowColumnHide
        {
            get { return showColumnMenu; }
            set { showColumnMenu = value; }
        }

        /// <summary>The columns can be resized by dragging their header borders.</summary>
        public bool AllowColumnResize
        {
            get { return allowColumnResize; }
            set { allowColumnResize = value; }
        }

        public bool AllowUserToResizeColumns
        {
            get { return allowColumnResize; }
            set { allowColumnResize = value; }
        }

        public bool IsColumnResizable
        {
            get { return allowColumnResize; }
            set { allowColumnResize = value; }
        }

        /// <summary>The columns can be moved by dragging their headers.</summary>
        public bool AllowColumnMove
        {
            get { return allowColumnMove; }
            set { allowColumnMove = value; }
        }

        public bool AllowColumnReorder
        {
            get { return allowColumnMove; }
            set { allowColumnMove = value; }
        }

        /// <summary>The same switch under the omnibus accounts grid's name.</summary>
        public bool AllowColumnsReorder
        {
            get { return allowColumnMove; }
            set { allowColumnMove = value; }
        }

        /// <summary>The total row is shown (= AllowTotal; the omnibus accounts grid switches it off).</summary>
        public bool ShowTotalRow
        {
            get { return AllowTotal; }
            set { AllowTotal = value; }
        }

        /// <summary>A header dragged sideways moves its column (= AllowColumnMove).</summary>
        public bool AllowHeaderDrag
        {
            get { return allowColumnMove; }
            set { allowColumnMove = value; }
        }

        public bool AllowSort
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        public bool IsColumnMovable
        {
            get { return allowColumnMove; }
            set { allowColumnMove = value; }
        }

        /// <summary>The columns can be filtered from their headers.</summary>
        public bool AllowFiltering
        {
            get { return allowFilter; }
            set { allowFilter = value; }
        }

        public bool ShowFilter
        {
            get { return allowFilter; }
            set { allowFilter = value; }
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

        /// <summary>The rows are grouped by the group column, with group rows.</summary>
        public bool ShowGroupRows
        {
            get { return groupingEnabled; }
            set { groupingEnabled = value; }
        }

        public bool ShowGroupHeaders
        {
            get { return groupingEnabled; }
            set { groupingEnabled = value; }
        }

        public bool ShowGroups
        {
            get { return groupingEnabled; }
            set { groupingEnabled = value; }
        }

        public bool ShowGroupPanel
        {
            get { return groupingEnabled; }
            set { groupingEnabled = value; }
        }

        public bool AllowGrouping
        {
            get { return groupingEnabled; }
            set { groupingEnabled = value; }
        }

        /// <summary>The rows can be dragged to another place of the table.</summary>
        public bool AllowRowReorder
        {
            get { return rowDragEnabled; }
            set { rowDragEnabled = value; }
        }

        public bool EnableReorder
        {
            get { return rowDragEnabled; }
            set { rowDragEnabled = value; }
        }

        public bool AllowRowDrag
        {
            get { return rowDragEnabled; }
            set { rowDragEnabled = value; }
        }

        public bool allowdrag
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

        /// <summary>The columns share the table's width.</summary>
        public bool FitColumnsToWidth
        {
            get { return autoSizeColumns; }
            set { autoSizeColumns = value; }
        }

        public bool AutoFitColumns
        {
            get { return autoSizeColumns; }
            set { autoSizeColumns = value; }
        }

        public bool AutoSizeColumns
        {
            get { return autoSizeColumns; }
            set { autoSizeColumns = value; }
        }

        public bool AutoResizeColumns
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

        public bool Borderless
        {
            get { return !drawBorder; }
            set { drawBorder = !value; }
        }

        /// <summary>The lines drawn between the cells.</summary>
        /// <summary>The grid lines drawn (the "property.gridShow" setting of the list panels).</summary>
        public CellBorderStyle2 GridShow
        {
            get { return borderStyle; }
            set { borderStyle = value; }
        }

        public CellBorderStyle2 CellBorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; }
        }

        /// <summary>The lines drawn between the cells (= CellBorderStyle; the news table sets 0, none).</summary>
        public CellBorderStyle2 BorderType
        {
            get { return borderStyle; }
            set { borderStyle = value; }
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

        public bool ShowHorizontalScroll
        {
            get { return showHorizontalScroll; }
            set { showHorizontalScroll = value; }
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

        public bool VerticalScrollVisible
        {
            get { return showVerticalScroll; }
            set { showVerticalScroll = value; }
        }

        public bool ShowScrollBar
        {
            get { return !hideScrollBars; }
            set { hideScrollBars = !value; }
        }

        /// <summary>The totals row under the rows.</summary>
        public bool ShowFooter
        {
            get { return ShowTotals; }
            set { ShowTotals = value; }
        }

        /// <summary>A click selects the whole row.</summary>
        public bool FullRowSelect
        {
            get { return selectionMode.HasFlag(TableSelectionMode.Row); }
            set { selectionMode = value ? selectionMode | TableSelectionMode.Row : selectionMode & ~TableSelectionMode.Row; }
        }

        /// <summary>FullRowSelect under the name the performance table sets.</summary>
        public bool useFullRow
        {
            get { return FullRowSelect; }
            set { FullRowSelect = value; }
        }

        /// <summary>Several rows can be selected (Ctrl/Shift clicks).</summary>
        public bool AllowMultiSelect
        {
            get { return selectionMode.HasFlag(TableSelectionMode.MultiRow); }
            set { selectionMode = value ? selectionMode | TableSelectionMode.MultiRow : selectionMode & ~TableSelectionMode.MultiRow; }
        }

        public bool MultiSelect
        {
            get { return AllowMultiSelect; }
            set { AllowMultiSelect = value; }
        }

        /// <summary>The text shown in an empty table (e.g. "Loading...", "No data").</summary>
        public string EmptyText
        {
            get { return emptyText; }
            set { emptyText = value; RequestRepaint(); }
        }

        /// <summary>The empty table's text under the dividends calendar's name (waiting for data, no results).</summary>
        public string StateOrErrorText
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string NoDataString
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string NoDataText
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string EmptyMessage
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string emptyMessage
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string EmptyDataText
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string EmptyTableText
        {
            get { return EmptyText; }
            set { EmptyText = value; }
        }

        public string qbt
        {
            get { return EmptyText; }
            set { EmptyText = value; }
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

        /// <summary>The column the rows are sorted by.</summary>
        public int SortColumn
        {
            get { return SortColumnIndex; }
            set { SortColumnIndex = value; }
        }

        #endregion

        #region Menus and callbacks

        /// <summary>The menu a right click on the rows opens (the panel's menu).</summary>
        /// <summary>The column header row is shown.</summary>
        public int SortedColumnIndex
        {
            get { return SortColumnIndex; }
            set { SortColumnIndex = value; }
        }

        /// <summary>A check-box cell was clicked (AfterEditItem: the row's item, the column and the new value).</summary>
        public event AfterEditHandler RowCheckChanged
        {
            add { AfterEditItem += value; }
            remove { AfterEditItem -= value; }
        }

        /// <summary>A click gives the table the focus (and selects): IsSelectable.</summary>
        public bool AllowSelection
        {
            get { return IsSelectable; }
            set { IsSelectable = value; }
        }

        /// <summary>The group rows show their plus/minus expander.</summary>
        public bool PlusMinusIcon
        {
            get { return showGroupExpanders; }
            set { showGroupExpanders = value; }
        }

        /// <summary>The groups can be collapsed and expanded (= their plus/minus expander shown).</summary>
        public bool CollapsibleGroups
        {
            get { return showGroupExpanders; }
            set { showGroupExpanders = value; }
        }

        /// <summary>How a column is picked (= ColumnSelectMode).</summary>
        public ColumnSelectMode SelectMode
        {
            get { return ColumnSelectMode; }
            set { ColumnSelectMode = value; }
        }

        /// <summary>The table sorts itself on a header click (= AllowSorting).</summary>
        public bool HandleSorting
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The first column's header shows its check box (= ShowCheckBoxInHeader).</summary>
        public bool ShowHeaderCheckBox
        {
            get { return ShowCheckBoxInHeader; }
            set { ShowCheckBoxInHeader = value; }
        }

        /// <summary>Things may be dropped on the table (= the control's AllowDrop; its DragEnter/DragDrop follow).</summary>
        public bool DropEnabled
        {
            get { return AllowDrop; }
            set { AllowDrop = value; }
        }

        public bool EnableSelection
        {
            get { return IsSelectable; }
            set { IsSelectable = value; }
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

        public System.ComponentModel.CancelEventHandler RowContextMenuOpening
        {
            get { return ContextMenuOpening; }
            set { ContextMenuOpening = value; }
        }

        /// <summary>Gives a column's total text (the provider the total row asks; null: the table's own sum).</summary>
        public ColumnTotalHandler TotalFormatter
        {
            get { return columnTotalProvider; }
            set { columnTotalProvider = value; }
        }

        public bool ShowHeaders
        {
            get { return HeaderVisible; }
            set { HeaderVisible = value; }
        }

        public bool AllowColumnMoving
        {
            get { return AllowColumnMove; }
            set { AllowColumnMove = value; }
        }

        public bool AllowColumnResizing
        {
            get { return AllowColumnResize; }
            set { AllowColumnResize = value; }
        }

        /// <summary>The column header row is shown.</summary>
        public bool ShowTableHeader
        {
            get { return HeaderVisible; }
            set { HeaderVisible = value; }
        }

        /// <summary>The table has its total row (AllowTotal).</summary>
        public bool TotalRowVisible
        {
            get { return AllowTotal; }
            set { AllowTotal = value; }
        }

        public bool TotalVisible
        {
            get { return AllowTotal; }
            set { AllowTotal = value; }
        }

        public ContextMenuStrip ToolBar
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        /// <summary>
        /// The items of the rows the context menu was opened on: the selection (a right click opens the menu over
        /// the selected rows without changing them) = SelectedRows.
        /// </summary>
        public System.Collections.ArrayList contextClickedRows
        {
            get { return SelectedRows; }
        }

        /// <summary>The table's context menu (= PopupMenu).</summary>
        public ContextMenuStrip popup
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        /// <summary>The panel's menu strip the table shows as its own (= ToolBar).</summary>
        public ContextMenuStrip HostToolBar
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip TableContextMenu
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip ContextMenuStripControl
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip contextMenuStrip
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip ToolBarMenu
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip TableMenu
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip RowContextMenuStrip
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip ContextMenuItem
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        public ContextMenuStrip qer
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        /// <summary>Writes the panel's count label (rows shown / all rows, the filter text).</summary>
        public AmountTextHandler AmountTextCallback
        {
            get { return AmountText; }
            set { AmountText = value; }
        }

        public AmountTextHandler SetAmountSumText
        {
            get { return AmountText; }
            set { AmountText = value; }
        }

        /// <summary>Raised after a row is painted (the caller draws over it).</summary>
        public event Action<System.Drawing.Graphics, TableRow> RowPainted
        {
            add { PaintRow += value; }
            remove { PaintRow -= value; }
        }

        /// <summary>Raised when a row is double clicked.</summary>
        public event GridRowEventHandler RowDoubleClicked;

        /// <summary>Raised with the double-clicked row's item and the clicked column (-1: none).</summary>
        public event AfterButtonHandler ItemDoubleClick;

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            HitTestInfo2 hit = HitTest(e.Location);
            if (hit != null && hit.Area == HitArea.Body && hit.RowIndex >= 0 && hit.RowIndex < rows.Count)
            {
                RowDoubleClicked?.Invoke(this, rows[hit.RowIndex]);
                ItemDoubleClick?.Invoke(rows[hit.RowIndex].Item, hit.ColumnIndex);
                TableDoubleClick?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Rows

        /// <summary>The items of the selected rows.</summary>
        public ArrayList SelectedItems
        {
            get { return SelectedRows; }
        }

        /// <summary>The item of the first selected row, or null.</summary>
        public GridItem CurrentItem
        {
            get
            {
                ArrayList selected = SelectedRows;
                return selected.Count > 0 ? selected[0] as GridItem : null;
            }
        }

        /// <summary>The item the table is bound to, which formats the totals row.</summary>
        public GridItem TotalItem
        {
            get { return Data; }
        }

        /// <summary>The rows in the table's order.</summary>
        public List<TableRow> Items
        {
            get { return Rows; }
        }

        public List<TableRow> sortedPos
        {
            get { return Rows; }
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

        /// <summary>The row of the item with that id, or null.</summary>
        public TableRow RetrieveRow(string itemId)
        {
            return FindRow(itemId);
        }

        /// <summary>The row of the item, added when the table has none for it yet.</summary>
        public TableRow AddRow(GridItem item)
        {
            return GetOrCreateRow(item);
        }

        public TableRow AddRowData(GridItem item)
        {
            return GetOrCreateRow(item);
        }

        public TableRow AddItem(GridItem item)
        {
            return GetOrCreateRow(item);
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

        /// <summary>The table is drawn again (RequestRepaint).</summary>
        public void Redraw()
        {
            RequestRepaint();
        }

        /// <summary>Removes all rows.</summary>
        public void Clear()
        {
            ResetRows();
        }

        public void ClearItems()
        {
            ResetRows();
        }

        public void ClearRows()
        {
            ResetRows();
        }

        /// <summary>The rows take their items' current values again (cells recomputed) and the table is redrawn.</summary>
        public void RefreshItems()
        {
            UpdateAllItems(true);
        }

        public void RefreshRows()
        {
            UpdateAllItems(true);
        }

        /// <summary>Rows are being added in a batch: the table sorts and repaints once at the end.</summary>
        public bool IsUpdating
        {
            get { return isBatchUpdating; }
            set { isBatchUpdating = value; }
        }

        /// <summary>The batch flag (IsUpdating) under the order book's and the filled orders panel's names.</summary>
        public bool IsBulkAdding
        {
            get { return isBatchUpdating; }
            set { isBatchUpdating = value; }
        }

        public bool SuspendUpdates
        {
            get { return isBatchUpdating; }
            set { isBatchUpdating = value; }
        }

        public bool IsAddingRows
        {
            get { return isBatchUpdating; }
            set { isBatchUpdating = value; }
        }

        public void BeginUpdate()
        {
            isBatchUpdating = true;
        }

        /// <summary>Ends a batch of row changes: the rows are sorted and the table repainted.</summary>
        public void EndUpdate(object state)
        {
            isBatchUpdating = false;
            SortRows();
            RequestRepaint();
        }

        #endregion

        /// <summary>The space between a cell's border and its text on either side (the renderers inset their text by it).</summary>
        public int CellPadding
        {
            get { return spacingWidth; }
            set { spacingWidth = value; }
        }
    }
}
