using System.Drawing;
using TooltipDirection = AdvancedControls.TooltipPlacement;

namespace Charting
{
    /// <summary>
    /// The tooltip a table's cell renderer asks for over its cell: the chart's TooltipInfo (text,
    /// side, area; an empty area means the whole cell) under the name the cell renderers use.
    /// </summary>
    public class ToolTipParams : TooltipInfo
    {
        public ToolTipParams(string text, TooltipDirection placement, Rectangle area)
            : base(text, placement, area)
        {
        }
    }
}
