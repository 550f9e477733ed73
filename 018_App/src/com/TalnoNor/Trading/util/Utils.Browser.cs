namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Stand-in for the program's own browser window (a window on a Chrome engine, which this build does not
    /// have): the message boxes open a link there when the system cannot open it; here the link that could not
    /// be shown is written to the log with the window's title.
    /// </summary>
    public partial class Utils
    {
        public static void OpenBrowser(string title, string url, BrowserKind kind)
        {
            LogError("{0}: no browser window to open {1} in ({2})", title, url, kind);
        }
    }
}
