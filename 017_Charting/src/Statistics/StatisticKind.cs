/*
 * Defines the public enum StatisticKind, with two members valued 0 and 1.
 */
namespace Statistics
{
    public enum StatisticKind
    {
        Value0 = 0,
        Value1 = 1
}
}
