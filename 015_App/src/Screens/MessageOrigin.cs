namespace Screens
{
    /// <summary>
    /// Where a report message comes from, as the main window routes its notice: Default is the server's report
    /// (shown in the window's own notification strip); the reports the server sends carry no other origin here.
    /// </summary>
    public enum MessageOrigin
    {
        Default
    }
}
