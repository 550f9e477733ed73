/*
 * Helpers for the trade history views: small data holders, comparers that sort orders, positions,
 * users, accounts and reports, and margin code built around the account's data cache.
 * MarginCalculation is filled through its properties and then asked for a result. RequestMargin
 * packs those values into one parameter set for the vendor stream, while the static
 * CalculateMargin sends a batch of order tickets in one call. MarginRequirement is an immutable
 * value that FormatMargin turns into display text, picking a formatter by margin type. All
 * formatters end in FormatValues for amounts or FormatPercent for rates.
 */
using TradeDirection = Trading.Orders.OptionStyleKind;
using IOrderTicket = Trading.Orders.IOrderTicket;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using OrderTypes;
using App.Alerts;
using Charting;
using Connections;
using Trading.PriceLimits;

namespace TradeHistory
{
  public class MessageHolder
  {
    /// <summary>
    /// The trade server message.
    /// </summary>
    public com.TalnoNor.Trading.message.Message Message;
  }

    public class StatusEventArgs: EventArgs
    {
        public bool HasChanged;
    }

    public class InstrumentSummary
    {
        /// <summary>
        /// The field initializer runs first and the constructor then overwrites it, so Symbol holds
        /// whatever is passed, null included.
        /// </summary>
        public InstrumentSummary(string symbol)
        {
            this.Symbol = symbol;
        }

        public string Symbol = "";

        public double Price;

        public double Amount;

        public long Ticks;
    }

    /// <summary>
    /// Sorts protective orders ahead of all others, then orders each group by PositionId.
    /// </summary>
    public class OrderComparer : System.Collections.IComparer, IComparer<ProtectiveOrder>
    {
        /// <summary>
        /// Сравнивает два объекта типа Order.
        /// </summary>
        /// <param name="x">объект-ордер 1</param>
        /// <param name="y">объект-ордер 2</param>
        /// <returns>
        /// если первый больше второго, результат 1. 
        /// если второй больше первого, результат -1. 
        /// если они равны, то 0.
        /// </returns>
        public int Compare(object x, object y)
        {
            // The as casts turn any argument that is not a ProtectiveOrder into null, so mixed
            // collections fail with the ArgumentException below rather than an
            // InvalidCastException.
            return Compare(x as ProtectiveOrder, y as ProtectiveOrder);
        }

        /// <summary>
        /// Сравнивает два ордера, если первый больше второго, результат 1. 
        /// если второй больше первого, результат -1. если они равны, то 0.
        /// </summary>
        /// <param name="ord1">Order1</param>
        /// <param name="ord2">Order2</param>
        /// <returns></returns>
        public int Compare(ProtectiveOrder ord1, ProtectiveOrder ord2)
        {
            // Null orders are rejected outright instead of being sorted first or last.
            if (ord1 == null || ord2 == null)
            {
                throw new ArgumentException("OrderComparer: wrong argument");
            }

            if (ord1.IsProtective && !ord2.IsProtective)
            {
                return -1;
            }

            if (ord2.IsProtective && !ord1.IsProtective)
            {
                return 1;
            }

            // Reached when both orders are protective or neither is, so the PositionId comparison
            // breaks the tie.
            return ord1.PositionId.CompareTo(ord2.PositionId);
        }
    }

    public class PositionComparer : System.Collections.IComparer, IComparer<Position2>
    {
        /// <summary>
        /// Сравнивает два позиции.
        /// </summary>
        /// <param name="x">объект-позиция 1</param>
        /// <param name="y">объект-позиция 2</param>
        /// <returns>
        /// если первая больше второй, результат 1. 
        /// если вторая больше первой, результат -1. 
        /// если они равны, то 0.
        /// </returns>
        public int Compare(object x, object y)
        {
            // As in OrderComparer, an argument of another type becomes null and triggers the
            // exception below.
            return Compare(x as Position2, y as Position2);
        }

