/*
 * Table rows that each adapt one IPO info item for display, with one type for listed IPOs and one
 * for upcoming ones. getValue returns each column's raw value, getColumnLabel formats it, and
 * GetDataType tells the table how to compare it. All three follow the index order of the static
 * columns array. A listed row subscribes to its instrument's quotes and, on each quote, pushes
 * itself to its registered listeners, marshalling to the UI thread when needed; an upcoming row
 * never notifies anyone. MatchesFilter decides visibility from an exchange list and an optional
 * weekday.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.util;

namespace IpoCalendar;

internal class IpoListedItemRow : Accounts.TableItemBase, ITableItem2.ITableItem, IQuoteListener, IDisposable {
    /// <summary>
    /// Shared by all listed rows. Each constructor uses the current value as the row's ItemId and
    /// then increments it, giving IDs 0, 1, 2 in creation order.
    /// </summary>
    private static long counter;
    private readonly List<IItemListener> listeners = new List<IItemListener>();

    private static readonly ColumnParams[] columns;

    private readonly string itemId;
    private bool disposed;
    private com.TalnoNor.Trading.cache.AssetBalance assetBalance;

    public string ItemId => itemId;
    private Trading.Orders.IInstrument instrument;
    private Trading.Orders.IInstrument Instrument {
        get => instrument;
        set {
            // The old instrument is unsubscribed before the reference is replaced, so the row is
            // not left subscribed to an instrument it no longer holds. Assigning null only
            // unsubscribes.
            instrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.IPOCalendar, TradeHistory.SubscriptionSource.Default);
            instrument = value;
            instrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.IPOCalendar, TradeHistory.SubscriptionSource.Default, true);
        }
    }
    /// <summary>
    /// NaN when no instrument was resolved, which getColumnLabel shows as the localized N/A text.
    /// </summary>
    public double LastPrice => Instrument?.Level1.getLastPrice(global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount(), true) ?? double.NaN;

    public double InitPrice => ipoInfo?.GetIpoPrice() ?? double.NaN;
    private Exchange2.IpoInfoItem ipoInfo;
    private Exchange2.IpoInfoItem IpoInfo {
        get => ipoInfo;
        set {
            // Replacing or clearing the item first drops the instrument subscription and the
            // balance, so neither is left over from the previous item.
            if (ipoInfo != null) {
                Instrument = null;
                assetBalance = null;
            }
            ipoInfo = value;
            if (ipoInfo != null) {
                // The instrument is looked up only when the item has a tradable id; otherwise
                // Instrument stays null and LastPrice is NaN.
                if (ipoInfo.GetTradableId() is { } instrumentId) _ = Instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(instrumentId.ToString(), ipoInfo.GetRouteId());
                // The balance for the item's currency supplies the formatting used for the initial
                // price column.
                assetBalance = global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount().GetAssetBalanceByName(ipoInfo.GetCurrency());
            }
        }
    }
    public IpoListedItemRow(Exchange2.IpoInfoItem ipoInfoItem, TradeHistory.SessionSettings sessionSettings) : base(sessionSettings) {
        itemId = IpoListedItemRow.counter.ToString();
        IpoListedItemRow.counter++;
        this.IpoInfo = ipoInfoItem;
    }

    /// <summary>
    /// The finalizer goes through the same cleanup path as Dispose.
    /// </summary>
    ~IpoListedItemRow() => Dispose(false);

    /// <summary>
    /// Must agree with getValue. Symbol, name, currency and exchange compare as text, the listing
    /// date compares as a date, and prices, changes and rankings compare as doubles. An unknown
    /// index falls back to text.
    /// </summary>
    public override QuickTableComparingType GetDataType(int columnIndex) {
        switch (columnIndex) {
            case 0:
            case 1:
            case 7:
            case 8: {
                return QuickTableComparingType.QuickTableText;
            }
            case 2: {
                return QuickTableComparingType.QuickTableDate;
            }
            case 3:
            case 4:
            case 5:
            case 6:
            case 9:
            case 10:
            case 11: {
                return QuickTableComparingType.QuickTableDouble;
            }
        }
        return QuickTableComparingType.QuickTableText;
    }

    public override void fireUpdate() {
        // A disposed row sends nothing, even if a quote reaches it afterwards.
        if (disposed) return;
        IItemListener listener = null;
        for (var i = 0; i < listeners.Count; i++) {
            try {
                listener = listeners[i];
                // A listener that is a control on another thread gets the update queued with
                // BeginInvoke instead of a direct call. Each call is in its own try, so one
                // failing listener does not stop the rest.
                if (listener is Control { InvokeRequired: true } control) {
                    control.BeginInvoke(new ItemUpdateCallback(listener.updateItem), this);
                } else {
                    listener.updateItem(this);
                }
            } catch (Exception ex) {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
    }

    public override Trading.Orders.IInstrument GetCurrentInstrument() => Instrument;

    public void addItemListener(IItemListener listener) {
        // Adding the same listener twice has no effect, so it is notified once per update.
        if (!listeners.Contains(listener)) listeners.Add(listener);
    }

    public void removeItemListener(IItemListener listener) {
        if (listeners.Contains(listener)) listeners.Remove(listener);
    }

    public int ColumnCount() => columns.Length;

    public ColumnParams GetColumnParams(int i) => columns[i];

    public string getColumnLabel(int column, out object value) {
        value = getValue(column);
        switch (column) {
            case 2: {
                // Column 2 holds the listing date and shows it in the current culture's short date
                // form.
                return ((DateTime)value).ToShortDateString();
            }
            case 4: {
                var val = (double)value;
                // The last price uses the instrument's own price formatting; without an instrument
                // it falls back to plain ToString.
                return double.IsNaN(val) ? Charting.Localization2.Translate("general.N_A") : Instrument?.formatPrice(val, true) ?? val.ToString();
            }
            case 3: {
                var val = (double)value;
                // The initial price uses the currency balance's formatting, or three decimals when
                // no balance was found.
                return double.IsNaN(val) ? Charting.Localization2.Translate("general.N_A") : assetBalance?.formatTruncatePriceWithOutAssetCurrency(val) ?? val.ToString("N3");
            }
            case 5:
            case 6:
            case 9:
            case 10:
            case 11: {
                var val = (double)value;
                // The item's values are treated as percentage points, so they are divided by 100
                // before the P format multiplies by 100 again. For example, 12.5 becomes 0.125 and
                // shows as 12.50 percent in the culture's format.
                return double.IsNaN(val) ? Charting.Localization2.Translate("general.N_A") : (val / 100).ToString("P");
            }
        }
        // Text columns show ToString, and a null value shows as an empty string.
        return value?.ToString() ?? System.String.Empty;
    }

    public object getValue(int column) {
        // Indexes follow the columns array; any other index returns null.
        switch (column) {
            case 0: {
                return IpoInfo.GetSymbol();
            }
            case 1: {
                return IpoInfo.GetName();
            }
            case 2: {
                return IpoInfo.GetDate();
            }
            case 3: {
                return IpoInfo.GetIpoPrice();
            }
            case 4: {
                return LastPrice;
            }
            case 5: {
                // Change since IPO is computed from the live last price, so each quote-driven
                // refresh recomputes it.
                return IpoInfo.GetChangeSinceIpo(LastPrice);
            }
            case 6: {
                return IpoInfo.GetFirstDayChange();
            }
            case 7: {
                return IpoInfo.GetCurrency();
            }
            case 8: {
                return IpoInfo.GetExchange();
            }
            case 9: {
                return IpoInfo.GetRanking30d();
            }
            case 10: {
                return IpoInfo.GetRanking60d();
            }
            case 11: {
                return IpoInfo.GetRanking120d();
            }
        }
        return null;
    }

    public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message) {
        // Every quote refreshes the whole row; the message itself is not read.
        this.fireUpdate();
    }

    static IpoListedItemRow() {
        counter = 0;
        // The order of these twelve entries fixes the column indexes 0 to 11 used by getValue,
        // getColumnLabel and GetDataType.
        columns = new ColumnParams[] {
            new ColumnParams("panel.IPOCalendar.IPOListedItem.Symbol", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Symbol, false),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.Name", 200, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.ListingDate", 65, ColumnAlignment.Center, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.InitPrice", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.Price", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.None, true),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.SinceIpo", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.Percent, true),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.FirstDayChange", 65, ColumnAlignment.Right, true, true, false, false, false, 0d, 30, ColumnAlignment2.Percent, true),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.Currency", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.ExchangeName", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.30dRanking", 65, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnAlignment2.Percent, true),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.60dRanking", 65, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnAlignment2.Percent, true),
            new ColumnParams("panel.IPOCalendar.IPOListedItem.120dRanking", 65, ColumnAlignment.Right, true, false, false, false, false, 0d, 30, ColumnAlignment2.Percent, true)
        };
    }

    protected virtual void Dispose(bool disposing) {
        if (!disposed) {
            // Clearing IpoInfo unsubscribes from the instrument and drops the balance. The flag
            // makes later calls do nothing and stops fireUpdate.
            IpoInfo = null;
            disposed = true;
        }
    }

    public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    public bool MatchesFilter(System.Collections.Generic.List<string> allowedExchanges, DayOfWeek? dayOfWeek) {
        // A row passes only when its exchange is in the list and, if a weekday is given, its
        // listing date falls on that weekday. An empty list matches no row, and both checks are
        // always evaluated because & does not short-circuit.
        var a = allowedExchanges.Contains(IpoInfo.GetExchange());
        var b = !dayOfWeek.HasValue || IpoInfo.GetDate().DayOfWeek == dayOfWeek.Value;
        return a & b;
    }
}

/// <summary>
/// Row for an IPO that has not listed yet. It holds no instrument and no quote subscription, and
/// its listener methods ignore registrations, so it never pushes updates.
/// </summary>
internal class IpoUpcomingItemRow : Accounts.TableItemBase, ITableItem2.ITableItem, IDisposable {
    private static long counter;
    private static readonly ColumnParams[] columns;
    private readonly string itemId;
    private bool disposed;
    private com.TalnoNor.Trading.cache.AssetBalance assetBalance;

    public string ItemId => itemId;
    private Exchange2.IpoInfoItem ipoInfo;

    private Exchange2.IpoInfoItem IpoInfo {
        get => ipoInfo;
        set {
            // Only the currency balance depends on the item, so only it is refreshed when the item
            // changes.
            if (ipoInfo != null) {
                assetBalance = null;
            }
            ipoInfo = value;
            if (ipoInfo != null) {
                assetBalance = global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount().GetAssetBalanceByName(ipoInfo.GetCurrency());
            }
        }
    }
    public IpoUpcomingItemRow(Exchange2.IpoInfoItem ipoInfoItem, TradeHistory.SessionSettings settings) : base(settings) {
        itemId = IpoUpcomingItemRow.counter.ToString();
        IpoUpcomingItemRow.counter++;
        this.IpoInfo = ipoInfoItem;
    }

    ~IpoUpcomingItemRow() => Dispose(false);

    /// <summary>
    /// Symbol, name, currency and exchange compare as text, the two prices compare as doubles, and
    /// the listing date compares as a date.
    /// </summary>
    public override QuickTableComparingType GetDataType(int columnIndex) {
        switch (columnIndex) {
            case 0:
            case 1:
            case 4:
            case 6: {
                return QuickTableComparingType.QuickTableText;
            }
            case 2:
            case 3: {
                return QuickTableComparingType.QuickTableDouble;
            }
            case 5: {
                return QuickTableComparingType.QuickTableDate;
            }
        }
        return QuickTableComparingType.QuickTableText;
    }

    /// <summary>
    /// Registrations are ignored because this row has no source of updates.
    /// </summary>
    public void addItemListener(IItemListener listener) { }

    public void removeItemListener(IItemListener listener) { }

    public ColumnParams GetColumnParams(int i) => columns[i];

    public int ColumnCount() => columns.Length;

    public string getColumnLabel(int column, out object value) {
        value = getValue(column);
        switch (column) {
            case 2:
            case 3: {
                var val = (double)value;
                // Both prices use the currency balance's formatting, or two decimals when no
                // balance was found; NaN shows as the localized N/A text.
                return double.IsNaN(val) ? Charting.Localization2.Translate("general.N_A") : assetBalance?.formatTruncatePriceWithOutAssetCurrency(val) ?? val.ToString("N2");
            }
            case 5: {
                return ((DateTime)value).ToShortDateString();
            }
        }
        return value?.ToString() ?? System.String.Empty;
    }

    public object getValue(int column) {
        switch (column) {
            case 0: {
                return IpoInfo.GetSymbol();
            }
            case 1: {
                return IpoInfo.GetName();
            }
            case 2: {
                return IpoInfo.GetIpoPrice();
            }
            case 3: {
                return IpoInfo.GetIpoMinPrice();
            }
            case 4: {
                return IpoInfo.GetCurrency();
            }
            case 5: {
                return IpoInfo.GetDate();
            }
            case 6: {
                return IpoInfo.GetExchange();
            }
        }
        return null;
    }

    static IpoUpcomingItemRow() {
        counter = 0;
        // The order of these seven entries fixes the column indexes 0 to 6 used by getValue,
        // getColumnLabel and GetDataType.
        columns = new ColumnParams[] {
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.Symbol", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Symbol, false),
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.Name", 120, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.IPOMaxPrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.IPOMinPrice", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.Currency", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.ListingDate", 65, ColumnAlignment.Center, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false),
            new ColumnParams("panel.IPOCalendar.IPOUpcomingItem.ExchangeName", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false)
        };
    }

    protected virtual void Dispose(bool disposing) {
        if (!disposed) {
            // Clears only the balance. Unlike the listed row, it keeps the item, so MatchesFilter
            // and getValue still work after disposal.
            assetBalance = null;
            disposed = true;
        }
    }

    public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    public bool MatchesFilter(System.Collections.Generic.List<string> allowedExchanges, DayOfWeek? dayOfWeek) {
        // Same rule as the listed row: the exchange must be in the list and, when a weekday is
        // given, the listing date must fall on it.
        var a = allowedExchanges.Contains(IpoInfo.GetExchange());
        var b = !dayOfWeek.HasValue || IpoInfo.GetDate().DayOfWeek == dayOfWeek.Value;
        return a & b;
    }
}
