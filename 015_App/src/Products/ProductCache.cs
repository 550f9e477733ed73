using System.Collections.Generic;
using System.Threading.Tasks;

namespace Products
{
    /// <summary>
    /// The notification settings of the user's products (over the program's entitlement products): for each product
    /// the kinds of notifications it sends - one a market (exchange) of the product, or one for the product when it
    /// names none - and whether each is on. A product's kinds are on while the user is subscribed to it; the kinds
    /// set for a product are kept for the program's run.
    /// </summary>
    public class ProductCache
    {
        private static readonly Dictionary<int, List<ProductSetting>> typesByProduct = new Dictionary<int, List<ProductSetting>>();

        private readonly EntitlementSubscriptions.ProductManager products;

        public ProductCache(EntitlementSubscriptions.ProductManager products)
        {
            this.products = products;
        }

        public static implicit operator ProductCache(EntitlementSubscriptions.ProductManager products)
        {
            return new ProductCache(products);
        }

        public List<ProductInfo> GetProducts()
        {
            List<ProductInfo> list = new List<ProductInfo>();
            if (products == null || products.Products == null)
            {
                return list;
            }
            foreach (EntitlementSubscriptions.ProductEntitlement product in products.Products)
            {
                if (product != null)
                {
                    list.Add(new ProductInfo(this, product));
                }
            }
            return list;
        }

        /// <summary>The product's notifications are off: its kinds are dropped.</summary>
        public void ResetTypes(int productId)
        {
            lock (typesByProduct)
            {
                typesByProduct.Remove(productId);
            }
        }

        /// <summary>The kinds of notifications the product sends, each on while the user is subscribed to the product.</summary>
        public Task<List<ProductSetting>> GetTypesAsync(int productId)
        {
            List<ProductSetting> types = new List<ProductSetting>();
            EntitlementSubscriptions.ProductEntitlement product = products == null ? null : products.GetProduct(productId);
            if (product != null)
            {
                bool active = product.IsSubscribed;
                List<string> exchanges = product.GetExchanges();
                if (exchanges.Count == 0)
                {
                    types.Add(new ProductSetting(product.Symbol, active));
                }
                foreach (string exchange in exchanges)
                {
                    types.Add(new ProductSetting(exchange, active));
                }
            }
            return Task.FromResult(types);
        }

        public void SetTypes(int productId, List<ProductSetting> types)
        {
            lock (typesByProduct)
            {
                typesByProduct[productId] = types ?? new List<ProductSetting>();
            }
        }

        internal bool HasActiveTypes(int productId)
        {
            lock (typesByProduct)
            {
                List<ProductSetting> types;
                return typesByProduct.TryGetValue(productId, out types) && types.Exists(type => type.IsActive);
            }
        }
    }
}
