namespace TradingIdeas
{
    /// <summary>
    /// One line of a trading-idea deal ticket (SignalTicket): a text, or with Kind Dialog a
    /// localization key with its parameters, and the style it is written in.
    /// </summary>
    public class TicketLine
    {
        public readonly string Text;
        public readonly TicketLineKind Kind;
        public readonly string[] Parameters;
        public readonly TicketLineStyle Style;

        public TicketLine(string text, TicketLineKind kind = TicketLineKind.Default, TicketLineStyle style = TicketLineStyle.Normal)
            : this(text, kind, null, style)
        {
        }

        public TicketLine(string text, TicketLineKind kind, string[] parameters, TicketLineStyle style)
        {
            Text = text;
            Kind = kind;
            Parameters = parameters;
            Style = style;
        }
    }
}
