/*
 * A colour button that edits the fill colour of the selected drawing. It covers both
 * ColoredDrawingTool drawings and the price projection zone, which expose separate FillColor
 * properties reached through the aliases below.
 */
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using Statistics;
// The filled drawings: the tools with a fill colour.
using FilledPlot = ChartTools2.ColoredDrawingTool;
// The price projection zone (the drawing this item always shows), whose zone colour it edits.
using TradeLevelLine = ChartTools2.PriceProjectionZoneTool;

namespace Charting
{
    class FillColorItem : ColorToolbarButton
    {
        private readonly string ImageKeyM1 = "fill_color";
        private readonly string TooltipKeyM1 = "fill_color";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        /// <summary>
        /// Checked in order: price projection zones always show the button, top/bottom patterns
        /// never do, and any other tool shows it only if it is a filled drawing with fillEnabled
        /// set.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                DataCacheToolToolType toolType = Chart.Tool.ToolType;
                if (toolType == DataCacheToolToolType.PPZ)
                    return true;
                if (toolType == DataCacheToolToolType.TopBottomPattern)
                    return false;
                return (Chart.Tool is FilledPlot && (Chart.Tool as FilledPlot).fillEnabled == true);
            }
        }
        public override System.Drawing.Color Color
        {
            get
            {
                if (Chart.Tool is FilledPlot)
                    return ((Chart.Tool as FilledPlot)).FillColor;
                if (Chart.Tool is TradeLevelLine)
                    return (Chart.Tool as TradeLevelLine).FillColor;
                // Neither kind of tool has a fill colour, so the empty Color is returned instead
                // of throwing.
                return default(System.Drawing.Color);
            }
            protected set
            {
                // The two type checks are independent, so a tool matching neither is left
                // unchanged rather than failing.
                if (Chart.Tool is FilledPlot)
                    (Chart.Tool as FilledPlot).FillColor = (value);
                if (Chart.Tool is TradeLevelLine)
                    (Chart.Tool as TradeLevelLine).FillColor = (value);
            }
        }

    }
}
