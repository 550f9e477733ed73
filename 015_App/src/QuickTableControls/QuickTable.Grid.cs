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
        /// <summary>The rows the table shows now (in the table's order, those its filter lets through).</summary>
        public IEnumerable<TableRow> GetVisibleRows()
        {
            var result = new List<TableRow>();
            foreach (TableRow row in Rows)
            {
                if (row.Visible)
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
                    if (rowsByItemId.TryGetValue(id, out row) && row.Visible)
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

        /// <summary>The rows take their items' values again without re-sorting (= UpdateAllItems(false)).</summary>
        public void NotifyDataUpdatedNoRecalculation()
        {
            UpdateAllItems(false);
        }

        /// <summary>What a double / single click on a cell does (the consensus tables switch both off).</summary>
        public int CellDoubleClick { get; set; }

        public bool CellSingleClick { get; set; }
    }
}
