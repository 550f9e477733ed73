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

        public void Unsubscribe(int productId)
        {
            Task.Run(() => UnsubscribeAsync(productId));
        }
    }
}
