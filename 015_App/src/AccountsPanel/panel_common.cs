/*
 * Two row types for a quick table in the accounts panel. CurrencyExposureItem keeps positions
 * keyed by order number for one currency, optionally split by route. Each addPosition or
 * removePosition rebuilds the list of account base currencies, recomputes the amount, exposure,
 * profit and net totals from a snapshot, and passes the row to every registered IItemListener.
 * EventLogItem wraps one EventRecord and shows its type, converted date, dealer message and action
 * text. Both map a column index to a raw value in getValue, used for sorting, and to display text
 * in getColumnLabel. For indexes past their fixed columns, both read the base class extra
 * dictionaries.
 */
using Localization;
using HotKeys;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Calendar;
using Contracts;
using System.Linq;

namespace AccountsPanel
{
    #region CurrencyExposureItem
	/// <summary>
	/// Обертка позиций валютной экспозиции
	/// </summary>
	public class CurrencyExposureItem : ItemBase, IQuickTableItem
	{
		/// <summary>
		/// Holds a single empty entry, so GetHeaderValue only has an entry for column 0.
		/// </summary>
		private string[] headerValues = { "" };
		private string currency;
		private Asset asset;
		private double amount;
		private double netAmountConverted;
		private double netAmount;
		/// <summary>
		/// Null means at least one matching position had no net profit in the last recalculation,
		/// and the label then shows a calculating text.
		/// </summary>
		private double? exposureClose;
		private ArrayList itemListeners;
		/// <summary>
		/// Keyed by order number, so adding a position with a number already present replaces the
		/// earlier one. Changes and snapshots also take syncRoot.
		/// </summary>
		private Hashtable positions;
		private NumberFormat numberFormatter;
		private object syncRoot;
		/// <summary>
		/// Replaced as a whole by defineCurrenciesUsed and never edited in place.
		/// </summary>
		private List<string> positionCurrencies;
		private DataCache defaultDataCache;
		private double profitLoss;
		private string route;
		private bool aggregateByCurrency;
		private double exposition;
		private bool isLocked;
		private bool isHidden;

