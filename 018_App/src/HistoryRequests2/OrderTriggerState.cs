/*
 * Holds the stop, limit and trailing prices of an order's triggers, with NaN meaning a price is
 * not set, plus each trigger's offset type and trigger price. The read-only properties derive
 * state from those fields. ApplyToConfirmation turns them into display text and flags on an
 * OrderConfirmation, formatting each value either as an offset or as an absolute price depending
 * on its trigger type.
 */
using System;
using App.Alerts;
using OrderTypes;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;

namespace HistoryRequests2
{
  public class OrderTriggerState : ICloneable
  {
    public double StopPrice = double.NaN;

    public double LimitPrice = double.NaN;

    public double TrailingPrice = double.NaN;

    public TriggerPrice? StopTriggerPrice;

    public OffsetType StopTriggerType;

    public TriggerPrice? LimitTriggerPrice;

    public OffsetType LimitTriggerType;

    /// <summary>
    /// The price at which the stop loss becomes active (NaN: active at once); in price mode it
    /// moves with the stop loss, so their gap stays the same.
    /// </summary>
    public double ActivationPrice = double.NaN;

    /// <summary>
    /// True when a stop price is set and the stop type is Offset or Trailing, or when a trailing
    /// price is set and the limit type is Offset.
    /// </summary>
    public bool IsTriggerPending
    {
      get
      {
        if (!IsStopPriceUnset && HasStopComponent)
        {
          return true;
        }

        if (!IsTrailingPriceUnset && HasLimitComponent)
        {
          return true;
        }

        return false;
      }
    }

    public bool HasStopComponent
    {
      get
      {
        // Trailing counts as a stop component too, so both Offset and Trailing stop types make
        // this true.
        return StopTriggerType == OffsetType.Offset || IsStopLimit;
      }
    }

    public bool HasLimitComponent
    {
      get
      {
        return LimitTriggerType == OffsetType.Offset;
      }
    }

    public bool IsStopLimit
    {
      get
      {
        return StopTriggerType == OffsetType.Trailing;
      }
    }

    public bool HasNoPrices
    {
      get
      {
        return IsStopPriceUnset && IsTrailingPriceUnset;
      }
    }

    public bool IsStopPriceUnset
    {
      get
      {
        return double.IsNaN(StopPrice);
      }
    }

    public bool IsLimitPriceUnset
    {
      get
      {
        return double.IsNaN(LimitPrice);
      }
    }

    public bool IsTrailingPriceUnset
    {
      get
      {
        return double.IsNaN(TrailingPrice);
      }
    }

    /// <summary>
    /// Returns a shallow memberwise copy of every field.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    public void ApplyToConfirmation(OrderConfirmation orderConfrimation, IInstrument instrument, OffsetModeView offsetModeView)
    {
      bool isStopLimit = IsStopLimit;
      bool hasStopComponent = HasStopComponent;
      bool hasLimitComponent = HasLimitComponent;
      bool hasStopPrice = !IsStopPriceUnset;
      bool hasTrailingPrice = !IsTrailingPriceUnset;
      bool hasLimitPrice = !IsLimitPriceUnset;
      string stopText = string.Empty;
      string limitText = string.Empty;
      // Limit text is built only when the stop price is also set, and it uses the stop type's
      // formatting. For example, with stop type Offset and StopPrice 20, the value goes through
      // formatOffset; with any other stop type it goes through formatPrice.
      if (hasStopPrice)
      {
        double stopPrice = StopPrice;
        double limitPrice = LimitPrice;
        stopText = ((!HasStopComponent) ? instrument.formatPrice(stopPrice, true) : instrument.formatOffset(stopPrice, false, false));
        if (hasLimitPrice)
        {
          limitText = ((!HasStopComponent) ? instrument.formatPrice(limitPrice, true) : instrument.formatOffset(limitPrice, false, false));
        }
      }

      string trailingText = string.Empty;
      if (hasTrailingPrice)
      {
        double trailingPrice = TrailingPrice;
        // The trailing price is shown as the take-profit price, formatted as an offset when the
        // limit type is Offset.
        trailingText = ((!HasLimitComponent) ? instrument.formatPrice(trailingPrice, true) : instrument.formatOffset(trailingPrice, false, false));
      }

      orderConfrimation.StopLossPrice = stopText;
      orderConfrimation.StopLossLimitPrice = limitText;
      orderConfrimation.TakeProfitPrice = trailingText;
      // The IsOffset flag gets a stop component that is not trailing and IsTrailing gets the
      // Trailing check; keep this mapping as it is when changing either side.
      orderConfrimation.StopLossIsOffset = hasStopComponent && !isStopLimit;
      orderConfrimation.StopLossIsTrailing = isStopLimit;
      orderConfrimation.TakeProfitIsOffset = hasLimitComponent;
      // ActivationPrice is not passed to the confirmation.
      orderConfrimation.OffsetMode = offsetModeView;
      orderConfrimation.StopLossTriggerPrice = StopTriggerPrice;
      orderConfrimation.TakeProfitTriggerPrice = LimitTriggerPrice;
    }
  }
}
