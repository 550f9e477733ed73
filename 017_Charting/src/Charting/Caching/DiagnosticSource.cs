/*
 * Defines the internal enum DiagnosticSource, with two members valued 0 and 1.
 */
namespace Charting.Caching
{
    internal enum DiagnosticSource
    {
        Value0 = 0,
        Value1 = 1,
    }
}