		/// <summary>
		/// Seven entries, static and so shared by every row. getValue fills index 3 with
		/// exposition, 4 with profitLoss, 5 with the converted net amount and 6 with exposureClose,
		/// whatever the header keys say.
		/// </summary>
		private static ColumnParams[] columnParams = {new ColumnParams("panel.CurrencyExposure.Currency", 100, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.CurrencyExposure.Amount", 96, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.CurrencyExposure.Route", 96, ColumnAlignment.Left, false, true, true, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.CurrencyExposure.ProfitLoss", 96, ColumnAlignment.Right, true, true, false, false, false, 0, 30, ColumnFormat.Profit, true),
										 new ColumnParams("panel.CurrencyExposure.Exposition", 96, ColumnAlignment.Right, true, true, false, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.CurrencyExposure.Exp_Close", 96, ColumnAlignment.Right, true, false, false, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.CurrencyExposure.Net_PL", 96, ColumnAlignment.Right, false, false, false, false, false, 0, 30, ColumnFormat.Profit, true)
									};

		/// <summary>
		/// Runs the settings constructor first to create the collections, then fixes the number
		/// format and looks up the currency's asset. The asset stays null when there is no session
		/// or data cache.
		/// </summary>
		public CurrencyExposureItem(string currency, SessionSettings settings, string _Route, bool aggregateByCurrency) : this(settings)
		{
			initUtils();

			this.currency = currency;
			asset = AppContext2.AppContext.CurrentUser().Session != null && AppContext2.AppContext.CurrentUser().Session.DCache != null ? AppContext2.AppContext.CurrentUser().Session.DCache.GetAsset(currency) : null;
			Route = _Route;

			this.aggregateByCurrency = aggregateByCurrency;
		}

		public CurrencyExposureItem(SessionSettings settings) : base(settings)
		{
			// Synchronized wrappers cover single calls from several threads, while compound steps
			// still lock syncRoot.
			itemListeners = ArrayList.Synchronized(new ArrayList(10));
			positions = Hashtable.Synchronized(new Hashtable(10));
			syncRoot = new Object();
			route = "";
			positionCurrencies = new List<string>();

			// Without a session the default cache stays null.
			DataCache dataCache = AppContext2.AppContext.CurrentUser().Session?.DCache;
			if (dataCache != null)
			{
				defaultDataCache = dataCache.DefaultCache;
			}
		}

		private void initUtils()
		{
			// Minimum and maximum are both 4, so every fallback number shows exactly four
			// decimals; for example, 1.5 prints as 1.5000.
			numberFormatter = Utils.NumberFormat;
			numberFormatter.SetMinimumFractionDigits(4);
			numberFormatter.SetMaximumFractionDigits(4);
		}

		/// <summary>
		/// Six entries for seven columns, so column 6 falls through to QT_DOUBLE in GetDataType.
		/// </summary>
		private static QuickTableComparingType[] dataTypes = { QuickTableComparingType.QT_STRING, QuickTableComparingType.QT_DOUBLE, QuickTableComparingType.QT_STRING, QuickTableComparingType.QT_DOUBLE, QuickTableComparingType.QT_DOUBLE, QuickTableComparingType.QT_DOUBLE };

		public virtual string Currency
		{
			get
			{
				return currency;
			}
		}

		public virtual double Amount
		{
			get
			{
				return amount;
			}
			set
			{
				amount = value;
			}
		}

		#region Positions functions

		public virtual int PositionCount
		{
			get
			{
				return positions.Count;
			}
		}

		/// <summary>
		/// Joins currency and route; for example, "EUR" with route "R1" gives "EUR$R1", and an
		/// empty route gives "EUR$".
		/// </summary>
		public virtual string ItemId
		{
			get
			{
				return currency + "$" + route;
			}
		}

		public virtual int ColumnCount()
		{
			return columnParams.Length;
		}

		internal List<string> PositionCurrencies 
		{
			get
			{
				return positionCurrencies;
			}
		}

		internal bool IsFeatureEnabled
		{
			get
			{
				return PositionItem.IsEnabledForUser;
			}
		}

		private void defineCurrenciesUsed()
		{
			// Builds a fresh list and assigns it only at the end, so readers of PositionCurrencies
			// never see a half-filled list. A repeated base currency is kept once, and positions
			// without an account are skipped.
			List<string> copy = new List<string>();
			lock (syncRoot)
			{
				foreach (IPosition position in positions.Values)
				{
					if (position != null && ((Order)position).GetAccount() != null)
					{
						string currency = ((Order)position).GetAccount().BaseCurrency;
						if (!copy.Contains(currency))
						{
							copy.Add(currency);
						}
					}
				}
			}
			positionCurrencies = copy;
		}

		public string Route
		{
			get
			{
				return route;
			}
			set
			{
				route = value;
			}
		}

		public bool AggregateByCurrency
		{
			get
			{
				return aggregateByCurrency;
			}
			set
			{
				aggregateByCurrency = value;
			}
		}

		internal bool IsLocked
		{
			get
			{
				return isLocked;
			}
			set
			{
				isLocked = value;
			}
		}

		public void ClearPositions()
		{
			lock (syncRoot)
			{
				positions.Clear();
			}
		}

		/// <summary>
		/// Get current column data type.
		/// </summary>
		/// <param name="columnIndex"></param>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < dataTypes.Length) {
				return dataTypes[columnIndex];
			}

			return QuickTableComparingType.QT_DOUBLE;
		}

		/// <summary>
		/// add position to the object
		/// </summary>
		public virtual void addPosition(IPosition position)
		{
			lock (syncRoot)
			{
				// The position is cast to Order for its number, so an IPosition that is not an
				// Order throws here.
				positions[((Order)position).GetOrderNumber()] = position;
			}
			// Currencies are rebuilt before totals, so listeners notified at the end of
			// RecalculateTotals see both updated.
			defineCurrenciesUsed();
			RecalculateTotals();
		}

		/// <summary>
		/// remove position from the object, if there is no position left the return true otherwise return false
		/// </summary>
		public virtual bool removePosition(IPosition position)
		{
			lock (syncRoot)
			{
				positions.Remove(((Order)position).GetOrderNumber());
			}
			defineCurrenciesUsed();
			RecalculateTotals();

			// Count is read after the lock is released.
			return positions.Count == 0;
		}

