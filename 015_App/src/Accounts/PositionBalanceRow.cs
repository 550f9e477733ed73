/*
 * Combines one or more child position records for an instrument or balance key into one table row
 * and shows their combined figures as columns. Child records are stored in a concurrent dictionary
 * keyed by item id, and each add or remove calls Refresh. Refresh passes the whole dictionary to
 * the PositionBalanceData calculator, takes the first child's instrument and notifies the
 * registered item listeners. getValue reads raw column values, mostly from the calculator, and
 * getColumnLabel turns them into display text. GetColumnParams and GetDataType describe the
 * columns from static tables built in the static constructor, and Dispose releases the instrument
 * subscription.
 */
#region Using Directives

using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using System;
using System.Collections;
using AccountSelection;
using System.Collections.Concurrent;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using System.Linq;

#endregion

namespace Accounts
{
  /// <summary>
  /// Position data structure.
  /// </summary>
  public partial class PositionBalanceRow : TableItemBase, ITableItem, IItemListener, IQuoteListener, System.IDisposable
  {
    #region Constructors

    /// <summary>
    /// Subscribes this row to the instrument's updates only when an instrument is given, then
    /// builds the calculator with whatever account _account currently holds.
    /// </summary>
    public PositionBalanceRow(IInstrument instrument, SessionSettings sessionSettings) : base(sessionSettings)
    {
      _listeners = ArrayList.Synchronized(new ArrayList(10));
      positions = new ConcurrentDictionary<string, OrderTypes.Position2>();

      columnNames = new[] { "" };
      _instrument = instrument;
      if (instrument != null) instrument.SubscribeListener(this, TradeHistory.SubscriptionFlags.AFPSUB, TradeHistory.SubscriptionSource.Default, true);
      // The _currentAccount setter writes into priceCalculator, so the calculator must exist
      // before addPosition first assigns an account.
      priceCalculator = new PositionBalanceData(sessionSettings, _currentAccount);
    }

    /// <summary>
    /// A non-empty key string becomes ItemId, so rows built from equal keys share one listener id;
    /// aggregate lets column 15 report a route count instead of a route name.
    /// </summary>
    public PositionBalanceRow(IInstrument instrument, SessionSettings sessionSettings, BalanceKey key, bool aggregate) : this(instrument, sessionSettings)
    {
      _keyItem = key.ToString();
      _aggregated = aggregate;
      position_key_field = key.PositionKeyField;
    }

