/*
 * Defines the public enum ExpansionMode, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum ExpansionMode
    {
        Value0 = 0,
        Value1 = 1
    }
}
