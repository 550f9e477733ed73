namespace Resources
{
    /// <summary>
    /// The notice shown for an order (its title and text), in the plain or the highlighted
    /// (orange) look.
    /// </summary>
    public class OrderTooltip : ITooltipData, IResourceItem
    {
        private readonly string header;
        private readonly string text;
        private readonly TooltipType type;

        public OrderTooltip(string header, string text, TooltipType type)
        {
            this.header = header;
            this.text = text;
            this.type = type;
        }

        public string GetHeader()
        {
            return header;
        }

        public string GetText()
        {
            return text;
        }

        public TooltipType TooltipType
        {
            get { return type; }
        }

        public TooltipType TooltipDrawType
        {
            get { return TooltipType.Information; }
        }

        public void Localize()
        {
        }
    }
}
