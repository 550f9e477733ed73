namespace QuickTableControls
{
    /// <summary>
    /// Putting the table back to what its row item defines (the option trader's paper table resets to these).
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>The columns' colouring as the row item defines it (the user's colour changes dropped).</summary>
        public void ResetTableStyle()
        {
            foreach (QuickTableColumn column in columns)
            {
                SetColumnColouring(column);
            }
            Invalidate();
        }

        /// <summary>
        /// The columns as the bound row item defines them: each column's header, width, visibility and
        /// alignment from its ColumnParams, in the item's order.
        /// </summary>
        public void ComposeDefaultTableColumns()
        {
            if (tableItem == null)
            {
                return;
            }
            int count = System.Math.Min(columns.Count, tableItem.ColumnCount());
            for (int i = 0; i < count; i++)
            {
                AccountSelection.ColumnParams columnParams = tableItem.GetColumnParams(i);
                if (columnParams != null)
                {
                    ApplyColumnParams(columns[i], columnParams);
                }
                columns[i].DisplayIndex = i;
            }
            SortColumns();
            RebuildColumnMenu();
            Invalidate();
        }

        /// <summary>One column (by the row item's index) as the bound row item defines it.</summary>
        public void ResetColumnToDefault(int index)
        {
            if (tableItem == null || index < 0 || index >= columns.Count || index >= tableItem.ColumnCount())
            {
                return;
            }
            AccountSelection.ColumnParams columnParams = tableItem.GetColumnParams(index);
            if (columnParams != null)
            {
                ApplyColumnParams(columns[index], columnParams);
            }
            Invalidate();
        }

        /// <summary>No sort column: the rows stay in the order they came.</summary>
        public void setDefaultSortColumns()
        {
            SortColumnIndex = -1;
            sortColumnIndices?.Clear();
            Invalidate();
        }
    }
}
