using System.Drawing;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AppHost
{
    /// <summary>
    /// The theme access of the chart's older parts (plates, toolbar items, the action processor),
    /// which reach the UI context through Charting.ResourceProvider.GetInstance(): the current theme
    /// under its other names, the standard fonts, the theme-change hook and two drawing helpers.
    /// </summary>
    public partial class AppContext2
    {
        public Theme CurrentTheme => AppTheme;
        public Theme Images => AppTheme;
        public Theme ResourcesController => AppTheme;
        public Theme ResourceHandler => AppTheme;
        public FontSet GetStandardFonts() { return Fonts(); }
        public void AddSchemeChangedHandler(App.Runtime.RefreshCallback handler) { AddThemeChangeListener(handler); }

        /// <summary>A rounded label filled with the colours, its text (if any) in the text colour, without outline.</summary>
        public static void __n853d04a1d6443ea5afe2f326(Graphics gr, Rectangle rect, int rad, string text, Color color1, Color color2, Color textColor, Pen borderPen)
        {
            __n853d04a1d6443ea5afe2f326(gr, rect, rad, text, color1, color2, textColor, borderPen, false, null, null, false, false);
        }

        /// <summary>A rounded label on a brush, its text placed by the anchor and offsets (the plates' text boxes).</summary>
        public static void __n853d04a1d6443ea5afe2f326(Graphics gr, Rectangle rect, int rad, string text, Brush br, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font font, TextAnchor anchor, Point textCoords, int yDelta, int xDelta)
        {
            GradientRectWithText(gr, rect, rad, text, br, textColor, borderPen, showOutLine, sf, font, anchor, textCoords, yDelta, xDelta);
        }

        /// <summary>The rectangle that centres an image of the size in the area.</summary>
        public static Rectangle CorrectImageForRectangle(Rectangle area, Size size) { return CenterRectangle(area, size); }
        public static void DrawRoundRectangle(Graphics gr, Brush background, Pen border, Rectangle rect, Image image, AdvancedButtonGroupLocation groupLocation, bool drawVerticalLines, int rad)
        {
            DrawButtonRect(gr, background, border, rect, image, groupLocation, drawVerticalLines, rad);
        }
    }

    public partial class FontSet
    {
        /// <summary>The standard medium font (the chart's default text font).</summary>
        public Font Medium() { return GetDefaultFont(); }
    }
}

namespace Charting
{
    /// <summary>Charting.ResourceProvider.GetInstance() and its static helpers: the UI context (AppHost.AppContext2).</summary>
    public static class ResourceProviderNames
    {
        extension(ResourceProvider)
        {
            public static AppHost.AppContext2 GetInstance() => AppHost.AppContext2.GetUiContext();
            public static Rectangle CorrectImageForRectangle(Rectangle area, Size size) => AppHost.AppContext2.CenterRectangle(area, size);
            public static void DrawRoundRectangle(Graphics gr, Brush background, Pen border, Rectangle rect, Image image, AdvancedButtonGroupLocation groupLocation, bool drawVerticalLines, int rad)
                => AppHost.AppContext2.DrawButtonRect(gr, background, border, rect, image, groupLocation, drawVerticalLines, rad);
        }
    }
}
