using System;
using com.TalnoNor.Trading.DividendsCalendar;

namespace App.Calendar
{
    /// <summary>The dividends calendar's names: the date of a day type, the symbol and the exchange (Remarks).</summary>
    public partial class DividendCalendarEntry
    {
        /// <summary>The date of the day type (the one GetDayOfWeek reads); DateTime.MinValue for another type.</summary>
        public DateTime GetDate(DividendsDayType dividendsDayType)
        {
            switch (dividendsDayType)
            {
                case DividendsDayType.Announcement:
                    return AnnouncementDate;
                case DividendsDayType.Declaration:
                    return DeclarationDate;
                case DividendsDayType.Record:
                    return RecordDate;
                case DividendsDayType.Ex:
                    return ExDate;
                case DividendsDayType.Payment:
                    return PaymentDate;
                default:
                    return DateTime.MinValue;
            }
        }

   }
}
