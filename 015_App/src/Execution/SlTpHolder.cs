using System;
using com.TalnoNor.Trading.commons;
using OrderSide = App.Alerts.OffsetType;

namespace Execution
{
    /// <summary>
    /// The stop-loss / take-profit settings of an order being entered or modified: for each leg
    /// the kind of its value (an absolute price, a distance in ticks, a percent of the base price,
    /// a trailing distance) and the value itself; for the stop-loss also the limit of a stop-limit
    /// leg and a trailing price; the quote each leg triggers on. An unset value is NaN. The order
    /// entries, the modify panels and the chart's drag name the same parts differently; every name
    /// below reads and writes the one value it stands for.
    /// </summary>
    public class SlTpHolder : ICloneable
    {
        private OrderSide slType = OrderSide.Price;
        private double slValue = double.NaN;
        private double slLimitValue = double.NaN;
        private double slTrailingPrice = double.NaN;
        private TriggerPrice? slTrigger;

        private OrderSide tpType = OrderSide.Price;
        private double tpValue = double.NaN;
        private TriggerPrice? tpTrigger;
        private double activationPrice = double.NaN;
        public OrderSide SlMode { get { return slType; } set { slType = value; } }

        /// <summary>The stop-loss value: a price or a distance, as <see cref="SlType"/> says.</summary>
        public double SlValue { get { return slValue; } set { slValue = value; } }

        /// <summary>The limit of a stop-limit stop-loss: a price in price mode, else its distance from the stop.</summary>
        public double SlLimitValue { get { return slLimitValue; } set { slLimitValue = value; } }

        /// <summary>The trailing price set beside the stop-loss.</summary>
        public double SlTrailingPrice { get { return slTrailingPrice; } set { slTrailingPrice = value; } }

        /// <summary>The quote the stop-loss triggers on; null for the default.</summary>
        public TriggerPrice? SlTrigger { get { return slTrigger; } set { slTrigger = value; } }

        /// <summary>The take-profit value: a price or a distance, as <see cref="TpType"/> says.</summary>
        public double TpValue { get { return tpValue; } set { tpValue = value; } }

        /// <summary>The quote the take-profit triggers on; null for the default.</summary>
        public TriggerPrice? TpTrigger { get { return tpTrigger; } set { tpTrigger = value; } }

        public bool IsSlEmpty() => double.IsNaN(slValue);
        public bool IsSlLimitEmpty() => double.IsNaN(slLimitValue);
        public bool IsTpEmpty() => double.IsNaN(tpValue);
        /// <summary>Neither leg is set.</summary>
        public bool IsEmpty() => IsSlEmpty() && IsTpEmpty();
        public bool HasSl() => !IsSlEmpty();
        public bool HasTp() => !IsTpEmpty();

        /// <summary>The stop-loss is a trailing stop.</summary>
        public bool IsTrailingStop() => slType == OrderSide.Trailing;

        /// <summary>The leg holds an absolute price (not a distance).</summary>
        public bool IsSlPriceMode() => slType == OrderSide.Price;
        public bool IsTpPriceMode() => tpType == OrderSide.Price;

        /// <summary>The stop-loss holds a distance, not a price.</summary>
        public bool IsOffsetMode() => !IsSlPriceMode();
        public bool IsStopLimit() => !IsSlLimitEmpty();

        /// <summary>
        /// The scalper's stop-loss tooltip reads: the smallest distance the stop keeps from the price (NaN: none),
        /// and the stop-loss distance in ticks (its value when it is a tick offset; NaN otherwise).
        /// </summary>
        public double SLMinDelta { get; set; } = double.NaN;
        public double SLSteps => slType == OrderSide.Ticks ? slValue : double.NaN;
        public OrderSide TpMode { get { return tpType; } set { tpType = value; } }

        /// <summary>
        /// The price at which the stop loss becomes active (NaN: active at once); in price mode it
        /// moves with the stop loss, so their gap stays the same.
        /// </summary>
        public double ActivationPrice { get { return activationPrice; } set { activationPrice = value; } }
        public bool IsActivationEmpty() => double.IsNaN(activationPrice);

        /// <summary>Takes every leg of the other holder (kinds, values, limit, triggers, activation).</summary>
        public void CopyFrom(SlTpHolder other)
        {
            if (other == null)
                return;
            slType = other.slType;
            slValue = other.slValue;
            slLimitValue = other.slLimitValue;
            slTrailingPrice = other.slTrailingPrice;
            slTrigger = other.slTrigger;
            tpType = other.tpType;
            tpValue = other.tpValue;
            tpTrigger = other.tpTrigger;
            activationPrice = other.activationPrice;
        }

        /// <summary>The leg is set, as an absolute price.</summary>
        public bool HasStopLossPrice() => HasSl() && IsSlPriceMode();
        public bool HasTakeProfitPrice() => HasTp() && IsTpPriceMode();

        /// <summary>The leg is set, as a distance from the base price.</summary>
        public bool HasStopLossOffset() => HasSl() && !IsSlPriceMode();
        public bool HasTakeProfitOffset() => HasTp() && !IsTpPriceMode();
        public bool IsPercentOffset() => slType == OrderSide.Percent;

        /// <summary>
        /// The settings of an order or position as the chart reads them off the order model
        /// (PositionBase.SlTpHolder), as a holder to edit: the model keeps prices, so each set leg is
        /// a price (NaN when unset); a trailing stop is held as its distance.
        /// </summary>
        public static implicit operator SlTpHolder(Charting.OrderSlTp source)
        {
            if (source == null)
                return null;
            var holder = new SlTpHolder
            {
                SlValue = source.SlPrice,
                SlLimitValue = source.SllPrice,
                TpValue = source.TpPrice,
            };
            if (!source.IsNoTrailingStop())
            {
                holder.SlMode = OrderSide.Trailing;
                holder.SlValue = source.tsPips;
            }
            return holder;
        }

        /// <summary>
        /// The legs as an order's or modification's bracket (OrderTriggerState: the stop leg's value
        /// and limit, the profit leg's value, their kinds and triggers); null when neither is set.
        /// </summary>
        public HistoryRequests2.OrderTriggerState ToTriggerState()
        {
            if (IsEmpty())
                return null;
            return new HistoryRequests2.OrderTriggerState
            {
                StopPrice = slValue,
                LimitPrice = slLimitValue,
                StopTriggerType = slType,
                StopTriggerPrice = slTrigger,
                TrailingPrice = tpValue,
                LimitTriggerType = tpType,
                LimitTriggerPrice = tpTrigger
            };
        }

        public SlTpHolder Clone() => (SlTpHolder)MemberwiseClone();

        object ICloneable.Clone() => Clone();
    }
}
