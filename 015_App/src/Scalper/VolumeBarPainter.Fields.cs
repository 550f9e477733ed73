using RowScale = PriceLadder.PriceLevelCalculator;
namespace Scalper
{
    using System.Drawing;

    /// <summary>
    /// The state of the volume bars: the colours and brushes of the ask and bid bars, texts and full sums, the
    /// row scale the bars follow, the font of the values and the bar settings.
    /// </summary>
    public partial class VolumeBarPainter
    {
        private Color askBackgroundColor;
        private Color bidBackgroundColor;
        private Color askTextColor;
        private Color bidTextColor;
        private Color askFullSumColor;
        private Color bidFullSumColor;
        private SolidBrush askBackgroundBrush;
        private SolidBrush bidBackgroundBrush;
        private SolidBrush askTextBrush;
        private SolidBrush bidTextBrush;
        private SolidBrush askFullSumBrush;
        private SolidBrush bidFullSumBrush;
        private bool visible;
        private int barWidthPercent;
        private RowScale scale;
        private Font valueFont;
    }
}
