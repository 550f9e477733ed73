namespace TradingIdeas
{
    /// <summary>
    /// How a deal ticket line's text is read: as it is (Default) or as a localization key whose
    /// parameters are filled in (Dialog).
    /// </summary>
    public enum TicketLineKind
    {
        Default,
        Dialog
    }
}
