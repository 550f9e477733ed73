/*
 * Holds an instrument's raw upper and lower limits, with NaN meaning none, together with a kind
 * taken from QuoteFeedState, and turns them into prices. ResolveLimitPrice picks the base price
 * and method by kind: a percentage of a close or reference price, an instrument CalculatePrice
 * step from the previous settlement, or the raw value used as the price itself. The Format methods
 * and IsWithinLimits work on resolved prices, while FormatRange shows the raw values. Changing the
 * kind to or from Closed clears both raw limits.
 */
#region

using System;
using bq;
using Trading.Orders;

#endregion

namespace InstrumentLimits {
  public partial class OrderPriceLimits {
    // The watchlist row's names of HighLimit / LowLimit.
    public double getHighLimit() { return HighLimit; }
    /// <summary>
    /// Returns the raw lower value, not a resolved price.
    /// </summary>
    public double getLowLimit() { return LowLimit; }
    // The instrument details' high/low limit rows (FormatUpperLimit / FormatLowerLimit).

    private readonly Trading.Orders.IInstrument instrument;
    /// <summary>
    /// NaN marks "no limit"; the HasNo methods, ResolveLimitPrice and IsWithinLimits all test for
    /// it.
    /// </summary>
    private double upperLimit = double.NaN;
    private double lowerLimit = double.NaN;
    /// <summary>
    /// Starts as NotDefined, so the first assignment of LimitKind never clears the limits.
    /// </summary>
    private QuoteFeedState limitKind = QuoteFeedState.NotDefined;
    /// <summary>
    /// Both flags start false, so IsWithinLimits accepts any price until they are set.
    /// </summary>
    private bool checkUpperLimit;
    private bool checkLowerLimit;

    internal OrderPriceLimits(Trading.Orders.IInstrument instrument) {
      this.instrument = instrument;
    }

    public double UpperLimit {
      get {
        return upperLimit;
      }
      set {
        upperLimit = value;
      }
    }

    public double LowerLimit {
      get {
        return lowerLimit;
      }
      set {
        lowerLimit = value;
      }
    }

    public QuoteFeedState LimitKind {
      get {
        return limitKind;
      }
      set {
        // The reset runs with the old kind before it is replaced. For example, Closed to Ready
        // clears both limits, while Ready to Idle keeps them.
        ResetLimitsOnKindChange(limitKind, value);
        limitKind = value;
      }
    }

    // The names the instrument builder sets the bands of a strike under.
    public double LowLimit {
      get { return LowerLimit; }
      set { LowerLimit = value; }
    }

    public double HighLimit {
      get { return UpperLimit; }
      set { UpperLimit = value; }
    }

    /// <summary>
    /// The casts go by underlying integer value, so members of ResultCode and QuoteFeedState must
    /// stay aligned by number.
    /// </summary>
    public global::Trading.PriceLimits.ResultCode LimitMeasure {
      get { return (global::Trading.PriceLimits.ResultCode)LimitKind; }
      set { LimitKind = (QuoteFeedState)value; }
    }

    public global::Trading.PriceLimits.ResultCode CalcType => LimitMeasure;

    // The two bands under the names the price-limit margin adds them by.

    public bool IsExactLimit {
      get {
        return LimitKind == QuoteFeedState.Closed;
      }
    }

    public bool CheckUpperLimit {
      get {
        return checkUpperLimit;
      }
      set {
        checkUpperLimit = value;
      }
    }

    public bool CheckLowerLimit {
      get {
        return checkLowerLimit;
      }
      set {
        checkLowerLimit = value;
      }
    }

    /// <summary>
    /// Only NaN counts as no limit here, whereas FormatRange also shows zero or negative values as
    /// N/A.
    /// </summary>
    public bool HasNoUpperLimit() {
      return double.IsNaN(UpperLimit);
    }

    public bool HasNoLowerLimit() {
      return double.IsNaN(LowerLimit);
    }

