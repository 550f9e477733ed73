/*
 * Each instance is one table row for a TimeZoneInfo, with two columns: column 0 is a boolean
 * telling whether ShellHost.Instance.UsedTimeZoneIds contains the zone's Id, and column 1 is the
 * zone's display name. The column headers and widths come from the static columnParams array,
 * which every row shares. The row's ItemId is the zone's Id, so rows can be told apart by zone.
 * Listeners are kept in a per-row list that never holds the same listener twice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace Screens
{
    public class TimeZoneTable : Accounts.TableItemBase, ITableItem2.ITableItem, IDisposable
    {
        /// <summary>A row of no zone (the table takes its columns from it).</summary>
        public TimeZoneTable() : base((TradeHistory.SessionSettings)null)
        {
        }

        /// <summary>
        /// A null zone leaves itemId at its default, while timeZone stays null.
        /// </summary>
        public TimeZoneTable(TimeZoneInfo zone) : this()
        {
            timeZone = zone;
            // Two rows for the same zone get the same ItemId, because the Id comes from
            // TimeZoneInfo.Id.
            itemId = zone != null ? zone.Id : itemId;
        }

        public TimeZoneInfo TimeZone
        {
            get { return timeZone; }
        }

        /// <summary>
        /// Indexes into a six-entry static array that is never filled, so indexes 0 to 5 return the
        /// enum's default value and any other index throws IndexOutOfRangeException.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnDataTypes[columnIndex];
        }

        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Always 2, the length of the shared columnParams array.
        /// </summary>
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// The Contains check means that adding a listener twice still keeps one entry.
        /// </summary>
        public void addItemListener(AccountSelection.IItemListener listener)
        {
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        public void removeItemListener(AccountSelection.IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Column 0 is a boxed bool, so its label is "True" or "False", and any column past 1 gives
        /// an empty label.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return value.ToString();
        }

        /// <summary>
        /// Columns 0 and 1 read timeZone.Id and timeZone, so they need a row built with a non-null
        /// zone.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return ShellHost.Instance.UsedTimeZoneIds.Contains(timeZone.Id);
                case 1:
                    return Utils.GetTimeZoneDisplayName(timeZone, null);
                default:
                    return "";
            }
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The zone this row offers (each row its own).
        /// </summary>
        private TimeZoneInfo timeZone;

        /// <summary>
        /// Default id, kept by rows built without a zone or with a null one.
        /// </summary>
        private string itemId = "timeZoneTable";

        private List<AccountSelection.IItemListener> itemListeners = new List<AccountSelection.IItemListener>();

        private static int counter = 0;

        private static QuickTableComparingType[] columnDataTypes = new QuickTableComparingType[6];

        /// <summary>
        /// Column 0 is a fixed 85-pixel "use" column and column 1 a 500-pixel zone name column, and
        /// both keys are looked up as resource names.
        /// </summary>
        private static AccountSelection.ColumnParams[] columnParams = new AccountSelection.ColumnParams[]
        	{
              new AccountSelection.ColumnParams("screen.TimeZoneSelector.table.UseTimeZone", 85, AccountSelection.ColumnAlignment.Center, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Fixed, true),
              new AccountSelection.ColumnParams("screen.TimeZoneSelector.table.TimeZone", 500, AccountSelection.ColumnAlignment.Center, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.Fixed, true)
        	};

    }
}
