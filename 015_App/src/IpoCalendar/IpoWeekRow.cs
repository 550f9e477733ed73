/*
 * Supplies one row of the IPO calendar's week table: columns 0 to 6 are Sunday to Saturday, and
 * row n shows the n-th IPO listed for each day, or nothing where a day has fewer. All rows of a
 * week share the same IpoWeekItem and differ only by index. The static helpers map between column
 * index and DayOfWeek, and the static constructor builds the seven column definitions shared by
 * every row.
 */
using System;
using System.Collections.Generic;
using AccountSelection;
using Accounts;
using Core2;
using Exchange2;
using ITableItem2;

namespace IpoCalendar
{
    class IpoWeekRow : TableItemBase, ITableItem
    {
        /// <summary>
        /// Row index as text; unique only among rows of the same table.
        /// </summary>
        public string ItemId => rowIndex.ToString();
        private readonly int rowIndex;
        private readonly IpoWeekItem ipoWeekItem;

        /// <summary>The week data the row shows (shared by the week table's rows), under the calendars' two names.</summary>
        public IpoWeekItem WeekItem => ipoWeekItem;
        public IpoWeekItem workingData => ipoWeekItem;
        
        public IpoWeekRow(int rowIndex, IpoWeekItem ipoWeekItem, SessionSettings sessionSettings) : base(sessionSettings)
        {
            this.rowIndex = rowIndex;
            this.ipoWeekItem = ipoWeekItem;
        }
        
        /// <summary>
        /// No listeners are kept and the row raises no change notices.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {}

        public void removeItemListener(IItemListener listener)
        {}
        
        public ColumnParams GetColumnParams(int i)
        {
            // No range check: an index outside 0..6 throws IndexOutOfRangeException.
            return DAYS_COLUMN_PARAMS[i];
        }

        public int ColumnCount() => DAYS_COLUMN_PARAMS.Length;

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // A null value gives an empty label rather than null.
            return value?.ToString() ?? string.Empty;
        }

        public object getValue(int column)        
        {
			// A row index of -1 shows blank in every column.
			if (rowIndex == -1)
				return null;

            List<IPOItem> ipoItems;
			// Columns outside 0..6 have no day and stay blank.
			if (column >= 0 && column <= 6)
				ipoItems = ipoWeekItem.getIpoItemsForDay(ColumnDayOfWeek(column));
            else
                return null;
			
			// An item may have "gaps" between hours due to filtering of certain IPOs, so need to chack if the index is still present in the list
			if (ipoItems.Count > rowIndex)
			{
                // Example: Monday with 3 IPOs and Tuesday with 1; row 2 shows Monday's third item
                // and null for Tuesday.
                return ipoItems[rowIndex].text;
            }

			return null;
		}

        /// <summary>
        /// Outside 0..6 this gives (DayOfWeek)(-1), which is no defined day; DayOfWeekToIndex maps
        /// it, and null, back to -1.
        /// </summary>
        public static DayOfWeek ColumnDayOfWeek(int columnIndex) => columnIndex switch
        {
            0 => DayOfWeek.Sunday,
            1 => DayOfWeek.Monday,
            2 => DayOfWeek.Tuesday,
            3 => DayOfWeek.Wednesday,
            4 => DayOfWeek.Thursday,
            5 => DayOfWeek.Friday,
            6 => DayOfWeek.Saturday,
            _ => (DayOfWeek)(-1)
        };

        public static int DayOfWeekToIndex(DayOfWeek? dayOfWeek) => dayOfWeek switch
        {
            DayOfWeek.Sunday => 0,
            DayOfWeek.Monday => 1,
            DayOfWeek.Tuesday => 2,
            DayOfWeek.Wednesday => 3,
            DayOfWeek.Thursday => 4,
            DayOfWeek.Friday => 5,
            DayOfWeek.Saturday => 6,
            _ => -1
        };
        
        static IpoWeekRow()
        {
            // Every column is 65 wide; Sunday and Saturday differ from the weekdays only in the
            // fifth argument.
            DAYS_COLUMN_PARAMS = new[]
            {
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Sunday", 65, ColumnAlignment.NOT_SHOWN, false, false,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false),
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Monday", 65, ColumnAlignment.NOT_SHOWN, false, true,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false),
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Tuesday", 65, ColumnAlignment.NOT_SHOWN, false, true,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false),
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Wednesday", 65, ColumnAlignment.NOT_SHOWN, false, true,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false),
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Thursday", 65, ColumnAlignment.NOT_SHOWN, false, true,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false),
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Friday", 65, ColumnAlignment.NOT_SHOWN, false, true,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false),
                new ColumnParams("panel.IPOCalendar.IPOWeekItem.Saturday", 65, ColumnAlignment.NOT_SHOWN, false, false,false,false, false, 0, 30, ColumnAlignment2.JUSTIFY, false)
            };
        }

        /// <summary>
        /// Assigned in the static constructor, which runs before any member of the class is first
        /// used, so GetColumnParams and ColumnCount always see the array.
        /// </summary>
        private static ColumnParams[] DAYS_COLUMN_PARAMS;
    }
}
