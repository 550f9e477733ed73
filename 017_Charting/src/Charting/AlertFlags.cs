using System;

namespace Charting
{
    /// <summary>
    /// Bit flags. Value15 has bits 1, 2, 4 and 8 set, and bit 1 has no member of its own.
    /// </summary>
    [Flags]
    public enum AlertFlags
    {
        Value0 = 0,
        Value2 = 2,
        Value4 = 4,
        Value8 = 8,
        Value15 = 15,
    }
}
