using AccountSelection;

namespace ITableItem2
{
    /// <summary>
    /// One row of a table as the table sees it: an id, a value and a text for each column, the
    /// column descriptions, and the listeners (the table's rows) that are told when it changes.
    /// </summary>
    public interface ITableItem
    {
        string ItemId { get; }

        int ColumnCount();

        void addItemListener(IItemListener listener);

        void removeItemListener(IItemListener listener);

        /// <summary>The text shown in the cell; value receives the raw value used to sort and filter.</summary>
        string getColumnLabel(int column, out object value);

        object getValue(int column);

        ColumnParams GetColumnParams(int i);

        /// <summary>The table shows the item's row (set by the row).</summary>
        bool IsDisplayed { get; set; }
    }
}
