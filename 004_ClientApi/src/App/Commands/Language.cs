namespace App.Commands
{
    /// <summary>
    /// Texts of the program by their number: a time in force's name as the order entry's list shows it
    /// (11003, good till date, starts the dated item's text).
    /// </summary>
    internal static class Language
    {
        internal static string iGet(int id)
        {
            return global::Charting.Localization2.Translate(global::Charting.ActiveTradeManager.GetTifName(id));
        }
    }
}
