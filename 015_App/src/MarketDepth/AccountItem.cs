/*
 * Wraps one omnibus account summary as a row in a quick table with twelve fixed columns: login,
 * nine measures, then pending and active order counts. The static constructor builds the
 * per-column sort types and column parameters, and getValue, getColumnLabel and GetDataType all
 * use that same column order. Registered item listeners are told of a change only when fireUpdate
 * is called. Dispose releases the wrapped summary and clears the reference, so value reads after
 * that go through the logged-exception path in getValue.
 */
using System;
using System.Collections.Generic;
using Instruments2;
using Resources;
using ITableItem2;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using OmnibusAccountData = OrderTypes.AccountSummary;
using AccountColumn = OrderTypes.ChartStyle;

namespace MarketDepth
{
	public partial class AccountItem : TableItemBase, ITableItem, IDisposable
	{
		public OmnibusAccountData OmnibusAccount
		{
			get
			{
				return anwm;
			}
		}

		/// <summary>
		/// Starts with an empty listener list and an empty header array; the summary passed in
		/// becomes the data source for every column.
		/// </summary>
		public AccountItem(OmnibusAccountData omnibusAccountData, SessionSettings sessionSettings)
			: base(sessionSettings)
		{
			anwn = new List<IItemListener>();
			anwo = new string[0];
			anwm = omnibusAccountData;
		}

		/// <summary>
		/// Calls the base with no session settings and leaves the summary reference unset, so
		/// ItemId and the column readers have nothing to read until a summary is supplied.
		/// </summary>
		public AccountItem()
			: base(null)
		{
			anwn = new List<IItemListener>();
			anwo = new string[0];
		}

		/// <summary>
		/// Clears the reference after disposing it, so a second Dispose call finds null and does
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			anwm?.Dispose();
			anwm = null;
		}

		/// <summary>
		/// The account number doubles as the row identity.
		/// </summary>
		public string ItemId => anwm.AccountNumber;

		public int ColumnCount()
		{
			return anwr.Length;
		}

		/// <summary>
		/// Adding a listener that is already registered is ignored, so each listener gets at most
		/// one updateItem call per fireUpdate.
		/// </summary>
		public virtual void addItemListener(IItemListener listener)
		{
			if (!anwn.Contains(listener))
			{
				anwn.Add(listener);
			}
		}

		public virtual void removeItemListener(IItemListener listener)
		{
			if (anwn.Contains(listener))
			{
				anwn.Remove(listener);
			}
		}

		/// <summary>
		/// Walks the listeners by index and passes this row to each one, in the order they were
		/// added.
		/// </summary>
		public virtual void fireUpdate()
		{
			for (int i = 0; i < anwn.Count; i++)
			{
				anwn[i].updateItem(this);
			}
		}

		/// <summary>
		/// Column numbers follow the static tables: 0 is the account number, 1 to 9 are Measure1 to
		/// Measure9, 10 is pending orders and 11 is active orders.
		/// </summary>
		public object getValue(int column)
		{
			try
			{
				switch (column)
				{
				case 0:
					return anwm.AccountNumber;
				case 1:
					return anwm.Measure1;
				case 2:
					return anwm.Measure2;
				case 3:
					return anwm.Measure3;
				case 4:
					return anwm.Measure4;
				case 5:
					return anwm.Measure5;
				case 6:
					return anwm.Measure6;
				case 7:
					return anwm.Measure7;
				case 8:
					return anwm.Measure8;
				case 9:
					return anwm.Measure9;
				case 10:
					return anwm.PendingOrderCount;
				case 11:
					return anwm.ActiveOrderCount;
				// Any column outside 0 to 11 yields an empty string rather than null.
				default:
					return "";
				}
			}
			catch (Exception exception)
			{
				// Any exception from reading the summary, including a null summary after Dispose,
				// is logged and turned into an empty cell.
				Utils.LogException(exception);
				return "";
			}
		}

		/// <summary>
		/// Returns the display text and hands back the raw cell value through o, so a caller gets
		/// both from one call.
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			// Columns past the twelve fixed ones are served from ExtraLabels and ExtraValues, but
			// only when ExtraLabels has that column; otherwise they fall through and get empty
			// text.
			if (column >= anwr.Length && ExtraLabels.ContainsKey(column))
			{
				o = ExtraValues[column];
				return ExtraLabels[column];
			}
			o = getValue(column);
			return column switch
			{
				0 => anwm.GetField(AccountColumn.AccountNumber),
				1 => anwm.GetField(AccountColumn.Measure1),
				2 => anwm.GetField(AccountColumn.Measure2),
				3 => anwm.GetField(AccountColumn.Measure3),
				4 => anwm.GetField(AccountColumn.Measure4),
				5 => anwm.GetField(AccountColumn.Measure5),
				6 => anwm.GetField(AccountColumn.Measure6),
				7 => anwm.GetField(AccountColumn.Measure7),
				8 => anwm.GetField(AccountColumn.Measure8),
				9 => anwm.GetField(AccountColumn.Measure9),
				10 => anwm.GetField(AccountColumn.PendingOrders),
				11 => anwm.GetField(AccountColumn.ActiveOrders),
				_ => "",
			};
		}

		/// <summary>
		/// Reads the header array by index; both constructors leave that array empty.
		/// </summary>
		protected virtual string GetHeaderValue(int column)
		{
			return anwo[column];
		}

		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Charting.Localization2.Translate(GetHeaderValue(column));
		}

		public bool IsSelected
		{
			get
			{
				return anwp;
			}
			set
			{
				anwp = value;
			}
		}

		/// <summary>
		/// Columns 0 to 11 take their sort type from the static table; any higher column, such as
		/// an extra one, sorts as a number.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < anwq.Length)
			{
				return anwq[columnIndex];
			}
			return QuickTableComparingType.TExchangeNumber;
		}

		public ColumnParams GetColumnParams(int i)
		{
			return anwr[i];
		}

		/// <summary>
		/// Both tables hold exactly twelve entries in getValue's column order, and ColumnCount
		/// reports that length, so a new column needs an entry in each table and a case in getValue
		/// and getColumnLabel.
		/// </summary>
		static AccountItem()
		{
			anwq = new QuickTableComparingType[12]
			{
				QuickTableComparingType.TExchangeString,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeNumber,
				QuickTableComparingType.TExchangeStringNumbers,
				QuickTableComparingType.TExchangeStringNumbers
			};
			anwr = new ColumnParams[12]
			{
				new ColumnParams("panel.accounts.Login", 40, ColumnAlignment.text, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.Balance", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.UnsettledCash", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.UnsettledLoss", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.UnsettledProfit", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.AvailableMargin", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.LockedBalance", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.CashBalance", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.OpenGrossPL", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.TodaysRealizedPL", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.Positions", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
				new ColumnParams("panel.accounts.Orders", 40, ColumnAlignment.number, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true)
			};
		}
	}
}
