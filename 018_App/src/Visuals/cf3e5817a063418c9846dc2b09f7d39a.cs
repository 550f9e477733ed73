/*
 * Declares three small int enums; VisualKindA gives no explicit values, so its members are
 * numbered 0 to 4 in order.
 */
namespace Visuals
{
    public enum VisualKindB:int
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3
    }

    public enum VisualKindC:int
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3
    }

    public enum VisualKindA:int
    {
        Kind0,
        Kind1,
        Kind2,
        Kind3,
        Kind4
    }
}
