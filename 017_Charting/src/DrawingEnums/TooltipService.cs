namespace DrawingEnums
{
    /// <summary>
    /// The chart's tooltip window under another of its names (TooltipTypes.ToolTipR).
    /// </summary>
    public class TooltipService : TooltipTypes.ToolTipR
    {
    }
}
