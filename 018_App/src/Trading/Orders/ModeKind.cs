/*
 * Two modes, 0 and 1; the default is 0.
 */
namespace Trading.Orders
{
    public enum ModeKind
    {
        ModeKindValue0,

        ModeKindValue1
    }
}
