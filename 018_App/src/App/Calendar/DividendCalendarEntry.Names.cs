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

        public string GetSymbol() => Symbol;

        /// <summary>The dividends table's names: the company, the five dates, the amount and its currency, the tax rate and the instrument's id.</summary>
        public string GetDescription() => CompanyName;

        public DateTime GetAnnouncementDate() => AnnouncementDate;

        public DateTime GetDeclarationDate() => DeclarationDate;

        public DateTime GetExecutionDate() => ExDate;

        public DateTime GetRecordDate() => RecordDate;

        public DateTime GetPaymentDate() => PaymentDate;

        public double? GetDividends() => Amount;

        public string GetCurrency() => Currency;

        public double? GetTaxation() => Rate;

        public long GetTradableId() => Identifier;

        public string GetExchange() => Remarks;
    }
}
