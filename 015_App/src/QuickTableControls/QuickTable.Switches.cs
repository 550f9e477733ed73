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
            /// <summary>The same two settings under the names other panels use.</summary>
        public int FrozenColumns
        {
            get { return FixedColumns; }
            set { FixedColumns = value; }
        }

        public bool EnableDragColumns
        {
            get { return AllowColumnReorder; }
            set { AllowColumnReorder = value; }
        }

        // Switches the panels set once on their tables (the account details, full logs, news, high/low, IPO and
        // dividends calendars ...), written for a table with more options than this one; nothing of the table reads
        // them, they hold what the panels set.
        public bool AllowColumnSelection { get; set; }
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
        public bool SuppressRefreshOnForm { get; set; }
    }
}
