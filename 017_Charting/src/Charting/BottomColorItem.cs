/*
 * A colour button that edits the bottom colour of a gradient drawing, shown only when the selected
 * tool implements IGradientColors.
 */
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using Presentation;

namespace Charting
{
    class BottomColorItem : ColorToolbarButton
    {
        private readonly string ImageKeyM1 = "bottom_color";
        private readonly string TooltipKeyM1 = "bottom_color";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override bool IsVisible { get { return Chart.Tool is IGradientColors; } }
        /// <summary>
        /// Color assumes IsVisible holds: if the tool is not IGradientColors, the as-cast yields
        /// null and any read or write throws NullReferenceException.
        /// </summary>
        public override System.Drawing.Color Color
        {
            get
            {
                return ((Chart.Tool as IGradientColors)).BottomColor;
            }
            protected set
            {
               (Chart.Tool as IGradientColors).BottomColor = (value);
            }
        }

    }
}
