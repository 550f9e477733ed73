namespace Screens
{
    /// <summary>
    /// How an event's text is laid out in the message window: column_header - the text stands under the
    /// event's title as under a column header (the one layout the event log sends with).
    /// </summary>
    public enum ReportLayout
    {
        column_header
    }
}
