/*
 * Turns one drawdown point, a date and a percentage, into a two-column table row. All rows share
 * static arrays for column layout and sort types. getValue gives the raw value for each column,
 * and getColumnLabel formats it for display, converting the date to local time when session
 * settings exist. Listeners can be added and removed, and the same listener is never stored twice.
 */
using com.TalnoNor.Trading.message;
using System.Collections.Generic;
using Connection;
using Core2;
using Controls2;
using System;
using Accounts;
using com.TalnoNor.Trading.util;
using AccountSelection;
using System.Windows.Forms;

namespace App.PortfolioDrawDowns
{
	[ScreenName("PortfolioDrawDownsItem")]
	internal class PortfolioDrawDownsItem : TableItemBase, ITableItem2.ITableItem
	{
		#region Static fields

		
		private static readonly ColumnParams[] columns = new ColumnParams[] {
			new ColumnParams("panel.PortfolioManagement.DrawDownsPanel.TableItem.Date",
				65, ColumnAlignment.DATE, false, true, false, false, false, 0, 30, ColumnAlignment2.NONE, true),
			new ColumnParams("panel.PortfolioManagement.DrawDownsPanel.TableItem.Drawdown",
				65, ColumnAlignment.DOUBLE, false, true, false, false, false, 0, 30, ColumnAlignment2.NONE, true),
		};

		private static readonly QuickTableComparingType[] types = new QuickTableComparingType[]
		{
			QuickTableComparingType.INTEGER,
			QuickTableComparingType.DOUBLE
		};

		/// <summary>
		/// Every instance shares this counter and increments it once when constructed, so each item
		/// gets the next number as its ItemId, starting at "1".
		/// </summary>
		private static int counter = 0;
		
		#endregion

		#region Private fields

		private readonly List<IItemListener> listeners;
		private readonly string Id;
		private readonly BalanceSeriesResult percentDayResult;
		private readonly TradeHistory.DataCache2 dataCache;

		#endregion

		#region Public propertyes

		public string ItemId => Id;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates an item with no data. The table binding in PortfolioDrawDownsPanel uses it,
		/// while real rows use the full constructor, because getValue and getColumnLabel read
		/// percentDayResult.
		/// </summary>
		public PortfolioDrawDownsItem()
			: this(null, null, null)
		{
		}
		
		public PortfolioDrawDownsItem(BalanceSeriesResult percentDayResult, TradeHistory.DataCache2 dataCache, SessionSettings sessionSettings)
			:base(sessionSettings)
		{
			listeners = new List<IItemListener>();
			Id      = (++counter).ToString();
			this.percentDayResult = percentDayResult;
			this.dataCache        = dataCache;
		}

		#endregion

		#region Public methods

		public int ColumnCount()
		{
			return columns.Length;
		}
		
		public ColumnParams GetColumnParams(int i)
		{
			return columns[i];
		}
		
		public object getValue(int column)
		{
			switch (column)
			{
				case 0:
					return percentDayResult.Date;

				case 1:
					return percentDayResult.Value;

				default:
					return null;
			}
		}

		public string getColumnLabel(int column, out object value)
		{
			// value carries the raw date or number for sorting, and the returned string is only
			// for display; for example, a Value of -3.5 is shown as "-3.50%", with separators from
			// the current culture.
			value = getValue(column);
			
			switch (column)
			{
				case 0:
					if(SessionSettings == null)
						return percentDayResult.Date.ToShortDateString();
					
					// When session settings exist, the date is converted through
					// SessionSettings.ToLocalTime with the data cache before formatting.
					return SessionSettings.ToLocalTime(percentDayResult.Date, dataCache).ToShortDateString();
					
				case 1:
					return $"{percentDayResult.Value:N2}%";
				
				default:
					return string.Empty;
			}
		}
		
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// Column 0 compares as INTEGER, and any index past the two entries falls back to
			// DOUBLE.
			if(columnIndex < types.Length)
				return types[columnIndex];
			else
				return QuickTableComparingType.DOUBLE;
		}

		public void addItemListener(IItemListener listener)
		{
			if (!listeners.Contains(listener))
			{
				listeners.Add(listener);
			}
		}

		public void removeItemListener(IItemListener listener)
		{
			if (listeners.Contains(listener))
			{
				listeners.Remove(listener);
			}
		}
		#endregion
	}
}
