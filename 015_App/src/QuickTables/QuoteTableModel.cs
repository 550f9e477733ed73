/*
 * Presents one quote's data as a row of a quick table with six fixed columns. getValue returns
 * each raw value and getColumnLabel passes it out alongside the display text. GetDataType and
 * GetColumnParams describe the same columns from two static arrays, and the index is all that ties
 * these members together, so every switch and array must keep one column order. Listeners sit in a
 * per-instance list that refuses duplicates.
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
	internal class QuoteTableModel : TableItemBase, ITableItem
	{
		private Models.QuoteData quoteData;
		private List<IItemListener> quoteListeners;
		public QuoteTableModel(Models.QuoteData quote) : base(null)
		{
			this.quoteListeners = new List<IItemListener>();
			this.quoteData = quote;
		}
		/// <summary>
		/// Chains to the main constructor with default(Models.QuoteData), which every getter then
		/// reads.
		/// </summary>
		public QuoteTableModel() : this(default(Models.QuoteData))
		{
		}
		/// <summary>
		/// The id is the quote time's tick count as a string, so quotes with equal Time share an
		/// id; a time one second after DateTime.MinValue gives "10000000".
		/// </summary>
		public string ItemId
		{
			get
			{
                DateTime a = this.quoteData.Time;
				return a.Ticks.ToString();
			}
		}
		public int ColumnCount()
		{
			return quoteColumns.Length;
		}
		/// <summary>
		/// Contains keeps each listener at most once, so one removal undoes any number of adds.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!this.quoteListeners.Contains(listener))
			{
				this.quoteListeners.Add(listener);
			}
		}
		public void removeItemListener(IItemListener listener)
		{
			if (this.quoteListeners.Contains(listener))
			{
				this.quoteListeners.Remove(listener);
			}
		}
		/// <summary>
		/// The session type is returned as an int so it compares as a number; indexes outside 0 to
		/// 5 give an empty string rather than throwing.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return this.quoteData.Time;
			case 1:
				return this.quoteData.BidPrice;
			case 2:
				return this.quoteData.AskPrice;
			case 3:
				return this.quoteData.Volume;
			case 4:
				return (int)this.quoteData.SessionType;
			case 5:
				return this.quoteData.LastQuoteId;
			default:
				return "";
			}
		}
		/// <summary>
		/// value receives getValue's raw object for the column, while the returned string is the
		/// text shown in the cell.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = this.getValue(column);
			switch (column)
			{
			case 0:
			{
                DateTime a = this.quoteData.Time;
				// The raw DateTime text comes first and the user-formatted time in brackets.
				return string.Format("{0} ({1})", this.quoteData.Time, DateFormatter.FormatDateTime(a));
			}
			case 4:
				// Prints the stored number and then that value cast to MainTypes, so 1 becomes "1
				// (X )", with X that cast value's ToString text.
				return string.Format("{0} ({1} )", this.quoteData.SessionType, (MainTypes)this.quoteData.SessionType);
			case 5:
				// -1 marks a missing quote id and leaves the cell blank, while value still holds
				// -1.
				if (this.quoteData.LastQuoteId == -1)
				{
					return string.Empty;
				}
                int a2 = this.quoteData.LastQuoteId;
				return a2.ToString();
			default:
				// The prices, the volume and any out-of-range index land here; the last already
				// carry an empty string.
				if (value == null)
				{
					return "";
				}
				return value.ToString();
			}
		}
		/// <summary>
		/// i must be from 0 to ColumnCount() - 1, or the array access throws.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			return quoteColumns[i];
		}
		/// <summary>
		/// Indexes past the array fall back to TEXT; a negative index passes the check and throws.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < quoteDataTypes.Length)
			{
				return quoteDataTypes[columnIndex];
			}
			return QuickTableComparingType.TEXT;
		}
        /// <summary>
        /// Each type matches the value getValue gives: Bid, Ask and Volume are doubles, the session type and
        /// Last Quote Id ints, so they compare as numbers.
        /// </summary>
        private static QuickTableComparingType[] quoteDataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.DATETIME,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.INT,
            QuickTableComparingType.INT
        };
        /// <summary>
        /// Entries follow getValue's case order, and the array's Length is ColumnCount, so adding a
        /// column means an entry here, a case in getValue and a type in quoteDataTypes.
        /// </summary>
        private static ColumnParams[] quoteColumns = new ColumnParams[]
        {
            new ColumnParams("Date/Time", 80, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Bid Price", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Ask Price", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Volume", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Session type", 80, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Last Quote Id", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true)
        };
	}
}