    /// <summary>
    /// Builds only the listener list, the child map and the header names; no instrument
    /// subscription or price calculator is created here.
    /// </summary>
    public PositionBalanceRow() : base(null)
    {
      _listeners = ArrayList.Synchronized(new ArrayList(10));
      positions = new ConcurrentDictionary<string, OrderTypes.Position2>();

      columnNames = new[] { "" };
    }
    /// <summary>
    /// The entries of COLUMN_PARAMETERS_DEFAULT are in the same order as the case numbers in
    /// getValue, so index 0 is Instrument and index 19 is SymbolType. COLUMN_DATA_TYPE_MAP has 16
    /// entries against 20 columns, so GetDataType treats columns 16 to 19 as numeric.
    /// </summary>
    static PositionBalanceRow()
    {
      COLUMN_DATA_TYPE_MAP = new[] { QuickTableComparingType.TEXT, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.NUMERIC, QuickTableComparingType.DATE, QuickTableComparingType.TEXT };
      COLUMN_PARAMETERS_DEFAULT = new ColumnParams[] {new ColumnParams(
          "panel.PositionBalance.Instrument", 150, ColumnAlignment.DEFAULT, true, true, false ,false, false, 0d, 30, ColumnAlignment2.INSTRUMENT, true), new ColumnParams(
          "panel.PositionBalance.Net", 75, ColumnAlignment.PRICE, true, true, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.EverOpen", 75, ColumnAlignment.PRICE, false, true, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, false), new ColumnParams(
          "panel.PositionBalance.CurPrice", 75, ColumnAlignment.PRICE, false, true, false, false, false, 0d, 30, ColumnAlignment2.PRICE, false), new ColumnParams(
          "panel.PositionBalance.ProfitLoss", 75, ColumnAlignment.PRICE, true, true, false, false, false, 0d, 30, ColumnAlignment2.PL, true), new ColumnParams(
          "panel.PositionBalance.Buy", 75, ColumnAlignment.PRICE, true, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.AverageBuy", 75, ColumnAlignment.PRICE, false, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, false), new ColumnParams(
          "panel.PositionBalance.Sell", 75, ColumnAlignment.PRICE, true, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.AverageSell", 75, ColumnAlignment.PRICE, false, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, false), new ColumnParams(
          "panel.PositionBalance.Exposure", 75, ColumnAlignment.PRICE, true, true, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.ExposureNet", 75, ColumnAlignment.PRICE, true, true, false, false, false, 0d, 30, ColumnAlignment2.PL, true), new ColumnParams(
          "panel.PositionBalance.PendingBuyShares", 75, ColumnAlignment.PRICE, true, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.PendingSellShares", 75, ColumnAlignment.PRICE, true, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.StrikePrice", 75, ColumnAlignment.PRICE, false, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, false), new ColumnParams(
          "panel.PositionBalance.ExpirationDate", 40, ColumnAlignment.STRING, false, false, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.route", 70, ColumnAlignment.DEFAULT, false, false, true, false, false, 0d, int.MaxValue, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.PositionValue", 75, ColumnAlignment.PRICE, true, true, false, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.Net_PL", 75, ColumnAlignment.PRICE, true, true, false, false, false, 0d, 30, ColumnAlignment2.PL, true), new ColumnParams(
          "panel.PositionBalance.ProductType", 75, ColumnAlignment.DEFAULT, false, true, true, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true), new ColumnParams(
          "panel.PositionBalance.SymbolType", 75, ColumnAlignment.DEFAULT, false, false, true, false, false, 0d, 30, ColumnAlignment2.DEFAULT, true)};

      // Sets the shared number formatter to two decimal places.
      NumberFormatInfo = Utils.SystemNumFormatter;
      NumberFormatInfo.SetDecimals(2);
      NumberFormatInfo.SetDecimals(2);
    }

    #endregion


    #region  ITradeRegledComboBox Implementation
    /// <summary>
    /// Returns _selectedAccount, not the account taken from the child positions, which only reaches
    /// the calculator.
    /// </summary>
    public override Account GetCurrentAccount()
    {
      return _selectedAccount;
    }
    public override IInstrument GetCurrentInstrument()
    {
      return _instrument;
    }
    #endregion  ITradeRegledComboBox Implementation


    #region Properties

    /// <summary>
    /// Counts only the children stored by addPosition, which skips records without an amount.
    /// </summary>
    public virtual int PositionCount
    {
      get
      {
        return positions.Count;
      }
    }


    /// <summary>
    /// key for ItemListener, position with same child key ClaimRef have same key for ItemListener.
    /// </summary>
    public virtual string ItemId
    {
      // Key-built rows use the key string; other rows fall back to the instrument's short name.
      get
      {
        if (!string.IsNullOrEmpty(_keyItem)) return _keyItem;
        else
          return _instrument.ShortName;
      }
    }

    #endregion Properties

    #region Column metadata

