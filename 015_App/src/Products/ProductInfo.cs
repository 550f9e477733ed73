namespace Products
{
    /// <summary>
    /// A product of the user's entitlements as its notification settings see it: its id and name, whether its
    /// notifications are on (the cache holds active notification kinds for it) and whether they are fixed (the
    /// product's subscription is one the user cannot change).
    /// </summary>
    public class ProductInfo
    {
        private readonly ProductCache cache;

        internal ProductInfo(ProductCache cache, EntitlementSubscriptions.ProductEntitlement product)
        {
            this.cache = cache;
            Product = product;
        }

        public EntitlementSubscriptions.ProductEntitlement Product { get; private set; }

        public int GetId()
        {
            return Product.ProductId;
        }

        public string GetName()
        {
            return Product.Symbol;
        }

        public bool IsEnabled()
        {
            return cache.HasActiveTypes(GetId());
        }

        public bool HasFixedTypes()
        {
            return Product.IsReadOnly;
        }
    }
}
