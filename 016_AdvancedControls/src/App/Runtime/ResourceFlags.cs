/*
 * Bit flags for resource traits that combine with |; All is 15, while Left (1|4 = 5) and Right
 * (2|8 = 10) reuse pairs of the same bits.
 */
using System;

namespace App.Runtime
{
    [Flags]
    public enum ResourceFlags
    {
        None = 0,
        Cached = 1,
        Embedded = 2,
        Localized = 4,
        Compressed = 8,
        All = Cached | Embedded | Localized | Compressed,

        // The corners ThemeManager.CreateRoundedPath rounds: 1 top-left, 2 top-right, 4
        // bottom-left, 8 bottom-right.
        Left = Cached | Localized,
        Right = Embedded | Compressed
    }
}
