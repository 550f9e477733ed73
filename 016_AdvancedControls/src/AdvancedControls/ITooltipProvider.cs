/*
 * Exposes a settable tooltip placement and the read-only area a tooltip targets.
 */
using System.Drawing;

namespace AdvancedControls
{
    public interface ITooltipProvider
    {
        TooltipPlacement TooltipDirection { get; set; }

        Rectangle TooltipArea { get; }
    }
}
