/*
 * Defines the public enum ScaleMode, with three members valued 0 through 2.
 */
namespace Presentation
{
    public enum ScaleMode
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
