/*
 * Flags enum ExportOptions has bits 1, 2 and 4, and Value7 combines all three.
 */
using System;

namespace Charting
{
    [Flags]
    public enum ExportOptions
    {
        Value1 = 1,
        Value2 = 2,
        Value4 = 4,
        Value7 = 7,
    }
}
