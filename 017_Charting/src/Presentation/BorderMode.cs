/*
 * Defines the public enum BorderMode, with three members valued 0 through 2.
 */
namespace Presentation
{
    public enum BorderMode
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2
    }
}
