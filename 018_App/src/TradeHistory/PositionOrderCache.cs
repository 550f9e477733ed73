/*
 * Keeps an in-memory book of the open orders and positions of one DataCache2, built from server
 * messages. AddOpenOrder, ChangeOrderStatus, CancelOrder, AddPosition and ClosePosition change the
 * book, and each step raises an event gated on dataCache.IsReady. The BindOrders overloads link an
 * order to a position as its stop loss or take profit, either by the order's BoundOrderId or
 * PositionId2, or later from boundOrders when the position arrives. Positions sit in one of three
 * maps chosen by GetPositionMap, and lookups search them in a fixed order. UpdateSymbolTotals and
 * RecalculateAccountTotals read snapshots of the maps and push totals into InstrumentSummary
 * entries, Account objects and each instrument's PositionsTotalInfo.
 */
using TradeDirection = Trading.Orders.OptionStyleKind;
using TradeEventCache = DataSources.OrderCache;
using InstrumentCache2 = App.DataSource.InstrumentCache;
using OrderDetailsMessage = App.Messages.OrderDetailsMessage;
using AlertLevel = com.TalnoNor.Trading.cache.AlertLevel;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Accounts2;
using App.Alerts;
using App.Caching;
using App.DataSource;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Instructs;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.cache.sources;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Indicators;
using OrderTypes;
using Trading.Events;
using Trading.Routing;
using IRouteProvider = RouteCaches.IRouteLookup;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;


namespace TradeHistory
{
  public partial class PositionOrderCache : IOrderBook
  {
    /// <summary>
    /// Tolerance for treating a position amount as zero in AddPosition; the tests use Math.Abs, so
    /// a remainder of -1E-12 counts as empty too.
    /// </summary>
    private const double Epsilon = 1E-09;
    /// <summary>
    /// Every collaborator is reached through this object: accounts, instruments, trade and
    /// closed-position caches, routes, cross rates. Its IsReady flag gates every Raise method
    /// except RaiseChanged and RaiseOrderStatusChanged, and also gates UpdateSymbolTotals and
    /// RecalculateAccountTotals.
    /// </summary>
    private readonly DataCache2 dataCache;
    /// <summary>
    /// Backing delegates for the events declared below. The add and remove accessors replace them
    /// with Interlocked.CompareExchange, and the Raise methods read them without a lock.
    /// </summary>
    private EventHandler cacheChanged;
    private Action<DataCache2, ProtectiveOrder> orderUpdated;
    private OrderEventHandler orderRemoved;
    private Action<DataCache2, Position2> stopLossChanged;
    private Action<DataCache2, Position2> stopLossPositionClosed;
    private Action<DataCache2, Position2> takeProfitChanged;
    private Action<DataCache2, ProtectiveOrder> orderCreated;
    private Action<DataCache2, ProtectiveOrder> unattachedOrderChanged;
    private Action<DataCache2, Position2> takeProfitPositionClosed;
    private Action<DataCache2, ProtectiveOrder> orderStatusChanged;
    private PositionEventHandler positionOpened;
    /// <summary>
    /// The corporate-action fields mirror the opened, closed and updated fields.
    /// RaisePositionOpened, RaisePositionClosed and RaisePositionUpdated choose one set or the
    /// other by the position's ProductCategory, so each subscriber sees only one kind.
    /// </summary>
    private PositionEventHandler corporateActionOpened;
    private OrderUpdateHandler positionClosed;
    private OrderUpdateHandler corporateActionClosed;
    private PositionEventHandler positionUpdated;
    private PositionEventHandler corporateActionUpdated;
    private PositionEventHandler optionExerciseChanged;

    /// <summary>
    /// These shortcuts read dataCache on every access instead of caching the result, so they always
    /// return whatever dataCache exposes at that moment.
    /// </summary>
    private IAccountRepository Accounts
    {
      get
      {
        return this.dataCache.AccountCache;
      }
    }

    private InstrumentCache2 InstrumentCache
    {
      get
      {
        return this.dataCache.Instruments;
      }
    }

    /// <summary>
    /// RemoveOrderHistory casts this value to DataSources.OrderCache, so the trade cache must be of
    /// that concrete type or the cast throws InvalidCastException.
    /// </summary>
    private DataSources.IDataSource TradeSource
    {
      get
      {
        return this.dataCache.TradeCache;
      }
    }

    /// <summary>
    /// RemoveOrderHistory casts this value to OrderHistoryCache; any other concrete type makes that
    /// cast throw.
    /// </summary>
    private CacheHandlerBase ClosedPositions
    {
      get
      {
        return this.dataCache.ClosePositionCache;
      }
    }

    private IRouteProvider Routes
    {
      get
      {
        return this.dataCache.RouteCache;
      }
    }

    /// <summary>
    /// Read once when the object is built. When the locale hides this key, RecalculateAccountTotals
    /// skips the per-position scan that sums managed orders with operation 10001.
    /// </summary>
    private readonly bool showAvailableForSell = !Localization2.IsHiddenLocale("panel.positions.AvailableForSell");
    /// <summary>
    /// Main position map, keyed by position id. It holds positions that have no super position and
    /// are not corporate actions (see GetPositionMap). Positions2, PositionArray, PositionCount2
    /// and most queries read only this map.
    /// </summary>
    protected ConcurrentDictionary<string, Position2> positions = new ConcurrentDictionary<string, Position2>();
    /// <summary>
    /// Orders keyed by order number. AddOpenOrder stores each order under mess.OrderNumber, and the
    /// order's PositionId carries that same number. RemoveOrder, ClosePosition and
    /// ToOpenOrderMessage all rely on PositionId being the key.
    /// </summary>
    protected ConcurrentDictionary<string, ProtectiveOrder> orders = new ConcurrentDictionary<string, ProtectiveOrder>();
    /// <summary>
    /// Maps an order's PositionId2 to the ids of orders registered for it. RegisterOrderForPosition
    /// fills it, UnregisterOrderForPosition removes ids, and GetOrdersForPosition reads it.
    /// </summary>
    protected ConcurrentDictionary<string, List<string>> orderIdsByPosition = new ConcurrentDictionary<string, List<string>>();
    /// <summary>
    /// Keyed by the string "tradableId:routeId", each value an InstrumentSummary.
    /// UpdateSymbolTotals locks the table only while it looks up or inserts an entry; ClearAll
    /// empties it.
    /// </summary>
    public Hashtable symbolTotals = new Hashtable();
    /// <summary>
    /// Shared all-zero totals used for accounts that had no counted position or order. They make
    /// RecalculateAccountTotals reset those accounts' fields instead of leaving old values in
    /// place.
    /// </summary>
    private AccountTotals emptyTotals = new AccountTotals(null);
    /// <summary>
    /// Replaced with a fresh map on each RecalculateAccountTotals run. The previous map is kept
    /// only long enough to find instruments that no longer have positions, so their totals can be
    /// cleared.
    /// </summary>
    private ConcurrentDictionary<InstrumentDescription, InstrumentBalances> instrumentBalances = new ConcurrentDictionary<InstrumentDescription, InstrumentBalances>();
    /// <summary>
    /// Holds the instrument descriptions that received totals in the latest
    /// RecalculateAccountTotals run; the map is cleared and refilled at the end of each run.
    /// </summary>
    private ConcurrentDictionary<InstrumentDescription, bool> updatedInstruments = new ConcurrentDictionary<InstrumentDescription, bool>();
    /// <summary>
    /// Orders stored by the three-argument BindOrders, keyed by order id. BindOrders(Position2)
    /// scans them so a position that arrives after its stop loss or take profit still gets them
    /// attached.
    /// </summary>
    private readonly ConcurrentDictionary<string, ProtectiveOrder> boundOrders = new ConcurrentDictionary<string, ProtectiveOrder>();
    /// <summary>
    /// Positions that have a super position. FindPositionMap searches this map second, and
    /// AddPosition skips the symbol-total update for these positions.
    /// </summary>
    protected ConcurrentDictionary<string, Position2> auxiliaryPositions = new ConcurrentDictionary<string, Position2>();
    /// <summary>
    /// Index from a position's opening order id to the position. FindPositionBy falls back to it,
    /// so an order's BoundOrderId may name either a position id or the id of the order that opened
    /// the position.
    /// </summary>
    protected ConcurrentDictionary<string, Position2> positionsByOpenOrderId = new ConcurrentDictionary<string, Position2>();
    /// <summary>
    /// Positions whose ProductCategory is CorporateAction. RecalculateAccountTotals recalculates
    /// them but adds none of their values to the account totals.
    /// </summary>
    protected ConcurrentDictionary<string, Position2> corporateActionPositions = new ConcurrentDictionary<string, Position2>();

    /// <summary>
    /// No data is loaded here; the book fills only from later messages. dataCache must not be null,
    /// since every accessor and Raise method dereferences it.
    /// </summary>
    public PositionOrderCache(DataCache2 dataCache)
    {
      this.dataCache = dataCache;
    }

    /// <summary>
    /// Returns a new list built from the dictionary values, so callers can iterate it while
    /// messages keep changing the map.
    /// </summary>
    public List<ProtectiveOrder> Orders2
    {
      get
      {
        return new List<ProtectiveOrder>(this.orders.Values);
      }
    }

    /// <summary>
    /// A list copy of the main map only; auxiliary and corporate-action positions have their own
    /// list properties.
    /// </summary>
    public List<Position2> Positions2
    {
      get
      {
        return new List<Position2>(this.positions.Values);
      }
    }

