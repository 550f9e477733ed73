/*
 * Internal to the assembly: the IPO calendar's two views, Upcoming (0) and Listed (1), each
 * labelled by a dotted key in its Description.
 */
using System.ComponentModel;

namespace com.TalnoNor.Trading.IPOCalendar
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    enum IPOCalendarType
    {
        [Description("panel.IPOCalendar.CalendarType.Upcoming")]
        Upcoming,

        [Description("panel.IPOCalendar.CalendarType.Listed")]
        Listed
    }
}
