/*
 * Two switch kinds, 0 and 1; the default is 0.
 */
namespace Trading.Orders
{
    public enum SwitchKind
    {
        SwitchKindValue0,

        SwitchKindValue1
    }
}
