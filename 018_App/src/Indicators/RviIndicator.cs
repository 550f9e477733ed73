using com.TalnoNor.Trading.cash;

namespace Indicators {
    public class RviIndicator : IndicatorBase {
        private int rviPeriod;
        private int rviMode;
        public int RviPeriod {
            get {
                return rviPeriod;
            }
        }
        public int RviMode {
            get {
                return rviMode;
            }
        }
        public RviIndicator(int maPeriod, int maMode) : base(2) {
            rviPeriod = maPeriod;
            rviMode = maMode;
        }
        public override string Name {
            get {
                return "iRVI";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + RviPeriod.ToString() + RviMode.ToString();
            }
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            // The deepest bar read is rviPeriod - 1 + 3 back, so rviPeriod + 3 bars are needed.
            if (Parent == null || barCount < rviPeriod + 3) {
                return;
            }
            double numerator = 0d;
            double denominator = 0d;
            double rvi;
            for (int i = 0; i < rviPeriod; i++) {
                numerator += GetPrice(com.TalnoNor.Trading.cash.PriceType.Close, i) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Open, i) + 2d * (GetPrice(com.TalnoNor.Trading.cash.PriceType.Close, i + 1) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Open, i + 1)) + 2d * (GetPrice(com.TalnoNor.Trading.cash.PriceType.Close, i + 2) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Open, i + 2)) + GetPrice(com.TalnoNor.Trading.cash.PriceType.Close, i + 3) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Open, i + 3);
                denominator += GetPrice(com.TalnoNor.Trading.cash.PriceType.High, i) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, i) + 2d * (GetPrice(com.TalnoNor.Trading.cash.PriceType.High, i + 1) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, i + 1)) + 2d * (GetPrice(com.TalnoNor.Trading.cash.PriceType.High, i + 2) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, i + 2)) + GetPrice(com.TalnoNor.Trading.cash.PriceType.High, i + 3) - GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, i + 3);
            }
            // A zero range sum leaves the raw numerator as the value.
            rvi = denominator != 0d ? numerator / denominator : numerator;
            SetLineValue(0, 0, rvi);
            if (barCount >= rviPeriod + 6) {
                SetLineValue(1, 0, (rvi + 2d * LineValueAt(0, 1) + 2d * LineValueAt(0, 2) + LineValueAt(0, 3)) / 6d);
            }
        }
    }
}
