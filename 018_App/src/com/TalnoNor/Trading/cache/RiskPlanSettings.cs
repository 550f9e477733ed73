using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// represent RiskPlanSettings
    /// </summary>
    [Serializable]
    public class RiskPlanSettings
    {
        /// <summary>
        /// Cache for RiskPlanItems
        /// key - instance of ProductType
        /// value - instance of RiskPlanItem
        /// </summary>
        private readonly ConcurrentDictionary<ProductType, RiskPlanItem> cache = new ConcurrentDictionary<ProductType, RiskPlanItem>();

        public RiskPlanItem this[ProductType productType]
        {
            get
            {
                // Returns null when no item is stored for this product type, so callers must check
                // before use.
                this.cache.TryGetValue(productType, out var item);

                return item;
            }
        }

        /// <summary>
        /// Available product types
        /// </summary>
        /// <summary>
        /// The items by product type.
        /// </summary>
        public IEnumerable<KeyValuePair<ProductType, RiskPlanItem>> Items => this.cache;

        public List<ProductType> AvailableProductTypes => this.cache.Select(i => i.Key).OrderBy(i => (int)i).ToList();

        /// <summary>
        /// add item to cache
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(RiskPlanItem item)
        {
            // A null item is ignored silently rather than throwing.
            if (item == null)
            {
                return;
            }

            // An item for an existing product type replaces the stored one, so the last added item
            // wins.
            if (this.cache.ContainsKey(item.ProductType))
            {
                this.cache[item.ProductType] = item;
            }
            else
            {
                // TryAdd can lose to a concurrent add of the same type; that other item is then
                // kept.
                this.cache.TryAdd(item.ProductType, item);
            }
        }

        /// <summary>
        /// check if item is in cache
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        public bool ContainsKey(ProductType productType)
        {
            return this.cache.ContainsKey(productType);
        }
    }
}
