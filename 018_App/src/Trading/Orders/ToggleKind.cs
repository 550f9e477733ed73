/*
 * Two toggle kinds, 0 and 1; the default is 0.
 */
namespace Trading.Orders
{
    public enum ToggleKind
    {
        ToggleKindValue0,

        ToggleKindValue1
    }
}
