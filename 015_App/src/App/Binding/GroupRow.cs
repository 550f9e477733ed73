using System.Windows.Forms;
using AccountSelection;
using Accounts;
using ITableItem2;

namespace App.Binding
{
    /// <summary>
    /// A row of the settings form's category list: a category of settings within its section (column 0, hidden: the
    /// section; column 1: the name shown; column 2, hidden: the key the list sorts by). The row without a category
    /// stands for the section itself.
    /// </summary>
    public class GroupRow : TableItemBase, ITableItem
    {
        private static int nextId;

        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("", 0, ColumnAlignment.Left, false, false),
            new ColumnParams("", 180, ColumnAlignment.Left, false, true),
            new ColumnParams("", 0, ColumnAlignment.Left, false, false)
        };

        private readonly string itemId;
        private readonly string text;
        private readonly string sortKey;

        /// <summary>The row type the list is bound to (no category).</summary>
        public GroupRow()
            : this(null, null, GroupingStrategy.Default)
        {
        }

        public GroupRow(string category, string section, GroupingStrategy strategy)
            : base(null)
        {
            itemId = (++nextId).ToString();
            Category = category;
            Section = section;
            if (strategy == null)
            {
                strategy = GroupingStrategy.Default;
            }
            text = strategy.GetText(category, section);
            sortKey = strategy.GetSortKey(category, section);
        }

        /// <summary>The category of settings the row selects; for the row of a section alone, "".</summary>
        public string Category { get; private set; }

        public string Section { get; private set; }

        public string ItemId
        {
            get { return itemId; }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return Section ?? string.Empty;
                case 1:
                    return text;
                case 2:
                    return sortKey;
                default:
                    return string.Empty;
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return value == null ? string.Empty : value.ToString();
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
    }
}
