namespace Controls2
{
    /// <summary>The program's tooltip window (TooltipTypes.ToolTipR) under the name the panels use.</summary>
    public class ToolTipManager : TooltipTypes.TooltipManager
    {
        protected ToolTipManager()
        {
        }
    }
}
