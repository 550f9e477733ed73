namespace App.Panels
{
    /// <summary>
    /// Whether a panel follows the symbol linked to it: None takes no linked symbol, LinkedControl follows the
    /// linked symbol (and its link colour).
    /// </summary>
    public enum SymbolLinkMode
    {
        None,
        LinkedControl
    }
}
