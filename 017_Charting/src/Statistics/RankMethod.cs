/*
 * Defines the public enum RankMethod, with four members valued 0 through 3.
 */
namespace Statistics
{
    public enum RankMethod
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
    }
}
