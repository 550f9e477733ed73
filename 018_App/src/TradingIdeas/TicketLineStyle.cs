namespace TradingIdeas
{
    /// <summary>
    /// The font style of a deal ticket line.
    /// </summary>
    public enum TicketLineStyle
    {
        Normal
    }
}
