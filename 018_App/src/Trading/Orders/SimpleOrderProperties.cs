/*
 * Market order type with identifier 0 that builds its base properties at construction and copies
 * as a fresh instance.
 */
namespace Trading.Orders
{
	public class SimpleOrderProperties : MarketOrder
    {
        public override int OrderTypeId => 0;

        public SimpleOrderProperties()
        {
            AddOrderEntryProperty();
        }

        public override OrderTypeBase CreateCopy() => new SimpleOrderProperties();
    }
}
