/*
 * Defines the public enum ReportFormat, with three members valued 0 through 2.
 */
namespace Reporting
{
    public enum ReportFormat
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
}
}
