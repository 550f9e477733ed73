/*
 * Accumulates on-balance volume as one line. Each bar carries the previous value forward, adding
 * the bar's volume when the price rose and subtracting it when the price fell.
 */
using System;

namespace Indicators {
    public class OnBalanceVolume : IndicatorBase {
        public OnBalanceVolume(com.TalnoNor.Trading.cash.PriceType priceType) : base(1) {
            this.priceType = priceType;
        }
        public override string Name {
            get {
                return "iOBV";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + priceType.ToString();
            }
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            if (Parent == null) {
                return;
            }
            // The first bar gets a fixed starting constant.
            if (barCount == 1) {
                SetValue(2.147483647e+09);
                return;
            }
            double price = GetPrice(priceType, 0);
            double previousPrice = GetPrice(priceType, 1);
            // On the second bar, the previous value comes from the volume at index 0 through
            // Utils.ValueOrDefault with a default of 0, rather than from the line.
            double previousObv = barCount == 2 ? com.TalnoNor.Trading.util.Utils.ValueOrDefault(Parent.GetVolume(0), 0d) : ValueAt(0, 1);
            // An unchanged price keeps the value; for the typical price, a move smaller than 1e-05
            // also counts as unchanged.
            if (previousPrice == price || priceType == com.TalnoNor.Trading.cash.PriceType.Typical && System.Math.Abs(previousPrice - price) < 1e-05) {
                SetValue(previousObv);
                return;
            }
            // Volume of the bar at index barCount - 1, with 0 as the default.
            double volume = com.TalnoNor.Trading.util.Utils.ValueOrDefault(Parent.GetVolume(barCount - 1), 0d);
            if (price > previousPrice) {
                SetValue(previousObv + volume);
                return;
            }
            SetValue(previousObv - volume);
        }
    }
}
