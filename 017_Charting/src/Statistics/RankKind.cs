/*
 * Defines the public enum RankKind, with two members valued 0 and 1.
 */
namespace Statistics
{
    public enum RankKind
    {
        Value0 = 0,
        Value1 = 1,
    }
}
