using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>
    /// The members the settings form's lists call (its category list and its check lists): binding the row type,
    /// group rows, their colours, selecting a group, the check column's events and the column fitting.
    /// </summary>
    public partial class QuickTable
    {
        public delegate void ColumnChangedHandler(object sender, int columnIndex);

        private ColumnChangedHandler columnChanged;
        private GridCellEditors.GridFlags selectedActionType;
        private GridCellEditors.GridToggle toggleMode;

        /// <summary>What a click selects (rows or group rows); kept as set.</summary>
        public GridCellEditors.GridFlags SelectedActionType
        {
            get { return selectedActionType; }
            set { selectedActionType = value; }
        }

        /// <summary>How a click on a check cell acts; kept as set, the check cells toggle on click.</summary>
        public GridCellEditors.GridToggle ToggleMode
        {
            get { return toggleMode; }
            set
            {
                toggleMode = value;
                CheckOnClick = true;
            }
        }

        /// <summary>A whole column's values changed: the check box of its header was clicked.</summary>
        public event ColumnChangedHandler ColumnChanged
        {
            add
            {
                if (columnChanged == null)
                {
                    CheckBoxInHeaderClicked += RaiseColumnChanged;
                }
                columnChanged += value;
            }
            remove
            {
                columnChanged -= value;
                if (columnChanged == null)
                {
                    CheckBoxInHeaderClicked -= RaiseColumnChanged;
                }
            }
        }

        private void RaiseColumnChanged(QuickTable table, int columnIndex)
        {
            ColumnChangedHandler handler = columnChanged;
            if (handler != null)
            {
                handler(this, columnIndex);
            }
        }

        public Color GroupForeColor { get; set; }

        public Color SelectedGroupForeColor { get; set; }

        /// <summary>Adds the item as a group row of the table (a row the list selects as a group).</summary>
        public TableRow AddGroup(ITableItem item)
        {
            TableRow row = GetOrCreateRow(item);
            if (row != null)
            {
                row.IsGroupItemRow = true;
            }
            return row;
        }

        /// <summary>The group rows start collapsed again: the rows under them are hidden.</summary>
        public void ClearGroupExpand()
        {
            foreach (TableRow row in new List<TableRow>(rows))
            {
                if (row.HasChildren && row.IsExpanded)
                {
                    row.Collapse();
                }
            }
        }

        /// <summary>The table shows its rows again after rows were added, moved or selected.</summary>
        public void UpdateInformationAboutRows()
        {
            tableView.NeedsRedraw = true;
            Invalidate();
        }

        /// <summary>The group row becomes the only selected row.</summary>
        public void SelectGroup(TableRow row)
        {
            ClearSelectedItems();
            SelectItem(row);
        }

        /// <summary>The header's sort marks follow the sorted column (they are drawn from SortedColumnIndex).</summary>
        public void UpdateSortImages(QuickTableColumn column)
        {
            tableView.NeedsRedraw = true;
            Invalidate();
        }

        /// <summary>The column's cells are drawn again (their items' values changed).</summary>
        public void RefreshColumn(QuickTableColumn column)
        {
            tableView.NeedsRedraw = true;
            Invalidate();
        }

        /// <summary>The column gets the width of its widest text (header or cell), with a small margin.</summary>
        public void AutoFitColumn(QuickTableColumn column)
        {
            if (column == null)
            {
                return;
            }
            int index = columns.IndexOf(column);
            int width = string.IsNullOrEmpty(column.HeaderText) ? 0 : TextRenderer.MeasureText(column.HeaderText, Font).Width;
            if (index >= 0)
            {
                foreach (TableRow row in rows)
                {
                    QuickTableCell cell = row.Cells[index];
                    if (cell != null && !string.IsNullOrEmpty(cell.Text))
                    {
                        width = Math.Max(width, TextRenderer.MeasureText(cell.Text, Font).Width);
                    }
                }
            }
            column.Width = Math.Max(width + 8, 16);
        }
    }
}