    /// <summary>
    /// Recomputes the InstrumentSummary for one tradable and route from the positions in the main
    /// map. Ticks is the number of matching positions, Price is the net amount, and Amount is the
    /// net-cost average price. It does nothing until dataCache is ready. Any exception is
    /// swallowed, which leaves the summary as it was at that point.
    /// </summary>
    public void UpdateSymbolTotals(string tradableId, int routeId)
    {
      if (this.dataCache.IsReady)
      {
        decimal num1 = new decimal();
        decimal num2 = new decimal();
        decimal num3 = new decimal();
        decimal num4 = new decimal();
        long num5 = 0;
        // The key matches the format RecalculateSymbols and ClosePosition produce through their
        // calls, for example tradable "ABC" on route 3 gives "ABC:3".
        string key = string.Format("{0}:{1}", tradableId, routeId);
        try
        {
          // Copies the positions to an array first so the loop does not enumerate the live
          // dictionary.
          Position2[] array = new Position2[this.positions.Count];
          this.positions.Values.CopyTo(array, 0);
          foreach (Position2 position in array)
          {
            if (position.TradableId == tradableId && position.RouteId == routeId)
            {
              ++num5;
              // Operation 10000 feeds num1 (amount) and num3 (price times amount). Every other
              // operation value feeds num2 and num4.
              if (position.Operation == 10000)
              {
                // The decimal casts throw OverflowException on a NaN or infinite amount or price.
                // That happens before the summary is looked up, so the empty catch leaves the
                // summary unchanged.
                num1 += (decimal) position.Amount;
                num3 += (decimal) (position.Price * position.Amount);
              }
              else
              {
                num2 += (decimal) position.Amount;
                num4 += (decimal) (position.Price * position.Amount);
              }
            }
          }
          // num3 and num4 become amount-weighted average prices. The division runs only for a
          // positive side total, so a side with no positions keeps a sum of zero instead of
          // dividing by zero.
          if (num1 > 0M)
            num3 /= num1;
          if (num2 > 0M)
            num4 /= num2;
          InstrumentSummary summary;
          // Only the lookup and insert are locked; the field writes below run outside the lock.
          lock (this.symbolTotals)
          {
            summary = this.symbolTotals[key] as InstrumentSummary;
            if (summary == null)
            {
              summary = new InstrumentSummary(key);
              this.symbolTotals[key] = summary;
            }
          }
          summary.Ticks = num5;
          // Price holds the net amount, not a price. For example, 3 on the 10000 side and 1 on the
          // other side give 2.
          summary.Price = (double) (num1 - num2);
          // A net amount of zero would divide by zero below, so Amount is set to 0 for a flat
          // book.
          if (num1 - num2 == 0M)
          {
            summary.Amount = 0.0;
          }
          else
          {
            // Net cost divided by net amount. For example, 3 at 100 against 1 at 110 gives |(300 -
            // 110) / 2| = 95.
            summary.Amount = Math.Abs((double) ((num1 * num3 - num2 * num4) / (num1 - num2)));
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// A stop loss, take profit or trailing stop loss placed for a position (of those types, or a stop or limit
    /// order attached to its position, as the server's order messages name a position's stop loss and take profit).
    /// </summary>
    public bool IsSlOrTpOrder(ProtectiveOrder order)
    {
      return order != null && (order.OrderType == 10072 || order.OrderType == 10071 || order.OrderType == 10075 || order.IsSLOrder || order.IsTPOrder);
    }

    /// <summary>
    /// Raises CacheChanged with EventArgs.Empty whether or not dataCache is ready; RaiseChanged
    /// passes null arguments instead.
    /// </summary>
    public void Refresh()
    {
      this.cacheChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Scans the open-orders cache of the given order's own DataCache, not this object's orders
    /// map. It collects the PositionId of every order that Utils.AreOrdersBound reports as bound,
    /// passing addAlredyBounded through unchanged. A null order throws when its DataCache is read.
    /// </summary>
    public List<string> GetLinkedOrderIds(ProtectiveOrder order, bool addAlredyBounded = false)
    {
      List<string> list = new List<string>();
      foreach (ProtectiveOrder order1 in order.DataCache.OpenOrdersCache.Orders)
      {
        if (Utils.AreOrdersBound(order, order1, addAlredyBounded))
          list.Add(order1.PositionId);
      }
      return list;
    }

    /// <summary>
    /// Each accessor reads the delegate, builds the combined or reduced delegate, and swaps it in
    /// only if the field still holds what was read. If another thread changed the field in between,
    /// the loop retries with the new value, so no subscription is lost without a lock. The other
    /// events below use the same loop.
    /// </summary>
    public event EventHandler CacheChanged
    {
      add
      {
        EventHandler eventHandler1 = this.cacheChanged;
        EventHandler eventHandler2;
        do
        {
          eventHandler2 = eventHandler1;
          EventHandler eventHandler3 = (EventHandler) Delegate.Combine(eventHandler2, value);
          eventHandler1 = Interlocked.CompareExchange<EventHandler>(ref this.cacheChanged, eventHandler3, eventHandler2);
        }
        while (eventHandler1 != eventHandler2);
      }
      remove
      {
        EventHandler eventHandler1 = this.cacheChanged;
        EventHandler eventHandler2;
        do
        {
          eventHandler2 = eventHandler1;
          EventHandler eventHandler3 = (EventHandler) Delegate.Remove(eventHandler2, value);
          eventHandler1 = Interlocked.CompareExchange<EventHandler>(ref this.cacheChanged, eventHandler3, eventHandler2);
        }
        while (eventHandler1 != eventHandler2);
      }
    }

    /// <summary>
    /// Raised at the end of RecalculateAccountTotals with null EventArgs. Unlike most Raise methods
    /// here, it does not check dataCache.IsReady.
    /// </summary>
    protected void RaiseChanged()
    {
      if (this.cacheChanged == null)
        return;
      this.cacheChanged(this, null);
    }

    /// <summary>
    /// Returns null before dataCache is ready; otherwise it returns an array of every account after
    /// writing fresh totals to each. Along the way it rebuilds the per-instrument balances, pushes
    /// them to the instruments and their continuous contracts, clears instruments that dropped out,
    /// and raises CacheChanged. Positions are counted before orders.
    /// </summary>
    internal object RecalculateAccountTotals()
    {
      if (!this.dataCache.IsReady)
        return null;
      // Works on list snapshots, so messages that arrive during the run affect only the next
      // recalculation.
      List<Position2> positionList = this.Positions2;
      List<ProtectiveOrder> orderList = this.Orders2;
      Position2 position = null;
      ProtectiveOrder order = null;
      // Keyed by AccountId; an AccountTotals entry is created when the first position or order of
      // that account is counted.
      Hashtable hashtable = new Hashtable();

      // The old map is held in previousBalances until the end of the run, where it shows which
      // instruments lost all their positions.
      ConcurrentDictionary<InstrumentDescription, InstrumentBalances> previousBalances = this.instrumentBalances;
      this.instrumentBalances = new ConcurrentDictionary<InstrumentDescription, InstrumentBalances>();
      // Corporate-action positions are recalculated so their own values stay current, but they add
      // nothing to any total.
      foreach (Position2 corporateAction in this.CorporateActionPositionList)
        corporateAction.RecalculateValues();
      for (int index = 0; index < positionList.Count; ++index)
      {
        position = positionList[index];
        position.RecalculateValues();
        // A position with zero amount, no account or no instrument is skipped entirely and does
        // not add to OpenPosNumber.
        if (position.Amount != 0.0 && position.Account != null && position.Instrument != null)
        {
          if (hashtable[(object) position.Account.AccountId] == null)
            hashtable[position.Account.AccountId] = new AccountTotals(position.Account);
          AccountTotals totals = (AccountTotals) hashtable[position.Account.AccountId];
          // Profit figures need a quote. A position without one still adds to PositionsValue, the
          // counts, blocked amounts and the instrument balances below.
          if (position.HasQuote)
          {
            double posValue = position.GetOpenValue(true);
            // Profit takes nothing from positions whose option trading style is European, while
            // ProfitNet and the fields below still include their open value.
            totals.Profit += position.Instrument.OptionTradingStyle != TradeDirection.European ? posValue : 0.0;
            totals.ProfitNet += position.ApplyFees(position.GetOpenValue(true));
            // OnlyProfit gets the positive part of the open value and OnlyLoss the negative part,
            // each after the margin adjustment. For example, an open value of -40 adds adjusted 0
            // to OnlyProfit and adjusted -40 to OnlyLoss.
            double num = MarginCalculation.AdjustProfitForMargin(position, posValue > 0.0 ? posValue : 0.0);
            totals.OnlyProfit += num;
            bool? allowWithdraw = RiskPlan.AllowWithdrawUnrealizedProfitNullable(position.Account, position.Symbol, position.ProductCategory);
            // The withdrawal total takes the profit part when the risk plan answers false or gives
            // no answer; only an explicit true keeps it out.
            if (allowWithdraw != true)
              totals.OnlyProfitForWithdrawal += num;
            totals.OnlyLoss += MarginCalculation.AdjustProfitForMargin(position, posValue < 0.0 ? posValue : 0.0);
            // The Base variants use GetOpenValue(false), while the fields above use
            // GetOpenValue(true).
            totals.ProfitBase += position.GetOpenValue(false);
            totals.ProfitNetBase += position.ApplyFees(position.GetOpenValue(false));

            totals.OptionValue += position.DataCache.GetOptionMargin(position.Instrument, position.Amount, position.Operation, position.AveragePrice, position.Account.assetBalanceDefault.Asset.Name);
            totals.OptionPremium += position.GetOptionPremium();
          }
          totals.PositionsValue += position.GetPositionValue(true);
          ++totals.OpenPosNumber;
          // Corporate, equity and ETF symbols that are not CFDs add their notional value: price ×
          // amount × lot size × open cross price.
          if (position.Symbol.InstrType == InstrumentTypeEnum.CORPORATE || position.Symbol.InstrType == InstrumentTypeEnum.EQUITIES || position.Symbol.InstrType == InstrumentTypeEnum.ETF)
          {
            if (!position.Symbol.IsCfd)
              totals.BlockedForStocksAccountCurrency += position.Price * position.Amount * position.Symbol.LotSize * position.OpenCrossPrice;
          }
          MarginTypes calculateMarginType = RiskPlan.GetCalculateMarginType(position.Account, position.Symbol, position.ProductCategory);
          // Under MARGIN_STOCK the notional counts only for operations other than 10001. Under the
          // fixed-value custom coefficient it is signed: price 50, amount 2, lot 100 and cross 1
          // add 10000, or subtract 10000 for operation 10001.
          if (calculateMarginType == MarginTypes.MARGIN_STOCK)
          {
            if (position.Operation != 10001)
              totals.BlockedForStocks += position.Price * position.Amount * position.Symbol.LotSize * position.OpenCrossPrice;
          }
          else if (calculateMarginType == MarginTypes.MARGIN_CUSTOM_COEF_WITH_FIXED_VALUE)
          {
            double num = position.Price * position.Amount * position.Symbol.LotSize * position.OpenCrossPrice;
            if (position.Operation == 10001)
              num = -num;
            totals.BlockedForStocks += num;
          }
          // StockValue uses the current cross rate for the symbol's Exp2 currency against the
          // account currency, minus the absolute markup, and the average price. A NaN average
          // price adds nothing.
          if (RiskPlan.GetCalculateMarginType(position.Account, position.Symbol, position.ProductCategory) == MarginTypes.MARGIN_STOCK && position.Operation != 10001)
          {
            double crossPrice = this.dataCache.crossRatesCache.GetCrossPrice(position.Symbol.Exp2, position.Account.Currency, AlertLevel.None);
            if (!double.IsNaN(position.AveragePrice))
              totals.StockValue += position.AveragePrice * position.Amount * position.Symbol.LotSize * (crossPrice - Math.Abs(position.GetMarkupAmount()));
          }
          // Multi-asset accounts also keep per-asset counts, keyed by the reference symbol for the
          // position's side.
          if (position.Account.AccountType == AccountType.MultiAsset)
          {
            string assetName = Trading.Orders.CachedInstrument.GetOrderReferenceSymbol(position.Symbol, position.Operation == 10000);
            AccountTotals.AssetTotal assetTotal = null;
            if (!totals.AssetTotalsByName.TryGetValue(assetName, out assetTotal))
            {
              assetTotal = new AccountTotals.AssetTotal();
              totals.AssetTotalsByName[assetName] = assetTotal;
            }
            assetTotal.PositionQuantity += position.Amount;
            ++assetTotal.OpenPositionCount;
          }
          // The balances are grouped by InstrumentDescription, with one entry per account id
          // inside each dictionary.
          InstrumentDescription instrumentDescription = position.Symbol != null ? position.Symbol.InstrumentDescription : null;
          InstrumentBalances balances;
          if (!this.instrumentBalances.TryGetValue(instrumentDescription, out balances))
            this.instrumentBalances[instrumentDescription] = balances = new InstrumentBalances(position.Symbol);
          // A failure in this block is logged and the loop moves on to the next position. The
          // account totals already added for the failing position stay counted.
          try
          {
            string accountId = position.Account.AccountId;
            decimal num1;
            balances.NetQuantities.TryGetValue(accountId, out num1);
            // The net quantity is signed: operation 10000 adds and 10001 subtracts. For example, 5
            // and then 2 on the other side leave 3 for that account. Any other operation value
            // leaves it unchanged.
            if (position.Operation == 10000)
              num1 += (decimal) position.Amount;
            else if (position.Operation == 10001)
              num1 -= (decimal) position.Amount;
            balances.NetQuantities[accountId] = num1;
            decimal num2;
            balances.NetValues.TryGetValue(accountId, out num2);
            // The tick move is taken from average price to current price with direction +1 for
            // operation 10000 and -1 otherwise, and summed per account.
            int num3 = 1;
            if (position.Operation != 10000)
              num3 = -1;
            decimal num4 = num2 + Trading.Orders.CachedInstrument.CalculateTicksMove(position.Instrument, position.AveragePrice, position.Price, num3);
            balances.NetValues[accountId] = num4;
            decimal num5;
            balances.UnrealizedProfits.TryGetValue(accountId, out num5);
            if (position.Operation == 10000)
            {
              decimal num6;
              balances.BuyValues.TryGetValue(accountId, out num6);
              decimal num7;
              balances.BuyQuantities.TryGetValue(accountId, out num7);
              decimal num8 = num6 + (decimal) (position.Price * position.Amount);
              decimal num9 = num7 + (decimal) position.Amount;
              balances.BuyValues[accountId] = num8;
              balances.BuyQuantities[accountId] = num9;
            }
            if (position.Operation == 10001)
            {
              decimal num6;
              balances.SellValues.TryGetValue(accountId, out num6);
              decimal num7;
              balances.SellQuantities.TryGetValue(accountId, out num7);
              decimal num8 = num6 + (decimal) (position.Price * position.Amount);
              decimal num9 = num7 + (decimal) position.Amount;
              balances.SellValues[accountId] = num8;
              balances.SellQuantities[accountId] = num9;
            }
            // NaN or infinite open values are left out of the decimal sum, because the decimal
            // cast would throw on them.
            double posValue = position.GetOpenValue(true);
            if (!double.IsNaN(posValue) && !double.IsInfinity(posValue))
              num5 += (decimal) posValue;
            balances.UnrealizedProfits[accountId] = num5;
            // Sets the quantity already committed to managed operation-10001 orders on the same
            // symbol and account. The inner loop runs over every order for every position.
            if (this.showAvailableForSell)
            {
              double num6 = 0.0;
              foreach (ProtectiveOrder sellOrder in orderList)
              {
                if (sellOrder.IsManaged && sellOrder.Operation == 10001 && (sellOrder.Symbol == position.Symbol && sellOrder.Account == position.Account))
                  num6 += sellOrder.RemainingQuantity;
              }
              position.SetAmountForSellOrders(num6);
            }
          }
          catch (Exception ex)
          {
            Utils.LogException(ex, "BaseDataCache::RecalculateBalances");
          }
        }
      }

      // An order counts toward OpenOrdNumber when it has an account and is either managed or
      // linked by a BoundOrderId or PositionId2 that is neither empty nor "-1".
      for (int index = 0; index < orderList.Count; ++index)
      {
        order = orderList[index];
        if (order.Account != null && (order.IsManaged || !string.IsNullOrEmpty(order.BoundOrderId) && order.BoundOrderId != "-1" || !string.IsNullOrEmpty(order.PositionId2) && order.PositionId2 != "-1"))
        {
          if (hashtable[(object) order.Account.AccountId] == null)
            hashtable[order.Account.AccountId] = new AccountTotals(order.Account);
          AccountTotals totals = (AccountTotals) hashtable[order.Account.AccountId];
          ++totals.OpenOrdNumber;
          // The asset tally for an order also requires an instrument; positions get the same tally
          // without that check.
          if (order.Account.AccountType == AccountType.MultiAsset && order.Instrument != null)
          {
            string assetName = Trading.Orders.CachedInstrument.GetOrderReferenceSymbol(order.Symbol, order.Operation == 10000);
            AccountTotals.AssetTotal assetTotal = null;
            if (!totals.AssetTotalsByName.TryGetValue(assetName, out assetTotal))
            {
              assetTotal = new AccountTotals.AssetTotal();
              totals.AssetTotalsByName[assetName] = assetTotal;
            }
            assetTotal.OrderQuantity += order.Amount;
            ++assetTotal.OpenOrderCount;
          }
          // Equity-like, non-CFD orders add price × amount × the order's cross rate × the
          // account's cross price to the account-currency blocked total.
          if (order.Symbol.InstrType == InstrumentTypeEnum.CORPORATE | order.Symbol.InstrType == InstrumentTypeEnum.EQUITIES || order.Symbol.InstrType == InstrumentTypeEnum.ETF)
          {
            if (!order.Symbol.IsCfd)
              totals.BlockedForStocksAccountCurrency += order.Price * order.Amount * order.GetCrossRate() * order.Account.getCrossPrice();
          }
        }
      }

      // The array is sized to AccountCount and grows by one slot whenever GetAccounts yields more
      // accounts. If it yields fewer, the trailing slots stay null.
      object[] objArray = new object[this.Accounts.AccountCount];
      try
      {
        int num = 0;
        // If any account assignment throws, the rest of the loop is skipped and the error is
        // logged. The array returned then holds only the accounts reached before the failure.
        foreach (Account account in this.Accounts.GetAccounts())
        {
          // Accounts with nothing counted take emptyTotals, so every field is overwritten with
          // zero, including ProfitNet with 0.0.
          AccountTotals totals = (AccountTotals) hashtable[account.AccountId] ?? this.emptyTotals;
          account.Profit = totals.Profit;
          account.OnlyLoss = totals.OnlyLoss;
          account.ProfitBase = totals.ProfitBase;
          account.ProfitNet = totals.ProfitNet;
          account.OnlyProfit = totals.OnlyProfit;
          account.OnlyProfitForWithdrawalAvailable = totals.OnlyProfitForWithdrawal;
          account.ProfitNetBase = totals.ProfitNetBase;
          account.OpenPosNumber = totals.OpenPosNumber;
          account.OpenOrdNumber = totals.OpenOrdNumber;
          account.BlockedForStocksAccountCurrency = totals.BlockedForStocksAccountCurrency;
          account.BlockedForStocks = totals.BlockedForStocks;
          account.StockValue = totals.StockValue;
          account.OptionValue = totals.OptionValue;
          account.OptionPremium = totals.OptionPremium;
          account.PositionsValue = totals.PositionsValue;
          // Each non-empty asset balance whose asset name has a tally gets those counts; every
          // other asset balance is reset to zero.
          if (account.AccountType == AccountType.MultiAsset)
          {
            AccountTotals.AssetTotal assetTotal = null;
            foreach (AssetBalance assetBalance in account.assetBalances.Values)
            {
              if (!assetBalance.IsEmpty && totals.AssetTotalsByName.TryGetValue(assetBalance.Asset.Name, out assetTotal))
              {
                assetBalance.OpenPosNumber = assetTotal.OpenPositionCount;
                assetBalance.OpenOrdNumber = assetTotal.OpenOrderCount;
              }
              else
              {
                assetBalance.OpenPosNumber = 0;
                assetBalance.OpenOrdNumber = 0;
              }
            }
          }
          if (num >= objArray.Length)
            Array.Resize<object>(ref objArray, num + 1);
          objArray[num++] = account;
        }
      }
      catch (Exception ex)
      {
        Utils.LogException(ex, "BaseDataCache::RecalculateAccountTotals");
      }
      // The updated set is rebuilt below from the balances of this run.
      this.updatedInstruments.Clear();
      // An instrument that had balances last time but none now has its PositionsTotalInfo cleared,
      // and so does its continuous-contract instrument when the cache can resolve it.
      if (previousBalances != null)
      {
        foreach (InstrumentBalances bal in previousBalances.Values)
        {
          InstrumentDescription instrumentDescription = bal.Instrument != null ? bal.Instrument.InstrumentDescription : null;
          if (bal != null && bal.Instrument != null && !this.instrumentBalances.ContainsKey(instrumentDescription))
          {
            ClearPositionTotals(bal.Instrument);
            if (bal.Instrument.HaveContiniousContract)
            {
              InstrumentDescription description = this.InstrumentCache.GetContinuousContractDescription(bal.Instrument);
              IInstrument instrument = this.InstrumentCache.GetInstrument(description);
              if (instrument != null)
                ClearPositionTotals(instrument);
            }
          }
        }
      }
      // Each new balance set goes to its instrument and, when there is one, to its
      // continuous-contract instrument, so both show the same totals. The continuous contract here
      // is looked up through the instrument's own DataCache.
      foreach (InstrumentBalances bal in this.instrumentBalances.Values)
      {
        if (bal != null)
        {
          ApplyPositionTotals(bal.Instrument, bal);
          if (bal.Instrument.HaveContiniousContract)
          {
            InstrumentDescription description = this.InstrumentCache.GetContinuousContractDescription(bal.Instrument);
            IInstrument instrument = bal.Instrument.DataCache.Instruments.GetInstrument(description);
            if (instrument != null)
              ApplyPositionTotals(instrument, bal);
          }
          this.updatedInstruments[bal.Instrument != null ? bal.Instrument.InstrumentDescription : null] = true;
        }
      }
      // Raised only after every instrument has been updated, so CacheChanged handlers see the
      // finished totals.
      this.RaiseChanged();
      return objArray;
    }

    /// <summary>
    /// Wipes every stored total on the instrument; used for instruments that no longer appear in
    /// the balances.
    /// </summary>
    private static void ClearPositionTotals(IInstrument instrument)
    {
      instrument.PositionsTotalInfo.ClearAll();
    }

    /// <summary>
    /// Hands over the seven per-account dictionaries. Each recalculation builds new
    /// InstrumentBalances, so this class never writes again to dictionaries it has already passed.
    /// </summary>
    private static void ApplyPositionTotals(IInstrument instrument, InstrumentBalances bal)
    {
      instrument.PositionsTotalInfo.SetTotalPositionAmounts(bal.NetQuantities);
      instrument.PositionsTotalInfo.SetTotalPositionTicks(bal.NetValues);
      instrument.PositionsTotalInfo.SetTotalProfitLoss(bal.UnrealizedProfits);
      instrument.PositionsTotalInfo.SetAveragePriceBuy(bal.BuyValues);
      instrument.PositionsTotalInfo.SetAveragePriceSell(bal.SellValues);
      instrument.PositionsTotalInfo.SetPositionAmountBuy(bal.BuyQuantities);
      instrument.PositionsTotalInfo.SetPositionAmountSell(bal.SellQuantities);
    }

    /// <summary>
    /// Writes totals to the account with id "1" from all positions in the main map. Profit and
    /// ProfitBase get the same sum of RefreshQuoteValues over non-zero positions, and both net
    /// fields get it too. The counts include zero-amount positions and every order. The account
    /// must exist, or the assignments throw.
    /// </summary>
    internal void UpdateDefaultAccountProfit()
    {
      List<Position2> positionList = this.Positions2;
      Account account = this.Accounts.GetAccountById("1");
      Position2 position = null;
      double num1 = 0.0;
      for (int index = 0; index < positionList.Count; ++index)
      {
        position = positionList[index];
        if (position != null && position.Amount != 0.0)
        {
          double num2 = position.RefreshQuoteValues();
          num1 += num2;
        }
      }
      account.Profit = account.ProfitBase = num1;
      account.ProfitNet = account.ProfitNetBase = new double?(num1);
      account.OpenPosNumber = positionList.Count;
      account.OpenOrdNumber = this.orders.Count;
    }

    /// <summary>
    /// Managed orders are always included. Unmanaged orders are included only when addSLTP is true
    /// and they link to a position or order by an id that is neither empty nor "-1". Null entries
    /// are skipped, and any exception returns the list gathered so far.
    /// </summary>
    public List<ProtectiveOrder> GetWorkingOrders(bool addSLTP)
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      try
      {
        foreach (ProtectiveOrder order in this.Orders2)
        {
          if (order != null)
          {
            if (order.IsManaged)
            {
              list.Add(order);
            }
            else if (addSLTP && (!string.IsNullOrEmpty(order.PositionId2) && order.PositionId2 != "-1" || !string.IsNullOrEmpty(order.BoundOrderId) && order.BoundOrderId != "-1"))
              list.Add(order);
          }
        }
      }
      catch
      {
      }
      return list;
    }

    /// <summary>
    /// Returns the dictionary's own Values collection rather than building a List as Positions2
    /// does.
    /// </summary>
    public ICollection<Position2> PositionCollection
    {
      get
      {
        return this.positions.Values;
      }
    }

    public Position2[] PositionArray
    {
      get
      {
        Position2[] array = new Position2[this.positions.Count];
        this.positions.Values.CopyTo(array, 0);
        return array;
      }
    }

    public int PositionCount2
    {
      get
      {
        return this.positions.Count;
      }
    }

    public ICollection<ProtectiveOrder> OrderCollection
    {
      get
      {
        return this.orders.Values;
      }
    }

    public int OrderCount2
    {
      get
      {
        return this.orders.Count;
      }
    }

    /// <summary>
    /// Counts orders that are protective or unmanaged; managed, non-protective orders are left out.
    /// </summary>
    public int ActiveOrderCount
    {
      get
      {
        int num = 0;
        ProtectiveOrder[] array = new ProtectiveOrder[this.orders.Count];
        this.orders.Values.CopyTo(array, 0);
        foreach (ProtectiveOrder order in array)
        {
          if (order.IsProtective || !order.IsManaged)
            ++num;
        }
        return num;
      }
    }

    /// <summary>
    /// Entry point for each open-order message, in this order: unknown account or instrument is
    /// logged and dropped; an execution type of REMOVED deletes the order; a REMOVED status is
    /// ignored; a fully filled order is executed and removed; anything else updates or creates the
    /// order.
    /// </summary>
    internal void AddOpenOrder(OpenOrderMessage mess)
    {
      if (this.Accounts.FindAccountByNumber(mess.Account) == null || this.InstrumentCache.FindInstrument(mess.TradableId, mess.RouteID) == null)
      {
        Utils.LogError(string.Format("Order (id:{0}) cannot be added because symbol(tradable ID:{1}; route id: {2}) or account (account id: {3}) is unknown.", mess.OrderNumber, mess.TradableId, mess.RouteID, mess.Account));
      }
      else
      {
        if (mess.ExecutionType.HasValue && mess.ExecutionType.Value == OrderExecutionType.REMOVED)
        {
          this.HandleRemovedOrder(mess);
        }
        else
        {
          if (mess.OrderStatus == OrderStatus.STATUS_REMOVED)
            return;
          // A message is treated as executed only when it has a positive quantity and the filled
          // quantity equals it exactly. A partial fill goes through the update path.
          if (mess.Quantity > 0.0 && mess.Quantity == mess.SharesFilled)
          {
            this.ExecuteOrder(mess);
          }
          else
          {
            ProtectiveOrder order;
            if (this.orders.TryGetValue(mess.OrderNumber, out order))
            {
              this.UpdateOrder(order, mess);
            }
            else
            {
              // A new order goes into orders before AttachNewOrder runs, so handlers of the events
              // raised there can already find it with FindOrder.
              order = new ProtectiveOrder(this.dataCache, this.dataCache.QuoteController, mess.OrderNumber, mess.TradableId, mess.OrderType, mess.Quantity, mess.Price, mess.BuySell, mess.TimeInForce, mess.BoundToOrderId, mess.UTCDateTime, mess.Active, mess.RouteID, this.Accounts.FindAccountByNumber(mess.Account));
              order.ApplyOpenOrder(mess);
              this.orders[mess.OrderNumber] = order;
              this.AttachNewOrder(order, mess);
              // Registration uses the order's PositionId2 after ApplyOpenOrder has run, so
              // GetOrdersForPosition can find the new order.
              this.RegisterOrderForPosition(order);
            }
            // A non-zero trading signal id binds the signal to the order on both the update path
            // and the create path.
            if (mess.TradingSignalId == 0L)
              return;
            this.dataCache.quoteCache.BindTradingSignal(mess.TradingSignalId, order);
          }
        }
      }
    }

    /// <summary>
    /// Messages for unknown order ids are ignored. The status is set before the event is raised, so
    /// handlers read the new value.
    /// </summary>
    internal void ChangeOrderStatus(OrderStatusMessage messStatusChanged)
    {
      ProtectiveOrder order = this.FindOrder(messStatusChanged.OrderId);
      if (order == null)
        return;
      order.Status = messStatusChanged.Status;
      this.RaiseOrderStatusChanged(order);
    }

    /// <summary>
    /// An unmanaged order is attached to the position named by its PositionId2 and marked
    /// unmodified. A managed order is attached through its BoundOrderId, takes its IsModified flag
    /// from the message's Replaceable, and raises OrderUpdated.
    /// </summary>
    private void AttachNewOrder(ProtectiveOrder order, OpenOrderMessage message)
    {
      if (!order.IsManaged)
      {
        this.BindOrders(order, this.FindPositionBy(order.PositionId2));
        order.IsModified = false;
      }
      else
      {
        this.BindOrders(order);
        order.IsModified = message.Replaceable;
        this.RaiseOrderUpdated(order);
      }
    }

    /// <summary>
    /// Returns the same instance it was given. Managed orders raise OrderUpdated; unmanaged orders
    /// are bound again, which raises either a stop-loss or take-profit change or
    /// UnattachedOrderChanged.
    /// </summary>
    private ProtectiveOrder UpdateOrder(ProtectiveOrder order, OpenOrderMessage message)
    {
      order.ApplyOpenOrder(message);
      if (order.IsManaged)
        this.RaiseOrderUpdated(order);
      else
        this.BindOrders(order, this.FindPositionBy(order.PositionId2));
      return order;
    }

    /// <summary>
    /// A fully filled order that was never seen is not added at all. A known one takes the
    /// message's time, position id and optional status, then is removed with execute set, so its
    /// StopLoss and TakeProfit values are kept.
    /// </summary>
    private void ExecuteOrder(OpenOrderMessage message)
    {
      ProtectiveOrder order = this.FindOrder(message.OrderNumber);
      if (order == null)
        return;
      order.LastUpdateTime = message.LastUpdateTime;
      order.PositionId2 = message.PositionId;
      if (message.OrderStatus.HasValue)
        order.Status = message.OrderStatus.Value;
      this.RemoveOrder(order, true, message.LastUpdateTime);
    }

    /// <summary>
    /// Called when a position is added or updated, to collect orders stored earlier whose
    /// BoundOrderId equals the position's opening order id. Types 10073, 10034 and 10072 become the
    /// stop loss, and 10030 and 10071 the take profit; other types are ignored. When several orders
    /// match, the last one scanned wins, and each match raises its event.
    /// </summary>
    private void BindOrders(Position2 postiion)
    {
      foreach (ProtectiveOrder order in this.boundOrders.Values)
      {
        if (order.BoundOrderId == postiion.OpenOrderId)
        {
          if (order.OrderType == 10073 || order.OrderType == 10034 || order.OrderType == 10072)
          {
            postiion.StopLossOrder = order;
            this.RaiseStopLossChanged(postiion);
          }
          else if (order.OrderType == 10030 || order.OrderType == 10071)
          {
            postiion.TakeProfitOrder = order;
            this.RaiseTakeProfitChanged(postiion);
          }
        }
      }
    }

    /// <summary>
    /// The BoundOrderId is resolved as a position id or an opening order id. Only type 10072
    /// attaches as a stop loss and 10071 as a take profit. Any other type, or no position found,
    /// changes nothing and raises no event.
    /// </summary>
    private void BindOrders(ProtectiveOrder order)
    {
      Position2 postiion = this.FindPositionBy(order.BoundOrderId);
      if (postiion == null)
        return;
      if (order.OrderType == 10072)
      {
        postiion.StopLossOrder = order;
        this.RaiseStopLossChanged(postiion);
      }
      else
      {
        if (order.OrderType != 10071)
          return;
        postiion.TakeProfitOrder = order;
        this.RaiseTakeProfitChanged(postiion);
      }
    }

    /// <summary>
    /// The code lists give the default classification, but when the order type registry knows the
    /// type, its price kind alone decides. A listed code whose registered kind is neither stop loss
    /// nor take profit is therefore treated as unattached.
    /// </summary>
    private void BindOrders(ProtectiveOrder order, Position2 position)
    {
      bool isStopLoss = order.OrderType == 10073 || order.OrderType == 10072 || (order.OrderType == 10034 || order.OrderType == 10033);
      bool isTakeProfit = order.OrderType == 10030 || order.OrderType == 10071;
      OrderTypeBase orderType = TradeApplication.Instance.TradeManager.OrderTypeRegistry.FindOrderType(order.OrderType);
      if (orderType != null)
      {
        AlertLevel2 priceKind = orderType.GetPriceKind();
        isStopLoss = priceKind == AlertLevel2.StopLoss;
        isTakeProfit = priceKind == AlertLevel2.TakeProfit;
      }
      // With no position, or an order that is neither kind, UnattachedOrderChanged is raised, so
      // every call raises exactly one of the three events.
      if (isStopLoss && position != null)
      {
        position.StopLossOrder = order;
        this.RaiseStopLossChanged(position);
      }
      else if (isTakeProfit && position != null)
      {
        position.TakeProfitOrder = order;
        this.RaiseTakeProfitChanged(position);
      }
      else
        this.RaiseUnattachedOrderChanged(order);
      // Only the literal "-1" keeps the order out of boundOrders; a null or empty PositionId2
      // still stores it.
      if (!(order.PositionId2 != "-1"))
        return;
      this.boundOrders[order.PositionId] = order;
    }

    /// <summary>
    /// Removes an order from the book and from the position that holds it. It does nothing on null.
    /// When execute is false, the stop-loss and take-profit prices are zeroed. The order is
    /// disposed before OrderRemoved fires, so handlers receive a disposed instance.
    /// </summary>
    private void RemoveOrder(ProtectiveOrder order, bool execute, DateTime closeTime)
    {
      if (order == null)
        return;
      if (!order.IsManaged)
      {
        // For an unmanaged stop-loss or take-profit order, StopOrder must not be null: the slot is
        // cleared through it directly, and only the RaiseChanged call is null-conditional.
        if (order.IsSLOrder)
          order.StopOrder.StopLossOrder = null;
        if (order.IsTPOrder)
          order.StopOrder.TakeProfitOrder = null;
        order.StopOrder?.RaiseChanged();
      }
      // A close time of default(DateTime) or one tick is replaced with the server's UTC time.
      if (closeTime.Ticks <= 1L)
        closeTime = Utils.ServerUtcTime;
      order.UpdatedAt = closeTime;
      try
      {
        ProtectiveOrder removedOrder;
        this.orders.TryRemove(order.PositionId, out removedOrder);
        // Only an order marked REMOVED also has its rows purged from the trade cache and the
        // closed-position history; cancelled and executed orders keep their history.
        if (order.Status == OrderStatus.STATUS_REMOVED)
          this.RemoveOrderHistory(order.PositionId);
        ProtectiveOrder boundOrder;
        this.boundOrders.TryRemove(order.PositionId, out boundOrder);
        if (!execute)
        {
          order.StopLoss = 0.0;
          order.TakeProfit = 0.0;
        }
        this.UnregisterOrderForPosition(order);
        order.Dispose();
        this.RaiseOrderRemoved(order);
      }
      catch (Exception ex)
      {
        // If a step throws, the later steps are skipped. The order may then stay undisposed and
        // OrderRemoved is not raised.
        Utils.LogException(ex, "Remove Order error");
      }
    }

    /// <summary>
    /// Ignored when the id is not in orders. The execute path comes from AddPosition, when an
    /// opening order has turned into a position and is removed without being marked cancelled.
    /// </summary>
    private void CancelOrder(OrderDialogMessage message, bool execute)
    {
      if (!this.orders.ContainsKey(message.OrderId))
        return;
      ProtectiveOrder order = this.FindOrder(message.OrderId);
      if (order != null)
        order.LastUpdateTime = message.CancelTime;
      // The cancel notice carries no status of its own: a cancelled order leaves the book as cancelled.
      if (order != null && !execute)
        order.Status = OrderStatus.STATUS_CANCELED;
      this.RemoveOrder(order, execute, message.CloseTime);
    }

    /// <summary>
    /// Cancel notices from the server always take the non-execute path, so the order ends as
    /// cancelled with its prices zeroed.
    /// </summary>
    internal void CancelOrder(OrderDialogMessage message)
    {
      this.CancelOrder(message, false);
    }

    /// <summary>
    /// A known order is marked REMOVED and removed, which also purges its history. For an id the
    /// book does not hold, only the history is purged.
    /// </summary>
    private void HandleRemovedOrder(OpenOrderMessage mess)
    {
      if (mess.ExecutionType != OrderExecutionType.REMOVED)
        return;
      ProtectiveOrder order;
      if (this.orders.TryGetValue(mess.OrderNumber, out order))
      {
        order.Status = OrderStatus.STATUS_REMOVED;
        this.RemoveOrder(order, false, mess.LastUpdateTime);
      }
      else
        this.RemoveOrderHistory(mess.OrderNumber);
    }

    /// <summary>
    /// A continuous contract is resolved to its current contract first; if that fails, the result
    /// is an empty list.
    /// </summary>
    public List<ProtectiveOrder> GetOrdersFor(IInstrument instrument, string accountNumber)
    {
      IInstrument instrument1 = Trading.Orders.CachedInstrument.ResolveContiniousContract(instrument);
      if (instrument1 == null)
        return new List<ProtectiveOrder>();
      return this.GetOrdersFor(instrument1.TradableId, instrument1.RouteId, accountNumber);
    }

    /// <summary>
    /// Returns managed orders only, matched on tradable id, route id and the account's AccountId.
    /// </summary>
    public List<ProtectiveOrder> GetOrdersFor(string tradableId, int routeId, string accountNumber)
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      ProtectiveOrder[] array = new ProtectiveOrder[this.orders.Count];
      this.orders.Values.CopyTo(array, 0);
      foreach (ProtectiveOrder order in array)
      {
        if (order.TradableId == tradableId && order.RouteId == routeId && order.Account != null && order.Account.AccountId == accountNumber && order.IsManaged)
          list.Add(order);
      }
      return list;
    }

    /// <summary>
    /// Keeps the positions of GetPositionsFor whose Operation equals buySell exactly.
    /// </summary>
    public List<Position2> GetPositionsBySide(IInstrument instrument, string accountNumber, int buySell)
    {
      BuySellFilter filter = new BuySellFilter();
      filter.BuySell = buySell;
      return Enumerable.ToList<Position2>(Enumerable.Where<Position2>(this.GetPositionsFor(instrument, accountNumber), new Func<Position2, bool>(filter.MatchesBuySell)));
    }

    public List<Position2> GetPositionsFor(IInstrument instrument, string accountNumber)
    {
      IInstrument instrument1 = Trading.Orders.CachedInstrument.ResolveContiniousContract(instrument);
      if (instrument1 == null)
        return new List<Position2>();
      return this.GetPositionsFor(instrument1.InstrumentDescription, accountNumber);
    }

    /// <summary>
    /// The account string is compared with AccountLogin here, while GetOrdersFor(string, int,
    /// string) compares AccountId. Positions without an account never match.
    /// </summary>
    public List<Position2> GetPositionsFor(InstrumentDescription instrDescr, string accountLogin)
    {
      List<Position2> list = new List<Position2>();
      Position2[] array = new Position2[this.positions.Count];
      this.positions.Values.CopyTo(array, 0);
      foreach (Position2 position in array)
      {
        if (position.TradableId == instrDescr.TradableId && position.RouteId == instrDescr.RouteId && (position.Account != null && position.Account.AccountLogin == accountLogin))
          list.Add(position);
      }
      return list;
    }

    /// <summary>
    /// Raised by AttachNewOrder for new managed orders and by UpdateOrder for managed updates, only
    /// once dataCache is ready.
    /// </summary>
    public event Action<DataCache2, ProtectiveOrder> OrderUpdated
    {
      add
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.orderUpdated;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.orderUpdated, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.orderUpdated;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.orderUpdated, action3, action2);
        }
        while (action1 != action2);
      }
    }

