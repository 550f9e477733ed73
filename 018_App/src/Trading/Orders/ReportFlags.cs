/*
 * Flag bits that combine with OR; for example, 2 and 4 give 6.
 */
using System;

namespace Trading.Orders
{
    [Flags]
    public enum ReportFlags
    {
        ReportFlagsValue0 = 0,

        ReportFlagsValue1 = 1,

        ReportFlagsValue2 = 2,

        ReportFlagsValue4 = 4
    }
}
