/*
 * Defines the public enum RankScope, with four members valued 0 through 3.
 */
namespace Statistics
{
    public enum RankScope
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
    }
}
