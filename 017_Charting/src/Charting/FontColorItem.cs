/*
 * A colour button that edits the text colour (ForeColor) of the selected drawing, offered only for
 * text and price-label tools.
 */
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class FontColorItem : ColorToolbarButton
    {
        private readonly string ImageKeyM1 = "font_color";
        private readonly string TooltipKeyM1 = "font_color";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override bool IsVisible
        {
            get
            {
                // PriceLabel and Text show the button; every other tool type, including any not
                // listed here, hides it.
                switch (Chart.Tool.ToolType)
                {
                    case DataCacheToolToolType.PriceLabel:
                    case DataCacheToolToolType.Text:
                        return true;
                }
                return false;
            }
        }
        public override System.Drawing.Color Color
        {
            get
            {
                // This is the tool's ForeColor, not its line Color, which StrikeColorItem edits.
                return Chart.Tool.ForeColor;
            }
            protected set
            {
                Chart.Tool.ForeColor = (value);
            }
        }

    }
}
