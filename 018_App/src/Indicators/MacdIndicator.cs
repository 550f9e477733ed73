/*
 * MacdExIndicator fixed to close prices under its own name; every calculation is inherited.
 */
namespace Indicators {
    public class MacdIndicator : MacdExIndicator {
        public MacdIndicator(int fastMaPeriod, int slowMaPeriod, int signalPeriod) : base(fastMaPeriod, slowMaPeriod, signalPeriod, com.TalnoNor.Trading.cash.PriceType.Close) {
        }
        public override string Name {
            get {
                return "iMACD";
            }
            set {
            }
        }
    }
}
