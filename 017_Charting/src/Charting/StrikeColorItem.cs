/*
 * A colour button that edits the main colour (Tool.Color) of the selected drawing, the colour used
 * when no more specific colour item applies.
 */
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class StrikeColorItem : ColorToolbarButton
    {
        private readonly string ImageKeyM1 = "strike_color";
        private readonly string TooltipKeyM1 = "strike_color";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override bool IsVisible
        {
            get
            {
                // Hidden for five tool types. Unlike the line size and line type items, price
                // labels keep this button, and every other type shows it.
                switch (Chart.Tool.ToolType)
                {
                    case DataCacheToolToolType.InfoLine:
                    case DataCacheToolToolType.PPZ:
                    case DataCacheToolToolType.RegressionChanel:
                    case DataCacheToolToolType.Text:
                    case DataCacheToolToolType.TopBottomPattern:
                        return false;
                }
                return true;
            }
        }
        public override System.Drawing.Color Color
        {
            get
            {
                // Reads and writes Tool.Color directly; FontColorItem edits ForeColor instead, so
                // the two items never overwrite each other.
                return Chart.Tool.Color;
            }
            protected set
            {
                Chart.Tool.Color = (value);
            }
        }

    }
}
