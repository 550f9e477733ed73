/*
 * Holds the data for one dividend event: five dates, an optional amount and rate, identifying and
 * display text, a status byte and a decimals count, all behind plain get/set properties with no
 * validation. GetDayOfWeek uses a DividendsDayType value to pick one of the five dates and returns
 * its weekday. The static FormatAmount turns an optional amount and a unit into display text. It
 * substitutes translated strings when the amount is missing and when the unit is "shares".
 */
using System;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.DividendsCalendar;

namespace App.Calendar
{
    public partial class DividendCalendarEntry
    {
        private DateTime announcementDate;
        private DateTime declarationDate;
        private DateTime recordDate;
        private DateTime exDate;
        private DateTime paymentDate;
        /// <summary>
        /// Nullable, and FormatAmount treats null the same as zero.
        /// </summary>
        private double? amount;
        private string symbol;
        private string companyName;
        private string currency;
        private long identifier;
        private string remarks;
        private byte status;
        private int decimals;
        private double? rate;

        public DateTime AnnouncementDate
        {
            get { return announcementDate; }
            set { announcementDate = value; }
        }

        public DateTime DeclarationDate
        {
            get { return declarationDate; }
            set { declarationDate = value; }
        }

        public DateTime RecordDate
        {
            get { return recordDate; }
            set { recordDate = value; }
        }

        public DateTime ExDate
        {
            get { return exDate; }
            set { exDate = value; }
        }

        public DateTime PaymentDate
        {
            get { return paymentDate; }
            set { paymentDate = value; }
        }

        public double? Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        public long Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        public byte Status
        {
            get { return status; }
            set { status = value; }
        }

        public int Decimals
        {
            get { return decimals; }
            set { decimals = value; }
        }

        public double? Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        /// <summary>
        /// Returns the weekday of whichever of the five dates the day type names.
        /// </summary>
        public DayOfWeek GetDayOfWeek(DividendsDayType dividendsDayType)
        {
            switch (dividendsDayType)
            {
                case DividendsDayType.Announcement:
                    return AnnouncementDate.DayOfWeek;
                case DividendsDayType.Declaration:
                    return DeclarationDate.DayOfWeek;
                case DividendsDayType.Record:
                    return RecordDate.DayOfWeek;
                case DividendsDayType.Ex:
                    return ExDate.DayOfWeek;
                case DividendsDayType.Payment:
                    return PaymentDate.DayOfWeek;
                // Any other day type value returns Sunday, which a caller cannot tell apart from a
                // date that really falls on a Sunday.
                default:
                    return DayOfWeek.Sunday;
            }
        }

        public static string FormatAmount(double? amount, string unit)
        {
            // GetValueOrDefault maps null to 0, so null, NaN and 0 all produce the translated "not
            // available" text below.
            double amount1 = amount.GetValueOrDefault();
            if (double.IsNaN(amount1) || amount1 == 0)
            {
                return global::Charting.Localization2.Translate("general.N_A");
            }

            // A null unit becomes empty, so an amount of 5 with no unit returns "5 " with a
            // trailing space.
            string unit1 = unit ?? string.Empty;
            // Lower-casing makes the match case-insensitive, so "Shares" or "SHARES" get the
            // translated word, while any other unit is used as given.
            if (unit1.ToLower() == "shares")
            {
                unit1 = global::Charting.Localization2.Translate("panel.DividendsCalendar.Shares");
            }

            // The number uses default double formatting under the current culture, e.g. 0.25 with
            // unit "USD" gives "0.25 USD".
            return string.Format("{0} {1}", amount1, unit1);
        }
    }
}
