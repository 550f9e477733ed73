namespace Screens
{
    /// <summary>
    /// The session's event notices the main window shows as order toasts (MainForm.ShowEventNotice, registered with the
    /// session's SetEventNoticeHandler).
    /// </summary>
    public static class OrderNotice
    {
        /// <summary>One notice: its title and text, and whether it is shown highlighted (the orange toast).</summary>
        public class NoticeParameters
        {
            public string Title { get; set; }

            public string Text { get; set; }

            public bool IsHighlighted { get; set; }
        }
    }
}
