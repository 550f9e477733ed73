/*
 * Defines the public enum ReportSection, with four members valued 0 through 3.
 */
namespace Reporting
{
    public enum ReportSection
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
}
}
