using com.TalnoNor.Trading.cache;

namespace Charting3
{
    public partial class SpreadBook
    {
        /// <summary>The ask side of the book as the account sees it (with its spread plan): GetAskBook.</summary>
        public QuoteCacheBase GetAskSide(Account account) => GetAskBook(account);

        /// <summary>The bid side of the book as the account sees it: GetBidBook.</summary>
        public QuoteCacheBase GetBidSide(Account account) => GetBidBook(account);
    }
}
