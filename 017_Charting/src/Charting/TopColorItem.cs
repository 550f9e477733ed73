/*
 * A colour button that edits the top colour of a gradient drawing, paired with BottomColorItem and
 * shown only when the selected tool implements IGradientColors.
 */
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using Presentation;

namespace Charting
{
    class TopColorItem : ColorToolbarButton
    {
        private readonly string ImageKeyM1 = "top_color";
        private readonly string TooltipKeyM1 = "top_color";
        protected override string ImageKey { get { return ImageKeyM1; } }
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        public override bool IsVisible { get { return Chart.Tool is IGradientColors; } }
        /// <summary>
        /// Color assumes IsVisible holds: a tool that is not IGradientColors makes the as-cast
        /// null, and any read or write throws NullReferenceException.
        /// </summary>
        public override System.Drawing.Color Color
        {
            get
            {
                return ((Chart.Tool as IGradientColors)).TopColor;
            }
            protected set
            {
                (Chart.Tool as IGradientColors).TopColor = (value);
            }
        }

    }
}
