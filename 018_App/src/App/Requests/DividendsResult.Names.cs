using System.Collections.Generic;
using App.Calendar;

namespace App.Requests
{
    public partial class DividendsResult
    {
        public bool IsSuccess => Success;

        public List<DividendCalendarEntry> Dividends => Records;
    }
}
