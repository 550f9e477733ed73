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
        public Font __ndc8c91e615d59441d478f8bf() { return Fonts.Font9; }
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

        public Font GetFixedFont() { return GetMonospacedFont(); }

        // hashed names: the data box value font, the label font, the small note font
        public Font __n96d125b3837960c7ec6897b7() { return GetValueFont(); }
        public Font __na32a24f50efae18f22a83863() { return GetLabelFont(); }
        public Font __n6832f73a7ee28651a2aa7c1e() { return GetSmallFont(); }
        // the column header font (the ladder's header row)
        public Font __nc403a8e966852e95e9cf9045() { return HeaderFont(); }
        // the caption font of an empty panel's placeholder (the side panels' no-data picture, the empty catalogue's text)
        public Font __nbad16c99dd5ebfdb8bcc3bb3() { return GetLabelFont(); }
        public Font __n90243ebdc96e19071518dc94() { return GetLabelFont(); }
    }
}
