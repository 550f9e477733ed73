using System.Drawing;

namespace ScalperRenderers
{
    /// <summary>
    /// The size column's settings, declared nowhere and set in ScalperSizeRenderer.cs: the bid and ask text colours and
    /// the bar colour with their brushes, the text and bar formats of each side, whether the sides are drawn opposed,
    /// how a row is filled, how the bars are scaled and the custom maximum volume the bars are scaled to.
    /// </summary>
    internal partial class ScalperSizeRenderer
    {
        private Color askFontColor;
        private SolidBrush askFontBrush;
        private Color bidFontColor;
        private SolidBrush bidFontBrush;
        private Color sizeBarColor;
        private SolidBrush sizeBarBrush;

        private StringFormat askFormat;
        private StringFormat bidFormat;
        private StringFormat askBarFormat;
        private StringFormat bidBarFormat;

        private bool antagonistic;
        private CellFillMode fillMode;
        private double customMaxVolume;
        private SizeBarType sizeBarType;
    }
}
