/*
 * Wraps one row of a report result as a table item. It copies each cell's text and value, and
 * converts date-time cells to local time with settings shared by all rows. Column names, types and
 * formats come from the TableDescription, and each instance takes a sequential id from a static
 * counter.
 */
using System;
using AccountSelection;
using Accounts;
using Instruments2;
using ITableItem2;
using com.TalnoNor.Trading.util;
using ResultRow = Trading.Orders.QuickTableRow;

namespace App.Panels
{
  public partial class ReportTableRow : TableItemBase, ITableItem
  {
    public ReportTableRow(TableDescription description, ResultRow row = null)
      : base(sessionSettings)
    {
      this.description = description;
      id = (nextId++).ToString();
      // A null row leaves values and labels unset.
      if (row == null)
        return;
      values = new object[row.Cells.Count];
      labels = new string[row.Cells.Count];
      tag = row.GetTag();
      for (int i = 0; i < row.Cells.Count; ++i)
      {
        labels[i] = row.Cells[i].Text;
        values[i] = row.Cells[i].Value;
        // A default DateTime counts as empty: the value is kept and the label is blank. Any other
        // date is converted to local time and its ToString becomes the label.
        if (description.ColumnTypes[i] == QuickTableComparingType.DATETIME)
        {
          DateTime dateTime = (DateTime) row.Cells[i].Value;
          if (dateTime != new DateTime())
          {
            values[i] = sessionSettings.ToLocalTime(dateTime, global::Charting.UserSession.Current.DCache);
            labels[i] = values[i].ToString();
          }
          else
          {
            values[i] = (object) dateTime;
            labels[i] = "";
          }
        }
      }
    }

    public override QuickTableComparingType GetDataType(int columnIndex)
    {
      return this.description.ColumnTypes[columnIndex];
    }

    public string ItemId
    {
      get
      {
        return this.id;
      }
    }

    public int ColumnCount()
    {
      return this.description.ColumnNames.Length;
    }

    public void addItemListener(IItemListener listener)
    {
    }

    public void removeItemListener(IItemListener listener)
    {
    }

    /// <summary>
    /// Columns beyond the copied cells read as an empty label and a null value.
    /// </summary>
    public string getColumnLabel(int column, out object value)
    {
      value = this.getValue(column);
      return column < this.labels.Length ? this.labels[column] : "";
    }

    public object getValue(int column)
    {
      return column < this.values.Length ? this.values[column] : null;
    }

    public ColumnParams GetColumnParams(int i)
    {
      return new ColumnParams(this.description.ColumnNames[i], 70, this.description.ColumnFormats[i], false, true, false, false, false, 0.0, 30, ColumnAlignment2.NONE, true);
    }

    /// <summary>
    /// The id counter starts at 0, and the settings are read once for every row.
    /// </summary>
    static ReportTableRow()
    {
      nextId = 0;
      sessionSettings = global::Charting.AppContext.Instance.GetSettings();
    }
  }
}
