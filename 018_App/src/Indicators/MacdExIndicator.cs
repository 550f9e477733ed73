using System;

namespace Indicators {
    public class MacdExIndicator : IndicatorBase {
        /// <summary>
        /// One entry per bar, whose last entry belongs to the current bar.
        /// </summary>
        private TradeHistory.VectorBase macdValues;
        private MovingAverageEx fastMa;
        private MovingAverageEx slowMa;
        public int FastPeriod {
            get {
                return fastPeriod;
            }
        }
        public int SlowPeriod {
            get {
                return slowPeriod;
            }
        }
        public int SignalPeriod {
            get {
                return signalPeriod;
            }
        }
        /// <summary>
        /// These defaults are always replaced by the constructor.
        /// </summary>
        private int fastPeriod = 12;
        private int slowPeriod = 26;
        private int signalPeriod = 9;
        public MacdExIndicator(int fastMaPeriod, int slowMaPeriod, int signalPeriod, com.TalnoNor.Trading.cash.PriceType priceType) : base(2) {
            fastPeriod = fastMaPeriod;
            slowPeriod = slowMaPeriod;
            this.signalPeriod = signalPeriod;
            this.priceType = priceType;
            // A plain vector here; Refresh replaces it with one made by
            // Charting3.ChartHost.CreateDataVector for the Source.
            macdValues = new TradeHistory.VectorBase();
            fastMa = new MovingAverageEx(fastMaPeriod, 1, 0, this.priceType);
            slowMa = new MovingAverageEx(slowMaPeriod, 1, 0, this.priceType);
            fastMa.Parent = Parent;
            slowMa.Parent = Parent;
            fastMa.PriceData = PriceData;
            slowMa.PriceData = PriceData;
        }
        public override string Name {
            get {
                return "iMACDEx";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + FastPeriod.ToString() + SlowPeriod.ToString() + SignalPeriod.ToString() + priceType.ToString();
            }
        }
        public override Charting3.ChartHost Parent {
            get {
                return base.Parent;
            }
            set {
                base.Parent = value;
                fastMa.Parent = value;
                slowMa.Parent = value;
            }
        }
        public override void Refresh(int count, bool newThread) {
            macdValues.Dispose();
            fastMa.Dispose();
            slowMa.Dispose();
            macdValues = Charting3.ChartHost.CreateDataVector(Source);
            fastMa = new MovingAverageEx(fastPeriod, 1, 0, priceType);
            slowMa = new MovingAverageEx(slowPeriod, 1, 0, priceType);
            fastMa.Parent = Parent;
            slowMa.Parent = Parent;
            fastMa.PriceData = PriceData;
            slowMa.PriceData = PriceData;
            base.Refresh(count, newThread);
        }
        public override void NextBar(bool callBound, bool isHistory) {
            fastMa.NextBar(callBound, isHistory);
            slowMa.NextBar(callBound, isHistory);
            // A zero placeholder for the new bar, which OnQuote fills in.
            macdValues.Add(0d);
            base.NextBar(callBound, isHistory);
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            fastMa.OnQuote(ci, callBound, false);
            slowMa.OnQuote(ci, callBound, false);
            double fastValue = fastMa.GetValue();
            double slowValue = slowMa.GetValue();
            double macd = fastValue - slowValue;
            macdValues[macdValues.Length - 1] = macd;
            // Line 0 is written only once more bars than the signal period have been processed.
            if (signalPeriod < barCount) {
                SetLineValue(0, 0, macd);
            }
            if (barCount >= signalPeriod) {
                // The SMA is taken over the stored differences, with signalPeriod and the current
                // bar's index, barCount - 1.
                double signal = MovingAverageCalculator.CalculateSma(macdValues, signalPeriod, barCount - 1);
                SetLineValue(1, 0, signal);
            }
        }
        public override void Dispose() {
            macdValues.Dispose();
            fastMa.Dispose();
            slowMa.Dispose();
            base.Dispose();
        }
        internal override void SetOffset(int offset) {
            fastMa.SetOffset(offset);
            slowMa.SetOffset(offset);
            // Only a file-backed vector is cleared and given the skipped count; a plain vector is
            // left as it is.
            TradeHistory.FileBackedVector fileVector = macdValues as TradeHistory.FileBackedVector;
            if (fileVector != null) {
                fileVector.Clear();
                fileVector.SkippedCount = offset;
            }
            base.SetOffset(offset);
        }
    }
}
