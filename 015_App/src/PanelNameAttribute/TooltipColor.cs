namespace PanelNameAttribute
{
    /// <summary>The colour schemes a cell's tooltip is drawn in (the market consensus rows use the notification line's).</summary>
    public enum TooltipColor
    {
        Default,
        NotifyLineColor
    }
}
