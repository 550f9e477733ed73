/*
 * Computes the RSI of the chosen price as one line. Method 0 uses plain sums of gains and losses
 * over rsiPeriod changes, and any other method uses averages smoothed bar by bar. sumGain and
 * sumLoss hold the current bar's result, and NextBar copies them into prevAvgGain and prevAvgLoss.
 * Repeated quotes within a bar therefore smooth from the previous bar's final averages instead of
 * compounding. Nothing is written until more than rsiPeriod bars exist, or at all when rsiPeriod
 * is 0.
 */
namespace Indicators {
    public class RsiEx : IndicatorBase {
        private int rsiPeriod;
        private int rsiMethod;
        internal double prevAvgGain;
        internal double prevAvgLoss;
        internal double sumGain;
        internal double sumLoss;
        public int RsiPeriod {
            get {
                return rsiPeriod;
            }
        }
        public int RsiMethod {
            get {
                return rsiMethod;
            }
        }
        public RsiEx(int rsiPeriod, com.TalnoNor.Trading.cash.PriceType priceType, int rsiMethod) : base(1) {
            this.rsiPeriod = rsiPeriod;
            this.priceType = priceType;
            this.rsiMethod = rsiMethod;
        }
        public override string Name {
            get {
                return "iRSIEx";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + RsiPeriod.ToString() + priceType.ToString() + RsiMethod.ToString();
            }
        }
        public override void NextBar(bool callBound, bool isHistory) {
            prevAvgGain = sumGain;
            prevAvgLoss = sumLoss;
            base.NextBar(callBound, isHistory);
        }
        private void CalculateSimple() {
            sumGain = 0d;
            sumLoss = 0d;
            GetPrice(priceType, 0);
            double rsi;
            // rsiPeriod changes need rsiPeriod + 1 prices, which the OnQuote guard ensures; a zero
            // change adds nothing to either sum.
            for (int i = 0; i < RsiPeriod; i++) {
                double change = GetPrice(priceType, i) - GetPrice(priceType, i + 1);
                if (change > 0d) {
                    sumGain += change;
                } else {
                    sumLoss -= change;
                }
            }
            // For example, gains of 6 and losses of 3 give 100*(1 - 1/3), about 66.7.
            rsi = sumLoss != 0d ? 100d * (1d - 1d / (1d + sumGain / sumLoss)) : 100d;
            SetLineValue(0, 0, rsi);
        }
        private void CalculateSmoothed() {
            double rsi;
            // On the first bar with enough prices, the smoothed averages are seeded with the
            // simple sums divided by rsiPeriod.
            if (barCount == rsiPeriod + 1) {
                CalculateSimple();
                prevAvgGain = sumGain /= rsiPeriod;
                prevAvgLoss = sumLoss /= rsiPeriod;
            } else {
                double change = GetPrice(priceType, 0) - GetPrice(priceType, 1);
                if (change > 0d) {
                    // For example, with period 14, a previous average gain of 1.0 and a change of
                    // +0.5, the gain becomes (13 + 0.5)/14, about 0.964, while the loss average
                    // decays by 13/14.
                    sumGain = (prevAvgGain * (RsiPeriod - 1) + change) / RsiPeriod;
                    sumLoss = prevAvgLoss * (RsiPeriod - 1) / RsiPeriod;
                } else {
                    sumGain = prevAvgGain * (RsiPeriod - 1) / RsiPeriod;
                    sumLoss = (prevAvgLoss * (RsiPeriod - 1) - change) / RsiPeriod;
                }
            }
            // With no loss the smoothed branch yields 100, as the simple one does.
            rsi = sumLoss != 0d ? 100d - 100d / (1d + sumGain / sumLoss) : 100d;
            SetLineValue(0, 0, rsi);
        }
        public override void Refresh(int count, bool newThread) {
            // The next NextBar then copies zeros into the previous averages until the seed bar
            // replaces them.
            sumGain = 0d;
            sumLoss = 0d;
            base.Refresh(count, newThread);
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            if (barCount <= RsiPeriod || RsiPeriod == 0) {
                return;
            }
            if (RsiMethod == 0) {
                CalculateSimple();
                return;
            }
            CalculateSmoothed();
        }
    }
}
