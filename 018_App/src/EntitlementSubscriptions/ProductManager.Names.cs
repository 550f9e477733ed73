using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Alerts;

namespace EntitlementSubscriptions
{
    /// <summary>
    /// The products panels' names for the product manager: the products, the change events (a product's
    /// request state changed on an entitlement answer, an answer came, the products were cleared for a
    /// reload) and the requests by product id (subscribe / unsubscribe sent without waiting, cancel and
    /// the request history awaited).
    /// </summary>
    public partial class ProductManager
    {
        /// <summary>Raised after an entitlement answer changed a product's request state.</summary>
        public event Action<ProductEntitlement> ProductStatusChanged;

        /// <summary>
        /// The user's products entitle him to the instrument's gainers / losers data (delayed or live) on the
        /// exchange (= IsInstrumentAllowed; the record names no instrument group, so none matches by group).
        /// The currency does not enter the entitlement.
        /// </summary>
        public bool IsExistGainersAndLosersData(bool delayed, string exchange, int instrumentId, string currency)
        {
            return IsInstrumentAllowed(delayed, instrumentId.ToString(), -1, exchange);
        }

        public void Unsubscribe(int productId)
        {
            Task.Run(() => UnsubscribeAsync(productId));
        }
    }
}
