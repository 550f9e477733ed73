/*
 * Represents one exchange as a row of a two-column table: a check column and the exchange name.
 * Each row gets a string id taken from a static counter, so ids are handed out as "0", "1", and so
 * on, in construction order. Setting the check state stores it and calls fireUpdate. Column layout
 * and comparison types are shared by all rows and set once in the static constructor.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using Core2;
using Exchange2;
using ITableItem2;

namespace IpoCalendar
{
  internal class ExchangeItemRow : TableItemBase, ITableItem
  {
    private static int nextId;
    private static readonly ColumnParams[] columns;
    private static readonly QuickTableComparingType[] dataTypes;
    private readonly string itemId;
    private readonly ExchangeItem exchangeItem;

    /// <summary>The exchange the row stands for (the filter reads its name).</summary>
    public ExchangeItem ExchangeItem => this.exchangeItem;

    public ExchangeItem exchange => this.exchangeItem;
    private System.Windows.Forms.CheckState checkedState;

    public string ItemId => this.itemId;

    public override System.Windows.Forms.CheckState CheckedState
    {
      get => this.checkedState;
      set
      {
        this.checkedState = value;
        this.fireUpdate();
      }
    }

    public ExchangeItemRow(ExchangeItem exchangeItem, SessionSettings sessionSettings)
      : base(sessionSettings)
    {
      // New rows start checked.
      this.checkedState = System.Windows.Forms.CheckState.Checked;
      this.itemId = ExchangeItemRow.nextId.ToString();
      ++ExchangeItemRow.nextId;
      this.exchangeItem = exchangeItem;
    }

    public void addItemListener(IItemListener listener)
    {
    }

    public void removeItemListener(IItemListener listener)
    {
    }

    public int ColumnCount() => ExchangeItemRow.columns.Length;

    public ColumnParams GetColumnParams(int i) => ExchangeItemRow.columns[i];

    public override QuickTableComparingType GetDataType(int columnIndex)
    {
      return ExchangeItemRow.dataTypes[columnIndex];
    }

    public object getValue(int column)
    {
      // A row without an exchange reports an empty string for every column.
      if ((object) this.exchangeItem == null)
        return (object) string.Empty;
      switch (column)
      {
        case 0:
          // Only Checked yields true, so an Indeterminate state reads as false.
          return (object) (this.CheckedState == System.Windows.Forms.CheckState.Checked);
        case 1:
          return this.exchangeItem.Exchange;
        default:
          return (object) string.Empty;
      }
    }

    public virtual string getColumnLabel(int column, out object value)
    {
      value = this.getValue(column);
      // Column 0 gets an empty label while value still holds its boolean; other columns use the
      // value's text, or an empty string when it is null.
      return column != 0 ? value?.ToString() ?? string.Empty : string.Empty;
    }

    static ExchangeItemRow()
    {
      ExchangeItemRow.nextId = 0;
      ExchangeItemRow.columns = new ColumnParams[2]
      {
        new ColumnParams(string.Empty, 15, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true),
        new ColumnParams("ExchangeId.All", 100, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Left, true)
      };
      // Both entries keep the enum's default value.
      ExchangeItemRow.dataTypes = new QuickTableComparingType[2];
    }
  }
}