    /// <summary>
    /// The first argument passed to handlers is the DataCache2, not this object, as with most
    /// events here.
    /// </summary>
    protected void RaiseOrderUpdated(ProtectiveOrder order)
    {
      if (this.orderUpdated == null || !this.dataCache.IsReady)
        return;
      this.orderUpdated(this.dataCache, order);
    }

    /// <summary>
    /// Raised as the last step of RemoveOrder, after the order has been disposed.
    /// </summary>
    public event OrderEventHandler OrderRemoved
    {
      add
      {
        OrderEventHandler handler1 = this.orderRemoved;
        OrderEventHandler handler2;
        do
        {
          handler2 = handler1;
          OrderEventHandler handler3 = (OrderEventHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<OrderEventHandler>(ref this.orderRemoved, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        OrderEventHandler handler1 = this.orderRemoved;
        OrderEventHandler handler2;
        do
        {
          handler2 = handler1;
          OrderEventHandler handler3 = (OrderEventHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<OrderEventHandler>(ref this.orderRemoved, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    protected void RaiseOrderRemoved(ProtectiveOrder order)
    {
      if (this.orderRemoved == null || !this.dataCache.IsReady)
        return;
      this.orderRemoved(this.dataCache, order);
    }

    /// <summary>
    /// Raised each time BindOrders sets a position's StopLossOrder.
    /// </summary>
    public event Action<DataCache2, Position2> StopLossChanged
    {
      add
      {
        Action<DataCache2, Position2> action1 = this.stopLossChanged;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.stopLossChanged, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, Position2> action1 = this.stopLossChanged;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.stopLossChanged, action3, action2);
        }
        while (action1 != action2);
      }
    }

    internal void RaiseStopLossChanged(Position2 postiion)
    {
      if (this.stopLossChanged == null || !this.dataCache.IsReady)
        return;
      this.stopLossChanged(this.dataCache, postiion);
    }

    /// <summary>
    /// Raised by ClosePosition when the closing position had a stop loss, before that order is
    /// disposed.
    /// </summary>
    public event Action<DataCache2, Position2> StopLossPositionClosed
    {
      add
      {
        Action<DataCache2, Position2> action1 = this.stopLossPositionClosed;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.stopLossPositionClosed, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, Position2> action1 = this.stopLossPositionClosed;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.stopLossPositionClosed, action3, action2);
        }
        while (action1 != action2);
      }
    }

    protected void RaiseStopLossPositionClosed(Position2 position)
    {
      if (this.stopLossPositionClosed == null || !this.dataCache.IsReady)
        return;
      this.stopLossPositionClosed(this.dataCache, position);
    }

    /// <summary>
    /// Raised each time BindOrders sets a position's TakeProfitOrder.
    /// </summary>
    public event Action<DataCache2, Position2> TakeProfitChanged
    {
      add
      {
        Action<DataCache2, Position2> action1 = this.takeProfitChanged;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.takeProfitChanged, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, Position2> action1 = this.takeProfitChanged;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.takeProfitChanged, action3, action2);
        }
        while (action1 != action2);
      }
    }

    internal void RaiseTakeProfitChanged(Position2 position)
    {
      if (this.takeProfitChanged == null || !this.dataCache.IsReady)
        return;
      this.takeProfitChanged(this.dataCache, position);
    }

    /// <summary>
    /// An unmanaged order is always active. A managed one is active only when its BoundOrderId
    /// resolves to a position, so "-1" or an empty id makes it inactive.
    /// </summary>
    public bool IsOrderActive(ProtectiveOrder order)
    {
      return !order.IsManaged || order.BoundOrderId != null && this.FindPositionBy(order.BoundOrderId) != null;
    }

    /// <summary>
    /// Tries the key lookup first. Failing that, it scans every order for one whose PositionId
    /// equals the id, which finds orders stored under some other key.
    /// </summary>
    public ProtectiveOrder FindOrder2(string id)
    {
      ProtectiveOrder found = this.FindOrder(id);
      if (found != null)
        return found;
      foreach (ProtectiveOrder order in this.Orders2)
      {
        if (order.PositionId == id)
          return order;
      }
      return null;
    }

    /// <summary>
    /// Null or empty ids return null here, because ConcurrentDictionary throws on a null key.
    /// </summary>
    public ProtectiveOrder FindOrder(string id)
    {
      if (string.IsNullOrEmpty(id))
        return null;
      ProtectiveOrder order;
      this.orders.TryGetValue(id, out order);
      return order;
    }

    /// <summary>
    /// Account ids that do not resolve are skipped; if none resolve, the result is empty. Accounts
    /// are compared by reference, and each order appears at most once because of the break.
    /// </summary>
    public List<OpenOrderMessage> GetOpenOrderMessages(string[] accountIds)
    {
      List<Account> list1 = new List<Account>();
      foreach (string accountId in accountIds)
      {
        Account account = this.Accounts.GetAccountById(accountId);
        if (account != null)
          list1.Add(account);
      }
      List<OpenOrderMessage> list2 = new List<OpenOrderMessage>();
      if (list1.Count > 0)
      {
        foreach (ProtectiveOrder order in this.Orders2)
        {
          foreach (Account account in list1)
          {
            if (order.Account == account)
            {
              list2.Add(this.ToOpenOrderMessage(order));
              break;
            }
          }
        }
      }
      return list2;
    }

    /// <summary>
    /// Uses a single account id and filters on tradable id only, without comparing routes. A null
    /// description returns an empty list, not every order.
    /// </summary>
    public List<OpenOrderMessage> GetOpenOrderMessagesFor(string accountIds, InstrumentDescription symbols)
    {
      List<OpenOrderMessage> list1 = this.GetOpenOrderMessages(new string[1]
      {
        accountIds
      });
      List<OpenOrderMessage> list2 = new List<OpenOrderMessage>();
      if (symbols != null)
      {
        foreach (OpenOrderMessage openOrderMessage in list1)
        {
          if (openOrderMessage.TradableId == symbols.TradableId)
          {
            list2.Add(openOrderMessage);
          }
        }
      }
      return list2;
    }

    /// <summary>
    /// Rebuilds a message from a cached order. OrderNumber comes from PositionId and Active from
    /// IsManaged, and both filled-price fields are set from different properties. The order must
    /// have an account.
    /// </summary>
    private OpenOrderMessage ToOpenOrderMessage(ProtectiveOrder order)
    {
      return new OpenOrderMessage()
      {
        Account = order.Account.AccountId,
        BuySell = order.Operation,
        OrderNumber = order.PositionId,
        OrderType = order.OrderType,
        Price = order.Price,
        Quantity = order.Amount,
        RemoteID = order.RemoteId,
        Replaceable = order.IsModified,
        RouteID = order.RouteId,
        SharesFilled = order.FilledQuantity,
        EverageFilledPrice = order.FilledPrice,
        StopLimit = order.StopLimit,
        TradableId = order.TradableId,
        UTCDateTime = order.CreatedAt,
        TimeInForce = order.TimeInForce,
        Active = order.IsManaged,
        Comment = order.Comment,
        AutoTradeOrder = order.IsAutoTrade,
        TrStopOffset = order.TrailingOffset,
        DisClosedQuantity = order.DisclosedQuantity,
        ProductType = order.ProductCategory,
        AverageFilledPrice = order.AverageFilledPrice
      };
    }

    /// <summary>
    /// Purges the order number from the trade cache and the closed-order history; both casts
    /// require those concrete cache types.
    /// </summary>
    private void RemoveOrderHistory(string orderId)
    {
      ((TradeEventCache) this.TradeSource).RemoveOrders(orderId);
      ((OrderHistoryCache) this.ClosedPositions).RemoveOrdersByNumber(orderId);
    }

    /// <summary>
    /// RaiseOrderCreated, below, passes the order to these handlers only once dataCache is ready.
    /// </summary>
    public event Action<DataCache2, ProtectiveOrder> OrderCreated
    {
      add
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.orderCreated;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.orderCreated, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.orderCreated;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.orderCreated, action3, action2);
        }
        while (action1 != action2);
      }
    }

