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

        public GroupRow(string groupValue, GroupedDataGridView grid, object[] values)
        {
            GroupValue = groupValue;
            Title = groupValue;
            ChildRows = new List<DataGridViewRow>();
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
