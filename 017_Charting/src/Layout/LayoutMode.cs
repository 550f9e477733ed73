/*
 * Defines the public enum LayoutMode, with two members valued 0 and 1.
 */
namespace Layout
{
    public enum LayoutMode
    {
        Value0 = 0,
        Value1 = 1,
    }
}
