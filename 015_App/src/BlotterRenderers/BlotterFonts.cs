using System.Drawing;
using Drawing;

namespace BlotterRenderers
{
    /// <summary>
    /// The blotter renderers' fonts from the theme's font set: the item labels (the details label font), the
    /// values (the value font) and the secondary values drawn under them (the small font).
    /// </summary>
    public static class BlotterFonts
    {
        public static Font LabelFont(this AppFonts fonts)
        {
            return fonts.DetailsLabelFont();
        }

        public static Font ValueFont(this AppFonts fonts)
        {
            return fonts.GetValueFont();
        }

        public static Font SecondaryValueFont(this AppFonts fonts)
        {
            return fonts.GetSmallFont();
        }
    }
}
