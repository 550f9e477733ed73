/*
 * Defines ScoreCode, with the values 1 through 4, 8, 9, 10 and 83; no member is 0, the default.
 */
namespace Statistics
{
    public enum ScoreCode
    {
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value8 = 8,
        Value9 = 9,
        Value10 = 10,
        Value83 = 83,
    }
}
