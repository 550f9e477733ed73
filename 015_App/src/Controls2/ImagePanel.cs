using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A panel that only shows a picture: its background image, laid out as BackgroundImageLayout
    /// says (the order entry's risk-details icon). Double-buffered so the picture does not flicker.
    /// </summary>
    public class ImagePanel : Panel
    {
        public ImagePanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
