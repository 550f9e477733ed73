/*
 * Presents one bar's data as a row of a quick table with ten fixed columns. getValue returns each
 * column's raw value, and getColumnLabel reuses it through its out parameter while it builds the
 * display text. GetDataType and GetColumnParams describe the same columns by index from two static
 * arrays. The column index is the only link between these four members, so a column must sit at
 * the same position in every switch and array. Listeners are kept in a per-instance list that
 * holds each one at most once.
 */
using AccountSelection;
using Accounts;
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Formatters;
using ITableItem2;
// The time column's description: the time in the user's date-time format.
using DateFormatter = App.Panels.DateFormatter;

namespace QuickTables
{
	internal class BarTableModel : TableItemBase, ITableItem
	{
		private Models.BarData barData;
		private List<IItemListener> barListeners;
		public BarTableModel(Models.BarData bar) : base(null)
		{
			this.barListeners = new List<IItemListener>();
			this.barData = bar;
		}
		/// <summary>
		/// Chains to the main constructor with default(Models.BarData), so ItemId and every getter
		/// then read that default value.
		/// </summary>
		public BarTableModel() : this(default(Models.BarData))
		{
		}
		/// <summary>
		/// The id is the bar time's tick count as a decimal string, so two bars with the same Time
		/// give the same id; a time one second after DateTime.MinValue gives "10000000".
		/// </summary>
		public string ItemId
		{
			get
			{
                DateTime a = this.barData.Time;
				return a.Ticks.ToString();
			}
		}
		public int ColumnCount()
		{
			return barColumns.Length;
		}
		/// <summary>
		/// The Contains check keeps each listener at most once, so a listener added twice needs
		/// only one removal.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!this.barListeners.Contains(listener))
			{
				this.barListeners.Add(listener);
			}
		}
		public void removeItemListener(IItemListener listener)
		{
			if (this.barListeners.Contains(listener))
			{
				this.barListeners.Remove(listener);
			}
		}
		/// <summary>
		/// Index 7 gives the session type as an int and 9 builds a DateTime from the stored tick
		/// count; any index outside 0 to 9 yields an empty string instead of throwing.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return this.barData.Time;
			case 1:
				return this.barData.Open;
			case 2:
				return this.barData.High;
			case 3:
				return this.barData.Low;
			case 4:
				return this.barData.Close;
			case 5:
				return this.barData.Volume;
			case 6:
				return this.barData.TickCount;
			case 7:
				return (int)this.barData.SessionType;
			case 8:
				return this.barData.LastQuoteId;
			case 9:
				// new DateTime throws ArgumentOutOfRangeException for negative ticks or ticks
				// beyond DateTime.MaxValue, and getColumnLabel runs this before its own zero
				// check.
				return new DateTime(this.barData.LastQuoteIdTicks);
			default:
				return "";
			}
		}
		/// <summary>
		/// The returned text is for display, while value carries getValue's raw object for the same
		/// column, so callers get both from one call.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = this.getValue(column);
			switch (column)
			{
			case 0:
			{
                DateTime a = this.barData.Time;
				// The raw DateTime.ToString text comes first and the time in the user's format
				// follows in brackets.
				return string.Format("{0} ({1})", this.barData.Time, DateFormatter.FormatDateTime(a));
			}
			case 7:
				// Shows the stored number followed by the same value cast to MainTypes, so a
				// session type of 1 becomes "1 (X )", where X is that cast value's ToString text.
				return string.Format("{0} ({1} )", this.barData.SessionType, (MainTypes)this.barData.SessionType);
			case 8:
				// -1 marks a missing quote id and is shown as a blank cell, while value still
				// holds -1.
				if (this.barData.LastQuoteId == -1)
				{
					return string.Empty;
				}
                int a2 = this.barData.LastQuoteId;
				return a2.ToString();
			case 9:
				// Zero ticks are shown blank; any other value prints getValue's DateTime with its
				// default ToString, not through DateFormatter.
				if (this.barData.LastQuoteIdTicks == 0L)
				{
					return string.Empty;
				}
				return value.ToString();
			default:
				// Covers the price, volume and tick columns and any out-of-range index, which
				// reaches here with getValue's empty string.
				if (value == null)
				{
					return "";
				}
				return value.ToString();
			}
		}
		/// <summary>
		/// i must be from 0 to ColumnCount() - 1; any other index throws from the array access.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			return barColumns[i];
		}
		/// <summary>
		/// Indexes past the array fall back to TEXT, but a negative index passes the check and
		/// throws.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < barDataTypes.Length)
			{
				return barDataTypes[columnIndex];
			}
			return QuickTableComparingType.TEXT;
		}
        /// <summary>
        /// Each type matches the value getValue gives: Open to Volume are doubles, Ticks a long, Session Type and
        /// Last Quote Id ints, so they compare as numbers.
        /// </summary>
        private static QuickTableComparingType[] barDataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.DATETIME,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.LONG,
            QuickTableComparingType.INT,
            QuickTableComparingType.INT,
            QuickTableComparingType.DATETIME
        };
        /// <summary>
        /// One entry per column, in the order of getValue's cases; its Length is what ColumnCount
        /// reports, so a new column needs an entry here, a case in getValue and a type in
        /// barDataTypes.
        /// </summary>
        private static ColumnParams[] barColumns = new ColumnParams[]
        {
            new ColumnParams("Date/Time", 80, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Open", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("High", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Low", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Close", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Volume", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Ticks", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Session Type", 80, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Last Quote Id", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Last Quote Id Date", 80, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true)
        };
	}
}
