using com.TalnoNor.Trading.Alerts;

namespace AlertCards
{
    /// <summary>
    /// The alert card's names: its colours are the theme's card colours (the product and model cards': background,
    /// hovered border, name and description text; the status in the positive / negative data colours), the alert's
    /// comment is its message text, a stopped alert is a not active one, and the card's fonts are the program's font
    /// set.
    /// </summary>
    internal static class AlertCardNames
    {
        extension(AlertState)
        {
        }

        public static string GetComment(this InstrumentAlert alert) => alert?.MessageText;

        extension(global::AppContext2 context)
        {
        }
    }
}
