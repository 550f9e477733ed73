/*
 * Computes a Parabolic SAR line from highs and lows. The trend direction, acceleration factor,
 * extreme point and the highest and lowest prices persist in fields between OnQuote calls. Refresh
 * must run first, because it resets that state to a long trend with acceleration equal to Step.
 * Until a bar breaks the previous bar's range in one direction, the start phase only tracks highs
 * and lows. After that, each bar either reverses, placing the SAR at the stored extreme of the old
 * trend, or moves the SAR toward the extreme point by the acceleration factor.
 */
namespace Indicators {
    public class ParabolicSar : IndicatorBase {
        private double step;
        private double maximum;
        private bool isFirst;
        private bool isLong;
        private double acceleration;
        private double highest;
        private double lowest;
        private double extremePoint;
        private double sar;
        private double low;
        private double high;
        public override bool SeparateWindow {
            get {
                return false;
            }
        }
        public double Step {
            get {
                return step;
            }
        }
        private double Maximum {
            get {
                return maximum;
            }
        }
        public ParabolicSar(double step, double maximum) : base(1) {
            this.step = step;
            this.maximum = maximum;
        }
        public override string Name {
            get {
                return "iSAR";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + Step.ToString("F10") + Maximum.ToString("F10");
            }
        }
        public override void Refresh(int count, bool newThread) {
            isFirst = true;
            isLong = true;
            acceleration = Step;
            highest = -1e+07;
            lowest = 1e+07;
            sar = 0d;
            base.Refresh(count, newThread);
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            // The first bar has no previous bar to compare with.
            if (barCount == 1) {
                return;
            }
            if (isFirst) {
                low = GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 0);
                high = GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 0);
                if (lowest > low) {
                    lowest = low;
                }
                if (highest < high) {
                    highest = high;
                }
                // A higher high with a higher low starts a long trend, with the SAR at the prior
                // low; a lower high with a lower low starts a short one at the prior high. Any
                // other bar falls through to the trend logic with isLong unchanged.
                if (high > GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1) && low > GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1)) {
                    extremePoint = high;
                    SetLineValue(0, 0, GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1));
                    isFirst = false;
                    return;
                }
                if (high < GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1) && low < GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1)) {
                    isLong = false;
                    extremePoint = low;
                    SetLineValue(0, 0, GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1));
                    isFirst = false;
                    return;
                }
            }
            low = GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 0);
            high = GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 0);
            double previousSar = GetValue(1);
            // A low below the previous SAR ends a long trend: acceleration resets, this low
            // becomes the extreme, and the SAR jumps to the highest high of the old trend.
            if (isLong && low < previousSar) {
                acceleration = Step;
                isLong = false;
                extremePoint = low;
                lowest = low;
                SetValue(highest);
                return;
            }
            // Mirror case: a high above the previous SAR ends a short trend and the SAR jumps to
            // the lowest low.
            if (!isLong && high > previousSar) {
                acceleration = Step;
                isLong = true;
                extremePoint = high;
                highest = high;
                SetValue(lowest);
                return;
            }
            // For example, a previous SAR of 100, an extreme of 110 and acceleration 0.02 give
            // 100.2.
            sar = previousSar + acceleration * (extremePoint - previousSar);
            if (isLong) {
                // Acceleration rises by Step only when the high beats the current extreme and the
                // sum stays within Maximum; the extreme is updated afterwards, so this compares
                // against the old extreme.
                if (extremePoint < high && acceleration + Step <= Maximum) {
                    acceleration += Step;
                }
                // On the second bar, a high below the previous high holds the SAR at its previous
                // value.
                if (high < GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1) && barCount == 2) {
                    sar = previousSar;
                }
                // In a long trend, the SAR may not rise above the lows of the two previous bars.
                if (sar > GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1)) {
                    sar = GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1);
                }
                if (sar > GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 2)) {
                    sar = GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 2);
                }
                // If the clamped SAR is still above the current low, the trend reverses as on a
                // crossing.
                if (sar > low) {
                    acceleration = Step;
                    isLong = false;
                    extremePoint = low;
                    lowest = low;
                    SetValue(highest);
                    return;
                }
                if (extremePoint < high) {
                    highest = high;
                    extremePoint = high;
                }
            } else {
                // Mirror of the long case, using lows for the extreme and highs for the clamps.
                if (extremePoint > low && acceleration + Step <= Maximum) {
                    acceleration += Step;
                }
                if (low < GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1) && barCount == 2) {
                    sar = previousSar;
                }
                if (sar < GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1)) {
                    sar = GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1);
                }
                if (sar < GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 2)) {
                    sar = GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 2);
                }
                // If the clamped SAR is still below the current high, the short trend reverses.
                if (sar < high) {
                    acceleration = Step;
                    isLong = true;
                    extremePoint = high;
                    highest = high;
                    SetValue(lowest);
                    return;
                }
                if (extremePoint > low) {
                    lowest = low;
                    extremePoint = low;
                }
            }
            SetValue(sar);
        }
    }
}
