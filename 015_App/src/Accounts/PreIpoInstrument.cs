using com.TalnoNor.Trading.message;
using TradeHistory;

namespace Accounts
{
    /// <summary>
    /// An instrument offered before its listing (an IPO subscription): it takes market orders only, so the
    /// basket offers it the market type alone. The instrument as the cache makes it from its message.
    /// </summary>
    public class PreIpoInstrument : global::Trading.Orders.CachedInstrument
    {
        public PreIpoInstrument(QuoteCache quoteCache, DataCache2 dataCache, InstrumentMessage message)
            : base(quoteCache, dataCache, message)
        {
        }
    }
}
