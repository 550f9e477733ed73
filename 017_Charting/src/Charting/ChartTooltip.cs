using System.Drawing;

namespace Charting
{
    /// <summary>
    /// What the chart shows as a tooltip for the part under the mouse: a title, a text, an optional
    /// image, and the area it belongs to (the tooltip is shown again only when one of them changes).
    /// </summary>
    public class ChartTooltip
    {
        public string Title;
        public string Text;
        public Image Image;
        public Rectangle Bounds;
        public TooltipTypes.TooltipAlignment Alignment;

        public ChartTooltip()
        {
        }

        public ChartTooltip(string text, Rectangle bounds)
        {
            Text = text;
            Bounds = bounds;
        }

        public ChartTooltip(string text, TooltipTypes.TooltipAlignment alignment, Rectangle bounds)
        {
            Text = text;
            Alignment = alignment;
            Bounds = bounds;
        }

        public static bool AreDifferent(ChartTooltip a, ChartTooltip b)
        {
            if (a == null || b == null)
                return !ReferenceEquals(a, b);
            return a.Text != b.Text || a.Title != b.Title || a.Image != b.Image || a.Bounds != b.Bounds;
        }
    }
}
