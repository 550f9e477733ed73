/*
 * Outcome of a dividends query. The list constructor marks success and swaps a null list for an
 * empty one, and the int constructor marks failure with an error code and an empty list, so
 * Records is never null.
 */
using App.Calendar;
using System.Collections.Generic;

namespace App.Requests
{
    public partial class DividendsResult
    {
        public readonly bool Success;
        public readonly int ErrorCode;
        public readonly List<DividendCalendarEntry> Records;

        public DividendsResult(List<DividendCalendarEntry> result)
        {
            this.Success = true;
            this.Records = result ?? new List<DividendCalendarEntry>();
        }

        public DividendsResult(int errorCode)
        {
            this.Success = false;
            this.ErrorCode = errorCode;
            this.Records = new List<DividendCalendarEntry>();
        }
    }
}
