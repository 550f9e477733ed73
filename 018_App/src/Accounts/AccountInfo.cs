/*
 * Describes one omnibus account with its currency and per-login balances, and turns it into a
 * currency account bound to a data cache.
 */
using System.Collections.Generic;
using System.Linq;

namespace Accounts
{
    public partial class AccountInfo
    {
        public string Id;
        public string Name;
        public string Description;
        public string Currency;
        public bool? IsRemoved;
        public List<AccountBalance> Balances = new List<AccountBalance>();

        /// <summary>
        /// Each call builds a new account. Only Name and Currency carry over, and FundType is fixed
        /// at -1.
        /// </summary>
        public com.TalnoNor.Trading.cache.Account CreateAccount(TradeHistory.DataCache2 dataCache)
        {
            var acc = new OrderTypes.CurrencyAccount(dataCache, Currency)
            {
                AccountLogin = Name,
                FundType = -1
            };
            return acc;
        }

        public override string ToString()
        {
            return $"Name: {Name} Description: {Description} Currency {Currency} {{{string.Join(",", Balances)}}}";
        }

    }
}