    protected void RaiseOrderCreated(ProtectiveOrder order)
    {
      if (this.orderCreated == null || !this.dataCache.IsReady)
        return;
      this.orderCreated(this.dataCache, order);
    }

    /// <summary>
    /// Raised by the three-argument BindOrders when an order is not attached to a position as a
    /// stop loss or take profit.
    /// </summary>
    public event Action<DataCache2, ProtectiveOrder> UnattachedOrderChanged
    {
      add
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.unattachedOrderChanged;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.unattachedOrderChanged, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.unattachedOrderChanged;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.unattachedOrderChanged, action3, action2);
        }
        while (action1 != action2);
      }
    }

    internal void RaiseUnattachedOrderChanged(ProtectiveOrder order)
    {
      if (this.unattachedOrderChanged == null || !this.dataCache.IsReady)
        return;
      this.unattachedOrderChanged(this.dataCache, order);
    }

    /// <summary>
    /// Raised by ClosePosition when the closing position had a take profit, before that order is
    /// disposed.
    /// </summary>
    public event Action<DataCache2, Position2> TakeProfitPositionClosed
    {
      add
      {
        Action<DataCache2, Position2> action1 = this.takeProfitPositionClosed;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.takeProfitPositionClosed, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, Position2> action1 = this.takeProfitPositionClosed;
        Action<DataCache2, Position2> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, Position2> action3 = (Action<DataCache2, Position2>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, Position2>>(ref this.takeProfitPositionClosed, action3, action2);
        }
        while (action1 != action2);
      }
    }

    protected void RaiseTakeProfitPositionClosed(Position2 position)
    {
      if (this.takeProfitPositionClosed == null || !this.dataCache.IsReady)
        return;
      this.takeProfitPositionClosed(this.dataCache, position);
    }

    /// <summary>
    /// Raised by ChangeOrderStatus. RaiseOrderStatusChanged does not check IsReady, so it also
    /// fires while dataCache is loading.
    /// </summary>
    public event Action<DataCache2, ProtectiveOrder> OrderStatusChanged2
    {
      add
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.orderStatusChanged;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Combine(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.orderStatusChanged, action3, action2);
        }
        while (action1 != action2);
      }
      remove
      {
        Action<DataCache2, ProtectiveOrder> action1 = this.orderStatusChanged;
        Action<DataCache2, ProtectiveOrder> action2;
        do
        {
          action2 = action1;
          Action<DataCache2, ProtectiveOrder> action3 = (Action<DataCache2, ProtectiveOrder>) Delegate.Remove(action2, value);
          action1 = Interlocked.CompareExchange<Action<DataCache2, ProtectiveOrder>>(ref this.orderStatusChanged, action3, action2);
        }
        while (action1 != action2);
      }
    }

    protected void RaiseOrderStatusChanged(ProtectiveOrder order)
    {
      if (this.orderStatusChanged == null)
        return;
      this.orderStatusChanged(this.dataCache, order);
    }

    /// <summary>
    /// Searches the main, auxiliary and corporate-action maps in that order, and the first map
    /// holding the key wins. Null or empty keys return null.
    /// </summary>
    public Position2 FindAnyPosition(string key)
    {
      if (string.IsNullOrEmpty(key))
        return null;
      Position2 position = null;
      ConcurrentDictionary<string, Position2> map = this.FindPositionMap(key);
      if (map != null)
        map.TryGetValue(key, out position);
      return position;
    }

    /// <summary>
    /// "-1" and empty values mean no link and return null. Otherwise the value is tried as a
    /// position id, then as an opening order id.
    /// </summary>
    public Position2 FindPositionBy(string bindTo)
    {
      if (string.IsNullOrEmpty(bindTo) || bindTo == "-1")
        return null;
      Position2 position = null;
      if (!this.positions.TryGetValue(bindTo, out position))
        position = this.FindPositionByKey(bindTo);
      return position;
    }

    /// <summary>
    /// Searches only the opening-order index, and the key must not be null.
    /// </summary>
    public Position2 FindPositionByKey(string key)
    {
      Position2 position = null;
      this.positionsByOpenOrderId.TryGetValue(key, out position);
      return position;
    }

    /// <summary>
    /// Matches a position on its opening order id when it has one, otherwise on its position id.
    /// The lock guards only the copy; it excludes only other code that locks the same dictionary
    /// object.
    /// </summary>
    public List<Position2> FindPositionsMatching(IStringMatcher comparer)
    {
      List<Position2> list = new List<Position2>();
      if (this.positions.Count == 0)
        return list;
      Position2[] positionArray = new Position2[0];
      lock (this.positions)
      {
        positionArray = new Position2[this.positions.Count];
        this.positions.Values.CopyTo(positionArray, 0);
      }
      for (int index = 0; index < positionArray.Length; ++index)
      {
        Position2 position = positionArray[index];
        if (string.IsNullOrEmpty(position.OpenOrderId))
        {
          if (position.PositionId != null && comparer.Contains(position.PositionId))
            list.Add(position);
        }
        else if (comparer.Contains(position.OpenOrderId))
          list.Add(position);
      }
      return list;
    }

    /// <summary>
    /// Searches auxiliary positions by PositionId only; a null PositionId never matches.
    /// </summary>
    public List<Position2> FindAuxiliaryPositionsMatching(IStringMatcher comparer)
    {
      List<Position2> list = new List<Position2>();
      if (this.auxiliaryPositions.Count == 0)
        return list;
      Position2[] positionArray = new Position2[0];
      lock (this.auxiliaryPositions)
      {
        positionArray = new Position2[this.auxiliaryPositions.Count];
        this.auxiliaryPositions.Values.CopyTo(positionArray, 0);
      }
      for (int index = 0; index < positionArray.Length; ++index)
      {
        Position2 position = positionArray[index];
        if (string.IsNullOrEmpty(position.PositionId))
        {
          if (position.PositionId != null && comparer.Contains(position.PositionId))
            list.Add(position);
        }
        else if (comparer.Contains(position.PositionId))
          list.Add(position);
      }
      return list;
    }

    /// <summary>
    /// Without addCloseOrders, only non-protective orders whose id matches are returned. With it,
    /// every order whose id matches is returned, plus any order whose BoundOrderId matches.
    /// </summary>
    public List<ProtectiveOrder> FindOrdersMatching(IStringMatcher comparer, bool addCloseOrders)
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      ProtectiveOrder[] array = new ProtectiveOrder[this.orders.Count];
      this.orders.Values.CopyTo(array, 0);
      foreach (ProtectiveOrder order in array)
      {
        if (comparer.Contains(order.PositionId) && !order.IsProtective | addCloseOrders || addCloseOrders && comparer.Contains(order.BoundOrderId))
          list.Add(order);
      }
      return list;
    }

    /// <summary>
    /// Raised by AddPosition for a newly created, non-empty position that is not a corporate
    /// action.
    /// </summary>
    public event PositionEventHandler PositionOpened2
    {
      add
      {
        PositionEventHandler handler1 = this.positionOpened;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.positionOpened, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        PositionEventHandler handler1 = this.positionOpened;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.positionOpened, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    /// <summary>
    /// Counterpart of PositionOpened2 for positions whose ProductCategory is CorporateAction.
    /// </summary>
    public event PositionEventHandler CorporateActionOpened
    {
      add
      {
        PositionEventHandler handler1 = this.corporateActionOpened;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.corporateActionOpened, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        PositionEventHandler handler1 = this.corporateActionOpened;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.corporateActionOpened, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    /// <summary>
    /// Chooses between the corporate-action and the plain event by the position's ProductCategory;
    /// nothing is raised before dataCache is ready.
    /// </summary>
    protected void RaisePositionOpened(Position2 pos)
    {
      if (this.dataCache.IsReady)
      {
        if (pos.ProductCategory == ProductType.CorporateAction)
        {
          this.corporateActionOpened?.Invoke(this.dataCache, pos);
        }
        else
          this.positionOpened?.Invoke(this.dataCache, pos);
      }
    }

    /// <summary>
    /// Raised by ClosePosition and by RemoveEmptyPosition when an update leaves a position at zero
    /// amount.
    /// </summary>
    public event OrderUpdateHandler PositionClosed2
    {
      add
      {
        OrderUpdateHandler handler1 = this.positionClosed;
        OrderUpdateHandler handler2;
        do
        {
          handler2 = handler1;
          OrderUpdateHandler handler3 = (OrderUpdateHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<OrderUpdateHandler>(ref this.positionClosed, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        OrderUpdateHandler handler1 = this.positionClosed;
        OrderUpdateHandler handler2;
        do
        {
          handler2 = handler1;
          OrderUpdateHandler handler3 = (OrderUpdateHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<OrderUpdateHandler>(ref this.positionClosed, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    public event OrderUpdateHandler CorporateActionClosed
    {
      add
      {
        OrderUpdateHandler handler1 = this.corporateActionClosed;
        OrderUpdateHandler handler2;
        do
        {
          handler2 = handler1;
          OrderUpdateHandler handler3 = (OrderUpdateHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<OrderUpdateHandler>(ref this.corporateActionClosed, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        OrderUpdateHandler handler1 = this.corporateActionClosed;
        OrderUpdateHandler handler2;
        do
        {
          handler2 = handler1;
          OrderUpdateHandler handler3 = (OrderUpdateHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<OrderUpdateHandler>(ref this.corporateActionClosed, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    protected void RaisePositionClosed(Position2 pos)
    {
      if (this.dataCache.IsReady)
      {
        if (pos.ProductCategory == ProductType.CorporateAction)
        {
          this.corporateActionClosed?.Invoke(this.dataCache, pos);
        }
        else
          this.positionClosed?.Invoke(this.dataCache, pos);
      }
    }

    /// <summary>
    /// Raised by AddPosition when an existing position is updated and still has a non-zero amount.
    /// </summary>
    public event PositionEventHandler PositionUpdated2
    {
      add
      {
        PositionEventHandler handler1 = this.positionUpdated;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.positionUpdated, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        PositionEventHandler handler1 = this.positionUpdated;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.positionUpdated, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    public event PositionEventHandler CorporateActionUpdated
    {
      add
      {
        PositionEventHandler handler1 = this.corporateActionUpdated;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.corporateActionUpdated, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        PositionEventHandler handler1 = this.corporateActionUpdated;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.corporateActionUpdated, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    protected void RaisePositionUpdated(Position2 pos)
    {
      if (this.dataCache.IsReady)
      {
        if (pos.ProductCategory == ProductType.CorporateAction)
        {
          this.corporateActionUpdated?.Invoke(this.dataCache, pos);
        }
        else
          this.positionUpdated?.Invoke(this.dataCache, pos);
      }
    }

    /// <summary>
    /// Raised by AddPosition when a position's option exercise status changes, including a change
    /// between no value and a value.
    /// </summary>
    public event PositionEventHandler OptionExerciseChanged
    {
      add
      {
        PositionEventHandler handler1 = this.optionExerciseChanged;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Combine(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.optionExerciseChanged, handler3, handler2);
        }
        while (handler1 != handler2);
      }
      remove
      {
        PositionEventHandler handler1 = this.optionExerciseChanged;
        PositionEventHandler handler2;
        do
        {
          handler2 = handler1;
          PositionEventHandler handler3 = (PositionEventHandler) Delegate.Remove(handler2, value);
          handler1 = Interlocked.CompareExchange<PositionEventHandler>(ref this.optionExerciseChanged, handler3, handler2);
        }
        while (handler1 != handler2);
      }
    }

    protected void RaiseOptionExerciseChanged(Position2 pos)
    {
      if (!this.dataCache.IsReady)
        return;
      this.optionExerciseChanged?.Invoke(this.dataCache, pos);
    }

    /// <summary>
    /// Closes the position named by the message in whichever map holds it. It fills the message's
    /// tradable and route ids from the position, removes the position and its stop-loss and
    /// take-profit orders, raises the close events, and disposes the position.
    /// </summary>
    internal void ClosePosition(ClosePositionMessage message)
    {
      ConcurrentDictionary<string, Position2> map = this.FindPositionMap(message.Id);
      // An id held by none of the three maps is ignored.
      if (map == null)
        return;
      Position2 position = this.FindAnyPosition(message.Id);
      if (position == null)
        return;
      message.TradableId = position.TradableId;
      message.RouteId = position.RouteId;
      position.SetClosePrice(message.ClosePrice);
      position.UpdatedAt = message.CloseTime;
      if (!string.IsNullOrEmpty(position.OpenOrderId))
      {
        // The index entry is removed only when it points at this same position, because
        // AddPosition can reassign an opening order id to another position.
        if (this.positionsByOpenOrderId.ContainsKey(position.OpenOrderId))
        {
          if (position == this.positionsByOpenOrderId[position.OpenOrderId])
          {
            Position2 removedByOrder;
            this.positionsByOpenOrderId.TryRemove(position.OpenOrderId, out removedByOrder);
          }
        }
      }
      Position2 removedPosition;
      map.TryRemove(message.Id, out removedPosition);
      // The stop-loss order leaves orders and boundOrders before the event fires, and it is
      // disposed after, so handlers can still read it. The take profit below follows the same
      // order.
      if (position.StopLossOrder != null)
      {
        ProtectiveOrder stopLoss = null;
        this.orders.TryGetValue(position.StopLossOrder.PositionId, out stopLoss);
        ProtectiveOrder removedOrder;
        this.orders.TryRemove(position.StopLossOrder.PositionId, out removedOrder);
        if (this.boundOrders.ContainsKey(position.StopLossOrder.PositionId))
        {
          ProtectiveOrder removedBound;
          this.boundOrders.TryRemove(position.StopLossOrder.PositionId, out removedBound);
        }
        this.RaiseStopLossPositionClosed(position);
        if (stopLoss != null)
          stopLoss.Dispose();
      }
      if (position.TakeProfitOrder != null)
      {
        ProtectiveOrder takeProfit = null;
        this.orders.TryGetValue(position.TakeProfitOrder.PositionId, out takeProfit);
        ProtectiveOrder removedOrder;
        this.orders.TryRemove(position.TakeProfitOrder.PositionId, out removedOrder);
        if (this.boundOrders.ContainsKey(position.TakeProfitOrder.PositionId))
        {
          ProtectiveOrder removedBound;
          this.boundOrders.TryRemove(position.TakeProfitOrder.PositionId, out removedBound);
        }
        this.RaiseTakeProfitPositionClosed(position);
        if (takeProfit != null)
          takeProfit.Dispose();
      }
      this.RaisePositionClosed(position);
      position.Dispose();
      // Symbol totals are skipped when this cache's trade connection is the trade panel's trade
      // manager.
      if (this.dataCache.TradeConnection == TradeApplication.TradePanel.TradeManager)
        return;
      this.UpdateSymbolTotals(message.TradableId, message.RouteId);
    }

    /// <summary>
    /// Handles both new and updated positions. It retires the opening order once the position
    /// covers it, creates or updates the position, removes it when empty, attaches its orders,
    /// raises events, and finally refreshes the symbol totals.
    /// </summary>
    internal void AddPosition(PositionMessage posMsg)
    {
      if (this.Accounts.FindAccountByNumber(posMsg.Account) == null || this.InstrumentCache.FindInstrument(posMsg.TradableId, posMsg.RouteId) == null)
      {
        Utils.LogError("Position cannot be added because symbol or account is unknown.");
      }
      else
      {
        if (!string.IsNullOrEmpty(posMsg.OpenOrderId))
        {
          ProtectiveOrder openOrder;
          if (this.orders.TryGetValue(posMsg.OpenOrderId, out openOrder))
          {
            // The opening order is removed as executed when its amount is at most the position's
            // amount or it is fully filled. A message without an amount fails the first test,
            // because the lifted comparison with null is false.
            if (openOrder.Amount <= posMsg.Amount || openOrder.Amount <= openOrder.FilledQuantity)
            {
              if (posMsg.OpenTime.HasValue)
                openOrder.LastUpdateTime = posMsg.OpenTime.Value;
              OrderDialogMessage dialogMessage = new OrderDialogMessage() { OrderId = posMsg.OpenOrderId };
              if (posMsg.OpenTime.HasValue)
                dialogMessage.CloseTime = posMsg.OpenTime.Value;
              this.CancelOrder(dialogMessage, true);
            }
          }
        }
        ConcurrentDictionary<string, Position2> map = this.FindPositionMap(posMsg.PositionId);
        Position2 pos = null;
        if (map != null)
          map.TryGetValue(posMsg.PositionId, out pos);
        // A message for an unknown position is dropped when its amount is within Epsilon of zero
        // or its id is "-1". Nothing is created for a position that is already flat.
        if (pos == null && (posMsg.Amount.HasValue && Math.Abs(posMsg.Amount.Value) < Epsilon || posMsg.PositionId == "-1"))
          return;
        bool isUpdateExerciseStatus1 = false;
        bool isAdd = false;
        if (pos == null)
        {
          isAdd = true;
          // A new position needs Amount, OpenPrice, OperationType, OpenTime, CloseTime and
          // OpenCrossPrice in the message, because CreatePosition reads each with .Value.
          pos = this.CreatePosition(posMsg);
        }
        else
        {
          if (!string.IsNullOrEmpty(posMsg.OpenOrderId))
            this.positionsByOpenOrderId[posMsg.OpenOrderId] = pos;
          OptionExerciseStatus? optionExerciseStatus1 = pos.OptionExerciseStatus;
          OptionExerciseStatus? optionExerciseStatus2 = posMsg.OptionExerciseStatus;
          // The statuses differ unless both are null or both hold the same value. For example,
          // null against Exercised counts as a change, while null against null does not.
          isUpdateExerciseStatus1 = !(optionExerciseStatus1.GetValueOrDefault() == optionExerciseStatus2.GetValueOrDefault() & optionExerciseStatus1.HasValue == optionExerciseStatus2.HasValue);
          pos.UpdateFromMessage(posMsg);
          pos.ApplyExtendedData(posMsg);
          pos.RaiseChanged();
          // A position brought to zero is removed from its map and PositionClosed is raised. The
          // code below still uses pos for the symbol totals.
          if (Math.Abs(pos.Amount) < Epsilon)
            this.RemoveEmptyPosition(pos, map);
        }
        // Orders are bound before the opened or updated event, so handlers see the position with
        // its stop loss and take profit attached.
        if (Math.Abs(pos.Amount) > Epsilon)
        {
          this.BindPositionOrders(posMsg, pos, isAdd, isUpdateExerciseStatus1);
          if (isAdd)
          {
            this.RaisePositionOpened(pos);
          }
          else
            this.RaisePositionUpdated(pos);
          if (isUpdateExerciseStatus1)
            this.RaiseOptionExerciseChanged(pos);
        }
        // Positions with a super position do not update symbol totals; UpdateSymbolTotals reads
        // only the main map.
        if (this.dataCache.TradeConnection != TradeApplication.TradePanel.TradeManager && !pos.HasSuperPosition)
          this.UpdateSymbolTotals(pos.Symbol.TradableId, pos.Symbol.RouteId);
      }
    }

    private Position2 CreatePosition(PositionMessage message)
    {
      // Builds the position, indexes it by opening order id, copies the optional fields, and
      // stores it in the map chosen by GetPositionMap before subscribing it.
      Position2 position = new Position2(this.dataCache, message.PositionId, message.SuperPositionId, message.TradableId, message.Amount.Value, message.OpenPrice.Value, message.OperationType.Value, message.OpenTime.Value, message.OpenOrderId, message.CloseTime.Value, message.RouteId, this.Accounts.FindAccountByNumber(message.Account), message.RealizedPL);
      if (!string.IsNullOrEmpty(message.OpenOrderId))
        this.positionsByOpenOrderId[message.OpenOrderId] = position;
      position.InitialAmount = message.Amount.Value;
      position.SetSwaps(message.Swaps);
      position.SetCommission(message.Commission);
      position.Comment = message.Comment;
      // OrderGroupId is copied into ContractCount, the field GetGroupOrders and GetGroupPositions
      // compare with a group id.
      if (message.OrderGroupId.HasValue)
        position.ContractCount = message.OrderGroupId.Value;
      if (message.InitMargin.HasValue)
        position.Profit = message.InitMargin.Value;
      if (message.MaintMargin.HasValue)
        position.MaintenanceMargin = message.MaintMargin.Value;
      position.OpenCrossPrice = message.OpenCrossPrice.Value;
      position.ApplyExtendedData(message);
      this.GetPositionMap(position)[message.PositionId] = position;
      position.Subscribe();
      return position;
    }

    /// <summary>
    /// Attaches orders stored in boundOrders, then clears the stop loss or take profit whose
    /// message id is "-1". Clearing after binding makes "-1" win over a matching stored order.
    /// </summary>
    private void BindPositionOrders(PositionMessage message, Position2 position, bool isAddPosition, bool isUpdateExerciseStatus)
    {
      this.BindOrders(position);
      if (message.StopLossOrderId == "-1")
        position.StopLossOrder = null;
      if (!(message.TakeProfitOrderId == "-1"))
        return;
      position.TakeProfitOrder = null;
    }

    /// <summary>
    /// OnePosition symbols take their close time as the update time. The opening-order index entry
    /// is removed without checking which position it points to, unlike in ClosePosition. The
    /// position is not disposed here.
    /// </summary>
    private void RemoveEmptyPosition(Position2 position, ConcurrentDictionary<string, Position2> positionCache)
    {
      if (position.Symbol.TradingPositionType == TradingPositionType.OnePosition)
        position.UpdatedAt = position.ClosedAt;
      if (!string.IsNullOrEmpty(position.OpenOrderId))
      {
        Position2 removedByOrder;
        this.positionsByOpenOrderId.TryRemove(position.OpenOrderId, out removedByOrder);
      }
      Position2 removedPosition;
      positionCache.TryRemove(position.PositionId, out removedPosition);
      this.RaisePositionClosed(position);
      // Only on the tester route are the position's stop-loss and take-profit prices zeroed.
      if (!(this.dataCache.RouteName == RouteNames.TESTER.ToString()))
        return;
      position.StopLoss = 0.0;
      position.TakeProfit = 0.0;
    }

    /// <summary>
    /// Returns the first map holding the id, in the same order FindAnyPosition searches. A null id
    /// throws from ContainsKey.
    /// </summary>
    private ConcurrentDictionary<string, Position2> FindPositionMap(string positionId)
    {
      if (this.positions.ContainsKey(positionId))
        return this.positions;
      if (this.auxiliaryPositions.ContainsKey(positionId))
        return this.auxiliaryPositions;
      if (this.corporateActionPositions.ContainsKey(positionId))
        return this.corporateActionPositions;
      return null;
    }

    /// <summary>
    /// A super position decides before the product category, so an auxiliary corporate-action
    /// position goes to auxiliaryPositions.
    /// </summary>
    private ConcurrentDictionary<string, Position2> GetPositionMap(Position2 position)
    {
      if (position.HasSuperPosition)
      {
        return this.auxiliaryPositions;
      }
      if (position.ProductCategory == ProductType.CorporateAction)
        return this.corporateActionPositions;
      return this.positions;
    }

    /// <summary>
    /// Subscribes orders, main positions and corporate-action positions again; auxiliary positions
    /// are not included.
    /// </summary>
    internal void RefreshAll()
    {
      this.Orders2.ForEach(order => order.Subscribe());
      this.Positions2.ForEach(position => position.Subscribe());
      this.CorporateActionPositionList.ForEach(position => position.Subscribe());
    }

    /// <summary>
    /// Compares each order's ContractCount with the group id.
    /// </summary>
    public List<ProtectiveOrder> GetGroupOrders(long groupId)
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      foreach (ProtectiveOrder order in this.Orders2)
      {
        if (order != null && order.ContractCount == groupId)
          list.Add(order);
      }
      return list;
    }

    /// <summary>
    /// Same test over the main positions, whose ContractCount CreatePosition takes from the
    /// message's OrderGroupId.
    /// </summary>
    public List<Position2> GetGroupPositions(long groupId)
    {
      List<Position2> list = new List<Position2>();
      foreach (Position2 position in this.PositionArray)
      {
        if (position != null && position.ContractCount == groupId)
          list.Add(position);
      }
      return list;
    }

    public List<Position2> AuxiliaryPositionList
    {
      get
      {
        return new List<Position2>(this.auxiliaryPositions.Values);
      }
    }

    public List<Position2> CorporateActionPositionList
    {
      get
      {
        return new List<Position2>(this.corporateActionPositions.Values);
      }
    }

    /// <summary>
    /// Tries order ids first, then opening order ids; it does not look up position ids. A null id
    /// throws from the dictionary lookup.
    /// </summary>
    public PositionBase FindOrderOrPosition(string orderId)
    {
      PositionBase result = null;
      ProtectiveOrder order;
      if (this.orders.TryGetValue(orderId, out order))
        result = order;
      else
        result = this.FindPositionByKey(orderId);
      return result;
    }

    /// <summary>
    /// Each map's entries are disposed from a snapshot before the map is cleared. The
    /// per-instrument balances stay until the next RecalculateAccountTotals, which clears
    /// instruments that no longer have positions.
    /// </summary>
    public void ClearAll()
    {
      foreach (Position2 position in this.Positions2)
        position.Dispose();
      this.positions.Clear();
      foreach (Position2 position in this.AuxiliaryPositionList)
        position.Dispose();
      this.auxiliaryPositions.Clear();
      foreach (Position2 position in this.CorporateActionPositionList)
        position.Dispose();
      this.corporateActionPositions.Clear();
      this.positionsByOpenOrderId.Clear();
      foreach (ProtectiveOrder order in this.Orders2)
        order.Dispose();
      this.orders.Clear();
      this.boundOrders.Clear();
      this.symbolTotals.Clear();
    }

    /// <summary>
    /// Builds one modify-order message per known id and skips unknown ids. Contract and Instrument
    /// are assigned twice, so the second values (order.Instrument and the symbol's description) are
    /// the ones kept.
    /// </summary>
    public List<GroupedOrderMessage> GetOrderInfoList(List<string> ids)
    {
      List<GroupedOrderMessage> orderInfoList = new List<GroupedOrderMessage>();
      foreach (string id in ids)
      {
        ProtectiveOrder order;
        if (this.orders.TryGetValue(id, out order))
        {
          GroupedOrderMessage orderInfo = new GroupedOrderMessage();
          orderInfo.Account = order.Account;
          orderInfo.Contract = order.Symbol;
          orderInfo.Instrument = order.Instrument.InstrumentDescription;
          orderInfo.Price = order.Amount;
          orderInfo.Comment = order.PositionId;
          orderInfo.DisplayQuantity = order.Operation;
          orderInfo.Quantity = 50000;
          orderInfo.Contract = order.Instrument;
          orderInfo.Instrument = order.Symbol.InstrumentDescription;
          orderInfo.Priority = order.OrderType;
          orderInfo.TimeInForce = order.TimeInForce;
          orderInfo.StopPrice = Utils.ValueOrDefault(order.Price, 0.0);
          orderInfo.LimitPrice = order.StopLimit;
          orderInfo.IsClosing = order.IsProtective;
          orderInfo.Side = ActiveTradeManager.OrderRequestKind.ModifyOrder;
          // An ExpireTime equal to Utils.StartupTime leaves ValidFrom unset.
          if (order.ExpireTime != Utils.StartupTime)
            orderInfo.ValidFrom = new DateTime?(order.ExpireTime);
          orderInfo.ProductType = order.ProductCategory;
          orderInfoList.Add(orderInfo);
        }
      }
      return orderInfoList;
    }

    /// <summary>
    /// A null symbol or account matches every order. Otherwise the account is compared by
    /// AccountLogin and the symbol by FullName.
    /// </summary>
    public List<string> GetOrderIdsFor(string symbol, string account)
    {
      List<string> list = new List<string>();
      ProtectiveOrder[] array = new ProtectiveOrder[this.orders.Count];
      this.orders.Values.CopyTo(array, 0);
      foreach (ProtectiveOrder order in array)
      {
        if (account == null || order.Account.AccountLogin == account)
        {
          if (symbol == null || order.Symbol.FullName == symbol)
            list.Add(order.PositionId);
        }
      }
      return list;
    }

    /// <summary>
    /// Builds one modify-position message per id found in the main map. The stop-loss price goes
    /// into AveragePrice and the take-profit price into FilledQuantity. StopPrice is the bid spread
    /// for operation 10000, the ask spread for 10001, and 0 otherwise or without a quote.
    /// </summary>
    public List<OrderDetailsMessage> GetPositionInfoList(List<string> ids)
    {
      List<OrderDetailsMessage> positionInfoList = new List<OrderDetailsMessage>();
      foreach (string id in ids)
      {
        Position2 position;
        if (this.positions.TryGetValue(id, out position))
        {
          OrderDetailsMessage positionInfo = new OrderDetailsMessage();
          positionInfo.Account = position.Account;
          positionInfo.Contract = position.Instrument;
          positionInfo.Instrument = position.Instrument.InstrumentDescription;
          positionInfo.Price = position.Amount;
          positionInfo.Comment = position.PositionId;
          positionInfo.DisplayQuantity = position.Operation;
          positionInfo.Quantity = 50000;
          positionInfo.StopPrice = 0.0;
          positionInfo.Side = ActiveTradeManager.OrderRequestKind.ModifyPosition;
          positionInfo.ProductType = position.ProductCategory;
          if (position.StopLossOrder != null)
          {
            positionInfo.AveragePrice = position.StopLossOrder.Price;
            if (position.StopLossOrder.OrderType == 10034)
              positionInfo.IsRejected = true;
          }
          if (position.TakeProfitOrder != null)
            positionInfo.FilledQuantity = position.TakeProfitOrder.Price;
          // When the symbol has no last quote, the trade manager's last quote for that symbol is
          // used.
          Quote1Message quote = position.Symbol.LastQuote;
          if (quote == null)
            quote = TradeApplication.Instance.TradeManager.GetInstrumentLastQuote(position.Symbol);
          if (quote != null)
          {
            if (position.Operation == 10000)
            {
              positionInfo.StopPrice = Utils.ValueOrDefault(quote.BidSpread(position.Account, position.Symbol), 0.0);
            }
            else if (position.Operation == 10001)
            {
              positionInfo.StopPrice = Utils.ValueOrDefault(quote.AskSpread(position.Account, position.Symbol), 0.0);
            }
          }
          // The first time-in-force the route allows among 10011, 10010, 10008 and 11003 is used,
          // tested in that order. 11003 also sets ValidFrom one year after the server time. When
          // the route is unknown, TimeInForce keeps its default.
          Route route = this.Routes.FindRouteByName(position.RouteName);
          if (route != null)
          {
            if (route.IsAllowableTif(10011, 10031))
            {
              positionInfo.TimeInForce = 10011;
            }
            else if (route.IsAllowableTif(10010, 10031))
            {
              positionInfo.TimeInForce = 10010;
            }
            else if (route.IsAllowableTif(10008, 10031))
            {
              positionInfo.TimeInForce = 10008;
            }
            else if (route.IsAllowableTif(11003, 10031))
            {
              positionInfo.TimeInForce = 11003;
              positionInfo.ValidFrom = Utils.ServerTime.AddYears(1);
            }
          }
          positionInfoList.Add(positionInfo);
        }
      }
      return positionInfoList;
    }

    /// <summary>
    /// A null account, a null symbol and operation -1 each match everything. A given account or
    /// symbol throws when a position has no account or symbol.
    /// </summary>
    public List<OrderDetailsMessage> GetPositionInfosFor(Account acc, string symbol, int operation)
    {
      List<OrderDetailsMessage> positionInfoList = new List<OrderDetailsMessage>();
      Position2[] array = new Position2[this.positions.Count];
      this.positions.Values.CopyTo(array, 0);
      foreach (Position2 pos in array)
      {
        if (this.MatchAccount(acc != null ? acc.AccountLogin : null, pos.Account) && this.MatchSymbol(symbol, pos.Symbol) && this.MatchOperation(operation, pos.Operation))
        {
          OrderDetailsMessage positionInfo = this.ToPositionInfo(pos);
          positionInfoList.Add(positionInfo);
        }
      }
      return positionInfoList;
    }

    /// <summary>
    /// Same mapping as GetPositionInfoList, but the quote comes only from the symbol's last quote,
    /// without the trade manager fallback, and Contract is the symbol rather than the instrument.
    /// </summary>
    public OrderDetailsMessage ToPositionInfo(Position2 pos)
    {
      OrderDetailsMessage positionInfo = new OrderDetailsMessage();
      positionInfo.Account = pos.Account;
      positionInfo.Contract = pos.Symbol;
      positionInfo.Instrument = pos.Symbol.InstrumentDescription;
      positionInfo.Price = pos.Amount;
      positionInfo.Comment = pos.PositionId;
      positionInfo.DisplayQuantity = pos.Operation;
      positionInfo.Quantity = 50000;
      positionInfo.StopPrice = 0.0;
      if (pos.Symbol.LastQuote != null)
      {
        if (pos.Operation == 10000)
          positionInfo.StopPrice = Utils.ValueOrDefault(pos.Symbol.LastQuote.BidSpread(pos.Account, pos.Symbol), 0.0);
        else if (pos.Operation == 10001)
          positionInfo.StopPrice = Utils.ValueOrDefault(pos.Symbol.LastQuote.AskSpread(pos.Account, pos.Symbol), 0.0);
      }
      positionInfo.Side = ActiveTradeManager.OrderRequestKind.ModifyPosition;
      if (pos.StopLossOrder != null)
      {
        positionInfo.AveragePrice = pos.StopLossOrder.Price;
        if (pos.StopLossOrder.OrderType == 10034)
          positionInfo.IsRejected = true;
      }
      if (pos.TakeProfitOrder != null)
        positionInfo.FilledQuantity = pos.TakeProfitOrder.Price;
      Route route = this.Routes.FindRouteByName(pos.RouteName);
      if (route != null)
      {
        if (route.IsAllowableTif(10011, 10031))
        {
          positionInfo.TimeInForce = 10011;
        }
        else if (route.IsAllowableTif(10010, 10031))
        {
          positionInfo.TimeInForce = 10010;
        }
        else if (route.IsAllowableTif(10008, 10031))
        {
          positionInfo.TimeInForce = 10008;
        }
        else if (route.IsAllowableTif(11003, 10031))
        {
          positionInfo.TimeInForce = 11003;
          positionInfo.ValidFrom = Utils.ServerTime.AddYears(1);
        }
      }
      positionInfo.ProductType = pos.ProductCategory;
      return positionInfo;
    }

    /// <summary>
    /// Every order except those in STATUS_PENDING_NEW.
    /// </summary>
    public List<ProtectiveOrder> GetActiveOrders()
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      list.AddRange(this.Orders2);
      List<ProtectiveOrder> pendingList = new List<ProtectiveOrder>();
      foreach (ProtectiveOrder order in list)
      {
        if (order.Status == OrderStatus.STATUS_PENDING_NEW)
          pendingList.Add(order);
      }
      for (int index = 0; index < pendingList.Count; ++index)
        list.Remove(pendingList[index]);
      return list;
    }

    /// <summary>
    /// Raises Changed on every position in the three maps. An exception stops the remaining calls
    /// and is logged.
    /// </summary>
    internal void UpdatePositionsState()
    {
      try
      {
        foreach (Position2 position in this.positions.Values)
          position.RaiseChanged();
        foreach (Position2 position in this.auxiliaryPositions.Values)
          position.RaiseChanged();
        foreach (Position2 position in this.corporateActionPositions.Values)
          position.RaiseChanged();
      }
      catch (Exception ex)
      {
        Utils.LogException(ex);
      }
    }

    /// <summary>
    /// Runs once per position, so a symbol with n positions is recomputed n times, and each run
    /// scans the whole map.
    /// </summary>
    internal void RecalculateSymbols()
    {
      foreach (Position2 position in this.positions.Values)
        this.UpdateSymbolTotals(position.TradableId, position.RouteId);
    }

    /// <summary>
    /// Starts from GetWorkingOrders(addSLTP), then filters on side, account reference, route and
    /// instrument id. Tradable id is compared only in ByTradableId mode.
    /// </summary>
    public List<ProtectiveOrder> GetOrdersFor(IInstrument instrument, Account account, int? buySell = null, bool addSLTP = true, PositionSearchMode searchBy = PositionSearchMode.ByTradableId)
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      if (instrument == null || account == null)
        return list;
      foreach (ProtectiveOrder order in this.GetWorkingOrders(addSLTP))
      {
        if (!buySell.HasValue || buySell.Value == order.Operation)
        {
          if (order.Account == account && order.Symbol.RouteId == instrument.RouteId)
          {
            if (searchBy != PositionSearchMode.ByTradableId || !(order.Symbol.TradableId != instrument.TradableId))
            {
              if (!(order.Symbol.InstrumentId != instrument.InstrumentId))
                list.Add(order);
            }
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Includes linked stop-loss and take-profit orders, and matches on instrument id and route,
    /// not tradable id.
    /// </summary>
    public bool HasOrders(IInstrument instrument, Account account, int? buySell = null)
    {
      if (instrument == null || account == null)
        return false;
      List<ProtectiveOrder> list = this.GetWorkingOrders(true);
      if (list.Count > 0)
      {
        foreach (ProtectiveOrder order in list)
        {
          if ((!buySell.HasValue || buySell.Value == order.Operation) && order.Account == account && order.Symbol.InstrumentId == instrument.InstrumentId && order.Symbol.RouteId == instrument.RouteId)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Checks the main map only, matching the account by reference and the instrument by id and
    /// route.
    /// </summary>
    public bool HasPosition(IInstrument instrument, Account account)
    {
      if (instrument != null && account != null)
      {
        List<Position2> positionList = this.Positions2;
        if (positionList.Count > 0)
        {
          foreach (Position2 position in positionList)
          {
            if (position.Account == account && position.Symbol.InstrumentId == instrument.InstrumentId && position.Symbol.RouteId == instrument.RouteId)
              return true;
          }
        }
      }
      return false;
    }

    public List<Position2> GetPositions(IInstrument instrument, Account account)
    {
      List<Position2> list = new List<Position2>();
      if (instrument != null && account != null)
      {
        List<Position2> positionList = this.Positions2;
        if (positionList.Count > 0)
        {
          foreach (Position2 position in positionList)
          {
            if (position.Account == account && position.Symbol.InstrumentId == instrument.InstrumentId && position.Symbol.RouteId == instrument.RouteId)
              list.Add(position);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Tests the corporate-action positions with the same account, instrument id and route match.
    /// </summary>
    public bool HasCorporateActionPosition(IInstrument instrument, Account account)
    {
      AccountInstrumentFilter filter = new AccountInstrumentFilter();
      filter.Account = account;
      filter.Instrument = instrument;
      return filter.Instrument != null && filter.Account != null && Enumerable.Any<Position2>(this.CorporateActionPositionList, new Func<Position2, bool>(filter.MatchesAccountAndInstrument));
    }

    /// <summary>
    /// Also reads corporate-action positions, so HasPendingPosition gives the same answer as
    /// HasCorporateActionPosition.
    /// </summary>
    public List<Position2> GetPendingPositions(IInstrument instrument, Account account)
    {
      AccountInstrumentListFilter filter = new AccountInstrumentListFilter();
      filter.Account = account;
      filter.Instrument = instrument;
      if (filter.Instrument != null && filter.Account != null)
        return Enumerable.ToList<Position2>(Enumerable.Where<Position2>(this.CorporateActionPositionList, new Func<Position2, bool>(filter.MatchesAccountAndInstrument)));
      return new List<Position2>();
    }

    /// <summary>
    /// A null filter matches everything. Otherwise the filter is compared with the normalized full
    /// name of the instrument.
    /// </summary>
    protected bool MatchSymbol(string symbol, IInstrument instr)
    {
      if (symbol == null)
        return true;
      if (instr == null)
        throw new Exception("DataCache.CompareSymbols() Instrument can not be null! ");
      return symbol == Trading.Orders.CachedInstrument.NormalizeSymbol(instr.FullName);
    }

    protected bool MatchAccount(string accountId, Account acc)
    {
      if (accountId == null)
        return true;
      if (acc == null)
        throw new Exception("DataCache.CompareAccounts() Instrument can not be null! ");
      return accountId == acc.AccountLogin;
    }

    /// <summary>
    /// -1 is the wildcard; any other value must equal the position's operation.
    /// </summary>
    protected bool MatchOperation(int oper, int posOper)
    {
      if (oper == -1)
        return true;
      return oper == posOper;
    }

    /// <summary>
    /// Orders with an empty PositionId2 are not registered, while "-1" is registered like any other
    /// key. A repeated id is not added twice.
    /// </summary>
    private void RegisterOrderForPosition(ProtectiveOrder order)
    {
      if (string.IsNullOrEmpty(order.PositionId2))
        return;
      List<string> list;
      if (!this.orderIdsByPosition.TryGetValue(order.PositionId2, out list))
        this.orderIdsByPosition[order.PositionId2] = list = new List<string>();
      if (list.Contains(order.PositionId))
        return;
      list.Add(order.PositionId);
    }

    /// <summary>
    /// Does nothing when the order was never registered under its current PositionId2.
    /// </summary>
    private void UnregisterOrderForPosition(ProtectiveOrder order)
    {
      if (string.IsNullOrEmpty(order.PositionId2))
        return;
      List<string> stringList;
      if (!this.orderIdsByPosition.TryGetValue(order.PositionId2, out stringList))
        return;
      if (!stringList.Contains(order.PositionId))
        return;
      stringList.Remove(order.PositionId);
    }

    /// <summary>
    /// Iterates a copy of the registered ids. It keeps an order only when its StopOrder belongs to
    /// this position, so a missing order or one without a StopOrder gives null, which differs from
    /// the id and is skipped.
    /// </summary>
    public List<ProtectiveOrder> GetOrdersForPosition(string positionId)
    {
      List<ProtectiveOrder> list = new List<ProtectiveOrder>();
      if (string.IsNullOrEmpty(positionId))
        return list;
      List<string> list1;
      if (!this.orderIdsByPosition.TryGetValue(positionId, out list1))
        return list;
      foreach (string id in new List<string>(list1))
      {
        ProtectiveOrder order = this.FindOrder(id);
        if (!(order?.StopOrder?.PositionId != positionId))
          list.Add(order);
      }
      return list;
    }

    // IOrderBook under the names the order book gives these lists and events. The events the
    // cache has no source for (an order filled, cancelled, rejected, replaced or expired as a
    // position, a price or quantity change) are not raised.

    public ProtectiveOrder GetOrderById(string id) => this.FindOrder(id);

    public Position2 FindPosition(string key) => this.FindAnyPosition(key);

    public List<ProtectiveOrder> Orders => this.Orders2;

    public List<Position2> Positions => this.Positions2;

    /// <summary>
    /// These compare the amount with exactly 0.0, not with Epsilon.
    /// </summary>
    public List<Position2> ActivePositions => this.Positions2.Where(p => p.Amount != 0.0).ToList();

    List<Position2> IOrderBook.ClosedPositions => this.Positions2.Where(p => p.Amount == 0.0).ToList();

    public int OrderCount => this.OrderCount2;

    public int PositionCount => this.PositionCount2;

    public List<ProtectiveOrder> GetAllOrders(bool addSLTP) => this.GetWorkingOrders(addSLTP);
    public List<ProtectiveOrder> GetOrders() => this.Orders;
    public List<ProtectiveOrder> GetOrders(bool addSLTP) => this.GetAllOrders(addSLTP);

    public Position2 FindPositionById(string posId) => this.FindAnyPosition(posId);

    public bool HasPendingPosition(IInstrument instrument, Account account) => this.GetPendingPositions(instrument, account).Count > 0;

    public List<ProtectiveOrder> GetOrdersByPosition(string positionId) => this.GetOrdersForPosition(positionId);

    public event Action<DataCache2, ProtectiveOrder> OrderOpened
    {
      add { this.OrderCreated += value; }
      remove { this.OrderCreated -= value; }
    }

    /// <summary>
    /// Unsubscribing works only if Relay returns a delegate equal to the one made when the handler
    /// was added.
    /// </summary>
    public event OrderEventHandler OrderChanged
    {
      add { this.OrderUpdated += DataCache2.Relay<Action<DataCache2, ProtectiveOrder>>(value); }
      remove { this.OrderUpdated -= DataCache2.Relay<Action<DataCache2, ProtectiveOrder>>(value); }
    }

    public event OrderUpdateHandler PositionOpened
    {
      add { this.PositionOpened2 += DataCache2.Relay<PositionEventHandler>(value); }
      remove { this.PositionOpened2 -= DataCache2.Relay<PositionEventHandler>(value); }
    }

    public event OrderUpdateHandler PositionClosed
    {
      add { this.PositionClosed2 += value; }
      remove { this.PositionClosed2 -= value; }
    }

    public event Action<DataCache2, Position2> PositionUpdated
    {
      add { this.PositionUpdated2 += DataCache2.Relay<PositionEventHandler>(value); }
      remove { this.PositionUpdated2 -= DataCache2.Relay<PositionEventHandler>(value); }
    }

    public event Action<DataCache2, Position2> PositionModified
    {
      add { this.PositionUpdated2 += DataCache2.Relay<PositionEventHandler>(value); }
      remove { this.PositionUpdated2 -= DataCache2.Relay<PositionEventHandler>(value); }
    }

    /// <summary>
    /// Maps to TakeProfitChanged; PositionStopChanged below maps to StopLossChanged.
    /// </summary>
    public event Action<DataCache2, Position2> PositionLimitChanged
    {
      add { this.TakeProfitChanged += value; }
      remove { this.TakeProfitChanged -= value; }
    }

    public event Action<DataCache2, Position2> PositionStopChanged
    {
      add { this.StopLossChanged += value; }
      remove { this.StopLossChanged -= value; }
    }

    public event Action<DataCache2, ProtectiveOrder> OrderStatusChanged
    {
      add { this.OrderStatusChanged2 += value; }
      remove { this.OrderStatusChanged2 -= value; }
    }

    public event PositionEventHandler OrderFilled;

    public event PositionEventHandler OrderCancelled;

    public event PositionEventHandler OrderRejected;

    public event PositionEventHandler OrderReplaced;

    public event PositionEventHandler OrderExpired;

    public event Action<DataCache2, ProtectiveOrder> OrderPriceChanged;

    public event Action<DataCache2, ProtectiveOrder> OrderQuantityChanged;

    /// <summary>
    /// One instance per account per RecalculateAccountTotals run, copied field by field onto the
    /// account.
    /// </summary>
    private class AccountTotals
    {
      public double Profit;
      public double OnlyProfit;
      public double OnlyLoss;
      public double OnlyProfitForWithdrawal;
      public double ProfitBase;
      /// <summary>
      /// The net fields start at 0.0 rather than null, because adding to a null double? stays null.
      /// </summary>
      public double? ProfitNet = new double?(0.0);
      public double? ProfitNetBase = new double?(0.0);
      public int OpenPosNumber;
      public int OpenOrdNumber;
      public double BlockedForStocksAccountCurrency;
      public double BlockedForStocks;
      public double StockValue;
      public double OptionValue;
      public double OptionPremium;
      public double PositionsValue;
      public Account Account;
      public Dictionary<string, AccountTotals.AssetTotal> AssetTotalsByName = new Dictionary<string, AccountTotals.AssetTotal>();

      public AccountTotals(Account account)
      {
        this.Account = account;
      }

      /// <summary>
      /// Keyed by the reference symbol name for a side; only the counts are copied onto the
      /// account's asset balances.
      /// </summary>
      public class AssetTotal
      {
        public double OrderQuantity;
        public double PositionQuantity;
        public int OpenPositionCount;
        public int OpenOrderCount;
      }
    }

    /// <summary>
    /// Per-instrument totals for one recalculation, with every dictionary keyed by account id.
    /// ApplyPositionTotals passes all seven to the instrument.
    /// </summary>
    private class InstrumentBalances
    {
      public IInstrument Instrument;
      private ConcurrentDictionary<string, decimal> netQuantities;
      private ConcurrentDictionary<string, decimal> netValues;
      private ConcurrentDictionary<string, decimal> buyValues;
      private ConcurrentDictionary<string, decimal> buyQuantities;
      private ConcurrentDictionary<string, decimal> sellValues;
      private ConcurrentDictionary<string, decimal> sellQuantities;
      private ConcurrentDictionary<string, decimal> unrealizedProfits;

      public ConcurrentDictionary<string, decimal> NetQuantities
      {
        get
        {
          return this.netQuantities;
        }
        private set
        {
          this.netQuantities = value;
        }
      }

      public ConcurrentDictionary<string, decimal> NetValues
      {
        get
        {
          return this.netValues;
        }
        private set
        {
          this.netValues = value;
        }
      }

      public ConcurrentDictionary<string, decimal> BuyValues
      {
        get
        {
          return this.buyValues;
        }
        private set
        {
          this.buyValues = value;
        }
      }

      public ConcurrentDictionary<string, decimal> BuyQuantities
      {
        get
        {
          return this.buyQuantities;
        }
        private set
        {
          this.buyQuantities = value;
        }
      }

      public ConcurrentDictionary<string, decimal> SellValues
      {
        get
        {
          return this.sellValues;
        }
        private set
        {
          this.sellValues = value;
        }
      }

      public ConcurrentDictionary<string, decimal> SellQuantities
      {
        get
        {
          return this.sellQuantities;
        }
        private set
        {
          this.sellQuantities = value;
        }
      }

      public ConcurrentDictionary<string, decimal> UnrealizedProfits
      {
        get
        {
          return this.unrealizedProfits;
        }
        private set
        {
          this.unrealizedProfits = value;
        }
      }

      public InstrumentBalances(IInstrument inst)
      {
        this.Instrument = inst;
        this.NetQuantities = new ConcurrentDictionary<string, decimal>();
        this.NetValues = new ConcurrentDictionary<string, decimal>();
        this.UnrealizedProfits = new ConcurrentDictionary<string, decimal>();
        this.BuyValues = new ConcurrentDictionary<string, decimal>();
        this.SellValues = new ConcurrentDictionary<string, decimal>();
        this.BuyQuantities = new ConcurrentDictionary<string, decimal>();
        this.SellQuantities = new ConcurrentDictionary<string, decimal>();
      }
    }


    /// <summary>
    /// Matches on account reference, instrument id and route id; the instrument must be set before
    /// the filter is used.
    /// </summary>
    private sealed class AccountInstrumentFilter
    {
      public Account Account;
      public IInstrument Instrument;

      public AccountInstrumentFilter()
      {
      }

      internal bool MatchesAccountAndInstrument(Position2 ca)
      {
        if (ca.Account == this.Account && ca.Symbol.InstrumentId == this.Instrument.InstrumentId)
          return ca.Symbol.RouteId == this.Instrument.RouteId;
        return false;
      }
    }

    /// <summary>
    /// Same match as AccountInstrumentFilter, used by GetPendingPositions.
    /// </summary>
    private sealed class AccountInstrumentListFilter
    {
      public Account Account;
      public IInstrument Instrument;

      public AccountInstrumentListFilter()
      {
      }

      internal bool MatchesAccountAndInstrument(Position2 ca)
      {
        if (ca.Account == this.Account && ca.Symbol.InstrumentId == this.Instrument.InstrumentId)
          return ca.Symbol.RouteId == this.Instrument.RouteId;
        return false;
      }
    }

    /// <summary>
    /// Holds the side value for GetPositionsBySide; positions match only on an exact Operation
    /// value.
    /// </summary>
    private sealed class BuySellFilter
    {
      public int BuySell;

      public BuySellFilter()
      {
      }

      internal bool MatchesBuySell(Position2 x)
      {
        return x.Operation == this.BuySell;
      }
    }
  }
}
