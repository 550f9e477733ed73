/*
 * Defines the public enum FillMode, with values 0 through 4; Value1 is declared last.
 */
namespace Presentation
{
    public enum FillMode
    {
        Value0 = 0,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value1 = 1,
    }
}
