using System;
using System.Collections.Generic;
using System.Drawing;

namespace QuickTableControls
{
    /// <summary>
    /// The table's members under the names the market consensus panel uses for its two tables (a grid
    /// rendering of the same table).
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>Binds the table to the template item's columns (= BindTable).</summary>
        public void Position(GridItem template, App.Panels.ApplicationPanelBase panel)
        {
            BindTable(template, panel);
        }

        /// <summary>The check run before the rows' menu opens (= ContextMenuOpening).</summary>
        public System.ComponentModel.CancelEventHandler CheckCell
        {
            get { return ContextMenuOpening; }
            set { ContextMenuOpening = value; }
        }

        public event EventHandler CurrentCellChanged
        {
            add { SelectionChanged += value; }
            remove { SelectionChanged -= value; }
        }

        public Color DataGridView_SelectionForeColor
        {
            get { return SelectionForeColor; }
            set { SelectionForeColor = value; }
        }

        public Color DataGridView_SelectionBackColor
        {
            get { return SelectionBackColor; }
            set { SelectionBackColor = value; }
        }

        public string DataGridView_NoDataText
        {
            get { return NoDataText; }
            set { NoDataText = value; }
        }

        /// <summary>The first shown row (= GetBorderWidth / ScrollToPosition).</summary>
        public int GetScrollPosition()
        {
            return GetBorderWidth();
        }

        public void SetScrollPosition(int position)
        {
            ScrollToPosition(position);
        }

        public IEnumerable<TableRow> GridRows
        {
            get { return Rows; }
        }

        /// <summary>The rows the table shows now (in the table's order, those its filter lets through).</summary>
        public IEnumerable<TableRow> GetVisibleRows()
        {
            var result = new List<TableRow>();
            foreach (TableRow row in Rows)
            {
                if (row.IsVisible)
                    result.Add(row);
            }
            return result;
        }

        /// <summary>The selected rows that are still in the table and shown.</summary>
        public IEnumerable<TableRow> SelectedGridRows
        {
            get
            {
                var result = new List<TableRow>();
                foreach (string id in selectedItemIds)
                {
                    TableRow row;
                    if (rowsByItemId.TryGetValue(id, out row) && row.IsVisible)
                        result.Add(row);
                }
                return result;
            }
        }

        /// <summary>Makes the row the only selected one; null clears the selection.</summary>
        public void SelectRow(TableRow row)
        {
            ClearSelectedItems();
            SelectItem(row);
        }

        public void SetSelectedRow(TableRow row)
        {
            SelectRow(row);
        }

        /// <summary>The rows take their items' values again without re-sorting (= UpdateAllItems(false)).</summary>
        public void NotifyDataUpdatedNoRecalculation()
        {
            UpdateAllItems(false);
        }

        public void RefreshTable()
        {
            RefreshItems();
        }

        /// <summary>What a double / single click on a cell does (the consensus tables switch both off).</summary>
        public int CellDoubleClick { get; set; }

        public bool CellSingleClick { get; set; }
    }
}
