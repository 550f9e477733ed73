using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace Subscription
{
    /// <summary>The subscription screens' reading of a trading strategy's subscriptions.</summary>
    public static class TradingStrategyExtensions
    {
        /// <summary>The accounts whose subscription to the strategy is active (a pending or removed one is not counted).</summary>
        public static IEnumerable<Account> GetSubscribedAccounts(this global::TradingIdeas.TradingIdea strategy)
        {
            return strategy.Subscriptions.Where(s => s.Value.IsSubscribed).Select(s => s.Key);
        }
    }
}
