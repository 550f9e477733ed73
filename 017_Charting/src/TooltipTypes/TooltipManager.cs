namespace TooltipTypes
{
    /// <summary>
    /// The chart's tooltip window under another of its names (ToolTipR).
    /// </summary>
    public class TooltipManager : ToolTipR
    {
    }
}
