using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The chart's text fonts: the watermark is drawn in the family of the theme's default font.
    /// </summary>
    public static class ChartFonts
    {
        public static FontFamily DefaultFamily => AppHost.AppContext2.GetInstance().FontList.GetDefaultFont().FontFamily;
    }
}