		/// <summary>
		/// determines if designated position is contained in this object by the position's number
		/// </summary>
		public virtual bool ContainsPosition(string orderNumber)
		{
			return positions.ContainsKey(orderNumber);
		}

		#endregion

		/// <summary>
		/// Пересчитывает объем, прибыль и экспозицию по инструменту
		/// </summary>
		public void RecalculateTotals()
		{
			// All totals restart from zero. exposureClose starts at 0 rather than null so the
			// first available net profit can be added to it.
			this.amount = 0;
			exposition = 0.0;
			profitLoss = 0.0;
			netAmount = 0;
			netAmountConverted = 0.0;
			exposureClose = 0.0;

			IPosition[] positions;

			// Copies the values under the lock and iterates the copy, so positions added or
			// removed meanwhile do not disturb the loop.
			lock (syncRoot)
			{
				positions = new IPosition[this.positions.Count];
				this.positions.Values.CopyTo(positions, 0);
			}

			foreach (IPosition position in positions)
			{
				if (!IsPositionIncluded(position)) continue;
				//amount in currency (+/-)
				double amount = 0;
				// Matched case-insensitively. If the row currency is the instrument's first leg,
				// the base amount is taken; if it is the second leg, the quote amount; otherwise
				// 0. For example, a base amount of 2 with lot size 100000 adds 200000 to the row.
				if (((Order)position).GetInstrument().Exp1.ToUpper() == currency.ToUpper())
				{
					amount = (double)ProfitCalculator.GetBaseAmount(position);
				}
				else if (((Order)position).GetInstrument().Exp2.ToUpper() == currency.ToUpper())
				{
					amount = (double)ProfitCalculator.GetQuoteAmount(position);
				}
				//contract size
				double lotSize = IPosition.GetLotSize(((Order)position).GetInstrument());
				amount *= lotSize;
				this.amount += amount;

				// Exposure counts only positions whose second leg is the row currency, and only
				// open ones add their profit.
				if (((Order)position).GetInstrument().Exp2.ToUpper() == currency.ToUpper())
				{
					exposition += ((Order)position).IsOpen ? position.GetProfit(PositionItem.IsEnabledForUser) : 0;
					double? thisPosNetPL = position.GetNetProfit(PositionItem.IsEnabledForUser);
					// Here default is null for double?. Once one position lacks a net profit,
					// exposureClose stays null for the rest of the loop, so the total is either
					// complete or absent.
					if (thisPosNetPL != default && exposureClose != default)
					{
						exposureClose = exposureClose + thisPosNetPL;
					}
					else
					{
						exposureClose = default;
					}
				}


				// crossOpen converts the second leg and crossClose the first leg into the
				// calculation currency named by PositionItem. With no account, or a non-positive
				// price, the factor is 1 and the value stays unconverted.
				double crossOpen = ((Order)position).GetAccount() == null ? 1 : ((DataCacheBusinessObject)((Order)position).GetAccount()).FDataCache.Quotes.GetCrossPrice(((Order)position).GetInstrument().Exp2, PositionItem.GetCurrencyName(), default(PriceType));
				double crossClose = ((Order)position).GetAccount() == null ? 1 : ((DataCacheBusinessObject)((Order)position).GetAccount()).FDataCache.Quotes.GetCrossPrice(((Order)position).GetInstrument().Exp1, PositionItem.GetCurrencyName(), default(PriceType));
				if (crossOpen <= 0) crossOpen = 1;
				if (crossClose <= 0) crossClose = 1;
				// Unlike the leg test above, this comparison is exact and case-sensitive. For
				// example, an amount of 1000 with crossClose 1.1 adds 1100 to profitLoss; the cast
				// through decimal rounds the product before it is summed.
				if (currency == position.GetBaseCurrency())
				{
					profitLoss += (double)(decimal)(amount * crossClose);
					netAmount += position.GetBaseCloseAmount();
					netAmountConverted += (double)(decimal)(position.GetBaseCloseAmount() * crossClose);
				}
				else if (currency == position.GetQuoteCurrency())
				{
					profitLoss += (double)(decimal)(amount * crossOpen);
					// The quote close amount is scaled by lot size here, while the base close
					// amount above is used as returned.
					netAmount += position.GetQuoteCloseAmount() * lotSize;
					netAmountConverted += (double)(decimal)(position.GetQuoteCloseAmount() * lotSize * crossOpen);
				}
			}

			fireUpdate();
		}

