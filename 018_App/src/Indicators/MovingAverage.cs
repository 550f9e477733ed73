/*
 * MovingAverageEx on close prices with no shift; only the name differs.
 */
namespace Indicators {
    public class MovingAverage : MovingAverageEx {
        public MovingAverage(int period, int method) : base(period, method, 0, com.TalnoNor.Trading.cash.PriceType.Close) {
        }
        public override string Name {
            get {
                return "iMA";
            }
            set {
            }
        }
    }
}
