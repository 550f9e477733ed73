namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        private const int BreakevenBuySide = 10000;

        /// <summary>
        /// Whether a stop-loss at the breakeven price can be set from this quote: the breakeven
        /// price is known and the side that would close the position (the bid for a buy, the ask for
        /// a sell, with the account's spread plan) is beyond it in profit, so a stop there sits on
        /// the losing side of the market. The SL/TP box enables its breakeven button on this.
        /// </summary>
        public static bool CanCalculateBreakeven(com.TalnoNor.Trading.message.Quote1Message quote, int operation, double breakevenPrice, com.TalnoNor.Trading.cache.Account account, global::Trading.Orders.IInstrument instrument)
        {
            if (quote == null || double.IsNaN(breakevenPrice) || breakevenPrice <= 0)
                return false;
            bool isBuy = operation == BreakevenBuySide;
            double closingPrice = isBuy ? quote.BidSpread(account, instrument) : quote.AskSpread(account, instrument);
            if (double.IsNaN(closingPrice) || closingPrice <= 0)
                return false;
            return isBuy ? closingPrice > breakevenPrice : closingPrice < breakevenPrice;
        }
    }
}
