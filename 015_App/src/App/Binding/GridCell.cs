using System.Windows.Forms;
using AccountSelection;
using Accounts;
using ITableItem2;

namespace App.Binding
{
    using QuickTable = QuickTableControls.QuickTable;

    /// <summary>
    /// A row of a settings field's check list (field type 21): a choice the user ticks (column 1, the check box) with
    /// its text (column 2); column 0, hidden, holds the choice's value. The field's value is the list of the ticked
    /// choices' values.
    /// </summary>
    public class GridCell : TableItemBase, ITableItem
    {
        private static int nextId;

        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("", 0, ColumnAlignment.Left, false, false),
            new ColumnParams("", 32, ColumnAlignment.Center),
            new ColumnParams("", 150, ColumnAlignment.Left)
        };

        private readonly string itemId;

        /// <summary>A choice with the text (null: the row type the list is bound to).</summary>
        public GridCell(string text)
            : base(null)
        {
            itemId = (++nextId).ToString();
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>The choice's value (what the field's value lists when the choice is ticked).</summary>
        public object Value { get; set; }

        public bool Checked { get; set; }

        public override CheckState CheckedState
        {
            get { return Checked ? CheckState.Checked : CheckState.Unchecked; }
            set { Checked = value == CheckState.Checked; }
        }

        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnIndex == 1 ? com.TalnoNor.Trading.util.QuickTableComparingType.CheckBox : com.TalnoNor.Trading.util.QuickTableComparingType.String;
        }

        /// <summary>Adds a choice with its text and value to the list, ticked or not.</summary>
        public static GridCell AddRow(QuickTable table, string text, object value, bool isChecked)
        {
            GridCell cell = new GridCell(text);
            cell.Value = value;
            cell.Checked = isChecked;
            table.GetOrCreateRow(cell);
            return cell;
        }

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
                    return Value;
                case 1:
                    return Checked;
                case 2:
                    return Text ?? string.Empty;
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
