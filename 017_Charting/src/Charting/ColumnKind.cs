/*
 * Defines the public enum ColumnKind, with three members valued 0 through 2.
 */
namespace Charting
{
    public enum ColumnKind
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
}
}
