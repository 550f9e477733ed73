/*
 * Forwards period, method and price type to StandardDeviation, with 0 as the third argument, and
 * adds nothing else.
 */
namespace Indicators {
    public class PriceMovingAverage : StandardDeviation {
        public PriceMovingAverage(int period, int maMethod, com.TalnoNor.Trading.cash.PriceType priceType) : base(period, maMethod, 0, priceType) {
        }
    }
}
