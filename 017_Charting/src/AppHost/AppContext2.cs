using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Runtime;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AppHost
{
    /// <summary>
    /// The chart's fonts and its drawing helpers for rounded labels, drawn by App.Runtime.ThemeManager.
    /// One instance (GetInstance).
    /// </summary>
    public partial class AppContext2
    {
        private static readonly AppContext2 instance = new AppContext2();
        private readonly FontSet fonts = new FontSet();

        protected AppContext2()
        {
        }

        #region The instance

        public static AppContext2 GetInstance() { return instance; }

        #endregion

        #region Fonts
        public FontSet FontList { get { return fonts; } }
#endregion
#region Placing images

        #endregion

        #region Rounded labels

        private static ResourceFlags Corners(TextAnchor anchor)
        {
            ResourceFlags corners = ResourceFlags.None;
            if ((anchor & TextAnchor.TopLeft) != 0) corners |= (ResourceFlags)1;
            if ((anchor & TextAnchor.TopRight) != 0) corners |= (ResourceFlags)2;
            if ((anchor & TextAnchor.BottomLeft) != 0) corners |= (ResourceFlags)4;
            if ((anchor & TextAnchor.BottomRight) != 0) corners |= (ResourceFlags)8;
            return corners;
        }

        /// <summary>
        /// A rounded box with the given corners and text. With a pointer flag the box gets a small
        /// triangle on its top or bottom edge that points at the price it labels.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics gr, Rectangle rect, int rad, string text, Brush br, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font font, TextAnchor anchor, Point textCoords, int yDelta, int xDelta)
        {
            App.Runtime.ThemeManager.DrawRoundedPanel(gr, rect, rad, text, br, textColor, borderPen, showOutLine, sf, font, Corners(anchor), textCoords, yDelta, xDelta);
            if (br != null && (anchor & (TextAnchor)48) != 0 && rect.Height > 0)
            {
                int half = Math.Max(2, rect.Height / 4);
                int middle = rect.X + rect.Width / 2;
                Point[] pointer = (anchor & (TextAnchor)16) != 0
                    ? new[] { new Point(middle - half, rect.Top), new Point(middle + half, rect.Top), new Point(middle, rect.Top - half) }
                    : new[] { new Point(middle - half, rect.Bottom), new Point(middle + half, rect.Bottom), new Point(middle, rect.Bottom + half) };
                gr.FillPolygon(br, pointer);
            }
        }

        /// <summary>
        /// A label whose background is a brush, or (with BackgroundIsColor) the solid colour of
        /// the brush; the text is centred when the anchor asks for it.
        /// </summary>
        public static void GradientRectWithText(Graphics gr, Rectangle rect, int rad, string text, Brush br, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font font, TextAnchor anchor, Point textCoords, int yDelta, int xDelta)
        {
            if ((anchor & TextAnchor.TextVCenter) != 0)
                sf.LineAlignment = StringAlignment.Center;
            if ((anchor & TextAnchor.TextHCenter) != 0)
                sf.Alignment = StringAlignment.Center;
            if ((anchor & (TextAnchor.TextVCenter | TextAnchor.TextHCenter)) != 0)
                textCoords = Point.Empty;
            TextAnchor corners = anchor & TextAnchor.All;
            DrawRoundedRectangle(gr, rect, rad, text, br, textColor, borderPen, showOutLine, sf, font, corners == TextAnchor.None ? TextAnchor.All : corners, textCoords, yDelta, xDelta);
        }

        /// <summary>
        /// The same label drawn with a text rendering hint (restored afterwards).
        /// </summary>
        public static void GradientRectWithText(Graphics gr, Rectangle rect, int rad, string text, Brush br, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font font, TextAnchor anchor, Point textCoords, System.Drawing.Text.TextRenderingHint hint, int xDelta)
        {
            System.Drawing.Text.TextRenderingHint previous = gr.TextRenderingHint;
            gr.TextRenderingHint = hint;
            GradientRectWithText(gr, rect, rad, text, br, textColor, borderPen, showOutLine, sf, font, anchor, textCoords, 0, xDelta);
            gr.TextRenderingHint = previous;
        }

        /// <summary>
        /// A rounded box filled top to bottom from the first colour to the second.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics gr, Rectangle rect, int rad, string text, Color color1, Color color2, Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font font, bool leftSkip, bool rightSkip)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            App.Runtime.ThemeManager.DrawGradientRoundedPanel(gr, rect, rad, text, color1, color2, textColor, borderPen, showOutLine, sf, font, leftSkip, rightSkip);
        }

        public static GraphicsPath CreateRoundedPath(Rectangle rect, int rad, TextAnchor corners, bool isFill)
        {
            return App.Runtime.ThemeManager.CreateRoundedPath(rect, rad, Corners(corners), isFill);
        }

        #endregion
    }
}
