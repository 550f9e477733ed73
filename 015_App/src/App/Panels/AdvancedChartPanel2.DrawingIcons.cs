using System.Drawing;

namespace App.Panels
{
    partial class AdvancedChartPanel2
    {
        // The drawings list's icons (GetDrawingIcon): the chart's 16x16 icons of the current theme, as the tool bar
        // buttons take theirs ("h_chart.16x16_icon_<name>.png", "_hovered" for the hover state).
        private static Bitmap DrawingIcon(string name, bool hover)
        {
            return Core2.AppContext2.Instance.ThemeColors.GetBitmap("h_chart.16x16_icon_" + name + (hover ? "_hovered" : string.Empty) + ".png", false);
        }

        private Bitmap horizontalIcon => DrawingIcon("horizontalLine", false);
        private Bitmap horizontalHoverIcon => DrawingIcon("horizontalLine", true);
        private Bitmap closePriceIcon => DrawingIcon("closePrice", false);
        private Bitmap closePriceHoverIcon => DrawingIcon("closePrice", true);
        private Bitmap bestBidOfferIcon => DrawingIcon("bestBidOffer", false);
        private Bitmap bestBidOfferHoverIcon => DrawingIcon("bestBidOffer", true);
        private Bitmap rulerIcon => DrawingIcon("ruler", false);
        private Bitmap rulerHoverIcon => DrawingIcon("ruler", true);
        private Bitmap verticalLineIcon => DrawingIcon("verticalLine", false);
        private Bitmap verticalLineHoverIcon => DrawingIcon("verticalLine", true);
        private Bitmap trendLineIcon => DrawingIcon("trendLine", false);
        private Bitmap trendLineHoverIcon => DrawingIcon("trendLine", true);
        private Bitmap rayIcon => DrawingIcon("ray", false);
        private Bitmap rayHoverIcon => DrawingIcon("ray", true);
    }
}
