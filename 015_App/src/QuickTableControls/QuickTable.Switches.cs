namespace QuickTableControls
{
    /// <summary>
    /// Settings the panels make on a table once, when they build it.
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>
        /// The table is greyed and its active cell gets no outline (the disabled state the painter draws,
        /// e.g. while an optimization runs over the option tables).
        /// </summary>
        public bool ReadOnly
        {
            get { return isDisabled; }
            set { isDisabled = value; }
        }

        /// <summary>The number of leading columns that stay in place (the columns' Frozen flag).</summary>
        public int FixedColumns
        {
            get
            {
                int count = 0;
                while (columns != null && count < columns.Count && columns[count].Frozen)
                    count++;
                return count;
            }
            set
            {
                if (columns == null)
                    return;
                for (int i = 0; i < columns.Count; i++)
                    columns[i].Frozen = i < value;
            }
        }

        /// <summary>The user may delete the selected rows (QueueRemovals; the owner removes the items on RemoveSelectedItem).</summary>
        public bool AllowDelete { get; set; }

        /// <summary>The panel's search bar over the table can be shown and hidden.</summary>
        public bool SearchControlShowHideEnable { get; set; }

        /// <summary>The table shows a loading indicator while its data is requested.</summary>
        public bool ShowTableDataLoadIndicator { get; set; }

        /// <summary>The header menu offers the column-width items.</summary>
        public bool createWidthMenu { get; set; }

        /// <summary>The table is drawn in the flat (material) style.</summary>
        public bool useMaterial { get; set; }

        // Switches the panels set once on their tables (the account details, full logs, news, high/low, IPO and
        // dividends calendars ...), written for a table with more options than this one; nothing of the table reads
        // them, they hold what the panels set.
        public bool AllowColumnSelection { get; set; }
        public bool AllowRemoveRowsUI { get; set; }
        public bool AllowEditing { get; set; }
        public bool AllowEquallyReSizingRows { get; set; }
        public bool AllowHotkeys { get; set; }
        public bool AllowIncreasingRowsSelection { get; set; }
        public bool AllowPointTo { get; set; }
        public bool AllowUnhideColumns { get; set; }
        public bool AutoCheckBoxVisible { get; set; }
        public bool AutoSizeRows { get; set; }
        public bool BottomMarginShown { get; set; }
        public bool DisableEventFiltering { get; set; }
        public bool EditMode { get; set; }
        public bool EnableCheckBoxes { get; set; }
        public bool EnableDataProvider { get; set; }
        public bool EnableDrawLine { get; set; }
        public bool EnableFilterFullTextUI { get; set; }
        public bool EnableKeyDownFunctions { get; set; }
        public bool EnableMouseDownEvent { get; set; }
        public bool EnableSaveOrder { get; set; }
        public bool EnableThemeColors { get; set; }
        public bool HandleCompareByName { get; set; }
        public bool HandleSelection { get; set; }
        public bool haveheader { get; set; }
        public bool HighlightRowOnMouseHover { get; set; }
        public bool IsExportTable { get; set; }
        public bool IsGridSort { get; set; }
        public bool IsPanelTable { get; set; }
        public bool IsReadOnly { get; set; }
        public bool lastRowLineEnabled { get; set; }
        public bool lastRowLineLastColumnOnly { get; set; }
        public bool linger { get; set; }
        public bool NeedSaveState { get; set; }
        public bool ShowCopyHeader { get; set; }
        public bool ShowMenuButton { get; set; }
        public bool ShowReorderColumnMenu { get; set; }
        public bool ShowSizeFilter { get; set; }
        public bool UpdatingRows { get; set; }
        public bool UseCustomSort { get; set; }
            /// <summary>The help text an empty table shows (= EmptyText; null shows none).</summary>
        public object HelpComment
        {
            get { return EmptyText; }
            set { EmptyText = value as string; }
        }

        // Settings other screens make once on their tables (the alert editors' captions, the settings screens, the
        // portfolio and order tables ...); nothing of the table reads them, they hold what the screens set.
        public string Title { get; set; }
        public string HeaderText { get; set; }
        public bool AllowSettings { get; set; }
        public bool ApplyColorProfileToCells { get; set; }
        public bool AutoRefresh { get; set; }
        public bool HasDisabledCells { get; set; }
        public bool IsShowChildAccount { get; set; }
        public bool ShowToolTips { get; set; }
            /// <summary>The table's settings under other names the screens set them by.</summary>
        public bool DrawBorders
        {
            get { return drawBorder; }
            set { drawBorder = value; }
        }

        public bool KeepSelection
        {
            get { return selectionMode.HasFlag(TableSelectionMode.KeepSelection); }
            set { selectionMode = value ? selectionMode | TableSelectionMode.KeepSelection : selectionMode & ~TableSelectionMode.KeepSelection; }
        }

        // More switches of the same kind (the margin info, options, script data, MAM manager, watchlist, alert,
        // quick SL/TP presets and settings screens' tables); nothing of the table reads them.
        public bool AllowCellEdit { get; set; }
        public bool AllowColumnFilter { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowProperties { get; set; }
        public bool AllowUserToAddRows { get; set; }
        public bool AllowUserToResizeRows { get; set; }
        public bool AlwaysShowGroupPanel { get; set; }
        public bool ArraySorted { get; set; }
        public bool AutoItemAdding { get; set; }
        public bool CalcMinRowWidth { get; set; }
        public bool CheckOnClick { get; set; }
        public bool ClickToColumn { get; set; }
        public bool DetailGrouped { get; set; }
        public bool EnableDragDrop { get; set; }
        public bool EnableStatistics { get; set; }
        public bool FillEmptySpace { get; set; }
        public bool FixedLayout { get; set; }
        public bool GroupAndMergeVisible { get; set; }
        public bool GroupsDefaultCollapsed { get; set; }
        public bool HasInsertedColumns { get; set; }
        public bool HideSelection { get; set; }
        public bool HighlightHoveredRow { get; set; }
        public bool HighlightOnHover { get; set; }
        public bool IgnoreEvents { get; set; }
        public bool IsDragSource { get; set; }
        public bool IsDynamicChanges { get; set; }
        public bool IsEditable { get; set; }
        public bool IsHScrollBar { get; set; }
        public bool IsPositionMode { get; set; }
        public bool IsPureSorting { get; set; }
        public bool IsShowNewString { get; set; }
        public bool LinkExpandingToRowCollapsingEnabled { get; set; }
        public bool MergeAllEqualColumnsInRow { get; set; }
        public bool MultiLink { get; set; }
        public bool pprcIncludeBaseForwards { get; set; }
        public bool pprcIncludeForward90Days { get; set; }
        public bool pprcIncludeForwards { get; set; }
        public bool RedrawList { get; set; }
        public bool showDisplayAmounts { get; set; }
        public bool ShowFocus { get; set; }
        public bool ShowFocusRectangle { get; set; }
        public bool ShowHorizontalGridLines { get; set; }
        public bool ShowVerticalGridLines { get; set; }
        public bool StretchLastColumn { get; set; }
        public bool ShowHeaderFilter { get; set; }
        public bool ShowRowHeaderColumn { get; set; }
        public bool ShowRowNumbers { get; set; }
        public bool showSymbolsColumn { get; set; }
        public bool ShowToolbar { get; set; }
        public bool showZeroRows { get; set; }
        public bool StopMouseMove { get; set; }
        public bool TouchScrolling { get; set; }
        public bool UseFastRow { get; set; }

        // The rows' and the alternate rows' cell styles the quick SL/TP presets grid sets; the table draws its rows in
        // the theme's colours and reads neither.
        public CellStyle PrimaryStyle { get; set; }
        public CellStyle SecondaryStyle { get; set; }

            /// <summary>The panel's tool strip shown with the table (the returns and groups panels hand it over); held.</summary>
        public System.Windows.Forms.ToolStrip LinkedToolBar { get; set; }

        public System.Windows.Forms.ToolStrip headertxt { get; set; }

        /// <summary>The rows' menu as the program's popup (= PopupMenu); the opening check set before it moves to it.</summary>
        public ChartTools.ChartActionToolStrip toolstrip
        {
            get { return PopupMenu as ChartTools.ChartActionToolStrip; }
            set
            {
                System.ComponentModel.CancelEventHandler opening = ContextMenuOpening;
                ContextMenuOpening = null;
                PopupMenu = value;
                ContextMenuOpening = opening;
            }
        }

        /// <summary>Refreshes every column of the row with that item id (nothing when no row has it).</summary>
        public void UpdateRowAllColumns(string itemId)
        {
            TableRow row = FindRow(itemId);
            if (row != null)
                UpdateRowAllColumns(row);
        }

        /// <summary>The provider of a group row's totals (the filled orders panel's; null: the rows' own sums).</summary>
        public GroupTotalHandler GroupTotalCallback
        {
            get { return groupTotalProvider; }
            set { groupTotalProvider = value; }
        }

        /// <summary>A refresh the omnibus accounts grid marks and applies later; held.</summary>
        public bool RefreshPending { get; set; }

        /// <summary>The watchlist's populate anchor (saved, cleared to -1 while rows are added, put back; -1: none).</summary>
        public int currentPopulatedTableRow { get; set; } = -1;
        /// <summary>The columns whose values the rows' hover tooltip shows (the IPO calendar's listed table lists them).</summary>
        public System.Collections.Generic.List<int> ShowedColumnsIndex { get; } = new System.Collections.Generic.List<int>();

        /// <summary>A text for the table's hover tooltip in place of the cells' own (the instrument details panel sets
        /// it while a synthetic instrument is shown, null otherwise); held.</summary>
        public string CustomToolTip { get; set; }

        /// <summary>The rows by item id under the positions panel's name (it asks whether any position row exists).</summary>
        public System.Collections.Generic.Dictionary<string, TableRow> positionsMap
        {
            get { return rowsByItemId; }
        }

        /// <summary>
        /// The columns' display indexes and visibility, set one by one by the caller, take effect: the update columns,
        /// the display order and the column menu are rebuilt and the table repaints (what RefreshColumns does after
        /// its reset to the binding order; the portfolio positions panel lays its columns out so).
        /// </summary>
        public void ApplyColumnLayout()
        {
            CollectUpdateColumns();
            SortColumns();
            RebuildColumnMenu();
            RequestRepaint();
        }

        /// <summary>The panel's menu strip the log grid is given (held).</summary>
        public System.Windows.Forms.ToolStrip MenuToolStrip { get; set; }

        /// <summary>
        /// While a tooltip is up, shows the tooltip text of the cell under the mouse again in the same place
        /// (a news row calls it after its read state changed its text). Nothing happens when no tooltip is
        /// shown or the mouse is not over a cell of a plain row.
        /// </summary>
        public void UpdateToolTip()
        {
            if (shownTooltip == null)
                return;
            HitTestInfo2 hit = HitTest(PointToClient(MousePosition));
            if (hit == null || hit.RowIndex < 0 || hit.RowIndex >= rows.Count || hit.ColumnIndex < 0)
                return;
            if (rows[hit.RowIndex] is GroupRow)
                return;
            var cell = rows[hit.RowIndex].Cells[hit.ColumnIndex, true];
            if (cell != null)
                ShowTooltip(cell.TooltipText, shownTooltipArea);
        }
    }
}
