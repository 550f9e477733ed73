using System.Collections.Generic;

namespace AccountSelection
{
    /// <summary>
    /// What a QuickTableControl shows and does: its header text key, its items (and a new one, or the template item
    /// the table's columns are bound from), the fixed style of a column (none: the cell's own, editable), and what a
    /// button click or an edit of an item's cell does (true: the item is dropped, or its cells need refilling).
    /// </summary>
    public abstract class ItemProvider
    {
        public abstract string HeaderKey { get; }

        public abstract ITableItem2.ITableItem CreateItem(bool template);

        public abstract IEnumerable<ITableItem2.ITableItem> GetItems();

        public virtual QuickTableControls.CellStyle GetColumnStyle(int columnIndex)
        {
            return null;
        }

        public virtual bool HandleButton(ITableItem2.ITableItem item, int columnIndex)
        {
            return false;
        }

        public virtual bool HandleEdit(object sender, ITableItem2.ITableItem item, int columnIndex, object value, int comboIndex)
        {
            return false;
        }
    }
}