        /// <summary>
        /// Сравнивает две позиции, если первая больше второй, результат 1. 
        /// если вторая больше первой, результат -1. если они равны, то 0.
        /// </summary>
        /// <param name="pos1">позиция 1</param>
        /// <param name="pos2">позиция 2</param>
        /// <returns></returns>
        public int Compare(Position2 pos1, Position2 pos2)
        {
            if (pos1 == null || pos2 == null)
            {
                throw new ArgumentException("PositionComparer: wrong argument");
            }

            return pos1.PositionId.CompareTo(pos2.PositionId);
        }
    }

    /// <summary>
    /// Sorts by ascending comm_priority, then descending AuthStatus (note the swapped operands),
    /// then by the culture-sensitive ToString text.
    /// </summary>
    public class UserComparer :IComparer<User>
    {
        public int Compare(User x, User y)
        {
            int result = 0;

            if (result == 0)
            {
                // Example: priorities 2 and 5 give -3, so the first user sorts ahead.
                result = x.comm_priority - y.comm_priority;
            }

            if (result == 0)
            {
                result = y.AuthStatus - x.AuthStatus;
            }

            if (result == 0)
            {
                result = string.Compare(x.ToString(), y.ToString());
            }

            return result;
        }
    }

    public class UserLoginComparer : IComparer<User>
    {
        public int Compare(User x, User y)
        {
            // Culture-sensitive comparison; string.Compare ranks a null Login before any string.
            return string.Compare(x.Login, y.Login);
        }
    }

    public class AccountComparer : IComparer<Account>
    {
        public int Compare(Account x, Account y)
        {
            // Group names are looked up only when both accounts have a user and the group ids
            // differ. If either group is missing from the cache, the group step is skipped.
            if (x.User != null && y.User != null && x.User.GroupId != y.User.GroupId)
            {
                // Each account's own DataCache is queried, so the two accounts may resolve their
                // groups from different caches.
                GroupMessage groupInfo = x.DataCache.OrderCache.FindGroup(x.User.GroupId);
                GroupMessage groupInfo2 = y.DataCache.OrderCache.FindGroup(y.User.GroupId);

                if (groupInfo2 != null && groupInfo != null)
                {
                    int groupCompareResult = string.CompareOrdinal(groupInfo.GroupName, groupInfo2.GroupName);
                    if (groupCompareResult != 0)
                    {
                        return groupCompareResult;
                    }
                }
            }

            // Fallback and tie-breaker: ordinal comparison of logins, reached when the users are
            // in the same group, a user or group is missing, or the group names are equal.
            return string.CompareOrdinal(x.AccountLogin, y.AccountLogin);
        }
    }

    public class AllowedReportComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // Direct casts throw InvalidCastException for any object that is not an AllowedReport.
            AllowedReport o1 = (AllowedReport)x;
            AllowedReport o2 = (AllowedReport)y;

