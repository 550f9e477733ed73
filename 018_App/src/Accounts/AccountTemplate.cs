/*
 * Holds the settings of an account template and turns them into a live currency account bound to a
 * data cache. CreateAccount carries over only the currency and the name, with the name becoming
 * the account login and FundType fixed at -1; ToString renders the fields and summaries for
 * display.
 */
using Trading.Orders;
using com.TalnoNor.Trading.cache;
using ap;
using System.Collections.Generic;
using TradingAccount = OrderTypes.CurrencyAccount;

namespace Accounts {
    public class AccountTemplate {
        public string Identifier;
        public string Name;
        public string Description;
        public string Currency;
        public bool? IsEnabled;
        public List<AccountSummary2> Summaries = new List<AccountSummary2>();

        public Account CreateAccount(DataCache2 dataCache) {
            return new TradingAccount(dataCache, this.Currency) {
                AccountLogin = this.Name,
                FundType = -1
            };
        }

        public override string ToString() {
            // Each summary is rendered through its own ToString; an empty list shows as {}.
            return "Name: " + this.Name + " Description: " + this.Description + " Currency " + this.Currency + " {" + string.Join<AccountSummary2>(",", this.Summaries) + "}";
        }
    }
}
