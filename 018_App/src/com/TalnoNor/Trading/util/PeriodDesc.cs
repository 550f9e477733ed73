/*
 * Describes a chart period as Koef units of Period minutes (1 minute, 60 hour, 1440 day, 10080
 * week, 43200 month, 525960 year, matching the labels in ToString). ToString renders it with
 * localized unit names, and equality compares both fields.
 */
using System;

namespace com.TalnoNor.Trading.util
{
    [Serializable]
    public class PeriodDesc
    {
        /// <summary>
        /// Default used by the one-argument constructor, so new PeriodDesc(5) means five days.
        /// </summary>
        public int Period = 1440;
        public int Koef = 1;

        public PeriodDesc(int koef, int period)
        {
            Period = period;
            Koef = koef;
        }

        public PeriodDesc(int koef)
        {
            Koef = koef;
        }

        public override string ToString()
        {
            if (Period == 1)
            {
                return Koef + " " + (Koef == 1 ? Charting.Localization2.Translate("period.Min") : Charting.Localization2.Translate("period.Mins"));
            }
            if (Period == 1440)
            {
                // Day counts below 30 or not divisible by 30 stay in days: 45 gives 45 with the
                // days label.
                if (Koef < 30 || Koef % 30 != 0)
                {
                    return Koef + " " + (Koef == 1 ? Charting.Localization2.Translate("period.Day") : Charting.Localization2.Translate("period.Days"));
                }
            }
            // Remaining day counts are multiples of 30 and are shown in months.
            if (Period == 1440 && Koef >= 30)
            {
                // Here Koef is a multiple of 30: 60 gives 2 months, and 30 gives the singular
                // month label.
                int months = Koef / 30;
                return months + " " + (months == 1 ? Charting.Localization2.Translate("period.Month") : Charting.Localization2.Translate("period.Months"));
            }
            if (Period == 43200)
            {
                return Koef + " " + (Koef == 1 ? Charting.Localization2.Translate("period.Month") : Charting.Localization2.Translate("period.Months"));
            }
            if (Period == 525960)
            {
                return Koef + " " + (Koef == 1 ? Charting.Localization2.Translate("period.Year") : Charting.Localization2.Translate("period.Years"));
            }
            if (Period == 60)
            {
                return Koef + " " + (Koef == 1 ? Charting.Localization2.Translate("period.Hour") : Charting.Localization2.Translate("period.Hours"));
            }
            if (Period == 10080)
            {
                return Koef + " " + (Koef == 1 ? Charting.Localization2.Translate("period.Week") : Charting.Localization2.Translate("period.Weeks"));
            }
            // Any other Period value yields an empty string.
            return "";
        }

        /// <summary>
        /// PeriodDesc(1, 43200) and PeriodDesc(30, 1440) both print as one month but are not equal,
        /// since the fields are compared as stored.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Если параметр obj имеет значение null, 
            // возвращается значение false.
            if (obj == null)
                return false;

            // Если параметр не относится к типу PeriodDesc, 
            // возвращается значение false.
            PeriodDesc desc = obj as PeriodDesc;
            // This goes through the overloaded ==, which returns true for a null desc via its
            // reference check, without recursion.
            if (desc == (PeriodDesc)null)
                return false;

            // Возвращается результат сравнения полей.
            return (Period == desc.Period) && (Koef == desc.Koef);
        }

        public static bool operator ==(PeriodDesc a, PeriodDesc b)
        {
            // The object casts force reference comparison, so the operator never calls itself; two
            // nulls count as equal.
            if ((object)a == (object)b)
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(PeriodDesc a, PeriodDesc b)
        {
            return !(a == b);
        }
    }
}
