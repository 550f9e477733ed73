namespace Screens
{
    /// <summary>
    /// Whether report notices open as dialogs instead of the notification strip: for triggered events
    /// (ShowEventDialogs) and for the other reports (ShowReportDialogs). Off until the user's settings turn them on,
    /// so notices go to the strip.
    /// </summary>
    public static class NotificationSettings
    {
        public static bool ShowEventDialogs { get; set; }

        public static bool ShowReportDialogs { get; set; }
    }
}
