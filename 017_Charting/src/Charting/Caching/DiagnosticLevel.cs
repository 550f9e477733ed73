/*
 * Defines the internal enum DiagnosticLevel, with two members valued 0 and 1.
 */
namespace Charting.Caching
{
    internal enum DiagnosticLevel
    {
        Value0 = 0,
        Value1 = 1,
    }
}
