namespace Controls2
{
    /// <summary>The program's tooltip window (TooltipTypes.ToolTipR: Current2().SetToolTip ...) under the name the portfolio groups panel uses.</summary>
    public class TooltipController : TooltipTypes.TooltipManager
    {
        protected TooltipController()
        {
        }
    }

    /// <summary>
    /// The same tooltip window under the name the connection status box and the panels use
    /// (kept in this file: a file name differing only in case would clash with this one).
    /// </summary>
    public class ToolTipController : TooltipTypes.TooltipManager
    {
        protected ToolTipController()
        {
        }
    }
}
