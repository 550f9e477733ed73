namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The engine of the program's own browser window, which Utils.OpenBrowser is asked to open a link in.
    /// </summary>
    public enum BrowserKind
    {
        Default,
        Chrome
    }
}
