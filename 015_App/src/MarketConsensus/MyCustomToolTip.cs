using System.Drawing;
using TooltipColor = PanelNameAttribute.TooltipColor;
using TooltipPlacement = AdvancedControls.TooltipPlacement;

namespace MarketConsensus
{
    /// <summary>The tooltips the market consensus renderer asks for over parts of its cells.</summary>
    public static class MyCustomToolTip
    {
        /// <summary>
        /// A tooltip over an area of a cell, in one of the tooltip colour schemes: the table's tooltip
        /// (text, area; shown over the area) with the scheme it is drawn in.
        /// </summary>
        public class ToolTipParams : Charting.TooltipInfo
        {
            public ToolTipParams(string text, TooltipColor color, Rectangle area)
                : base(text, TooltipPlacement.Auto, area)
            {
                Color = color;
            }

            public TooltipColor Color { get; }
        }
    }
}
