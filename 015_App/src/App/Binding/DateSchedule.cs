using System;
using System.Collections.Generic;

namespace App.Binding
{
    /// <summary>
    /// The value of a settings field of a schedule (field type 189): a time of day and the week days it is on.
    /// </summary>
    public class DateSchedule
    {
        public DateSchedule()
        {
            Days = new List<DayOfWeek>();
        }

        /// <summary>The date and time (the time of day is what repeats on the days).</summary>
        public DateTime Time { get; set; }

        public List<DayOfWeek> Days { get; set; }
    }
}
