namespace Controls2
{
    /// <summary>
    /// The program's tooltip window (TooltipTypes.ToolTipR, reached through Current()/Current2())
    /// under the name the panels and screens use.
    /// </summary>
    public class ToolTipController : TooltipTypes.TooltipManager
    {
        protected ToolTipController()
        {
        }
    }
}
