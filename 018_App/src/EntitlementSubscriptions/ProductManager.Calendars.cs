using System;
using System.Collections.Generic;
using System.Linq;

namespace EntitlementSubscriptions
{
    /// <summary>
    /// The calendars' and lists' names for the user's product entitlements: the products he is entitled to
    /// (their exchanges are the calendars' exchange lists), the handlers of product changes (the entitled set
    /// changes when a subscription goes through; a product's details change), and the entitlement check of
    /// an instrument's data.
    /// </summary>
    public partial class ProductManager
    {
        /// <summary>The products (subscribed ones only, when asked) of the scope.</summary>
        public List<ProductEntitlement> GetEntitledProducts(bool onlySubscribed, EntitlementScope scope)
        {
            return Products.Where(product => (!onlySubscribed || product.IsSubscribed)
                && (scope == EntitlementScope.All
                    || (scope == EntitlementScope.Products && product.Kind == ProductKind.Product)
                    || (scope == EntitlementScope.Packages && product.Kind == ProductKind.Package))).ToList();
        }

        /// <summary>The dividends calendar's exchange groups: the entitled products (each names its exchanges and its region).</summary>
        public List<ProductEntitlement> GetDividendsExchanges(bool onlySubscribed, IncludeOption includeOptions)
        {
            return GetEntitledProducts(onlySubscribed, EntitlementScope.All);
        }

        public void AddResetHandler(Action<ProductEntitlement> handler)
        {
            ProductSubscribed += handler;
            ProductUnsubscribed += handler;
        }

        public void RemoveResetHandler(Action<ProductEntitlement> handler)
        {
            ProductSubscribed -= handler;
            ProductUnsubscribed -= handler;
        }

        /// <summary>
        /// The user is entitled to the instrument's data (delayed or live) on the exchange (= IsInstrumentAllowed by
        /// its tradable id; the instrument type names no group, so none matches by group).
        /// </summary>
        public bool IsAllowed(bool delayed, string instrumentType, string tradableId, string exchange)
        {
            return IsInstrumentAllowed(delayed, tradableId, -1, exchange);
        }
    }
}
