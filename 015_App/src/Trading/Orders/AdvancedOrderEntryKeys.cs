/*
 * Three string constants holding the key names for advanced order entry's order type,
 * time-in-force and quantity.
 */
namespace Trading.Orders
{
    public class AdvancedOrderEntryKeys
    {
        public const string OrderTypeNameKey = "ADVANCED_OE_ORDER_TYPE_NAME";
        public const string TimeInForceNameKey = "ADVANCED_OE_ORDER_TIME_IN_FORCE_NAME";
        public const string QuantityNameKey = "ADVANCED_OE_QUANTITY_NAME";
    }
}
