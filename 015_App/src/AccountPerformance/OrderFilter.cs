using com.TalnoNor.Trading.cache;

namespace AccountPerformance
{
    public class OrderFilter
    {
        public Instrument Instrument;
        public Account TradingAccount;
        public double? Amount;
        public int? Quantity;
        public ProductType? Product;
    }
}
