using System.Collections.Generic;
using System.Linq;
using EntitlementStatus = EntitlementSubscriptions.ProductRequestStatus;

namespace EntitlementSubscriptions
{
    /// <summary>
    /// The product catalogue's names for a product: its id, name (its symbol, the code-name the cards title
    /// with), description, currency, logo, the professional and non-professional fees (the details message's
    /// two prices: MaxPrice and MinPrice), its category (its exchange text), the exchanges its price levels
    /// cover, and the state of the user's last request. Nothing in the product tells an automatic renewal,
    /// so none is reported.
    /// </summary>
    public partial class ProductEntitlement
    {
        /// <summary>The exchanges the product's price levels name, each once.</summary>
        public List<string> GetExchanges()
        {
            if (PriceLevels == null)
                return new List<string>();
            return PriceLevels.Where(level => level?.Exchanges != null).SelectMany(level => level.Exchanges).Where(name => !string.IsNullOrEmpty(name)).Distinct().ToList();
        }

        public SubscribeStatus GetSubscribedStatus() => IsSubscribed ? SubscribeStatus.Subscribed : (IsPending ? SubscribeStatus.Pending : SubscribeStatus.NotSubscribed);

        /// <summary>The date and the time of day of the last request (local time); empty while there was none.</summary>
        public string GetRequestDate() => UpdatedAt == System.DateTime.MinValue ? string.Empty : UpdatedLocal.ToShortDateString();

        public string GetRequestTime() => UpdatedAt == System.DateTime.MinValue ? string.Empty : UpdatedLocal.ToShortTimeString();

        public bool IsAutoRenewal() => false;

        /// <summary>"Rented but expired": the user's unsubscription of it went through, so it may be rented again.</summary>
        public bool __n85ff1bc212ffb37eb6d0ed08() => !IsSubscribed && RequestType == com.TalnoNor.Trading.commons.cache.EntitlementSystem.EntitlementProductRequestType.Unsubscribe && Status == EntitlementStatus.Approved;

        /// <summary>"Available to buy": an enabled package (bought whole) the user does not hold and has not asked for.</summary>
        public bool __n6b2814003890fc2e36aecfae() => IsEnabled && !IsSubscribed && !IsPending && Kind == ProductKind.Package;

        /// <summary>"Available to rent": an enabled single product (subscribed to, rented) the user does not hold and has not asked for.</summary>
        public bool __n7fc2de9be2a82a36744490af() => IsEnabled && !IsSubscribed && !IsPending && Kind == ProductKind.Product;
    }
}
