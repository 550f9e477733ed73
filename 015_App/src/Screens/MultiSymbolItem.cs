namespace Screens
{
    /// <summary>
    /// One entry of the user's multi-symbol list as program.ini keeps it ("property.general.multiSymbols"; the
    /// settings hand the list back as they stored it).
    /// </summary>
    public class MultiSymbolItem
    {
    }
}
