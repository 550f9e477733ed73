/*
 * RsiEx on close prices; only the name differs.
 */
namespace Indicators {
    public class RsiIndicator : RsiEx {
        public RsiIndicator(int rsiPeriod, int rsiMethod) : base(rsiPeriod, com.TalnoNor.Trading.cash.PriceType.Close, rsiMethod) {
        }
        public override string Name {
            get {
                return "iRSI";
            }
            set {
            }
        }
    }
}