		public bool IsPositionIncluded(IPosition pos)
		{
			return true;
		}

		public virtual void fireUpdate()
		{
			// Notifies a copy of the list, so a listener may add or remove listeners while it is
			// being updated.
			foreach (object obj in itemListeners.ToArray())
			{
				((IItemListener)obj).updateItem(this);
			}
		}

		public virtual void addItemListener(IItemListener listener)
		{
			// Repeated registration is ignored, so each listener is updated once per change.
			if (!itemListeners.Contains(listener))
				itemListeners.Add(listener);
		}

		public virtual void removeItemListener(IItemListener listener)
		{
			if (itemListeners.Contains(listener))
				itemListeners.Remove(listener);
		}

		/// <summary>
		/// Return column value as string.
		/// If value equals null return empty string.
		/// </summary> 
		/// <param name="column">index of column.</param>
		/// <param name="o">object-value of column</param>
		/// <returns>value of column as string.</returns>
		public virtual string getColumnLabel(int column, out object o)
		{
			// Indexes past the fixed columns take their text from extraLabels and their value from
			// extraValues, so both must hold the key.
			if (column >= columnParams.Length && extraLabels.ContainsKey(column))
			{
				o = extraValues[column];
				return extraLabels[column];
			}

			o = getValue(column);

			switch (column)
			{
				case 0:
					// Adds the route in brackets only when rows are split by route, as in "USD
					// (R1)". Aggregated rows show the bare code.
					string suffix = AggregateByCurrency || String.IsNullOrEmpty(route) ? "" : " (" + route + ")";
					return currency + suffix;
				case 1:
					if (asset == null) return amount.ToString();
					// Rounds to the asset's Point digits and prints exactly that many decimals;
					// for example, Point 2 turns 1234.567 into 1,234.57, with separators set by
					// the culture.
					return Math.Round((decimal)amount, asset.Point).ToString("N" + asset.Point);
				case 2:
					{
						if (o != null) return o.ToString();
						// getValue returns null for aggregated rows, which shows the localized
						// text for several routes.
						return Localizer.GetString("panel.exposition.route.fewRoutes");
					}
				case 3:
					// Exposure and profit use the calculation-currency asset when it exists and
					// fall back to the row currency's asset; with neither, the plain number and the row
					// currency code are shown.
					return (richCurrency() ?? asset)?.formatTruncatePrice(exposition) ?? numberFormatter.Format(exposition) + " " + currency;
				case 4:
					return (richCurrency() ?? asset)?.formatTruncatePrice(profitLoss) ?? numberFormatter.Format(profitLoss) + " " + currency;
				case 5:
					// The label prints netAmount, while getValue returns netAmountConverted for
					// this column.
					if (asset == null) return numberFormatter.Format(netAmount) + " " + currency;
					return asset.formatTruncatePrice(netAmount);
				case 6:
					if (!exposureClose.HasValue) return Localizer.GetString("general.Calculating");
					// Uses the calculation currency's name, not the row currency.
					return ItemBase.FormatValue(exposureClose.Value) + " " + PositionItem.GetCurrencyName();

				default:
					return "";
			}
		}

		public virtual object getValue(int column)
		{
			if (column >= columnParams.Length && extraValues.ContainsKey(column))
			{
				return extraValues[column];
			}

			switch (column)
			{
				case 0:
					return currency;
				case 1:
					return amount;
				case 2:
					// Aggregated rows have no single route.
					if (aggregateByCurrency) return null;
					else return route;
				case 3:
					// Truncated by the calculation-currency asset when it exists, else by the row
					// asset, else returned as the raw double.
					object result = (richCurrency() ?? asset)?.TruncatePrice(exposition) ?? exposition;
					return result;
				case 4:
					object result2 = (richCurrency() ?? asset)?.TruncatePrice(profitLoss) ?? profitLoss;
					return result2;
				case 5:
					if (null != asset)
						return asset.TruncatePrice(netAmountConverted);
					return netAmountConverted;
				case 6:
					// Returns the boxed total when present and 0.0 while it is still being
					// calculated.
					if (exposureClose != null)
					{
						return exposureClose;
					}

					return 0.0;
			}

			// Unknown indexes without an extra value give 0.0.
			return 0.0;
		}

