using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>A row's cell was clicked: the row's item and the column.</summary>
    public delegate void RowSelectedHandler(ITableItem item, int columnIndex);

    /// <summary>
    /// Table members under the names the positions, orders, time &amp; sales and alerts lists use.
    /// </summary>
    public partial class QuickTable
    {
        private bool isPopulated;

        private RowSelectedHandler rowSelected;

        // Switches the positions and orders panels set and that nothing of the table reads; kept as set.
        public bool NotCollapseAllGrp { get; set; }
        public bool ChangeProvider { get; set; }
        public bool UseModifyTag { get; set; }

        /// <summary>The item source the panel detaches (sets to null) before the table is disposed; kept as set.</summary>
        public object DataProvider { get; set; }

        /// <summary>The header's own menu the alerts list sets; kept as set (the header shows the column menu).</summary>
        public ContextMenuStrip HeaderMenu { get; set; }

        /// <summary>The rows were filled (the orders panel marks the grid unpopulated before a refill).</summary>
        public bool IsPopulated
        {
            get { return isPopulated; }
        }

        public void SetPopulated(bool populated)
        {
            isPopulated = populated;
        }

        /// <summary>The row order (the time &amp; sales name): QuickTableMode.Descending = the newest row first (AddRowsOnTop).</summary>
        public QuickTableMode qeh
        {
            get { return AddRowsOnTop ? QuickTableMode.Descending : QuickTableMode.None; }
            set { AddRowsOnTop = value == QuickTableMode.Descending; }
        }

        /// <summary>A row's cell was clicked (CellClicked with the row's item).</summary>
        public event RowSelectedHandler RowSelected
        {
            add
            {
                if (rowSelected == null)
                {
                    CellClicked += RaiseRowSelected;
                }
                rowSelected += value;
            }
            remove
            {
                rowSelected -= value;
                if (rowSelected == null)
                {
                    CellClicked -= RaiseRowSelected;
                }
            }
        }

        private void RaiseRowSelected(QuickTable table, int columnIndex, int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < rows.Count)
            {
                rowSelected?.Invoke(rows[rowIndex].Item, columnIndex);
            }
        }

        /// <summary>
        /// After an update: the selection keeps only the items whose rows are still in the table, which is
        /// repainted on its own thread (the positions panel calls it from its populate's pool thread).
        /// </summary>
        public void UpdateActualSelection(object state)
        {
            if (selectedItemIds == null || rowsByItemId == null)
            {
                return;
            }
            selectedItemIds.RemoveAll(id => !rowsByItemId.ContainsKey(id));
            RequestRepaint();
        }

        /// <summary>
        /// The columns of the row type (its ColumnParams), then the saved column settings over them (null
        /// keeps the defaults).
        /// </summary>
        public void InitColumns(ITableItem prototypeRow, ArrayList savedColumns)
        {
            BindTable(prototypeRow, ParentApplicationPanelNew);
            if (savedColumns != null)
            {
                callBack(savedColumns);
            }
        }

        /// <summary>
        /// The omnibus panels call these two right after switching their columns' visibility (the instrument
        /// and the sum columns among them): the table takes the new set of visible columns. Reading: nothing
        /// tells more of what "toggle" did; both lay the columns out again.
        /// </summary>
        public void ToggleInsColumn()
        {
            ApplyVisibleColumns();
        }

        public void ToggleSumColumn()
        {
            ApplyVisibleColumns();
        }

        private void ApplyVisibleColumns()
        {
            CollectUpdateColumns();
            SortColumns();
            Invalidate();
        }

        /// <summary>The user may add rows to the table (the option analyzer's line list sets it); held - rows come
        /// from the table's owner, the table offers no add-row command of its own.</summary>
        public bool AllowInsertedRows { get; set; }

        /// <summary>The user may delete rows of the table (the option analyzer's line list sets it); held like
        /// AllowInsertedRows - the owner removes rows through RemoveRow.</summary>
        public bool AllowDeletedRows { get; set; }

        /// <summary>The table's own row order (null: the sort column's comparer, RowComparer); DefaultItemSorter keeps the
        /// rows by their item ids.</summary>
        public System.Collections.Generic.IComparer<TableRow> ItemSorter { get; set; }

        /// <summary>The table takes formula columns the user adds (the settings screen offers "Add custom" only then);
        /// false unless a table sets it - held, the table adds no such column itself.</summary>
        public bool AllowCustomColumns { get; set; }
    }
}
