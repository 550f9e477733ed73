namespace com.TalnoNor.Trading.util
{
    /// <summary>The text colour of a tooltip cell: the theme's tooltip text, or red for an error.</summary>
    public enum TooltipTextColor
    {
        Default,
        Red
    }
}
