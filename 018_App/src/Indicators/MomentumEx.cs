/*
 * MomentumIndicator with a chosen price type, which replaces the close set by the base
 * constructor.
 */
namespace Indicators {
    public class MomentumEx : MomentumIndicator {
        public MomentumEx(int momPeriod, com.TalnoNor.Trading.cash.PriceType priceType) : base(momPeriod) {
            this.priceType = priceType;
        }
        public override string Name {
            get {
                return "iMomEx";
            }
            set {
            }
        }
    }
}
