/*
 * A single member, 0, which is also the default.
 */
namespace Trading.Orders
{
    public enum SingleKind
    {
        SingleKindValue0
    }
}
