namespace AccountLookup
{
    /// <summary>
    /// A bar that can sit in the main window's caption. While InHeaderNow is set, a press on it
    /// drags the window and a double-click maximizes or restores it.
    /// </summary>
    public interface HeaderControl
    {
        bool InHeaderNow { get; set; }
    }
}
