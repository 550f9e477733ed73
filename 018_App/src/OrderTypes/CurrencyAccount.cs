/*
 * An account built with a null base argument that reports the currency given at construction, and
 * answers HaveDifferentCurrencies from whether its data cache's account cache has loaded.
 */
using com.TalnoNor.Trading.cache;

namespace OrderTypes
{
    internal class CurrencyAccount : Account
    {
        public CurrencyAccount(TradeHistory.DataCache2 dataCache, string currency) : base(null)
        {
            this.dataCache = dataCache;
            this.currency = currency;
        }

        /// <summary>
        /// False when no data cache was given.
        /// </summary>
        public override bool HaveDifferentCurrencies
        {
            get
            {
                TradeHistory.DataCache2 cache = this.dataCache;
                return cache != null && cache.AccountCache.IsLoaded;
            }
        }

        public override string Currency
        {
            get
            {
                return this.currency;
            }
        }

        private readonly string currency;

        private readonly TradeHistory.DataCache2 dataCache;
    }
}
