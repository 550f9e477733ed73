/*
 * A serializable pairing of a RouteKey with a risk plan item; the constructor creates the item,
 * and callers set the key.
 */
using com.TalnoNor.Trading.message;
using OrderTypes;

namespace com.TalnoNor.Trading.message
{
    [System.Serializable]
    public class RiskPlanData
    {
        public RouteKey RiskPlanDataKey;
        public com.TalnoNor.Trading.cache.RiskPlanItem Item;

        public RiskPlanData()
        {
            Item = new com.TalnoNor.Trading.cache.RiskPlanItem();
        }

        public override string ToString()
        {
            // The key text and the product type are joined with no separator between them.
            return RiskPlanDataKey.ToString() + Item.ProductType.ToString();
        }
    }
}