    /// <summary>
    /// Counts only the default columns; extra columns served from ExtraValues are not included.
    /// </summary>
    public virtual int ColumnCount()
    {
      return COLUMN_PARAMETERS_DEFAULT.Length;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Every assignment is forwarded to the calculator, so its figures follow the account of the
    /// most recently added child.
    /// </summary>
    private Account _currentAccount
    {
      get { return _account; }
      set
      {
        _account = value;
        priceCalculator.PriceCaltulatorAccount = value;
      }
    }

    /// <summary>
    /// Add the specified record to this position. It is a child record of this parent.
    /// </summary>
    public virtual void addPosition(OrderTypes.Position2 position)
    {
      // A record without an amount is not stored, and an existing entry under the same id stays;
      // the row still refreshes.
      if (position.HasAmount)
      {
        // The indexer replaces an earlier record with the same item id instead of adding a
        // duplicate.
        positions[position.GetItemId()] = position;
        _currentAccount = position.GetAccount();
      }

      Refresh();
    }

    /// <summary>
    /// Remove the specified record from this position. It is a child record of this parent. Return true if this was the last child.
    /// </summary>
    public virtual bool removePosition(OrderTypes.Position2 position)
    {
      // TryRemove overwrites the parameter with the removed record; an unknown id removes nothing.
      // The result lets the caller drop the row once its last child is gone.
      positions.TryRemove(position.GetItemId(), out position);
      Refresh();
      return positions.Count == 0;
    }

    /// <summary>
    /// Check if position child record is in this position.
    /// </summary>
    public virtual bool ContainsPosition(string key)
    {
      return positions.ContainsKey(key);
    }

    /// <summary>
    /// Hands the protective orders to the calculator; they take effect at the next Refresh.
    /// </summary>
    public void SetOrders(List<OrderTypes.ProtectiveOrder> ordersList)
    {
      priceCalculator.Orders = ordersList;
    }
    /// <summary>
    /// Update this record.
    /// </summary>
    public void Refresh()
    {
      // The calculator recomputes from all current children. The instrument is then taken from the
      // first child, and ConcurrentDictionary has no defined enumeration order, so with children
      // on different instruments the choice is arbitrary.
      priceCalculator.updatePosition(positions);
      if (positions != null && positions.Values != null && positions.Values.Count > 0)
      {
        OrderTypes.Position2 o = positions.Values.First();
        if (o != null && _instrument != o.Instrument)
          _instrument = o.Instrument;
      }
      fireUpdate();
    }

    /// <summary>
    /// Update this record called by server.
    /// </summary>
    public void newQuote(QuoteMessage quote)
    {
    }

    /// <summary>
    /// Fire an update to all record listeners. It means that some values in the data stucture are changed.
    /// </summary>
    public virtual void fireUpdate()
    {
      //For each listener call update callbacks.
      for (int i = 0; i < _listeners.Count; i++)
      {
        ((IItemListener)_listeners[i]).updateItem(this);
      }
    }

    /// <summary>
    /// Adding a listener that is already registered has no effect, so each listener gets one
    /// updateItem call per update.
    /// </summary>
    public virtual void addItemListener(IItemListener listener)
    {
      if (!_listeners.Contains((object)listener)) _listeners.Add((object)listener);
    }

    public virtual void removeItemListener(IItemListener listener)
    {
      if (_listeners.Contains((object)listener)) _listeners.Remove((object)listener);
    }

    /// <summary>
    /// Column indexes past the default table are served from ExtraValues first. Unmatched indexes
    /// return a boxed 0.0 double.
    /// </summary>
    public virtual object getValue(int column)
    {
      if (column >= COLUMN_PARAMETERS_DEFAULT.Length && ExtraValues.ContainsKey(column))
      {
        return ExtraValues[column];
      }

      switch (column)
      {
        case 0:
          if (_instrument != null)
          {
            // Prefers the first child's display name and uses the instrument's name only when the
            // row has no children.
            OrderTypes.Position2 pos = positions.Values.FirstOrDefault();
            string name = pos != null ? OrderTypes.Position2.GetDisplayName(pos) : _instrument.DisplayName;

            if (priceCalculator.RoundMarketValue)
              return CachedInstrument.FormatName(name);
            else
              return name;
          }
          return string.Empty;
        case 1: return priceCalculator.Net;
        case 2: return priceCalculator.EverOpen;
        case 3: return priceCalculator.CurPrice;
        // NaN becomes 0 so sorting and totals get a number; getColumnLabel reads the calculator
        // directly and shows N/A instead.
        case 4: return double.IsNaN(priceCalculator.ProfitLoss) ? 0d : AsTruncatedPrice(priceCalculator.ProfitLoss);
        case 5: return priceCalculator.BuySize;
        case 6: return priceCalculator.AvgPriceBuy;
        case 7: return priceCalculator.SellSize;
        case 8: return priceCalculator.AvgPriceSell;
        case 9: return AsTruncatedPrice(priceCalculator.Exposure);
        case 10: return AsTruncatedPrice(priceCalculator.ExposureNet);
        case 11: return priceCalculator.PendingBuyShares;
        case 12: return priceCalculator.PendingSellShares;
        case 13: return priceCalculator.StrikePrice;
        case 14: return priceCalculator.ExpirationDate;
        case 15:
          // Returns an int count when an aggregated row spans several routes, otherwise the route
          // name as a string; getColumnLabel tells the two apart by type.
          if (_aggregated && priceCalculator.RoutesCount > 1) { return priceCalculator.RoutesCount; }
          return _instrument.RouteName;
        case 16: return double.IsNaN(priceCalculator.PositionValue) ? 0d : AsTruncatedPrice(priceCalculator.PositionValue);
        // A missing net P/L is reported as 0 here, while its label reads "Calculating".
        case 17: return priceCalculator.Net_PL.HasValue ? priceCalculator.Net_PL.Value : 0d;
        case 18:
          if (_instrument != null) return CachedInstrument.GetProductTypeName(_instrument, position_key_field); else return string.Empty;
        case 19:
          return Utils.GetInstrumentTypeName(_instrument);
      }
      return (double)0;
    }

    /// <summary>
    /// Returns the display text and passes the raw value out through o, so the caller gets both
    /// from one call.
    /// </summary>
    public virtual string getColumnLabel(int column, out object o)
    {
      if (column >= COLUMN_PARAMETERS_DEFAULT.Length && ExtraLabels.ContainsKey(column))
      {
        o = ExtraValues[column];
        return ExtraLabels[column];
      }
      o = getValue(column);
      // Negative EverOpen or CurPrice values stand for unavailable data: -1 shows as the
      // translated N/A, while 0 and above use the instrument's price precision.
      if (column == 2)
      {
        double v = (double)o;
        if (v >= 0)
          return _instrument.formatPricePrecision(v);
        else return Charting.Localization2.Translate("general.N_A");
      }
      if (column == 3)
      {
        double v = (double)o;
        if (v >= 0)
          return _instrument.formatPricePrecision(v);
        else return Charting.Localization2.Translate("general.N_A");
      }
      if (column == 4)
      {
        if (double.IsNaN(priceCalculator.ProfitLoss)) return Charting.Localization2.Translate("general.N_A");
        return FormatPrice(priceCalculator.ProfitLoss);
      }
      switch (column)
      {
        // Quantity columns use the lot-limit quantity text when the value is a double and an
        // instrument is set; otherwise they fall through to the generic formatting below.
        case 1:
        case 5:
        case 7:
        case 11:
        case 12:
          if (o is double && _instrument != null)
            return Trading.Orders.LotLimits.GetQuantityText(_instrument, (double)o, SessionSettings.UsePendingDataFormat(), Utils.PrecisionKey);
          break;
        case 13:
          {
            // A strike of zero or less shows as empty text. With base currency display on and an
            // account known, it is shown with two decimals followed by the account currency.
            if ((double)o > 0)
            {
              if (_currentAccount != null && global::Charting.UserSession.Current.ShowBaseCurrency)
              {
                return CachedInstrument.FormatDecimal((double)o, 2) + " " + _currentAccount.Currency;
              }

              return ((double)o).ToString();
            }
            else
              return "";
          }
        case 14:
          {
            // DateTime.MinValue means no expiration date and shows as empty text.
            if ((DateTime)o != DateTime.MinValue)
            {
              return ((DateTime)o).ToShortDateString();
            }
            else
              return "";
          }
        case 15:
          // A string is a single route name; an int count is put into the localized "few routes"
          // text.
          if (o is string)
            return o.ToString();
          return Localizer.GetString("panel.PositionBalance.route.fewRoutes", new [] { o.ToString() }, null);
        case 16:
          if (double.IsNaN(priceCalculator.PositionValue)) return Charting.Localization2.Translate("general.N_A");
          return FormatPrice(priceCalculator.PositionValue);
        case 17:
          // Formats net P/L with the asset named by the instrument's Exp2 when the cache has one;
          // otherwise 1234.5 gives "1,234.50" under an en-US culture, followed by Exp2.
          double? v = priceCalculator.Net_PL;
          if (!v.HasValue) return Charting.Localization2.Translate("general.Calculating");
          Asset asset = global::Charting.UserSession.Current.DCache.FindAssetByName(_instrument.Exp2);
          if (asset != null)
          {
            return asset.formatPrice(v.Value);
          }
          return String.Format("{0:N2}", v.Value) + " " + _instrument.Exp2;

        case 9:
        case 10:
          return FormatPrice((double)o);
      }
      // Remaining columns are formatted by the runtime type of their value.
      if (_instrument != null)
      {
        if (o is string)
          return o.ToString();
        else if (o is int)
          return _instrument.formatPrice((int)o);
        else if (o is double)
          return _instrument.formatPrice((double)o, true);
        else if (o is DateTime)
          return ((DateTime)o).ToString();
      }
      return o.ToString();
    }

    /// <summary>
    /// Indexes beyond the map, including extra columns, sort as numbers.
    /// </summary>
    public override QuickTableComparingType GetDataType(int columnIndex)
    {
      if (columnIndex < COLUMN_DATA_TYPE_MAP.Length)
        return COLUMN_DATA_TYPE_MAP[columnIndex];
      return QuickTableComparingType.NUMERIC;
    }
    /// <summary>
    /// Call when update notification is received. This allows you to perform any post-update processing.
    /// </summary>
    public virtual void updateItem(ITableItem item)
    {
      // Any update from an item this row listens to triggers a full recalculation and a new update
      // notification to this row's own listeners.
      Refresh();
    }
    protected virtual string GetHeaderValue(int column)
    {
      return columnNames[column];
    }
    protected virtual string GetHeaderColumnLabel(int column)
    {
      return Charting.Localization2.Translate(GetHeaderValue(column));
    }
    #endregion Methods

    #region Data members
    public bool IsExpanded
    {
      get { return _isExpanded; }
      set { _isExpanded = value; }
    }
    /// <summary>
    /// The flags are recomputed on every call, so changes in session permissions or feature toggles
    /// show up the next time the columns are queried.
    /// </summary>
    public ColumnParams GetColumnParams(int i)
    {
      ColumnParams param = COLUMN_PARAMETERS_DEFAULT[i];

      if (i == 11 || i == 12)
        param.BuyPriceAvailable = true;


      // The route column gets the flag only when the user lacks FUNCTION_POSITIONSADMIN and the
      // feature toggle is inactive.
      if (i == 15)
        param.BuyPriceAvailable = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null) && !FeatureToggles.IsActive();


      if (i == 18)
        param.BuyPriceAvailable = !Utils.LabelExtensionIsOff;

      return param;
    }

