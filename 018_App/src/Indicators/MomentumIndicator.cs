/*
 * A single line holding the current price as a percentage of the price momPeriod bars back. It
 * uses the close unless a subclass sets priceType.
 */
namespace Indicators {
    public class MomentumIndicator : IndicatorBase {
        private int momPeriod;
        public int MomPeriod {
            get {
                return momPeriod;
            }
        }
        public override string Name {
            get {
                return "iMom";
            }
            set {
            }
        }
        public override string Key {
            get {
                return base.Key + MomPeriod.ToString() + priceType.ToString();
            }
        }
        public MomentumIndicator(int momPeriod) : base(1) {
            this.momPeriod = momPeriod;
            priceType = com.TalnoNor.Trading.cash.PriceType.Close;
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            // More than momPeriod bars are needed so that the bar momPeriod back exists; for
            // example, with period 10, a price of 110 now and 100 ten bars back gives 110.
            if (Parent != null && barCount > momPeriod) {
                SetValue(GetPrice(priceType, 0) * 100d / GetPrice(priceType, momPeriod));
            }
        }
    }
}
