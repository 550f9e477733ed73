namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// One cell of a small table tooltip (Utils.ShowToolTipWindow): its text (a localization key or plain text),
    /// the text colour and the alignment in the cell.
    /// </summary>
    public class TooltipCell
    {
        public TooltipCell(string text)
            : this(text, TooltipTextColor.Default, TooltipTextAlignment.Default)
        {
        }

        public TooltipCell(string text, TooltipTextColor color, TooltipTextAlignment alignment)
        {
            Text = text;
            Color = color;
            Alignment = alignment;
        }

        public string Text { get; }

        public TooltipTextColor Color { get; }

        public TooltipTextAlignment Alignment { get; }
    }
}
