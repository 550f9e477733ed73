/*
 * Adapts an Account to the formatter, describer and price-quote interfaces. The balance of the
 * account's default balance asset serves as the quote's bid, that asset's name serves as the
 * symbol, and the account's risk rule text serves as the description.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;

using com.TalnoNor.Trading.util;
using OrderTypes;

namespace App.Risk
{
    internal class AccountRiskInfo : IOrderFormatter, IOrderDescriber, IPriceQuote
    {
        private readonly Account _account;

        public AccountRiskInfo(Account account)
        {
            _account = account;
        }

        public double AvailableBalance
        {
            get
            {
                return Utils.GetAccountValue(HotKeyAction.Balance, _account, _account?.assetBalanceDefault, null);
            }
        }

        /// <summary>
        /// The quote's bid here is the account balance, not a market price.
        /// </summary>
        double IPriceQuote.Bid => AvailableBalance;

        /// <summary>The balance is quoted in the currency of the account's default asset.</summary>
        string IPriceQuote.Symbol => FormatOrder();

        public string FormattedBalance
        {
            get
            {
                return Utils.GetAccountValueText(HotKeyAction.Balance, _account, _account?.assetBalanceDefault, null);
            }
        }

        public string FormatPrice(double price)
        {
            // Without an account or a default asset, the price falls back to its plain ToString
            // text.
            return _account?.assetBalanceDefault?.formatTruncatePriceWithOutAssetCurrency(price) ?? price.ToString();
        }

        public string FormatOrder() => _account?.assetBalanceDefault?.Asset.Name;

        /// <summary>
        /// Looks up "Risk rule table" on the account first, and uses the user's fields only when
        /// the account value is missing or empty. With no account, or no value in either place, the
        /// result is null.
        /// </summary>
        public string Describe()
        {
            String rules = null;
            _account?.ExtendedFields?.TryGetValue("Risk rule table", out rules);
            if (!string.IsNullOrEmpty(rules))
            {
                return rules;
            }

            _account?.User?.UserExtendedFields?.TryGetValue("Risk rule table", out rules);
            return rules;
        }
    }
}
