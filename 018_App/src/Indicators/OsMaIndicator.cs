namespace Indicators {
    public class OsMaIndicator : IndicatorBase {
        private int fastPeriod;
        private int slowPeriod;
        private int signalPeriod;
        private MacdExIndicator macd;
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
        public OsMaIndicator(int fastMAPeriod, int slowMaPeriod, int signalPeriod, com.TalnoNor.Trading.cash.PriceType priceType) : base(1) {
            fastPeriod = fastMAPeriod;
            slowPeriod = slowMaPeriod;
            this.signalPeriod = signalPeriod;
            this.priceType = priceType;
            macd = new MacdExIndicator(fastMAPeriod, slowMaPeriod, signalPeriod, priceType);
            // At construction these are whatever the base holds; the Parent setter passes any
            // later host down.
            macd.Parent = Parent;
            macd.PriceData = PriceData;
        }
        public override string Name {
            get {
                return "iOsMA";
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
                macd.Parent = value;
            }
        }
        public override void NextBar(bool callBound, bool isHistory) {
            macd.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }
        /// <summary>
        /// The rebuilt MACD starts with no stored differences.
        /// </summary>
        public override void Refresh(int count, bool newThread) {
            macd.Dispose();
            macd = new MacdExIndicator(fastPeriod, slowPeriod, signalPeriod, priceType);
            macd.Parent = Parent;
            macd.PriceData = PriceData;
            base.Refresh(count, newThread);
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            if (Parent == null) {
                return;
            }
            // The inner MACD takes the quote first, so the difference uses its current line
            // values.
            macd.OnQuote(ci, callBound, false);
            SetValue(macd.LineValueAt(0, 0) - macd.LineValueAt(1, 0));
        }
        public override void Dispose() {
            macd.Dispose();
            base.Dispose();
        }
        internal override void SetOffset(int offset) {
            macd.SetOffset(offset);
            base.SetOffset(offset);
        }
    }
}
