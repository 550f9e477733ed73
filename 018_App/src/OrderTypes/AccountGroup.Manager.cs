using System.Linq;

namespace OrderTypes
{
    /// <summary>
    /// The MAM manager's view of a group order: the order the entry hands over (its price and stop price, the time in
    /// force, the side), the manager's own validation counts over the members, and the recalculation steps under the
    /// manager's names.
    /// </summary>
    public partial class AccountGroup
    {
        private double receivedPrice;
        private double receivedStopPrice;

        /// <summary>The order's price as the entry hands it over (the entry's ReceivedQuantity carries the price).</summary>
        public void SetReceivedQuantity(double price) => receivedPrice = price;

        /// <summary>The order's stop price as the entry hands it over (0: none).</summary>
        public void SetReceivedPrice(double stopPrice) => receivedStopPrice = stopPrice;

        public double GetStopPrice() => receivedStopPrice;

        /// <summary>The group order's deal price: the price handed over; null for a market order.</summary>
        public double? GetPrice() => OrderType == 10031 ? null : receivedPrice;

        public int TimeInForce { get; set; }

        /// <summary>The state the manager hands on with the margin request, as it got it.</summary>
        public object TradeState { get; set; }

        /// <summary>The side of the group order changed: the allocation is worked out again.</summary>
        public void ChangeOperation(int operation)
        {
            OperationType = operation;
            Recalculate();
        }

        // The manager's validation pass over the members, which it resets and counts itself.
        public int ErrorCount { get; set; }

        public int ActiveCount { get; set; }

        public bool HasTypeMismatch { get; set; }

        /// <summary>Members taking part without an error.</summary>
        public int ValidAccountsCount => Accounts.Count(a => a != null && a.IsActive && !a.HasError);

        /// <summary>The members' accounts are of more than one account type.</summary>
        public bool HasMixedTypes => Accounts.Where(a => a?.LinkedAccount != null).Select(a => a.LinkedAccount.AccountType).Distinct().Count() > 1;

        public int IncorrectAccountCount => Accounts.Count(a => a != null && a.IsActive && a.HasError);



    }
}
