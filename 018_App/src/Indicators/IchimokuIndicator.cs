namespace Indicators {
    public class IchimokuIndicator : IndicatorBase {
        public override bool SeparateWindow {
            get {
                return false;
            }
        }
        public int TenkanSen {
            get {
                return tenkanSen;
            }
        }
        public int KijunSen {
            get {
                return kijunSen;
            }
        }
        public int SenkouSpanB {
            get {
                return senkouSpanB;
            }
        }
        /// <summary>
        /// These defaults are always replaced by the constructor's arguments.
        /// </summary>
        private int tenkanSen = 9;
        private int kijunSen = 26;
        private int senkouSpanB = 52;
        public IchimokuIndicator(int tenkanSen, int kijunSen, int senkouSpanB) : base(5) {
            this.tenkanSen = tenkanSen;
            this.kijunSen = kijunSen;
            this.senkouSpanB = senkouSpanB;
            ((TradeHistory.VectorBase)lines[2]).Offset = this.kijunSen;
            ((TradeHistory.VectorBase)lines[3]).Offset = this.kijunSen;
        }
        public override string Name {
            get {
                return "iIchimoku";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + TenkanSen.ToString() + KijunSen.ToString() + SenkouSpanB.ToString();
            }
        }
        /// <summary>
        /// Scans period bars starting at offset, taking the highest High and the lowest Low and
        /// returning their mean; for example, period 9 at offset 0 covers bars 0 to 8.
        /// </summary>
        private double MidPrice(int period, int offset) {
            double highest = GetPrice(com.TalnoNor.Trading.cash.PriceType.High, offset);
            double lowest = GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, offset);
            double price = 0d;
            for (int i = offset + 1; i < offset + period; i++) {
                price = GetPrice(com.TalnoNor.Trading.cash.PriceType.High, i);
                if (highest < price) {
                    highest = price;
                }
                price = GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, i);
                if (lowest > price) {
                    lowest = price;
                }
            }
            return (highest + lowest) / 2d;
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            if (barCount >= tenkanSen) {
                SetLineValue(0, 0, MidPrice(tenkanSen, 0));
            }
            if (barCount >= kijunSen) {
                SetLineValue(1, 0, MidPrice(kijunSen, 0));
                // Strictly more than kijunSen bars are needed, because the close is stored at the
                // bar kijunSen back and that bar must exist.
                if (barCount > kijunSen) {
                    SetLineValue(4, kijunSen, GetPrice(com.TalnoNor.Trading.cash.PriceType.Close, 0));
                }
            }
            if (barCount >= tenkanSen && barCount >= kijunSen) {
                double spanA = (LineValueAt(0, 0) + LineValueAt(1, 0)) / 2d;
                SetLineValue(2, 0, spanA);
            }
            if (barCount >= SenkouSpanB) {
                SetLineValue(3, 0, MidPrice(SenkouSpanB, 0));
            }
        }
    }
}
