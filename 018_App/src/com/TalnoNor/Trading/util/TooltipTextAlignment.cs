namespace com.TalnoNor.Trading.util
{
    /// <summary>The alignment of a tooltip cell's text: the tooltip's own (centred), or left.</summary>
    public enum TooltipTextAlignment
    {
        Default,
        Left
    }
}