    /// <summary>
    /// Returns 0 for a NaN limit or a non-positive result. NotDefined, Ready and Recovering apply a
    /// percentage, and every other kind delegates to instrument.CalculatePrice.
    /// </summary>
    private double CalculateLimitPrice(LimitSide type, double prevClose, double limit) {
      double result = 0;

      // not limit defined
      if (double.IsNaN(limit)) {
        return result;
      }

      // the logic for negative values is "shifted"
      if (type == LimitSide.Max) {
        limit *= -1;
      }

      switch (LimitKind) {
        case QuoteFeedState.NotDefined:
        case QuoteFeedState.Ready:
        case QuoteFeedState.Recovering:
          // Decimal arithmetic keeps the percentage exact: 100 * (1 + 10/100) gives exactly 110.
          result = (double)((decimal)prevClose * (decimal.One + (decimal)limit / 100));
          break;
        case QuoteFeedState.Idle:
        case QuoteFeedState.Connected:
        case QuoteFeedState.Authenticated:
        case QuoteFeedState.Degraded:
        default:
          result = instrument != null ? (double)instrument.CalculatePrice(prevClose, (decimal)limit, false) : 0;
          break;
      }

      // A lower limit larger than 100 percent, such as 150 on 100, gives -50, which is returned as
      // 0.
      if (result <= 0) {
        return 0;
      }

      return result;
    }

    /// <summary>
    /// Null means there is no usable limit. Connecting is not listed in CalculateLimitPrice, so it
    /// falls into that method's default branch. NotDefined reaches the default here and always
    /// yields null.
    /// </summary>
    private double? ResolveLimitPrice(LimitSide type, double limitPrice) {
      switch (LimitKind) {
        case QuoteFeedState.Idle:
        case QuoteFeedState.Connecting:
          // Only these kinds treat a zero or negative raw limit as no limit.
          if (limitPrice <= 0 || double.IsNaN(limitPrice)) {
            return null;
          }
          return CalculateLimitPrice(type, instrument.InstrumentDayInfo.PrevSettlementPrice, limitPrice);

        case QuoteFeedState.Authenticated:
          if (double.IsNaN(limitPrice)) {
            return null;
          }
          return limitPrice;

        case QuoteFeedState.Ready:
        case QuoteFeedState.Degraded:
          com.TalnoNor.Trading.cache.Account account = TradeHistory.TradeApplication.Instance.Session.SelectedAccount;
          double dayClose = instrument.InstrumentDayInfo.GetPrevClosePrice(account);
          double accountClose = global::Trading.Orders.InstrumentQuoteState3.TodayClosePriceOf(account, instrument);
          if (double.IsNaN(limitPrice) || (double.IsNaN(accountClose) && double.IsNaN(dayClose))) {
            return null;
          }
          // The account's close price is preferred; the instrument's previous close is used only
          // when the account value is NaN.
          double clos = !double.IsNaN(accountClose) ? accountClose : dayClose;
          return CalculateLimitPrice(type, clos, limitPrice);

        case QuoteFeedState.Recovering:
          // A null instrument counts as having no reference price.
          if (double.IsNaN(instrument == null ? double.NaN : instrument.InstrumentDayInfo.ReferencePrice)) {
            return null;
          }
          decimal limRef = (decimal)CalculateLimitPrice(type, instrument.InstrumentDayInfo.ReferencePrice, limitPrice);
          // The percentage band around the reference price is then snapped to the instrument's
          // price grid, never outward.
          return RoundLimitPrice(type, limRef);

        case QuoteFeedState.Closed:
          if (double.IsNaN(limitPrice)) {
            return null;
          }
          return limitPrice;

        default:
          return null;
      }
    }

    /// <summary>
    /// The upper side is passed as LimitSide.Min, so the limit is added and RoundLimitPrice steps a
    /// rounded-up price back down.
    /// </summary>
    public double? GetUpperLimitPrice() {
      return ResolveLimitPrice(LimitSide.Min, UpperLimit);
    }

