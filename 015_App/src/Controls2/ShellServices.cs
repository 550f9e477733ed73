using AdvancedControls;

namespace Controls2
{
    /// <summary>
    /// The shared pop-up the date pickers open their calendar in (AdvancedControls.MonthCalendarPopup:
    /// one instance, shown for a picker at a place) as the screens reach it: the good-till-date
    /// pop-up shows its picker's calendar there and closes when it hides, the alert screen does not
    /// close while it is open, the main window localizes it.
    /// </summary>
    public static class ShellServices
    {
        public static MonthCalendarPopup Current()
        {
            return MonthCalendarPopup.Instance;
        }

        public static MonthCalendarPopup Current2()
        {
            return MonthCalendarPopup.Instance;
        }
    }
}
