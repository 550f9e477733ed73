using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.Binding
{
    using QuickTable = QuickTableControls.QuickTable;

    /// <summary>
    /// The settings form's editor of a field shown in a table (field type 211): the rows of the field's value in a
    /// table whose cells are edited in place. A double click on a row (ItemActivated), a change of the selected row
    /// (ItemIndexChanged, with the row's index) and an edited cell (ItemValueEdited) are reported with this editor as
    /// the sender.
    /// </summary>
    public class GridControl : UserControl
    {
        private readonly QuickTable table;
        private readonly List<ITableItem> items = new List<ITableItem>();

        public event Action<object, ITableItem> ItemActivated;

        public event Action<object, ITableItem, int> ItemIndexChanged;

        public event QuickTable.AfterEditHandler ItemValueEdited;

        public GridControl(ISettingsTableModel model)
        {
            Height = 150;
            table = new QuickTable();
            table.Dock = DockStyle.Fill;
            table.AllowSorting = false;
            table.AllowColumnReorder = false;
            table.AllowEdit = true;
            table.HeaderVisible = true;
            if (model != null)
            {
                foreach (ITableItem item in model.GetEnumerator())
                {
                    items.Add(item);
                }
            }
            if (items.Count > 0)
            {
                table.BindTable(items[0], null);
                foreach (ITableItem item in items)
                {
                    table.GetOrCreateRow(item);
                }
            }
            table.ItemDoubleClick += OnItemDoubleClick;
            table.SelectionChanged += OnSelectionChanged;
            table.AfterEditItem += OnAfterEditItem;
            Controls.Add(table);
        }

        /// <summary>The rows shown, in their order.</summary>
        public List<ITableItem> Items
        {
            get { return items; }
        }

        private void OnItemDoubleClick(ITableItem item, int index)
        {
            if (ItemActivated != null)
            {
                ItemActivated(this, item);
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            ITableItem item = table.CurrentItem;
            if (item != null && ItemIndexChanged != null)
            {
                ItemIndexChanged(this, item, items.IndexOf(item));
            }
        }

        private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            if (ItemValueEdited != null)
            {
                ItemValueEdited(this, item, index, value, comboIndex);
            }
        }
    }
}
