using System.Drawing;

namespace OrderEntry
{
    partial class SltpPanel
    {
        // The theme's trailing-stop image and the error/active border pens, loaded for all panels
        // when the theme changes.
        private static Bitmap trailingImage;
        private static Pen errorBorderPen;
        private static Pen activeBorderPen;
    }
}
