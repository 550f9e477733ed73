/*
 * Computes the money flow index as one line. For each bar, the typical price times that bar's
 * volume goes into positiveFlow when the typical price rose against the previous bar, into
 * negativeFlow when it fell, and into neither when it is unchanged. Once mfiPeriod bars exist, the
 * last mfiPeriod entries of each vector are summed and turned into a ratio. NextBar must add a
 * slot to both vectors before OnQuote indexes them by barCount - 1. Refresh swaps both for fresh
 * vectors made for the Source.
 */
namespace Indicators {
    public class MoneyFlowIndex : IndicatorBase {
        private int mfiPeriod;
        private TradeHistory.VectorBase positiveFlow;
        private TradeHistory.VectorBase negativeFlow;
        public int MfiPeriod {
            get {
                return mfiPeriod;
            }
        }
        public MoneyFlowIndex(int mfiPeriod) : base(1) {
            this.mfiPeriod = mfiPeriod;
            positiveFlow = new TradeHistory.VectorBase();
            negativeFlow = new TradeHistory.VectorBase();
        }
        public override string Name {
            get {
                return "iMFI";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + MfiPeriod.ToString();
            }
        }
        public override void Refresh(int count, bool newThread) {
            positiveFlow.Dispose();
            negativeFlow.Dispose();
            positiveFlow = Charting3.ChartHost.CreateDataVector(Source);
            negativeFlow = Charting3.ChartHost.CreateDataVector(Source);
            base.Refresh(count, newThread);
        }
        public override void NextBar(bool callBound, bool isHistory) {
            positiveFlow.Add(0d);
            negativeFlow.Add(0d);
            base.NextBar(callBound, isHistory);
        }
        /// <summary>
        /// Sums the last period entries, walking back from the newest.
        /// </summary>
        private double SumLast(TradeHistory.VectorBase vector, int period) {
            double sum = 0d;
            for (int start = vector.Length - period, i = vector.Length - 1; i >= start; i--) {
                sum += vector[i];
            }
            return sum;
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            if (Source == null) {
                return;
            }
            double typical = GetPrice(com.TalnoNor.Trading.cash.PriceType.Typical, 0);
            double previousTypical = GetPrice(com.TalnoNor.Trading.cash.PriceType.Typical, 1);
            // Both slots are cleared first, so a later quote on the same bar that reverses
            // direction leaves no stale flow in the other vector.
            positiveFlow[barCount - 1] = 0d;
            negativeFlow[barCount - 1] = 0d;
            if (typical > previousTypical) {
                positiveFlow[barCount - 1] = typical * Parent.GetVolume(barCount - 1);
            } else if (typical < previousTypical) {
                negativeFlow[barCount - 1] = typical * Parent.GetVolume(barCount - 1);
            }
            if (barCount >= mfiPeriod) {
                double positiveSum = SumLast(positiveFlow, mfiPeriod);
                double negativeSum = SumLast(negativeFlow, mfiPeriod);
                // The value is 100 - 100/(1 + P/N); for example, P 300 and N 100 give 100 - 25 =
                // 75. A zero negative sum, or P equal to -N, which would zero the denominator,
                // gives 100.
                if (negativeSum != 0d && positiveSum != -negativeSum) {
                    SetValue(100d - 100d / (1d + positiveSum / negativeSum));
                    return;
                }
                SetValue(100d);
            }
        }
        public override void Dispose() {
            positiveFlow.Dispose();
            negativeFlow.Dispose();
            base.Dispose();
        }
        internal override void SetOffset(int offset) {
            // Only file-backed vectors are cleared and given the skipped count.
            TradeHistory.FileBackedVector positiveVector = positiveFlow as TradeHistory.FileBackedVector;
            TradeHistory.FileBackedVector negativeVector = negativeFlow as TradeHistory.FileBackedVector;
            if (positiveVector != null) {
                positiveVector.Clear();
                positiveVector.SkippedCount = offset;
                negativeVector.Clear();
                negativeVector.SkippedCount = offset;
            }
            base.SetOffset(offset);
        }
    }
}
