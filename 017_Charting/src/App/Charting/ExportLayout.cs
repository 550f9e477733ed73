/*
 * Defines the public enum ExportLayout, with four members valued 0 through 3.
 */
namespace App.Charting
{
    public enum ExportLayout
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
    }
}