		protected virtual string GetHeaderValue(int column)
		{
			return headerValues[column];
		}

		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Localizer.GetString(GetHeaderValue(column));
		}

		public bool IsHidden
		{
			get
			{
				return isHidden;
			}
			set
			{
				isHidden = value;
			}
		}

		public ColumnParams GetColumnParams(int i)
		{
			// Indexes past the seven columns give null.
			if (columnParams.Length <= i) {
				return null;
			}

			ColumnParams column = columnParams[i];
			// Sets Hidden on the shared static entry on each call, so the route column shows only
			// for sessions allowed FUNCTION_POSITIONSADMIN.
			if (i == 2)
			{
				column.Hidden = !AppContext2.AppContext.CurrentUser().Session.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null);
			}

			return column;
		}

		/// <summary>
		/// Получить Asset валюты пересчета.
		/// </summary>
        private Asset richCurrency()
        {
            // Every link of the chain is null-conditional, so a missing user, session or cache
            // gives null instead of throwing.
            return AppContext2.AppContext.CurrentUser()?.Session?.DCache?.GetAsset(PositionItem.GetCurrencyName()); 
        }

		public override string FormatTotal(double result, int column)
		{
			// Totals for columns 3 to 5 use the calculation-currency asset; without it, the base
			// format is followed by the row currency code.
			if (column == 3 || column == 4 || column == 5)
			{
				Asset asset = richCurrency();
				if (asset != null)
				{
					return asset.formatTruncatePrice(result);
				}

				return base.FormatTotal(result, column) + " " + currency;
			}

			return base.FormatTotal(result, column);
		}
    }
    #endregion

    #region EventLogItem
	/// <summary>
	/// Generic wrapper for events log records.
	/// </summary>
	public class EventLogItem : ItemBase, IQuickTableItem
	{
		/// <summary>
		/// Set only by the full constructor; the parameterless constructor leaves it null.
		/// </summary>
		private EventRecord eventRecord;
		private DataCache dataCache;
		private string itemId;
		private ArrayList itemListeners;
		private string[] headerValues;
		private bool isHighlighted;
		private System.Drawing.Color foreColor;
		private System.Drawing.Color backColor;

		/// <summary>
		/// Four columns. getValue gives the type name at 0, the date at 1, the dealer message at 2
		/// and the action text at 3.
		/// </summary>
		private static ColumnParams[] columnParams = {new ColumnParams("panel.EventLog.Type", 100, ColumnAlignment.Left, false, true, true, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.EventLog.Date", 175, ColumnAlignment.Center, false, true, false, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.EventLog.Action", 300, ColumnAlignment.Left, false, true, true, false, false, 0, 30, ColumnFormat.General, true),
										 new ColumnParams("panel.EventLog.Message", 82, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.General, true)
									};

		public EventLogItem(EventRecord ev, SessionSettings settings, DataCache dataCache, System.Drawing.Color foreColor, System.Drawing.Color backColor) : base(settings)
		{
			itemListeners = new ArrayList();
			headerValues = new string[0];
			this.dataCache = dataCache;
			eventRecord = ev;
			itemId = ev.GetId();
            this.foreColor = foreColor;
            this.backColor = backColor;
            checkRowTone = true;
		}

		/// <summary>
		/// Column 1 compares as a date, so sorting follows time rather than text.
		/// </summary>
		private static QuickTableComparingType[] dataTypes = { QuickTableComparingType.QT_STRING, QuickTableComparingType.QT_DATETIME, QuickTableComparingType.QT_STRING, QuickTableComparingType.QT_STRING};
		
		/// <summary>
		/// Builds a row with no record, no settings, an empty id and empty colors.
		/// </summary>
		public EventLogItem() : base(null)
		{
			itemId = "";
			itemListeners = new ArrayList();
			headerValues = new string[0];
			foreColor = System.Drawing.Color.Empty;
            backColor = System.Drawing.Color.Empty;
		}

		/// <summary>
		/// Get current column data type.
		/// </summary>
		/// <param name="columnIndex"></param>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < dataTypes.Length)
				return dataTypes[columnIndex];

			return QuickTableComparingType.QT_DOUBLE;
		}

		public string ItemId
		{
			get
			{
				return itemId;
			}
		}

		public int ColumnCount()
		{
			return columnParams.Length;
		}

		#region Listeners

		public void addItemListener(IItemListener listener)
		{
			if (!itemListeners.Contains(listener))
				itemListeners.Add(listener);
		}

		public void removeItemListener(IItemListener listener)
		{
			if (itemListeners.Contains(listener))
				itemListeners.Remove(listener);
		}

		#endregion

		public object getValue(int column)
		{
			if (column >= columnParams.Length && extraValues.ContainsKey(column))
			{
				return extraValues[column];
			}

			switch (column)
			{
				case 0:
					return eventRecord.GetTypeName(DateFormatter.Language);
				case 1:
					// The record date is converted by DateFormatter with this row's data cache,
					// and getColumnLabel casts the result to DateTime.
					return DateFormatter.ConvertDate(eventRecord._date, dataCache);
				case 2:
					// If Translate changes the text, that text is used as is. Otherwise the
					// message is trimmed, its line breaks become spaces, and it is looked up as a
					// resource key in the formatter's language.
					string dealerMessage = Localizer.Translate(eventRecord._dealerMessage);
					if (dealerMessage != eventRecord._dealerMessage) return dealerMessage;
					return Localizer.GetString(eventRecord._dealerMessage.Trim().Replace('\n', ' '), DateFormatter.Language);
				case 3:
					// Line breaks become spaces so the text fits in one table row.
					return eventRecord.createActionString(DateFormatter, dataCache).Replace('\n', ' ');
			}

			return "";
		}

		/// <summary>
		/// Return column value as string.
		/// If value equals null return empty string.
		/// </summary> 
		/// <param name="column">index of column.</param>
		/// <param name="o">object-value of column</param>
		/// <returns>value of column as string.</returns>
		public virtual string getColumnLabel(int column, out object o)
		{
			if (column >= columnParams.Length && extraLabels.ContainsKey(column))
			{
				o = extraValues[column];
				return extraLabels[column];
			}

			o = getValue(column);

			// Prints the culture's short date pattern and the time to milliseconds, such as a time
			// part of 14:05:09.042. Every other column uses ToString of its value.
			if (column == 1)
			{
				//для учета настроек языка формата даты
				return $"{(DateTime)o:d} {(DateTime)o:HH:mm:ss.fff}";
			}

            return o.ToString();
		}

		protected virtual string GetHeaderValue(int column)
		{
			return headerValues[column];
		}

		protected virtual string GetHeaderColumnLabel(int column)
		{
            return Localizer.GetString(GetHeaderValue(column));
		}

		public bool IsHighlighted
		{
			get
			{
				return isHighlighted;
			}
			set
			{
				isHighlighted = value;
			}
		}

		/// <summary>
		/// Indexes the array directly, so valid indexes are 0 to 3.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

		public override void ResetColors(List<int> columnIndex = null)
		{
			// Without a table there is nothing to recolor.
			if (quickTable == null) return;

			// A null list resets the whole row to the stored colors. A list resets only those cell
			// indexes and skips any past the table's components.
			if (columnIndex == null) //reset base colors
			{
				quickTable.superRowBackground = backColor;
				quickTable.superRowForeground = foreColor;
			}
			else
			{
				for (int i = 0; i < columnIndex.Count; i++)
				{
					int index = columnIndex[i];
					if (index < quickTable.comps.Count)
					{
						quickTable.comps[index].extraBackground = backColor;
						quickTable.comps[index].extraForeground = foreColor;
					}
				}
			}
		}
    }
    #endregion
}
