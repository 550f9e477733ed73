using com.TalnoNor.Trading.util;

namespace AccountPerformance
{
    /// <summary>
    /// Whether the terminal is hosted in a web browser page (its panels then go into the page's container): this
    /// desktop terminal is not (see WebContainer).
    /// </summary>
    internal static class HostUtilsNames
    {
        extension(Utils)
        {
            public static bool IsHostWebBrowser => false;
        }
    }
}