            return string.Compare(o1.ToString(), o2.ToString());
        }
    }

    /// <summary>
    /// Byte codes for margin calculation modes. Auto and None share the value 0.
    /// </summary>
    public class CalcModes
  {
    public const byte Auto = 0;
    public const byte Manual = 1;
    public const byte Fixed = 2;
    public const byte None = 0;
    public const byte Custom = 3;
    public const byte Stock = 4;
    public const byte Futures = 5;
    public const byte Options = 6;
    public const byte Spread = 7;
  }

    public class MarginCalculation
  {
    /// <summary>
    /// Marker meaning Kind was never set. RequestMargin then sends no limit price.
    /// </summary>
    private const int UnspecifiedKind = 10031;

    Account account;
    IInstrument instrument;
    double price;
    int direction;
    double commission;
    ProductType product;

    /// <summary>
    /// Used in RequestMargin()
    /// </summary>
    int kind = UnspecifiedKind;
    double? limit;
    /// <summary>
    /// Gets or sets the account.
    /// </summary>
    /// <value>The account.</value>
    public Account Account
    {
      get { return account; }
      set { account = value; }
    }

    /// <summary>
    /// Gets or sets the selected instrument.
    /// </summary>
    /// <value>The selected instrument.</value>
    public IInstrument Instrument
    {
      get { return instrument; }
      set { instrument = value; }
    }

    /// <summary>
    /// Gets or sets the requested price.
    /// </summary>
    /// <value>The requested price.</value>
    public double Price
    {
      get { return price; }
      set { price = value; }
    }

    public int Direction
    {
      get { return direction; }
      set { direction = value; }
    }

    public double Commission
    {
      get { return commission; }
      set { commission = value; }
    }

    /// <summary>
    /// Gets or sets Product type.
    /// </summary>
    /// <value>Product type.</value>
    public ProductType Product
    {
      get { return product; }
      set { product = value; }
    }

    public int Kind
    {
      get { return kind; }
      set { kind = value; }
    }

    public double? Limit
    {
      get { return limit; }
      set { limit = value; }
    }

    /// <summary>
    /// Returns null when there are no tickets or the first ticket lacks an account or real
    /// instrument. Only that first ticket decides which data cache receives the batch.
    /// </summary>
    public static PriceRange CalculateMargin(IOrderTicket[] poses, byte typeinfo)
    {
      if (poses == null || poses.Length == 0)
      {
        return null;
      }

      var account = poses[0].Account;
      var instrument = poses[0].RealInstrument;

      if (account == null || instrument == null)
      {
        return null;
      }

      DataCache2 dataCache = account.DataCache;
      var batch = new DataBatch();
      batch.Records = poses;
      batch.Level = typeinfo;
      // The result is read from batch.Report after the call returns, so SendToVendor must fill the
      // report before it returns for a value to come back.
      dataCache.SendToVendor(batch);

      return batch.Report;
    }

    /// <summary>
    /// Calculates requirements for the trade by the current state of the parameters.
    /// </summary>
    /// <returns>Resulting requirements.</returns>
    public PriceRange RequestMargin()
    {
      // The PriceRange is handed to the vendor as Route and then returned. If the instrument or
      // account is missing, an empty range comes back at once.
      var result = new PriceRange();

        if (instrument == null || account == null)
            return result;

      var dd = new OrderParameters.OrderParameterSet()
      {
        OwnerAccount = account,
        Instrument = instrument,
        Price = this.price,
        Route = result,
        Strategy = ListenerFlags.Margin,
        StopPrice = this.commission,
        LimitPrice = this.kind == UnspecifiedKind ? null : this.limit,
        Side = this.kind,
		Validity = this.direction,
        ProductKind = this.product,
        
      };


      // If the cache has no vendor stream, the call is skipped and the empty PriceRange is still
      // returned.
      account.DataCache.VendorStream?.GetMargin(dd);

      return result;
    }

    /// <summary>
    /// Decides how much of a profit or loss counts toward margin: the full amount or 0, depending
    /// on the margin type, margin mode, the instrument's option trading style and the position's
    /// Operation. A zero profit or missing account, instrument info or risk plan returns the input
    /// unchanged.
    /// </summary>
    internal static double AdjustProfitForMargin(Position2 position, double profit)
    {
      if (profit == 0 || position == null || position.Account == null || position.InstrumentInfo == null ||
        position.Account.RiskPlan == null)
      {
        return profit;
      }

      var marginType = RiskPlan.GetCalculateMarginTypeNullable(position.Account, position.Instrument, position.ProductCategory);

      // Gains are dropped for full and stock margin types. For NONNCES instruments a gain is kept
      // only when Operation is 10000. For BUT_FULL it is dropped when Operation is 10001 and
      // otherwise kept only under USE_PROFIT_LOSS. For any other style it is kept under
      // USE_PROFIT_IN_MARGIN_AVAILABLE or USE_PROFIT_LOSS.
      if (profit > 0)
      {
        if (marginType != null && (marginType == MarginTypes.MARGIN_FULL ||
          marginType == MarginTypes.MARGIN_STOCK))
        {
          return 0;
        }

        if (position.Instrument.OptionTradingStyle == TradeDirection.NONNCES)
        {
          if (position.Operation != 10000)
          {
            return 0;
          }

          return profit;
        }

        var marginMode = RiskPlan.GetMarginModeNullable(position.Account, position.Instrument, position.ProductCategory);

        if (position.Instrument.OptionTradingStyle == TradeDirection.BUT_FULL)
        {
          if (position.Operation == 10001)
          {
            return 0;
          }

          if (marginMode != null && marginMode == MarginModes.USE_PROFIT_LOSS)
          {
            return profit;
          }

          // Example: a BUT_FULL position with Operation 10000 and mode
          // USE_PROFIT_IN_MARGIN_AVAILABLE gets 0 here, because only USE_PROFIT_LOSS keeps gains
          // for this style.
          return 0;
        }

        if (marginMode != null && (marginMode == MarginModes.USE_PROFIT_IN_MARGIN_AVAILABLE ||
          marginMode == MarginModes.USE_PROFIT_LOSS))
        {
          return profit;
        }
      }
      else
      {
        // Losses are checked in this order: BUT_FULL style, then full or stock margin type, then
        // NONNCES style. For BUT_FULL, full margin and NONNCES a loss counts only when Operation
        // is 10001. Stock margin always drops it, and any other case keeps it.
        if (position.Instrument.OptionTradingStyle == TradeDirection.BUT_FULL)
        {
          if (position.Operation == 10001)
          {
            return profit;
          }

          return 0;
        }

        if (marginType != null)
        {
          if (marginType == MarginTypes.MARGIN_FULL)
          {
            if (position.Operation == 10001)
            {
              return profit;
            }

            return 0;
          }

          if (marginType == MarginTypes.MARGIN_STOCK)
          {
            return 0;
          }
        }

        if (position.Instrument.OptionTradingStyle == TradeDirection.NONNCES)
        {
          if (position.Operation != 10001)
          {
            return 0;
          }

          return profit;
        }

        return profit;
      }

      // Reached only for a gain that matched none of the branches above, so such gains count as 0.
      return 0;
    }
  }

    public class PositionHolder : IDisposable
    {
        private double amount;
        private double commission;
        Position2 position;

        public double Amount
        {
            get { return this.amount; }
            set { this.amount = value; }
        }

        public double Commission
        {
            get { return this.commission; }
            set { this.commission = value; }
        }

        internal Position2 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public PositionHolder(double amount)
        {
            this.amount = amount;
        }

        public void Dispose()
        {
            // Only a position whose PositionId is "temp" is disposed here; any other position is
            // just released. Clearing the reference afterwards makes a second Dispose call do
            // nothing.
            if (this.Position != null && this.Position.PositionId == "temp")
            {
                this.Position.Dispose();
            }
            this.Position = null;
        }
    }

    /// <summary>
    /// Маржевые требования
    /// </summary>
    public struct MarginRequirement {
    /// <summary>
    /// Значение начальной маржи.
    /// </summary>
    public readonly double Initial;

    /// <summary>
    /// Значение поддерживающей маржи.
    /// </summary>
    public readonly double Maintenance;

    /// <summary>
    /// Значение варнинг маржи.
    /// </summary>
    public readonly double Warning;

    /// <summary>
    /// Значение требований по приказам ЦБ.
    /// </summary>
    public readonly double StocksOrders;

    /// <summary>
    /// Инициализирует инстанцию класа <see cref="MarginRequirement"/>.
    /// </summary>
    /// <param name="init">Start value.</param>
    /// <param name="supp">Supp value.</param>
    /// <param name="warnMarg">Варнинг маржа.</param>
    /// <param name="stocksOrdersReq">Требования по приказам ЦБ.</param>
    public MarginRequirement(double init, double supp, double warnMarg, double stocksOrdersReq = .0)
    {
      // StocksOrders defaults to 0, so the three-value constructions in the formatters below leave
      // it at zero.
      this.Warning = warnMarg;
      this.Initial = init;
      this.Maintenance = supp;
      StocksOrders = stocksOrdersReq;
    }

    public string FormatMargin(
      IInstrument currentInstrument,
      MarginTypes? marginType,
      ResourceProvider resources,
      bool useVarOnlyIntraday,
      byte? varKoefApplying,
      double varKoef,
      bool isOvernight = false)
    {

      if (currentInstrument == null)
        return FormatValues(this, string.Empty);

      var currency = currentInstrument.Exp2;
      switch (marginType)
      {
        case MarginTypes.MARGIN_FIXED:
          return FormatValues(this, currency);

        case MarginTypes.MARGIN_FULL:
        case MarginTypes.MARGIN_STOCK:
          return "100 %";

        case MarginTypes.MARGIN_PRICE_LIMIT:

          return this.FormatPriceLimitMargin(currentInstrument, resources, currency);

        case MarginTypes.MARGIN_PT_RISK_MODULE:
          return resources.GetString("InstrumentDetailsPanel.PTRM");

        case MarginTypes.MARGIN_NSE_VAR:

            return this.FormatVarMargin(useVarOnlyIntraday, varKoefApplying, varKoef, isOvernight);

        case MarginTypes.MARGIN_NONE:
          return "-";

         case MarginTypes.LONG_OPTIONS_FULLY_PAID_MARGIN:
                // Example: for options (1, 0, 0) differs in maintenance, so the text is "100 % / 0
                // % / 0 %". For any other instrument (0, 0, 0) gives "0 %".
                return currentInstrument.InstrType == InstrumentTypeEnum.OPTIONS ? FormatPercent(new MarginRequirement(1 , 0, 0)) : FormatPercent(new MarginRequirement(0, 0, 0));

        case MarginTypes.MARGIN_PT_RISK_MODULE_EXPOSURE:
        case MarginTypes.MARGIN_CUSTOM_COEF_WITH_FIXED_VALUE:
        default:
          // The two named kinds and every unlisted margin type show the stored values as
          // percentages.
          return FormatPercent(this);
      }

      
    }

        [cb.Preserve]
        private string FormatVarMargin(bool useVarOnlyIntraday, byte? varKoefApplying, double varKoef, bool isOvernight)
        {
            // When the coefficient applies only intraday and the position is held overnight, the
            // stored rates are shown unchanged.
            if (isOvernight && useVarOnlyIntraday)
                return FormatPercent(this);

            // A code of 0 multiplies each rate by the coefficient. A null or any other code uses
            // the coefficient as a lower bound. Example: Initial 0.1 with varKoef 0.15 shows "1.5
            // %" in the first case and "15 %" in the second.
            if (varKoefApplying == 0)
                return FormatPercent(new MarginRequirement(this.Initial * varKoef, this.Maintenance * varKoef, this.Warning * varKoef));

            return FormatPercent(new MarginRequirement(Math.Max(this.Initial, varKoef), Math.Max(this.Maintenance, varKoef), Math.Max(this.Warning, varKoef)));
        }

        [cb.Preserve]
        private string FormatPriceLimitMargin(IInstrument currentInstrument, ResourceProvider resources, string exp2)
        {
            // The margin base is the sum of the upper and lower limit figures.
            var margLong = currentInstrument.Limits.UpperLimit + currentInstrument.Limits.LowerLimit;
            // Futures and options use tick cost per point in place of lot size.
            double tickCost = currentInstrument.LotSize;

            if (currentInstrument.isFutureOrOption())
                tickCost = currentInstrument.FuturesTickCoast / currentInstrument.PointSize;

            if (currentInstrument.Limits.CalcType == ResultCode.Percent)
            {
                var price = tickCost * currentInstrument.InstrumentDayInfo.GetPrevClosePrice(null) * 0.01;

                // In Percent mode the rate is applied to the previous close; 0.01 turns the limit
                // figure into a fraction. Example: tickCost 10, close 50 gives price 5, so
                // margLong 3 yields an initial value of 15. Maintenance and Warning are also
                // multiplied by margLong.
                return FormatValues(new MarginRequirement(margLong*price, margLong * Maintenance * price, margLong * Warning * price), exp2);
            }

            if (currentInstrument.Limits.CalcType == ResultCode.Money)
            {
                // Example: tickCost 10 and PointSize 0.01 give price 0.1, so margLong 4 yields an
                // initial value of 0.4. Unlike the Percent branch, Maintenance and Warning are not
                // multiplied by margLong.
                double price = tickCost * currentInstrument.PointSize;

                return FormatValues(new MarginRequirement(margLong * price, Maintenance * price, Warning * price), exp2);
            }

            // Any other CalcType shows the localized "none" text.
            return resources.GetString("InstrumentDetailsPanel.None");
        }

        private static string FormatValues(MarginRequirement marg, string sign)
        {
            // Shows one value when all three match. Otherwise the order is Initial, Warning,
            // Maintenance, which differs from the field order. Example: Initial 1, Maintenance 2,
            // Warning 3 with sign "EUR" gives "1 EUR / 3 EUR / 2 EUR".
            if (marg.Initial != marg.Maintenance || marg.Warning != marg.Maintenance)
            {
                if (string.IsNullOrEmpty(sign))
                    return string.Format("{0}/{1}/{2}", marg.Initial, marg.Warning, marg.Maintenance);

                return string.Format("{0} {1} / {2} {3} / {4} {5}", marg.Initial, sign, marg.Warning, sign, marg.Maintenance, sign);
            }

            if (string.IsNullOrEmpty(sign))
                return marg.Initial.ToString();

            return string.Format("{0} {1}", marg.Initial, sign);
        }

        private static string FormatPercent(MarginRequirement marg)
        {
            if (marg.Initial == marg.Maintenance && marg.Warning == marg.Maintenance)
            {
                // Multiplying in decimal avoids binary rounding noise, so 0.07 shows as "7 %"
                // rather than 7.000000000000001. A NaN, infinite or out-of-range value makes the
                // decimal cast throw OverflowException.
                return string.Format("{0} %", (double)((decimal)marg.Initial * 100));
            }

            return string.Format("{0} % / {1} % / {2} %", (double)((decimal)marg.Initial * 100), (double)((decimal)marg.Warning * 100), (double)((decimal)marg.Maintenance * 100));
        }

    /// <summary>
    /// Конвертирует чуства маржы в строку
    /// </summary>
    /// <returns>Строка</returns>
    public override string ToString()
    {
      // Warning and StocksOrders are left out of this text.
      return string.Format("Initial = {0}, Maintenance = {1}", this.Initial, this.Maintenance);
    }

    public static MarginRequirement Add(MarginRequirement p1, MarginRequirement p2)
    {
      // Add, Subtract and Scale work field by field, StocksOrders included, so per-position
      // requirements can be combined without losing the orders part.
      return new MarginRequirement(p1.Initial + p2.Initial, p1.Maintenance + p2.Maintenance, p1.Warning + p2.Warning, p1.StocksOrders + p2.StocksOrders);
    }


    public static MarginRequirement Subtract(MarginRequirement p1, MarginRequirement p2)
    {
      return new MarginRequirement(p1.Initial - p2.Initial, p1.Maintenance - p2.Maintenance, p1.Warning - p2.Warning, p1.StocksOrders - p2.StocksOrders);
    }

    public static MarginRequirement Scale(MarginRequirement p, double mult)
    {
      return new MarginRequirement(p.Initial * mult, p.Maintenance * mult, p.Warning * mult, p.StocksOrders * mult);
    }
  }
}
