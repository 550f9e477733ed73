namespace QuickTableControls
{
    /// <summary>
    /// Table members under the hashed (and other) names the panels use.
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>The count label's writer (= AmountText; the panels set it to their SetAmountText).</summary>
        public AmountTextHandler qdi
        {
            get { return AmountText; }
            set { AmountText = value; }
        }

        /// <summary>The scroll bars are hidden (saved as the panel's "HideScrollBar" property).</summary>
        public bool qiw
        {
            get { return hideScrollBars; }
            set { hideScrollBars = value; }
        }

        /// <summary>A refill of the rows begins (= BeginUpdate: the table sorts and repaints once, at qtr).</summary>
        public void qts()
        {
            BeginUpdate();
        }

        /// <summary>The refill ends (= EndUpdate).</summary>
        public void qtr(object state)
        {
            EndUpdate(state);
        }

        /// <summary>True while the rows are refilled (= IsUpdating).</summary>
        public bool avul
        {
            get { return IsUpdating; }
            set { IsUpdating = value; }
        }

        /// <summary>
        /// The table is drawn again with its items' current values, after the panel recalculated them
        /// (the vertical panel's RecalculateTotal; its older rendering calls the table's Redraw(false) there).
        /// </summary>
        public void qtm(bool fullUpdate)
        {
            UpdateAllItems(fullUpdate);
            RequestRepaint();
        }

        /// <summary>The columns menu (its last items reset the columns to default and open the columns manager).</summary>
        public System.Windows.Forms.ToolStrip __nc6a2939769822e202a6dac21
        {
            get { return columnMenu; }
        }

        /// <summary>Drops all rows before a refill (= ResetRows).</summary>
        public void qox()
        {
            ResetRows();
        }

        /// <summary>The row of an item, made when the table has none (= GetOrCreateRow).</summary>
        public TableRow qpf(GridItem item)
        {
            return GetOrCreateRow(item);
        }

        /// <summary>Turns a group's key into the text its group row shows (the details panels localize their group keys).</summary>
        public System.Func<string, string> GroupTextProvider
        {
            get { return groupKeyFormatter; }
            set { groupKeyFormatter = value; }
        }

        public System.Func<string, string> GetGroupValueToStringFunc
        {
            get { return groupKeyFormatter; }
            set { groupKeyFormatter = value; }
        }

        public System.Func<string, string> GroupCaptionProvider
        {
            get { return groupKeyFormatter; }
            set { groupKeyFormatter = value; }
        }

        /// <summary>The rows changed since the panel last wrote its count label (= isDirty), under the calendars' names.</summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        public bool IsCountDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        /// <summary>The dividends calendar's names for switches the table has (= AllowSorting, AllowColumnResize, EnableReorder).</summary>
        public bool EnableSort
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The group key's title the table sorts and shows groups by (= GroupTextProvider), under the margin info block's name.</summary>
        public System.Func<string, string> SortStringConvertFunc
        {
            get { return GroupTextProvider; }
            set { GroupTextProvider = value; }
        }

        /// <summary>What the mouse is over now (the last hit test): the IPO calendar draws its row tooltip for it.</summary>
        public HitTestInfo2 currentCell
        {
            get { return hitInfo; }
        }

        /// <summary>The portfolio accounts grid's name for the same switch (= AllowSorting).</summary>
        public bool supportSorting
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>
        /// The table is drawn with plain colours only (the portfolio accounts grid sets it); kept as set, as the
        /// table's colouring comes from its columns' alerts and the theme.
        /// </summary>
        public bool simpleColoring { get; set; }

        /// <summary>The time-zone list's and the orders grid's name for the same switch (= AllowSorting).</summary>
        public bool AllowColumnSorting
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        /// <summary>The portfolio positions panel's name for UpdateAllItems (the rows take their items' new values).</summary>
        public void UpdateRows(bool fullUpdate)
        {
            UpdateAllItems(fullUpdate);
        }

        public bool EnableColumnResize
        {
            get { return AllowColumnResize; }
            set { AllowColumnResize = value; }
        }

        public bool EnableReOrder
        {
            get { return EnableReorder; }
            set { EnableReorder = value; }
        }

        /// <summary>The rows' context menu (= PopupMenu), under the dividends calendar's name.</summary>
        public System.Windows.Forms.ContextMenuStrip RowContextMenu
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        /// <summary>The rows' context menu under the name the IPO calendar's tables use (= PopupMenu).</summary>
        public System.Windows.Forms.ContextMenuStrip rcmTable
        {
            get { return PopupMenu; }
            set { PopupMenu = value; }
        }

        /// <summary>
        /// Which columns the user may resize by dragging: all (None), or only the inner ones
        /// (QuickTableMode.ONLY_INNERS_WIDTH: the last column is not dragged, it fills the rest).
        /// </summary>
        public QuickTableMode ColumnResizeAvailableMode { get; set; }

        /// <summary>How a column is picked for resizing (by its header splitter only, or by its border too).</summary>
        public ColumnSelectMode ColumnSelectMode
        {
            get { return columnSelectMode; }
            set { columnSelectMode = value; }
        }

        /// <summary>Rows can be dragged (= AllowRowDrag).</summary>
        public bool EnableDragItems
        {
            get { return AllowRowDrag; }
            set { AllowRowDrag = value; }
        }

        // Switches the panels set right after creating a table and that nothing of the table is known
        // to read under another name; kept as set.
        public bool qdt { get; set; }
        public bool qdv { get; set; }
        public bool qdz { get; set; }
        public bool qhw { get; set; }
        public int qiq { get; set; }
        public bool qjs { get; set; }
        public bool qjw { get; set; }
        public bool qkx { get; set; }

        // The points table of the drawing's properties (App/Trading/Ui/TimeFrameTableItem.cs, PointsManagerControl)
        // under the hashed names; ChartControls/PointsManagerControl.cs is the same control with the readable
        // names, statement for statement: smq BindTable, shf SortEnabled, scs VerticalScrollbarEnabled,
        // scp MovableColumns, smz ResetRows, snh GetOrCreateRow, srw SortRowsAsync, skx RequestRepaint,
        // apsf RowHeight (0x12 = 18), apsj IsLiveUpdating.
        public void smq(GridItem item, App.Panels.ApplicationPanelBase app)
        {
            BindTable(item, app);
        }

        public bool shf
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        public bool scs
        {
            get { return VerticalScrollBar; }
            set { VerticalScrollBar = value; }
        }

        public bool scp
        {
            get { return AllowColumnMove; }
            set { AllowColumnMove = value; }
        }

        public void smz()
        {
            ResetRows();
        }

        public TableRow snh(GridItem item)
        {
            return GetOrCreateRow(item);
        }

        public void srw(object state)
        {
            SortRowsAsync(state);
        }

        public void skx()
        {
            RequestRepaint();
        }

        public int apsf
        {
            get { return RowHeight; }
            set { RowHeight = value; }
        }

        public bool apsj
        {
            get { return IsLiveUpdating; }
            set { IsLiveUpdating = value; }
        }

        // The same switches under the readable names ChartControls/PointsManagerControl.cs gives them.
        public bool SortEnabled
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        public bool VerticalScrollbarEnabled
        {
            get { return VerticalScrollBar; }
            set { VerticalScrollBar = value; }
        }

        public bool MovableColumns
        {
            get { return AllowColumnMove; }
            set { AllowColumnMove = value; }
        }

        /// <summary>A cell edit was applied (= AfterEditItem, under the older panels' name).</summary>
        public event AfterEditHandler AfterEdit
        {
            add { AfterEditItem += value; }
            remove { AfterEditItem -= value; }
        }

        // Switches whose readable names the older rendering of the aggressor balance panel
        // (AccountsUi/AggressorBalancePanel.cs) gives, statement for statement: qil AutoSizeColumns,
        // qeb AllowSort, qec AllowColumnMove, qdn SortDescending, qir ShowFilterRow, qkm AcceptsDrop.
        public bool qil
        {
            get { return AutoSizeColumns; }
            set { AutoSizeColumns = value; }
        }

        public bool qeb
        {
            get { return AllowSorting; }
            set { AllowSorting = value; }
        }

        public bool qec
        {
            get { return AllowColumnMove; }
            set { AllowColumnMove = value; }
        }

        public bool qdn
        {
            get { return sortDescending; }
            set { sortDescending = value; }
        }

        public bool qir
        {
            get { return ShowFilterRow; }
            set { ShowFilterRow = value; }
        }

        public bool qkm
        {
            get { return AllowDrop; }
            set { AllowDrop = value; }
        }

        /// <summary>
        /// The header-row setting the vertical details panels give the table after a refill (their
        /// older rendering sets the table's headerRow to 2); held as the table's value.
        /// </summary>
        public int avvv { get; set; }
    }
}
