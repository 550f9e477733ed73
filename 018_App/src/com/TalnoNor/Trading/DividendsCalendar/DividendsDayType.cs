/*
 * Kinds of day in a dividend's cycle, from announcement to payment, each carrying a Description
 * that is a dotted key rather than display text. Announcement is 0 and the default, the others
 * follow as 1 to 4; All sits at -1, so it can never collide with a day added after Payment.
 */
using System.ComponentModel;

namespace com.TalnoNor.Trading.DividendsCalendar
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DividendsDayType
    {
        [Description("panel.DividendsCalendar.DividendsTableItem.AnnouncementDate")]
        Announcement = 0,
        [Description("panel.DividendsCalendar.DividendsTableItem.DeclarationDate")]
        Declaration,
        [Description("panel.DividendsCalendar.DividendsTableItem.EXDate")]
        Ex,
        [Description("panel.DividendsCalendar.DividendsTableItem.RecordDate")]
        Record,
        [Description("panel.DividendsCalendar.DividendsTableItem.PaymentDate")]
        Payment,
        // Every day type: the calendar's choice while none is picked.
        [Description("panel.DividendsCalendar.DividendsTableItem.All")]
        All = -1
    }
}
