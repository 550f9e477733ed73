using System.Collections.Generic;
using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// A group header row of the grouped grid: the group's value (its title), its level (0, 1, 2 for
    /// the three grouping levels; -1 for the special group, which does not toggle), the rows under it
    /// (data rows or the next level's group rows) and whether it is expanded. Expanding or collapsing
    /// shows or hides the rows under it; a data row stays hidden while it does not pass the filters.
    /// </summary>
    public class GroupRow : DataGridViewRow
    {
        private bool expanded = true;
        private readonly GroupedDataGridView grid;

        public GroupRow(string groupValue, GroupedDataGridView grid, object[] values)
        {
            GroupValue = groupValue;
            Title = groupValue;
            ChildRows = new List<DataGridViewRow>();
            this.grid = grid;
            if (grid != null)
                CreateCells(grid, values);
        }

        public string GroupValue { get; private set; }

        public string Title { get; set; }

        public int Level { get; set; }

        public List<DataGridViewRow> ChildRows { get; private set; }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                ApplyChildVisibility(Visible);
            }
        }

        /// <summary>
        /// Writes the group's totals into its cells (the text the grid shows for a group row): for each
        /// column with a total shown at this group's level, the total over the data rows under the group
        /// that pass the filters, formatted by the grid.
        /// </summary>
        public void RefreshTotals()
        {
            if (grid == null)
                return;
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            CollectDataRows(rows);
            for (int i = 0; i < Cells.Count && i < grid.Columns.Count; i++)
            {
                GroupableColumn column = grid.Columns[i] as GroupableColumn;
                CellInfo info = Cells[i].Tag as CellInfo;
                if (info == null)
                {
                    info = new CellInfo();
                    Cells[i].Tag = info;
                }
                bool shown = column != null && column.ShowTotal && column.TotalType != TotalAggregation.None
                    && (Level < 0 || Level >= column.ShowTotalGroups.Length || column.ShowTotalGroups[Level]);
                string text = shown ? grid.FormatTotal(GroupValue, column.Aggregate(rows), i, column, false) : string.Empty;
                info.Text = text;
                info.GroupText = text;
            }
        }

        private void CollectDataRows(List<DataGridViewRow> rows)
        {
            foreach (DataGridViewRow row in ChildRows)
            {
                GroupRow group = row as GroupRow;
                if (group != null)
                {
                    group.CollectDataRows(rows);
                    continue;
                }
                RowState state = row.Tag as RowState;
                if (state == null || state.PassesFilter)
                    rows.Add(row);
            }
        }

        private void ApplyChildVisibility(bool shown)
        {
            foreach (DataGridViewRow row in ChildRows)
            {
                RowState state = row.Tag as RowState;
                bool visible = shown && expanded && (state == null || state.PassesFilter);
                if (row.DataGridView != null && row.Index >= 0 && row.Visible != visible)
                    row.Visible = visible;
                GroupRow group = row as GroupRow;
                if (group != null)
                    group.ApplyChildVisibility(visible);
            }
        }
    }
}
