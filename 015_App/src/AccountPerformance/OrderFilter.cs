/*
 * Plain data holder grouping an instrument, an account, and optional amount, quantity and product
 * type.
 */
using com.TalnoNor.Trading.cache;

namespace AccountPerformance
{
    public class OrderFilter
    {
        public IInstrument Instrument;
        public Account TradingAccount;
        public double? Amount;
        public int? Quantity;
        public ProductType? Product;
    }
}
