using System.Drawing;

namespace AppHost
{
    /// <summary>
    /// The fonts the chart draws with, under the names the chart code asks for them. They come from
    /// the theme's font set (Drawing.AppFonts): one regular size for text and labels, a smaller
    /// one for scales and notes, a bold one for headers, and a fixed-width one.
    /// </summary>
    public partial class FontSet
    {
        private static Font fixedFont;

        private static Drawing.AppFonts Fonts
        {
            get { return App.Runtime.ThemeManager.Instance.ThemeState; }
        }

        public Font GetDefaultFont() { return Fonts.Font9; }
        public Font GetChartFont() { return Fonts.Font9; }
        public Font GetRegularFont() { return Fonts.Font9; }
        public Font GetLabelFont() { return Fonts.Font9; }
        public Font GetValueFont() { return Fonts.Font9; }
        public Font GetLegendFont() { return Fonts.Font9; }
        public Font GetAppFont() { return Fonts.Font9; }
        public Font GetVisualFont() { return Fonts.Font9; }
        public Font GetFont() { return Fonts.Font9; }
        public Font Chart_Font() { return Fonts.Font9; }
        public Font ChartFont() { return Fonts.Font9; }
        public Font TextFont() { return Fonts.Font9; }
        public Font TableFont() { return Fonts.Font9; }
        public Font Chart_General { get { return Fonts.Font9; } }
        public Font GetTimeToNextBarFont() { return Fonts.Font9; }
        public Font GetChartVolumeBarFont() { return Fonts.Font7; }
        public Font GetSmallFont() { return Fonts.Font7; }
        public Font GetFooterFont() { return Fonts.Font7; }
        public Font GetYearsFont() { return Fonts.Font7; }
        public Font GetDefaultIndicatorAxisTextFont() { return Fonts.Font7; }
        public Font GetBoldFont() { return Fonts.Font9Bold; }
        public Font GetTitleFont() { return Fonts.Font10Bold; }
        public Font HeaderFont() { return Fonts.Font10Bold; }
        public Font GetDebugFont() { return Fonts.Font12; }

        public Font GetMonospacedFont()
        {
            if (fixedFont == null)
                fixedFont = new Font(FontFamily.GenericMonospace, 9f);
            return fixedFont;
        }
    }
}
