/*
 * Internal predicate that accepts or rejects a single OrderModifier.
 */
namespace Trading.Orders
{
    internal delegate bool DataFilterHandler(OrderModifier data);
}