    /// <summary>
    /// The lower side is passed as LimitSide.Max, so the limit is subtracted and RoundLimitPrice
    /// steps a rounded-down price back up.
    /// </summary>
    public double? GetLowerLimitPrice() {
      return ResolveLimitPrice(LimitSide.Max, LowerLimit);
    }

    private string GetNoneText() {
      return Charting.Localization2.Translate("InstrumentDetailsPanel.None");
    }

    public string FormatUpperLimit() {
      double? price = GetUpperLimitPrice();
      if (!price.HasValue) {
        return GetNoneText();
      }

      return instrument.formatPrice(price.Value, true);
    }

    public string FormatLowerLimit() {
      double? price = GetLowerLimitPrice();
      if (!price.HasValue) {
        return GetNoneText();
      }

      return instrument.formatPrice(price.Value, true);
    }

    /// <summary>
    /// Uses the raw values, not resolved prices. NaN, zero or negative values show as N/A, and a
    /// null instrument gives N/A for the whole range.
    /// </summary>
    public string FormatRange() {
      return instrument != null ? string.Format("{0} - {1}", LowerLimit > 0 ? instrument.formatPrice(LowerLimit, true) : "N/A", UpperLimit > 0 ? instrument.formatPrice(UpperLimit, true) : "N/A") : "N/A";
    }

    /// <summary>
    /// After rounding to the point size, a Max price that came out lower than limRef, or a Min
    /// price that came out higher, is moved with CalculatePrice by +1 or -1 respectively. Any other
    /// side returns limRef unrounded.
    /// </summary>
    private double RoundLimitPrice(LimitSide type, decimal limRef) {
      decimal min = instrument.RoundPriceToNearestPointSize((double)limRef);
      if (type == LimitSide.Max) {
        if (limRef > min) {
          min = instrument.CalculatePrice((double)min, decimal.One, false);
        }

        return (double)min;
      }

      if (type == LimitSide.Min) {
        if (limRef < min) {
          min = instrument.CalculatePrice((double)min, decimal.MinusOne, false);
        }

        return (double)min;
      }

      return (double)limRef;
    }

    /// <summary>
    /// Only sides present in the update overwrite the raw limits; the kind is left unchanged.
    /// </summary>
    internal void ApplyPriceUpdate(ap.PriceUpdate message) {
      if (message.LowerLimit != null) {
        LowerLimit = message.LowerLimit.Value;
      }

      if (message.UpperLimit != null) {
        UpperLimit = message.UpperLimit.Value;
      }
    }

    /// <summary>
    /// Only checked sides can reject, and a side whose raw value is NaN or that resolves to null
    /// never rejects. A price equal to the limit passes, so with an upper price of 110, 110 passes
    /// and 110.01 fails.
    /// </summary>
    public bool IsWithinLimits(double price) {
      if (CheckUpperLimit) {
        double? upperPrice = GetUpperLimitPrice();
        if (!double.IsNaN(UpperLimit) && upperPrice.HasValue && price > upperPrice.Value) {
          return false;
        }
      }

      if (CheckLowerLimit) {
        double? lowerPrice = GetLowerLimitPrice();
        if (!double.IsNaN(LowerLimit) && lowerPrice.HasValue && price < lowerPrice.Value) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Clears both limits only when the kind really changes from a defined value and one of the two
    /// kinds is Closed, where raw values are absolute prices rather than offsets.
    /// </summary>
    private void ResetLimitsOnKindChange(QuoteFeedState oldLimit, QuoteFeedState newLimit) {
      if (oldLimit == newLimit || oldLimit == QuoteFeedState.NotDefined) {
        return;
      }

      if (oldLimit != QuoteFeedState.Closed && newLimit != QuoteFeedState.Closed) {
        return;
      }

      UpperLimit = double.NaN;
      LowerLimit = double.NaN;
    }

    private enum LimitSide {
      Min,
      Max,
    }
  }
}