    public override string ToString()
    {
      if (_instrument != null)
        return _instrument.DisplayName;
      else
        return base.ToString();
    }

    /// <summary>
    /// Money columns use the same base-currency formatting as their labels; the Net total is
    /// printed as a plain number.
    /// </summary>
    public override string FormatTotal(double result, int column)
    {
      switch (column)
      {
        case 4:
        case 9:
        case 10:
        case 16:
          return FormatPrice(result);
        case 1:
          return result.ToString();
      }

      return base.FormatTotal(result, column);
    }

    /// <summary>
    /// Uses the base-currency asset's truncating formatter when the cache has that asset; otherwise
    /// two decimals followed by the session name.
    /// </summary>
    private string FormatPrice(double value)
    {
      Asset asset = BaseCurrencyAsset;
      if (asset != null)
        return asset.formatTruncatePrice(value);

      return CachedInstrument.FormatDecimal(value, 2) + " " + PositionRow.GetSessionName();
    }

    /// <summary>
    /// Applies the same truncation as FormatPrice, so sorted values match the displayed text;
    /// without the asset the price is returned unchanged.
    /// </summary>
    private double AsTruncatedPrice(double price)
    {
      Asset asset = BaseCurrencyAsset;
      if (asset != null)
        return asset.TruncatePrice(price);
      return price;
    }

    /// <summary>
    /// Looked up on every access; the null-conditional operators yield null when there is no
    /// current session or cache.
    /// </summary>
    private Asset BaseCurrencyAsset => global::Charting.UserSession.Current?.DCache?.FindAssetByName(PositionRow.GetSessionName());

    /// <summary>
    /// Uses the same flags and source as the constructor's subscription. Refresh may have replaced
    /// _instrument with a child's instrument, so the call targets the current one, and a null
    /// instrument is skipped.
    /// </summary>
    public void Dispose()
    {
      _instrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.AFPSUB, TradeHistory.SubscriptionSource.Default);
    }
    #endregion
  }
}
