using System.Drawing;

namespace Scalper
{
    /// <summary>The tick strip's colours, pens and line widths, its scale, point spacing and on/off switch.</summary>
    public partial class TickRenderer
    {
        private PriceLadder.PriceLevelCalculator tickScale;
        private bool enabled;
        private int pointSpacing;
        private Color bidColor;
        private Color askColor;
        private Pen bidPen;
        private Pen askPen;
        private int bidLineWidth;
        private int askLineWidth;
    }

    /// <summary>
    /// The time-and-sales strip's colours and brushes per side, its scale, the text format and font of the
    /// size labels, the dot size and the lot limits (smallest trade shown, smallest trade labelled).
    /// </summary>
    public partial class TimeSalesRenderer
    {
        private PriceLadder.PriceLevelCalculator timeSalesScale;
        private Color sellBackColor;
        private Color buyBackColor;
        private Color spreadBackColor;
        private Color sellTextColor;
        private Color buyTextColor;
        private Color spreadTextColor;
        private SolidBrush sellBackBrush;
        private SolidBrush buyBackBrush;
        private SolidBrush spreadBackBrush;
        private SolidBrush sellTextBrush;
        private SolidBrush buyTextBrush;
        private SolidBrush spreadTextBrush;
        private StringFormat stringFormat;
        private Font font;
        private int dotSize;
        private int minLots;
        private int labelLotsThreshold;
    }
}
