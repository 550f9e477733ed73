/*
 * Presents one trade's data as a row of a quick table with seven fixed columns. getValue returns
 * each raw value, and getColumnLabel passes that value out alongside the display text. GetDataType
 * and GetColumnParams read the same columns from two static arrays. The column index alone links
 * these members, so every switch and array must keep one order. Listeners are held in a
 * per-instance list without duplicates.
 */
using System;
using System.Collections.Generic;
using AccountSelection;
using Accounts;
using Parties;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Formatters;
using ITableItem2;
// The time column's description (the user's date-time format) and the trade's packed buyer / seller ids.
using DateFormatter = App.Panels.DateFormatter;
using BuyerSellerPair = Charting3.PackedFieldId;

namespace QuickTables
{
	internal class TradeTableModel : TableItemBase, ITableItem
	{
		private Models.TradeData tradeData;
		private List<IItemListener> tradeListeners;
		public TradeTableModel(Models.TradeData trade) : base(null)
		{
			this.tradeListeners = new List<IItemListener>();
			this.tradeData = trade;
		}
		/// <summary>
		/// Chains to the main constructor with default(Models.TradeData), which every getter then
		/// reads.
		/// </summary>
		public TradeTableModel() : this(default(Models.TradeData))
		{
		}
		/// <summary>
		/// The id is the trade time's tick count as a string, so trades at the same Time share an
		/// id; one second after DateTime.MinValue gives "10000000".
		/// </summary>
		public string ItemId
		{
			get
			{
                DateTime a = this.tradeData.Time;
				return a.Ticks.ToString();
			}
		}
		public int ColumnCount()
		{
			return tradeColumns.Length;
		}
		/// <summary>
		/// Contains keeps each listener at most once, so one removal undoes repeated adds.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!this.tradeListeners.Contains(listener))
			{
				this.tradeListeners.Add(listener);
			}
		}
		public void removeItemListener(IItemListener listener)
		{
			if (this.tradeListeners.Contains(listener))
			{
				this.tradeListeners.Remove(listener);
			}
		}
		/// <summary>
		/// Enums are returned as ints so they compare as numbers, and indexes outside 0 to 6 give
		/// an empty string.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				return this.tradeData.Time;
			case 1:
				return this.tradeData.Price;
			case 2:
				return this.tradeData.Size;
			case 3:
				return (int)this.tradeData.AggressorFlag;
			case 4:
			{
				// The packed BuyerSellerId is shown as High16 and Low16 joined by a slash, so this
				// cell is a string, matching the STRING type in tradeDataTypes, and it sorts as
				// text.
				BuyerSellerPair a = new BuyerSellerPair(this.tradeData.BuyerSellerId);
				return string.Format("{0}/{1}", a.High16, a.Low16);
			}
			case 5:
				return (int)this.tradeData.SessionType;
			case 6:
				return this.tradeData.LastQuoteId;
			default:
				return "";
			}
		}
		/// <summary>
		/// value receives getValue's raw object, and the returned string is the cell's display
		/// text.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = this.getValue(column);
			switch (column)
			{
			case 0:
			{
                DateTime a = this.tradeData.Time;
				return string.Format("{0} ({1})", this.tradeData.Time, DateFormatter.FormatDateTime(a));
			}
			case 3:
				// Prints the stored flag and then that value cast to
				// Quote3Message.AgressorFlagType, so 1 becomes "1 (X )", with X that cast value's
				// ToString text.
				return string.Format("{0} ({1} )", this.tradeData.AggressorFlag, (Quote3Message.AgressorFlagType)this.tradeData.AggressorFlag);
			case 5:
				// The session type is shown the same way, with its value cast to MainTypes.
				return string.Format("{0} ({1} )", this.tradeData.SessionType, (MainTypes)this.tradeData.SessionType);
			case 6:
				// -1 marks a missing quote id and leaves the cell blank, while value still holds
				// -1.
				if (this.tradeData.LastQuoteId == -1)
				{
					return string.Empty;
				}
                int a2 = this.tradeData.LastQuoteId;
				return a2.ToString();
			default:
				// Price, size, the buyer/seller text and any out-of-range index come here; the
				// buyer/seller text prints unchanged.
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
			return tradeColumns[i];
		}
		/// <summary>
		/// Indexes past the array fall back to TEXT; a negative index passes the check and throws.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < tradeDataTypes.Length)
			{
				return tradeDataTypes[columnIndex];
			}
			return QuickTableComparingType.TEXT;
		}
        /// <summary>
        /// Each type matches the value getValue gives: Price and Size are doubles, the aggressor flag, session
        /// type and Last Quote Id ints, so they compare as numbers.
        /// </summary>
        private static QuickTableComparingType[] tradeDataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.DATETIME,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE,
            QuickTableComparingType.INT,
            QuickTableComparingType.STRING,
            QuickTableComparingType.INT,
            QuickTableComparingType.INT
        };
        /// <summary>
        /// Entries follow getValue's case order and the array's Length is ColumnCount, so a new
        /// column needs an entry here, a case in getValue and a type in tradeDataTypes.
        /// </summary>
        private static ColumnParams[] tradeColumns = new ColumnParams[]
        {
            new ColumnParams("Date/Time", 80, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Price", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Size", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Agressor flag", 80, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Buyer/Seller Id", 80, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Session type", 80, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            new ColumnParams("Last Quote Id", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true)
        };
	}
}
