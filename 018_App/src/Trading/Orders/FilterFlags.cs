/*
 * Flag bits that combine with OR; for example, 1 and 4 give 5.
 */
using System;

namespace Trading.Orders
{
    [Flags]
    public enum FilterFlags
    {
        FilterFlagsNone = 0,

        FilterFlagsValue1 = 1,

        FilterFlagsValue2 = 2,

        FilterFlagsValue4 = 4
    }
}
