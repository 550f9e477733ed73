namespace Indicators {
    public class MovingAverageEx : IndicatorBase {
        private int period;
        private int method;
        public override bool SeparateWindow {
            get {
                return false;
            }
        }
        public int Period6 {
            get {
                return period;
            }
        }
        public int Method {
            get {
                return method;
            }
        }
        public MovingAverageEx(int period, int method, int maShift, com.TalnoNor.Trading.cash.PriceType priceType) : base(1) {
            this.period = period;
            this.method = method;
            this.priceType = priceType;
            ((TradeHistory.VectorBase)lines[0]).Offset = maShift;
        }
        public override string Name {
            get {
                return "iMAEx";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + Period6.ToString() + Method.ToString() + priceType.ToString();
            }
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            if (period <= 0) {
                return;
            }
            switch (method) {
            default:
                return;
            case 0:
                CalculateSimple();
                return;
            case 1:
                CalculateExponential();
                return;
            case 2:
                CalculateSmoothed();
                return;
            case 3:
                CalculateLinearWeighted();
                return;
            }
        }
        private void CalculateSimple() {
            // The plain mean of the last period prices.
            if (Source != null && barCount >= period) {
                double sum = 0d;
                int i = 0;
                for (; i < period; i++) {
                    sum += GetPrice(priceType, i);
                }
                SetLineValue(0, 0, sum / period);
            }
        }
        private void CalculateExponential() {
            double price = GetPrice(priceType, 0);
            if (barCount < period) {
                return;
            }
            double sum;
            int i;
            // On the bar where barCount reaches period, the simple mean seeds the recursion.
            if (barCount == period) {
                sum = 0d;
                for (i = 0; i < Period6; i++) {
                    sum += GetPrice(priceType, i);
                }
                SetLineValue(0, 0, sum / Period6);
                return;
            }
            double previous = ValueAt(0, 1);
            // Here alpha is 2/(period+1); for example, period 9 gives 0.2, so the new value is 0.2
            // of the price plus 0.8 of the previous value.
            double alpha = 2d / (period + 1);
            SetLineValue(0, 0, alpha * price + (1d - alpha) * previous);
        }
        private void CalculateSmoothed() {
            if (Parent != null && barCount >= period) {
                double previous;
                // From the bar after the seed, the value is (previous*(period-1) + price)/period;
                // for example, period 3, previous 10 and price 13 give 11.
                if (barCount >= period + 1) {
                    previous = ValueAt(0, 1);
                    SetLineValue(0, 0, (previous * (period - 1) + GetPrice(priceType, 0)) / period);
                    return;
                }
                double sum = 0d;
                for (int i = 0; i < period; i++) {
                    sum += GetPrice(priceType, i);
                }
                SetLineValue(0, 0, sum / period);
            }
        }
        private void CalculateLinearWeighted() {
            if (Parent != null && barCount >= period) {
                double weightedSum = 0d;
                double weightSum = 0d;
                for (int i = 0; i < period; i++) {
                    // The newest bar has weight period and the oldest weight 1; for example,
                    // period 3 uses weights 3, 2 and 1 over a sum of 6.
                    int weight = period - i;
                    weightedSum += weight * GetPrice(priceType, i);
                    weightSum += weight;
                }
                if (weightSum != 0d) {
                    SetLineValue(0, 0, weightedSum / weightSum);
                }
            }
        }
    }
}
