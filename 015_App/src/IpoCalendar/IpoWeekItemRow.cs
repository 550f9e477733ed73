/*
 * Supplies one row of a week-shaped IPO calendar grid, with seven fixed day columns from Sunday to
 * Saturday. Row N shows the Nth entry of each day's list in the week data. The row index both
 * picks that entry and serves as ItemId, and two static helpers map grid columns to DayOfWeek and
 * back.
 */
using System;
using System.Collections.Generic;

namespace IpoCalendar;

internal class IpoWeekItemRow : OrderEntry.AlertRowBase, Items.IItemProvider
{
    /// <summary>
    /// Shared by all rows; the array order must match ColumnToDayOfWeek. The Sunday and Saturday
    /// entries differ from the weekday entries only in their fifth argument.
    /// </summary>
    private static readonly App.Grid.ColumnParams[] m_columnArr =
    {
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Sunday", 65, App.Grid.ValueFormat.None, false, false, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Monday", 65, App.Grid.ValueFormat.None, false, true, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Tuesday", 65, App.Grid.ValueFormat.None, false, true, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Wednesday", 65, App.Grid.ValueFormat.None, false, true, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Thursday", 65, App.Grid.ValueFormat.None, false, true, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Friday", 65, App.Grid.ValueFormat.None, false, true, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
        new App.Grid.ColumnParams("panel.IPOCalendar.IPOWeekItem.Saturday", 65, App.Grid.ValueFormat.None, false, false, false, false, false, 0d, 30, App.Grid.ChartStyle.None, false),
    };

    private int m_rowIndex;
    private IpoData.IpoWeekData m_ipoWeekItem;

    /// <summary>
    /// Built from the row index alone, so rows for different weeks that have the same index report
    /// the same id.
    /// </summary>
    public string  ItemId
    {

        get
        {
            return m_rowIndex.ToString();
        }
    }


    public IpoWeekItemRow(int rowIndex, IpoData.IpoWeekData ipoWeekItem, Session.SessionSettings sessionSettings)
        : base(sessionSettings)
    {
        m_rowIndex = rowIndex;
        m_ipoWeekItem = ipoWeekItem;

    }

    /// <summary>
    /// Listeners are neither stored nor called; cell values are only read through getValue.
    /// </summary>
    public void addItemListener(App.Grid.IItemListener listener)
    {
    }

    public void removeItemListener(App.Grid.IItemListener listener)
    {

    }


    /// <summary>
    /// There is no bounds check, so an i outside 0 to 6 throws IndexOutOfRangeException.
    /// </summary>
    public App.Grid.ColumnParams GetColumnParams(int i)
    {
        return m_columnArr[i];
    }

    public int ColumnCount()
    {
        return m_columnArr.Length;
    }
    public string getColumnLabel(int column, out object value)
    {
        value = getValue(column);
        // A null value gives an empty label, and the raw value is also handed back through the out
        // parameter.
        return value?.ToString() ?? string.Empty;
    }

    public object getValue(int column)
    {
        // -1 marks a row with no data. Every column is then empty and m_ipoWeekItem is never read.
        if (m_rowIndex == -1)
        {
            return null; // specific row data is absent
        }

        List<IpoData.IpoDayEntry> ipoList;
        switch (column)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                ipoList = m_ipoWeekItem.GetDayEntries(ColumnToDayOfWeek(column));
                break;
            default:
                return null; // invalid column
        }
        // Days hold different numbers of entries, so a shorter day leaves blank cells. For
        // example, with m_rowIndex 2 and a Monday list of 2 entries, Count 2 is not greater than 2
        // and the cell is null.
        return ipoList.Count > m_rowIndex ? ipoList[m_rowIndex].DisplayText : null;
    }

    public static DayOfWeek ColumnToDayOfWeek(int columnIndex)
    {
        // An index outside 0 to 6 produces (DayOfWeek)(-1), which is no named member; getValue
        // only ever passes 0 to 6.
        return columnIndex switch
        {
            0 => DayOfWeek.Sunday,
            1 => DayOfWeek.Monday,
            2 => DayOfWeek.Tuesday,
            3 => DayOfWeek.Wednesday,
            4 => DayOfWeek.Thursday,
            5 => DayOfWeek.Friday,
            6 => DayOfWeek.Saturday,
            _ => (DayOfWeek)(-1),
        };
    }

    public static int DayOfWeekToColumn(DayOfWeek? dayOfWeek)
    {
        // Inverse of ColumnToDayOfWeek; a null or undefined day maps to -1.
        return dayOfWeek switch
        {
            null => -1,
            DayOfWeek.Sunday => 0,
            DayOfWeek.Monday => 1,
            DayOfWeek.Tuesday => 2,
            DayOfWeek.Wednesday => 3,
            DayOfWeek.Thursday => 4,
            DayOfWeek.Friday => 5,
            DayOfWeek.Saturday => 6,
            _ => -1,
        };
    }
}
