using System;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Core2
{
    /// <summary>
    /// The margin requirement the server gave for an order (PriceRange: one requirement per side,
    /// 10000 buy and the other code sell) together with the account it was asked for: the initial
    /// margin the order takes on a side, and the account's available funds once it is taken.
    /// </summary>
    public partial class MarginResult
    {
        private readonly PriceRange range;
        private readonly Account account;

        public MarginResult(PriceRange range, Account account)
        {
            this.range = range;
            this.account = account;
        }

        /// <summary>The initial margin the order needs on that side; null when the server gave no requirement.</summary>
        public double? GetAmount(int operation)
        {
            if (range == null)
            {
                return null;
            }
            return range.SelectQuote(operation).Initial;
        }

        /// <summary>
        /// The account's available funds after the order takes its initial margin on that side (the
        /// available funds as they are when the server gave no requirement).
        /// </summary>
        public double GetFundsAfterTrade(int operation)
        {
            double available = account?.assetBalanceDefault?.AvailableMargin ?? 0.0;
            return available - (GetAmount(operation) ?? 0.0);
        }

        /// <summary>
        /// The order's margin on that side as the MAM manager books it: what placing it takes
        /// (CostForEnabling, the side's initial requirement when positive) and what it frees
        /// (CostForDisabling, the requirement's size when the server gives a negative one - the
        /// order reduces the account's position). Both are 0 when the server gave no requirement.
        /// </summary>
        public MarginItem GetMarginItem(int operation)
        {
            double amount = GetAmount(operation) ?? 0.0;
            return new MarginItem(Math.Max(0.0, amount), Math.Max(0.0, -amount));
        }
    }
}
